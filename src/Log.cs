using System;
using System.IO;

namespace MacMBoxExport
{
	/// <summary>
	/// The run report (Desktop/TalsaTix/PSTConverter/SavingLog.txt, opened by Show Report) and the
	/// error log beside it. Both append, create the folder when it is missing, and never throw, since
	/// most callers write from inside a catch block.
	/// </summary>
	public static class Log
	{
		static readonly object sync = new object ();

		/// <summary>Desktop/TalsaTix/PSTConverter, also where the mails that could not be uploaded are saved.</summary>
		internal static string Folder => Environment.GetFolderPath (Environment.SpecialFolder.Desktop, Environment.SpecialFolderOption.Create) + "/" + Constants.PRODUCTROOTDIR + "/" + Constants.PRODUCTNAMEDIR;

		public static void WriteLog (string text) => Append ("SavingLog.txt", text);

		public static void WriteErrorLog (string text) => Append ("ErrorLog.txt", DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss") + text);

		static void Append (string name, string text)
		{
			try {
				lock (sync) {
					Directory.CreateDirectory (Folder);
					File.AppendAllText (Folder + "/" + name, text + Environment.NewLine);
				}
			} catch {
			}
		}
	}
}
