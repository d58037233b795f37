/*
 * Drives the desktop window through World's synthetic mouse and key events. It checks how clicks,
 * Ctrl-clicks and rectangles change the icon selection, what a double-clicked link starts, and how
 * drags move and turn icons or pan and zoom the page.
 */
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
			// Control is held only across the second click, so "shared" is added to the selection
			// instead of replacing it.
			w.Key(Keys.ControlKey, true);
			w.Click(MouseButtons.Left, w.At(w.Icon("shared")));
			w.Key(Keys.ControlKey, false);
			Assert.Equal(new[] { "note", "shared" }, w.Selected);
			// A click on a spot with no icon clears the whole selection.
			w.Click(MouseButtons.Left, new Point(700, 500));
			Assert.Empty(w.Selected);
			Point a = w.At(w.Icon("我的文档")), b = w.At(w.Icon("note"));
			// The rectangle runs from 20 pixels above and left of one centre to 20 pixels below
			// and right of the other, so both centres fall inside it; Selected is sorted, which
			// fixes the expected order.
			w.Drag(MouseButtons.Left, new Point(a.X - 20, a.Y - 20), new Point(b.X + 20, b.Y + 20));
			Assert.Equal(new[] { "note", "我的文档" }, w.Selected);
			Assert.True(w.Icon("note").Selected);
		}
	}

	[Fact]
	public void DoubleClickOnAnIconStartsWhatItsLinkPointsTo()
	{
		// The desktops are reset before the script is written, and World(false) builds its icons
		// without wiping them again, so "run" shows up as an icon.
		World.FreshDesktops();
		string marker = Path.Combine(World.Desktop, "ran");
		string script = Path.Combine(World.Desktop, "run.sh");
		File.WriteAllText(script, "#!/bin/sh\ntouch '" + marker + "'\n");
		// Without the execute bit the double click could not start the script, and the marker
		// would never appear.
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

public class MoveTests
{
	[Fact]
	public void DragsMoveAndTurnIconsPanAndZoomThePage()
	{
		using (World w = new World())
		{
			Icon3d note = w.Icon("note");
			Point p = w.At(note);
			float x = note.point.X;
			// A 60-pixel left drag moves the icon in world space, and its centre follows the
			// cursor to within a pixel.
			w.Drag(MouseButtons.Left, p, new Point(p.X + 60, p.Y));
			Assert.True(note.point.X > x + 5);
			Assert.InRange(w.At(note).X, p.X + 59, p.X + 61);
			Assert.Equal(new[] { "note" }, w.Selected);

			p = w.At(note);
			// A right drag turns the icon instead: 40 pixels to the right give Xangle 40, and no
			// context menu is left open.
			w.Drag(MouseButtons.Right, p, new Point(p.X + 40, p.Y));
			Assert.Equal(40, note.Xangle);
			Assert.Null(w.OpenMenu);

			Point empty = new Point(700, 500);
			w.Click(MouseButtons.Left, empty);
			float pageX = w.desk.pageX;
			w.Key(Keys.ShiftKey, true);
			// With Shift held, a left drag on empty space pans; dragging 50 pixels left lowers
			// pageX.
			w.Drag(MouseButtons.Left, empty, new Point(650, 500));
			Assert.True(w.desk.pageX < pageX);
			// A Shift right drag zooms: 20 pixels up give pageZ 140, and 200 pixels up from there
			// stop at 10, so the zoom has a floor.
			w.Drag(MouseButtons.Right, empty, new Point(700, 480));
			Assert.Equal(140, w.desk.pageZ);
			w.Drag(MouseButtons.Right, empty, new Point(700, 300));
			Assert.Equal(10, w.desk.pageZ);
			w.Key(Keys.ShiftKey, false);
		}
	}
}
