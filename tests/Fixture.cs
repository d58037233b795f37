using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Paths of the built program and running its executables as a user does.
/// </summary>
static class Fixture
{
	/// <summary>The output folder the solution builds: out/ beside tests/.</summary>
	public static readonly string Out = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../out"));

	public static string Temp(string name)
	{
		string dir = Path.Combine(Path.GetTempPath(), "mwtest", name);
		if (Directory.Exists(dir))
			Directory.Delete(dir, true);
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Starts a process named MatterWorld, as the main program's process is named.</summary>
	public static Process FakeMain()
	{
		string exe = Path.Combine(Temp("fakemain"), "MatterWorld");
		File.Copy("/bin/sleep", exe);
		Process p = Process.Start(new ProcessStartInfo(exe, "60") { UseShellExecute = false });
		Until(() => Array.Exists(Process.GetProcessesByName("MatterWorld"), x => x.Id == p.Id));
		return p;
	}

	/// <summary>Runs a managed exe under Mono and waits for it.</summary>
	public static string Mono(string exe, string args)
	{
		ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, RedirectStandardOutput = true };
		info.EnvironmentVariables["MONO_IOMAP"] = "all";
		using (Process p = Process.Start(info))
		{
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(30000), exe + " did not end");
			return output;
		}
	}

	/// <summary>Waits until the condition holds or the time is up.</summary>
	public static bool Until(Func<bool> condition, int ms = 10000)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			if (watch.ElapsedMilliseconds > ms)
				return false;
			Thread.Sleep(50);
		}
		return true;
	}
}
