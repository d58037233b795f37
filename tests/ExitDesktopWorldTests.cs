/*
 * Runs ExitDesktopWorld.exe with each command word beside a fake main program, and checks that the
 * fake ends and that a line lands in shutDown.log only for the words paired with power, logoff or
 * restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class ExitDesktopWorldTests
{
	static readonly string Exe = Path.Combine(Fixture.Out, "desktop3d", "ExitDesktopWorld.exe");
	static readonly string Log = Path.Combine(Fixture.Out, "desktop3d", "book", "shutDown.log");

	static string[] Requests()
	{
		return File.Exists(Log) ? File.ReadAllLines(Log) : new string[0];
	}

	[Theory]
	[InlineData("关机", "power")]
	[InlineData("注销", "logoff")]
	[InlineData("重启电脑", "restart")]
	[InlineData("退出", null)]
	[InlineData("未知", null)]
	public void EachWordEndsTheProgramAndAsksForItsRequest(string word, string request)
	{
		var main = Fixture.FakeMain();
		int before = Requests().Length;
		Fixture.Mono(Exe, word);
		Assert.True(main.WaitForExit(5000));
		if (request == null)
		{
			// When no request is expected there is nothing to poll for, so a fixed pause gives any
			// late write time to appear before the line count is compared.
			Thread.Sleep(1500);
			Assert.Equal(before, Requests().Length);
		}
		else
		{
			Assert.True(Fixture.Until(() => Requests().Length > before));
			// Only the last line's ending is checked, so earlier runs that left lines in the log
			// do not matter.
			Assert.EndsWith(" " + request, Requests().Last());
		}
	}

	[Fact]
	public void NoWordEndsAtOnceAndLeavesTheProgram()
	{
		var main = Fixture.FakeMain();
		Fixture.Mono(Exe, "");
		// With an empty word the fake main program must still be running, so the test ends it
		// itself.
		Assert.False(main.HasExited);
		main.Kill();
	}

	[Fact]
	public void TheWorkerLeavesTheFormToItsOwnThread()
	{
		var main = Fixture.FakeMain();
		// A separate AppDomain lets cross-thread checking be switched on for this run only, so a
		// worker thread that touches the form throws inside the run instead of passing.
		AppDomain domain = AppDomain.CreateDomain("exit", null, AppDomain.CurrentDomain.BaseDirectory, null, false);
		domain.DoCallBack(CheckCrossThreadCalls);
		Thread run = new Thread(() => domain.ExecuteAssembly(Exe, new[] { "退出" }));
		run.IsBackground = true;
		run.Start();
		Assert.True(run.Join(10000));
		Assert.True(main.WaitForExit(5000));
	}

	static void CheckCrossThreadCalls()
	{
		Control.CheckForIllegalCrossThreadCalls = true;
	}
}
