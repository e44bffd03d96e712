/*
 * Starts the program in fresh homes under three conditions: with no config, with a refused licence
 * key, and with a config that does not decrypt. The tests check that the program stays the Demo
 * window with the Activate button in each case.
 */
using System.IO;
using Xunit;

namespace MacMBoxExport.Tests
{
	/// <summary>The licence check at start and the licence dialog; the program stays the trial.</summary>
	public class LicenceTests
	{
		[Fact]
		public void MissingConfigIsReportedAndOffersActivation ()
		{
			string output = new App ().Run ("show");
			// StartsWith pins the order: the missing-config alert comes before the first window
			// dump.
			Assert.StartsWith ("ALERT Product config file is missing. You have to re-activate your product. |  -> 1000\nWINDOW TalsaTix PST Converter v25.12.1 (Demo)\n", output);
			Assert.Contains ("  ActLic button \"Activate\"\n", output);
		}

		[Fact]
		public void RefusedKeyKeepsTheTrialAndCancelCloses ()
		{
			var app = new App ();
			app.Export (Path.Combine (App.TestData, "enron.pst"), "EML", tab3: new [] {
				"click ActLic", "show", "type LicenceKeyField ABCD-EFGH-1234", "click Activate", "click Cancel", "show" });
			Assert.Contains ("WINDOW Activate licence\n", app.Output);
			Assert.Contains ("ALERT Activation failed | The licence key was not accepted by the licence server. -> 1000", app.Output);
			string after = app.Output.Substring (app.Output.IndexOf ("ALERT Activation failed"));
			Assert.Contains ("WINDOW TalsaTix PST Converter v25.12.1 (Demo)\n", after);
			Assert.Contains ("  ActLic button \"Activate\"\n", after);
			Assert.Contains ("| 49 | 0 | 0 | 0 | Complete", after);
			Assert.Contains ("ALERT Trial version", after);
			// A refused key leaves no licence folder under the home.
			Assert.False (Directory.Exists (Path.Combine (app.Home, "Library", "Application Support", "TalsaTix")));
		}

		[Fact]
		public void ConfigThatDoesNotDecryptIsTheTrial ()
		{
			var app = new App ();
			string folder = Path.Combine (app.Home, "Library", "Application Support", "TalsaTix", "PSTConverter");
			Directory.CreateDirectory (folder);
			// Writes one line encrypted under a different key and one line that is not base64;
			// neither counts as a licence, nor as a missing file.
			File.WriteAllLines (Path.Combine (folder, "Config.plist"), new [] { Security.Encrypt ("PType:3", "another key"), "not base64 at all" });
			string output = app.Run ("show");
			Assert.DoesNotContain ("config file is missing", output);
			Assert.Contains ("WINDOW TalsaTix PST Converter v25.12.1 (Demo)\n", output);
			Assert.Contains ("  ActLic button \"Activate\"\n", output);
		}
	}
}
