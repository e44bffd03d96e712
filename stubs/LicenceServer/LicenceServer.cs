// Stand-in for the licence server: the real one is not reachable here, and this stand-in refuses
// every activation. It makes no key and accepts none, so the program stays in the trial.
namespace LicenceServer
{
	/// <summary>The server's answer to an activation: accepted with a product type ("2" or "3"), or refused with a reason.</summary>
	public class Activation
	{
		public bool Accepted { get; set; }
		public string ProductType { get; set; } = "";
		public string Message { get; set; } = "";
	}

	public static class LicenceClient
	{
		/// <summary>Asks the server to activate the key for the product; this stand-in always refuses.</summary>
		public static Activation Activate (string product, string key)
		{
			return new Activation { Accepted = false, Message = "The licence key was not accepted by the licence server." };
		}
	}
}
