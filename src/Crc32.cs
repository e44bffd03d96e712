/*
 * Computes a byte array's checksum through a table built once, one lookup per byte; an empty array
 * gives 0.
 */
namespace MacMBoxExport
{
	/// <summary>The ZIP CRC-32 (reflected polynomial 0xEDB88320, initial and final value 0xFFFFFFFF).</summary>
	public static class Crc32
	{
		static readonly uint [] table = Build ();

		static uint [] Build ()
		{
			var t = new uint [256];
			for (uint n = 0; n < 256; n++) {
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t [n] = c;
			}
			return t;
		}

		public static uint CountCrc (byte [] data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data)
				crc = table [(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
	}
}
