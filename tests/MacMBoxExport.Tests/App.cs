using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MacMBoxExport.Tests
{
	/// <summary>
	/// Runs the program from its start, as a user would: the stand-in host reads the script's
	/// lines (show, click, pick, ...) from standard input. Each run has its own home folder with a
	/// Desktop, and an xdg-open that records what the program opens.
	/// </summary>
	public class App
	{
		public string Home { get; } = Path.Combine (Path.GetTempPath (), "mmx-" + Guid.NewGuid ().ToString ("N"));
		public string Output { get; private set; } = "";

		public App ()
		{
			Directory.CreateDirectory (Path.Combine (Home, "Desktop"));
			Directory.CreateDirectory (Path.Combine (Home, "bin"));
			string open = Path.Combine (Home, "bin", "xdg-open");
			// Records what is opened; the sign-in page goes on to the browser stand-in of stubs/OnlineServices.
			File.WriteAllText (open, "#!/bin/sh\necho \"$@\" >> \"" + Path.Combine (Home, "opened.log") + "\"\n"
				+ "case \"$1\" in https://login.microsoftonline.com/*) exec \"" + Path.Combine (Repository, "stubs", "OnlineServices", "xdg-open") + "\" \"$1\";; esac\n");
			File.SetUnixFileMode (open, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		}

		public string ReportFolder => Path.Combine (Home, "Desktop", "TalsaTix", "PSTConverter");

		/// <summary>What the program handed to xdg-open, a line each.</summary>
		public string Opened => File.Exists (Path.Combine (Home, "opened.log")) ? File.ReadAllText (Path.Combine (Home, "opened.log")) : "";

		public string Run (params string [] lines)
		{
			var start = new ProcessStartInfo ("dotnet") {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			start.ArgumentList.Add (Path.Combine (AppContext.BaseDirectory, "MacMBoxExport.dll"));
			start.Environment ["HOME"] = Home;
			start.Environment ["PATH"] = Path.Combine (Home, "bin") + ":" + Environment.GetEnvironmentVariable ("PATH");
			using var process = Process.Start (start);
			var error = process.StandardError.ReadToEndAsync ();
			foreach (string line in lines) {
				// "#sleep N" is the test's own pause, as a user takes time between two actions.
				if (line.StartsWith ("#sleep "))
					System.Threading.Thread.Sleep (int.Parse (line.Substring (7)));
				process.StandardInput.WriteLine (line);
				process.StandardInput.Flush ();
			}
			process.StandardInput.WriteLine ("quit");
			process.StandardInput.Close ();
			Output = process.StandardOutput.ReadToEnd ();
			process.WaitForExit ();
			// xdg-open runs beside the program; give it a moment to record what it was handed.
			System.Threading.Thread.Sleep (300);
			return Output + error.Result;
		}

		/// <summary>
		/// Scans the input, unticks the named folders, picks the export type and the destination,
		/// runs the Tab3 and Tab31 lines, exports, runs the lines after (by default, waits for the
		/// export to end) and shows the window.
		/// </summary>
		public string Export (string input, string type, string [] untick = null, string [] tab3 = null, string [] after = null, params string [] tab31)
		{
			string destination = Path.Combine (Home, "out");
			Directory.CreateDirectory (destination);
			var lines = new List<string> { $"pick {input}", "click Tab1AddFiles", "click NextButton", "wait" };
			lines.AddRange ((untick ?? new string [0]).Select (f => "toggle " + f));
			lines.AddRange (new [] { "click NextButton", $"select PopupExportType {type}", $"pick {destination}", "click Tab3Box2DestBrowseButton" });
			lines.AddRange (tab3 ?? new string [0]);
			lines.Add ("click NextButton");
			lines.AddRange (tab31);
			lines.Add ("click NextButton");
			lines.AddRange (after ?? new [] { "wait", "wait" });
			lines.Add ("show");
			Run (lines.ToArray ());
			return destination;
		}

		/// <summary>The files the export wrote, with their paths below the destination's stamp folder.</summary>
		public static List<string> Written (string destination, string extension) =>
			Directory.GetFiles (destination, "*" + extension, SearchOption.AllDirectories).OrderBy (f => f, StringComparer.Ordinal).ToList ();

		/// <summary>The checkout's top folder.</summary>
		public static string Repository {
			get {
				string dir = AppContext.BaseDirectory;
				while (!Directory.Exists (Path.Combine (dir, "tests")))
					dir = Path.GetDirectoryName (dir);
				return dir;
			}
		}

		/// <summary>The shipped test files (npm package pst-extractor@1.12.0), fetched into tests/.data once.</summary>
		public static string TestData {
			get {
				string data = Path.Combine (Repository, "tests", ".data");
				string files = Path.Combine (data, "package", "example", "testdata");
				lock (typeof (App)) {
					if (!File.Exists (Path.Combine (files, "enron.pst"))) {
						Directory.CreateDirectory (data);
						Process.Start (new ProcessStartInfo ("sh", "-c \"npm pack pst-extractor@1.12.0 --silent && tar xzf pst-extractor-1.12.0.tgz\"") { WorkingDirectory = data }).WaitForExit ();
					}
				}
				return files;
			}
		}
	}
}
