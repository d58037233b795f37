using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class InputTests
{
	[Fact]
	public void ClickCtrlClickAndRectangleSelectIcons()
	{
		using (World w = new World())
		{
			w.Click(MouseButtons.Left, w.At(w.Icon("note")));
			Assert.Equal(new[] { "note" }, w.Selected);
			w.Key(Keys.ControlKey, true);
			w.Click(MouseButtons.Left, w.At(w.Icon("shared")));
			w.Key(Keys.ControlKey, false);
			Assert.Equal(new[] { "note", "shared" }, w.Selected);
			w.Click(MouseButtons.Left, new Point(700, 500));
			Assert.Empty(w.Selected);
			Point a = w.At(w.Icon("我的文档")), b = w.At(w.Icon("note"));
			w.Drag(MouseButtons.Left, new Point(a.X - 20, a.Y - 20), new Point(b.X + 20, b.Y + 20));
			Assert.Equal(new[] { "note", "我的文档" }, w.Selected);
			Assert.True(w.Icon("note").Selected);
		}
	}

	[Fact]
	public void DoubleClickOnAnIconStartsWhatItsLinkPointsTo()
	{
		World.FreshDesktops();
		string marker = Path.Combine(World.Desktop, "ran");
		string script = Path.Combine(World.Desktop, "run.sh");
		File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
		System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
		using (World w = new World(false))
		{
			Point p = w.At(w.Icon("run"));
			w.Click(MouseButtons.Left, p);
			w.DoubleClick(p);
			Assert.True(Fixture.Until(() => File.Exists(marker)));
			Assert.True(w.desk.screenActive);
		}
	}
}
