/*
 * Runs the program as separate processes through a start stub, with the three desktop folders
 * passed as environment variables. It checks that a second start ends an instance older than ten
 * seconds and keeps running itself.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
	static Process Start(string desktops)
	{
		ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Fixture.Out, "..", "stubs", "start", "start")) { UseShellExecute = false };
		info.EnvironmentVariables["COMMON_DESKTOP"] = Path.Combine(desktops, "common");
		info.EnvironmentVariables["DESKTOP"] = Path.Combine(desktops, "desktop");
		info.EnvironmentVariables["PERSONAL"] = Path.Combine(desktops, "personal");
		return Process.Start(info);
	}

	[Fact]
	public void ASecondStartEndsTheInstanceOlderThanTenSecondsAndRuns()
	{
		string desktops = Fixture.Temp("start");
		string user = Path.Combine(Fixture.Out, "desktop3d", "screen", "users", SystemInformation.UserName);
		if (Directory.Exists(user))
			Directory.Delete(user, true);
		Process first = Start(desktops), second = null;
		try
		{
			// The 我的文档 link in the user mirror shows the first instance has finished starting; up
			// to 20 seconds are allowed.
			Assert.True(Fixture.Until(() => File.Exists(Path.Combine(user, "links", "我的文档.lnk")), 20000));
			// Sleeping 11 seconds puts the first instance past the ten-second age.
			Thread.Sleep(11000);
			Assert.False(first.HasExited);
			second = Start(desktops);
			Assert.True(first.WaitForExit(15000));
			Thread.Sleep(3000);
			Assert.False(second.HasExited);
		}
		finally
		{
			// Any process still running is killed and the mirror removed, so a failing run leaves
			// nothing behind.
			foreach (Process p in new[] { first, second })
				if (p != null && !p.HasExited)
				{
					p.Kill();
					p.WaitForExit();
				}
			if (Directory.Exists(user))
				Directory.Delete(user, true);
		}
	}
}
