/*
 * Subclasses the program's graphics window so tests can run it without the usual start-up. A
 * static constructor publishes a copy of the built data folder. FreshDesktops resets the desktop
 * folders, registry values and per-user mirror, and each World builds the graphics sample, shows
 * it and renders one frame. Tests then feed mouse, key and window messages straight to the
 * protected handlers, each followed by a fixed-step frame, and read state back through the
 * window's fields, private ones by reflection.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Melvomex.MatterWorld.Windows;
using Microsoft.DirectX;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The program's window as MainClass makes it, on test desktops: the built data folder stands
/// under the test host's StartupPath (where Desktop looks for it), the Explorer registry values
/// point at fresh folders, and the test drives frames and input through the window's own handlers.
/// </summary>
class World : GraphicsClass
{
	public static readonly string Data = Path.Combine(Application.StartupPath, "desktop3d");
	public static string Common, Desktop, Personal;
	public MainClass Main;

	static World()
	{
		// The copy leaves out users, sets.data and logs, so each run starts with no mirror,
		// settings or logs; it is then symlinked at Data, where the window looks for it, and ln
		// must exit 0.
		string copy = Fixture.Temp("app");
		CopyTree(Path.Combine(Fixture.Out, "desktop3d"), copy);
		Assert.Equal(0, Process("ln", "-sfn \"" + copy + "\" \"" + Data + "\""));
		// Prepending the shell folder, with ':' as the separator, makes its commands win over
		// same-named ones already on PATH.
		Environment.SetEnvironmentVariable("PATH", Path.Combine(Fixture.Out, "shell") + ":" + Environment.GetEnvironmentVariable("PATH"));
	}

	static void CopyTree(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string dir in Directory.GetDirectories(from))
			if (Path.GetFileName(dir) != "users")
				CopyTree(dir, Path.Combine(to, Path.GetFileName(dir)));
		foreach (string file in Directory.GetFiles(from))
			if (!file.EndsWith("sets.data") && !file.EndsWith(".log"))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
	}

	static int Process(string exe, string args)
	{
		using (var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exe, args) { UseShellExecute = false }))
		{
			p.WaitForExit();
			return p.ExitCode;
		}
	}

	/// <summary>Fresh desktops (a file and a folder on the user's, a file on the common one), no mirror yet.</summary>
	public static void FreshDesktops(bool keepSettings = false)
	{
		Common = Fixture.Temp("common");
		Desktop = Fixture.Temp("desktop");
		Personal = Fixture.Temp("personal");
		File.WriteAllText(Path.Combine(Desktop, "note.txt"), "note");
		Directory.CreateDirectory(Path.Combine(Desktop, "folderA"));
		File.WriteAllText(Path.Combine(Common, "shared.txt"), "shared");
		string key = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
		Registry.LocalMachine.CreateSubKey(key.Replace("Software", "SOFTWARE")).SetValue("Common Desktop", Common);
		RegistryKey user = Registry.CurrentUser.CreateSubKey(key);
		user.SetValue("Desktop", Desktop);
		user.SetValue("Personal", Personal);
		// Removing users drops the mirror, so links and icon pictures are rebuilt from the
		// desktops; sets.data survives only when keepSettings is true.
		string users = Path.Combine(Data, "screen", "users");
		if (Directory.Exists(users))
			Directory.Delete(users, true);
		if (!keepSettings)
			File.Delete(Path.Combine(Data, "sets.data"));
	}

	/// <summary>
	/// MainClass is created without running its constructor, so the window gets a main object
	/// without starting the program; Main reads it back from the private field.
	/// </summary>
	public World(bool fresh = true) : base((MainClass)FormatterServices.GetUninitializedObject(typeof(MainClass)))
	{
		if (fresh)
			FreshDesktops();
		Main = (MainClass)typeof(GraphicsClass).GetField("main", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this);
		// CreateGraphicsSample must succeed before Show, and the single Frame lets tests measure
		// icon positions straight away.
		Assert.True(CreateGraphicsSample());
		Show();
		Frame();
	}

	public void Frame()
	{
		Application.DoEvents();
		// A fixed 0.1-second step makes animation and camera movement repeat identically on every
		// run.
		elapsedTime = 0.1f;
		appTime += elapsedTime;
		FrameMove();
		Render();
	}

	public void Key(Keys key, bool down)
	{
		if (down) OnKeyDown(new KeyEventArgs(key)); else OnKeyUp(new KeyEventArgs(key));
	}

	/// <summary>
	/// Each mouse helper runs a frame after the handler, so selection, menus and positions are
	/// current for the next call.
	/// </summary>
	public void Down(MouseButtons b, Point p) { OnMouseDown(new MouseEventArgs(b, 1, p.X, p.Y, 0)); Frame(); }
	public void Move(MouseButtons b, Point p) { OnMouseMove(new MouseEventArgs(b, 0, p.X, p.Y, 0)); Frame(); }
	public void Up(MouseButtons b, Point p) { OnMouseUp(new MouseEventArgs(b, 1, p.X, p.Y, 0)); Frame(); }
	public void DoubleClick(Point p) { OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, p.X, p.Y, 0)); Frame(); }
	public void Message(int msg, int wParam)
	{
		// The message is built on the window's own handle and handed to WndProc directly,
		// bypassing the message queue.
		Message m = System.Windows.Forms.Message.Create(Handle, msg, (IntPtr)wParam, IntPtr.Zero);
		WndProc(ref m);
	}
	public void Activate() { OnActivated(EventArgs.Empty); Frame(); }

	public void Click(MouseButtons b, Point p)
	{
		Down(b, p);
		Up(b, p);
	}

	public void Drag(MouseButtons b, Point from, Point to)
	{
		Down(b, from);
		// The midpoint move gives handlers an intermediate position: a drag from (700, 500) to
		// (650, 500) passes through (675, 500).
		Move(b, new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
		Move(b, to);
		Up(b, to);
	}

	/// <summary>Picks an entry of the menu the right click opens at p.</summary>
	public void Menu(Point p, string entry, string[] entries)
	{
		Click(MouseButtons.Right, p);
		// Rows are taken as 20 pixels high, starting 10 pixels below and right of the opening
		// click, so entry 2 is hit at (p.X + 10, p.Y + 50).
		Click(MouseButtons.Left, new Point(p.X + 10, p.Y + 10 + 20 * Array.IndexOf(entries, entry)));
	}

	/// <summary>Selects an icon with a click and picks an entry of the icon menu on it.</summary>
	public void IconMenuPick(string icon, string entry)
	{
		Point p = At(Icon(icon));
		// The icon is clicked first so the menu acts on it as the selection.
		Click(MouseButtons.Left, p);
		Menu(p, entry, IconMenu);
	}

	public static readonly string[] IconMenu = { "打开", "复制", "删除", "属性", "更改图标" };
	public static readonly string[] DeskMenu = { "粘贴", "新建文件夹", "排列图标", "刷新", "定时器", "重新启动", "注销", "重启电脑", "关机", "退出" };

	public ContexMenus OpenMenu { get { return (ContexMenus)typeof(GraphicsClass).GetField("openMenu", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this); } }

	public Icon3d[] Icons { get { return desk.iconList.Cast<Icon3d>().ToArray(); } }

	public Icon3d Icon(string name) { return Icons.Single(i => i.IconName == name); }

	/// <summary>Where an icon's centre is on the window.</summary>
	public Point At(Icon3d icon)
	{
		// The translation row of the icon's matrix (M41 to M43) is its centre in world space; view
		// times projection maps it to device coordinates from -1 to 1.
		Vector3 p = Vector3.TransformCoordinate(new Vector3(icon.marix.M41, icon.marix.M42, icon.marix.M43), Matrix.Multiply(desk.view, device.Transform.Projection));
		// Y is flipped on the way to pixels: device x = 0 lands on Width / 2, and device y = 1
		// lands on row 0.
		return new Point((int)((p.X + 1) * ClientSize.Width / 2), (int)((1 - p.Y) * ClientSize.Height / 2));
	}

	/// <summary>
	/// Names are sorted so tests can compare selections regardless of selection order.
	/// </summary>
	public string[] Selected { get { return desk.iconsSelects.Cast<Icon3d>().Select(i => i.IconName).OrderBy(n => n).ToArray(); } }

	protected override void Dispose(bool disposing)
	{
		// The helper form's timer and notify icon are disposed before the form itself and cont,
		// and only then the window.
		buynow.timer1.Dispose();
		buynow.notifyIcon1.Dispose();
		buynow.Dispose();
		cont.Dispose();
		base.Dispose(disposing);
	}
}
