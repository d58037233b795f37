/*
 * Exercises World's exit paths through the desk menu and the timer form, checking the request each
 * writes to shutDown.log, then checks that activation adds icons for new desktop items and that
 * the purchase window reappears on its timer.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ExitTests
{
	static readonly Point Empty = new Point(300, 200);
	static readonly string Log = Path.Combine(World.Data, "book", "shutDown.log");

	static int Requests()
	{
		return File.Exists(Log) ? File.ReadAllLines(Log).Length : 0;
	}

	[Fact]
	public void ShutDownSavesTheSettingsAndAsksExitDesktopWorldForPower()
	{
		int before = Requests();
		using (World w = new World())
		{
			w.Key(Keys.ShiftKey, true);
			w.Drag(MouseButtons.Left, Empty, new Point(250, 200));
			w.Key(Keys.ShiftKey, false);
			// pageX is read after the shift-held drag, and it and the two flags set next must load
			// back unchanged in the second World once shutdown has saved them.
			float pageX = w.desk.pageX;
			w.desk.showIconText = false;
			w.desk.iconMoveY = true;
			w.Menu(Empty, "关机", World.DeskMenu);
			Assert.True(Fixture.Until(() => Requests() > before));
			Assert.EndsWith(" power", File.ReadAllLines(Log).Last());

			World.FreshDesktops(true);
			using (World again = new World(false))
			{
				Assert.Equal(pageX, again.desk.pageX);
				Assert.False(again.desk.showIconText);
				Assert.True(again.desk.iconMoveY);
			}
		}
	}

	[Fact]
	public void TimerExitsWithTheChosenWordWhenTheTimeComes()
	{
		int before = Requests();
		using (World w = new World())
		{
			w.Menu(Empty, "定时器", World.DeskMenu);
			TimerForm tim = Application.OpenForms.OfType<TimerForm>().Single();
			tim.comboBox1.SelectedItem = "重启电脑";
			tim.numericUpDown1.Value = 2;
			tim.button1.PerformClick();
			// A value of 2 gives 120000 ms, so the number box counts minutes; the interval is then
			// cut to 10 ms so the test need not wait that long.
			Assert.Equal(120000, tim.timer1.Interval);
			Assert.True(tim.timer1.Enabled);
			tim.timer1.Interval = 10;
			// DoEvents pumps this thread's message loop, which the Windows Forms timer needs in
			// order to tick.
			Assert.True(Fixture.Until(() => { Application.DoEvents(); return Requests() > before; }));
			Assert.EndsWith(" restart", File.ReadAllLines(Log).Last());
			tim.Dispose();
		}
	}

	[Fact]
	public void NewDesktopItemsGetIconsWhenTheWindowIsActivated()
	{
		using (World w = new World())
		{
			File.WriteAllText(Path.Combine(World.Desktop, "later.txt"), "later");
			w.Activate();
			Assert.Contains("later", w.Icons.Select(i => i.IconName));
		}
	}

	[Fact]
	public void PurchaseWindowComesBackOnItsTimerAndOwnsTheTrayIcon()
	{
		using (World w = new World())
		{
			Assert.True(w.buynow.notifyIcon1.Visible);
			Assert.False(w.buynow.Visible);
			// The timer is shortened so the hidden window's return can be seen within the polling
			// wait.
			w.buynow.timer1.Interval = 10;
			Assert.True(Fixture.Until(() => { Application.DoEvents(); return w.buynow.Visible; }));
		}
	}
}
