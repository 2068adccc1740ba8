using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

// Runs the start program on a packet script and an input script in a fresh folder and keeps what it
// printed; a run that logs an exception fails. Cpu "neon" or "noneon" runs it where /proc/cpuinfo says so,
// to reach either mode on any machine: the core's update N comes at player frame N + 308 with NEON,
// N + 324 in the fixed-update mode.
public sealed class Game
{
	// Taps both logos away, which brings the core's first update 181 frames sooner.
	public const string SkipLogos = "10 down 10 10\n11 up\n75 down 10 10\n76 up\n";

	public static readonly string Repo = Path.GetFullPath(typeof(Game).Assembly.GetCustomAttribute<AssemblyMetadataAttribute>().Value);
	static readonly string Example = Path.Combine(AppContext.BaseDirectory, "example.dll");

	public readonly string Dir = Directory.CreateTempSubdirectory("game").FullName;
	public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
	public string Core = string.Empty, Input = string.Empty, Cpu, Lang = "en_US.UTF-8";
	public string Output { get; private set; }

	public Game(int frames = 400)
	{
		Directory.CreateDirectory(Path.Combine(Dir, "obb"));
		File.WriteAllText(Path.Combine(Dir, "obb", "main.1.obb"), string.Empty);
		Settings["DATA_PATH"] = Path.Combine(Dir, "obb", "main.1.obb");
		Settings["PERSISTENT_DATA_PATH"] = Directory.CreateDirectory(Path.Combine(Dir, "save")).FullName;
		Settings["APK_PATH"] = Path.Combine(Repo, "StreamingAssets");
		Settings["RESOURCES_PATH"] = Path.Combine(Repo, "Resources");
		Settings["NATIVE_SCRIPT"] = Path.Combine(Dir, "core.txt");
		Settings["INPUT_SCRIPT"] = Path.Combine(Dir, "input.txt");
		Settings["MAX_FRAMES"] = frames.ToString();
	}

	public Game Run()
	{
		File.WriteAllText(Settings["NATIVE_SCRIPT"], Core);
		File.WriteAllText(Settings["INPUT_SCRIPT"], Input);
		List<string> lines = new List<string>();
		foreach (KeyValuePair<string, string> kv in Settings)
			lines.Add(kv.Key + "=" + kv.Value);
		string settings = Path.Combine(Dir, "run.settings");
		File.WriteAllLines(settings, lines);
		ProcessStartInfo psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Dir };
		psi.Environment["LANG"] = Lang;
		if (Cpu != null) {
			string cpuinfo = Path.Combine(Dir, "cpuinfo");
			File.WriteAllText(cpuinfo, "processor\t: 0\nFeatures\t: half thumb fastmult vfp edsp" + (Cpu == "neon" ? " neon" : string.Empty) + " vfpv3\n");
			psi.FileName = "unshare";
			psi.ArgumentList.Add("--mount");
			psi.ArgumentList.Add("sh");
			psi.ArgumentList.Add("-c");
			psi.ArgumentList.Add("mount --bind \"$0\" /proc/cpuinfo && exec dotnet \"$1\" \"$2\"");
			psi.ArgumentList.Add(cpuinfo);
		}
		psi.ArgumentList.Add(Example);
		psi.ArgumentList.Add(settings);
		using (Process p = Process.Start(psi)) {
			System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
			Output = p.StandardOutput.ReadToEnd() + err.Result;
			p.WaitForExit();
		}
		Xunit.Assert.False(Has("^exception:"), Output);
		return this;
	}

	// An input-script touch at pixel (x, y), lifted two frames later.
	public static string Tap(int frame, int x, int y) { return frame + " down " + x + " " + y + "\n" + (frame + 2) + " up\n"; }

	public bool Has(string pattern) { return Regex.IsMatch(Output, pattern, RegexOptions.Multiline); }
	public int Count(string pattern) { return Regex.Matches(Output, pattern, RegexOptions.Multiline).Count; }
}
