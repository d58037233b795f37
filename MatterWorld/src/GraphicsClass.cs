/*
 * Runs the 3D desktop on top of DesktopWorld. InitializeDeviceObjects builds the Desktop, three
 * context menus and one Robot scene per file in the matter folder; the frame hooks then move the
 * camera and scenes and draw the scenes, the desktop and the menus. Mouse input has two modes
 * chosen by desk.screenActive: while it is true, clicks select icons and go to desk.Messages,
 * otherwise window messages feed the camera and scenes and clicks pick scenes. An open menu takes
 * all mouse input until a left click chooses an entry or closes it, and Command then dispatches
 * the chosen text.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Melvomex.MatterWorld.Windows;
/// <summary>
/// 三维桌面窗口：创建桌面、菜单和场景，把键盘鼠标消息分发给它们
/// </summary>
public class GraphicsClass : DesktopWorld
{
	public BuyNow buynow;
	internal Desktop desk;
	internal Cont cont;
	internal ContexMenus iconMenu, deskMenu, worldMenu;
	internal Robot root;
	internal CFirstPersonCamera camera;
	private MainClass main;
	private ContexMenus openMenu;		//当前打开的菜单
	private Robot menuRobot;			//世界菜单所属的场景
	private Icon3d pressed;				//按下鼠标时选中的图标
	private Keys keys;
	/// <summary>
	/// This holds the last position returned by the camera. It keeps its value while the desktop is
	/// active, so scenes keep receiving it in FrameMove, and it stays (-100, -100) until FrameMove
	/// first runs in the 3D world.
	/// </summary>
	private POINT point = new POINT(-100, -100);
	private int downX, downY, mouseX, mouseY;
	/// <summary>
	/// dragged is set once the mouse moves more than 2 pixels from the press point; menuClick marks
	/// a press that a menu consumed, so that its release is ignored.
	/// </summary>
	private bool dragged, menuClick;

	public GraphicsClass(MainClass main)
	{
		this.main = main;
		buynow = new BuyNow();
	}
	protected override void InitializeDeviceObjects()
	{
		cont = new Cont();
		desk = new Desktop(device, presentParams, cont);
		desk.notifyIcon1 = buynow.notifyIcon1;
		desk.ver = 1;
		desk.setup(this);
		desk.set3dIcons();
		iconMenu = NewMenu(new string[] { "打开", "复制", "删除", "属性", "更改图标" });
		deskMenu = NewMenu(new string[] { "粘贴", "新建文件夹", "排列图标", "刷新", "定时器", "重新启动", "注销", "重启电脑", "关机", "退出" });
		worldMenu = NewMenu(null);
		//桌面的两个菜单按百分比读透明度
		iconMenu.grassColor = deskMenu.grassColor = 60;
		//加载场景
		root = new Robot(this, device, soundDevice, presentParams);
		// Directory.GetFiles is outside the try, so a missing folder throws out of this method,
		// and CreateGraphicsSample does not catch it because it is not a DirectXException. A file
		// that throws, or for which getMatters returns false, is skipped without any message.
		foreach (string file in System.IO.Directory.GetFiles(desk.matterPath))
		{
			Robot robot = new Robot(this, device, soundDevice, presentParams);
			robot.RobotName = System.IO.Path.GetFileNameWithoutExtension(file);
			try
			{
				if (robot.getMatters(file, desk.ver))
				{
					root.AddRobot(robot);
					robot.RestoreDeviceObject();
				}
			}
			catch (Exception) { }
		}
		camera = new CFirstPersonCamera();
		if (root.robots.Count > 0)
		{
			// The camera starts at the first loaded scene's point of view, looking along +Z; with
			// no scenes it is left as constructed.
			Vector3 eye = ((Robot)root.robots[0]).GetPov(0, new Vector3(), false);
			camera.SetViewParams(eye, eye + new Vector3(0, 0, 1));
		}
	}
	private ContexMenus NewMenu(string[] entries)
	{
		ContexMenus menu = new ContexMenus(device, this, new Size(120, 20), new System.Drawing.Font(this.Font.Name, 10));
		menu.fontColor = Color.White;
		menu.focuColor = Color.FromArgb(120, Color.SteelBlue);
		menu.ColorValue = Color.SteelBlue;
		menu.setMenu(entries);
		return menu;
	}
	protected override void FrameMove()
	{
		if (!desk.screenActive)
		{
			// The camera moves and point is updated only while the desktop is not active.
			point = camera.FrameMove(elapsedTime);
			foreach (Robot robot in root.robots)
				robot.CamerMove(elapsedTime, point.x, point.y);
		}
		foreach (Robot robot in root.robots)
			robot.FrameMove(appTime, elapsedTime, point.x, point.y);
		desk.FrameMove(elapsedTime);
	}
	protected override void Render()
	{
		device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, Color.Black, 1.0f, 0);
		foreach (Robot robot in root.robots)
		{
			robot.setView();
			robot.Render();
		}
		desk.draw();
		iconMenu.Render();
		deskMenu.Render();
		worldMenu.Render();
	}
	protected override void OnActivated(EventArgs e)
	{
		base.OnActivated(e);
		// desk is null until InitializeDeviceObjects has run, so an activation before that does
		// nothing.
		if (desk != null)
			desk.UpdateDesktop();
	}
	protected override void OnKeyDown(KeyEventArgs e)
	{
		base.OnKeyDown(e);
		// Only the latest key code is kept, so Ctrl counts only while it is the last key pressed.
		// Holding Ctrl and pressing A leaves Keys.A, and releasing any key sets None even if Ctrl
		// is still held.
		keys = e.KeyCode;
	}
	protected override void OnKeyUp(KeyEventArgs e)
	{
		base.OnKeyUp(e);
		keys = Keys.None;
	}
	/// <summary>
	/// 离开桌面时，窗口消息交给相机和各个场景
	/// </summary>
	protected override void WndProc(ref Message m)
	{
		// WndProc already runs while the window handle is being created, before desk exists, hence
		// the null check. Handles and parameters are narrowed to int for the scenes, which drops
		// the upper bits on 64-bit; mouseX and mouseY are the last positions seen by OnMouseMove.
		if (desk != null && !desk.screenActive)
		{
			camera.HandleMessages(m.HWnd, m.Msg, m.WParam, m.LParam);
			foreach (Robot robot in root.robots)
				robot.CameraMessages((int)m.HWnd.ToInt64(), m.Msg, (int)m.WParam.ToInt64(), (int)m.LParam.ToInt64(), mouseX, mouseY);
		}
		base.WndProc(ref m);
	}
	protected override void OnMouseDown(MouseEventArgs e)
	{
		base.OnMouseDown(e);
		downX = e.X;
		downY = e.Y;
		dragged = false;
		pressed = null;
		// With a menu open, a right or middle press is ignored here. A right release then reopens
		// a menu at the new point, and on the desktop that is deskMenu, because pressed was just
		// reset.
		if (openMenu != null)
		{
			//菜单打开时，左键选择菜单项（或关闭菜单），不传给桌面
			if (e.Button == MouseButtons.Left)
			{
				menuClick = true;
				string entry = ShowMenu(openMenu, MouseButtons.Left, e.X, e.Y);
				ContexMenus menu = openMenu;
				// openMenu is cleared before Command runs, so the menu counts as closed whether or
				// not an entry was hit.
				openMenu = null;
				if (entry != null)
					Command(menu, entry);
			}
			return;
		}
		if (!desk.screenActive)
			return;
		// Pressing an unselected icon replaces the selection, or adds to it when Ctrl is held;
		// pressing a selected icon keeps the whole selection. A left press on empty space clears
		// the selection unless Ctrl is held, while a right press there keeps it.
		if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
		{
			pressed = IconAt(e.X, e.Y);
			if (pressed != null)
			{
				if (!pressed.Selected)
				{
					if (keys != Keys.ControlKey)
						ClearSelection();
					Select(pressed);
				}
			}
			else if (e.Button == MouseButtons.Left && keys != Keys.ControlKey)
				ClearSelection();
		}
		// The last argument tells desk.Messages which handler called it: 1 here, 0 on move, 2 on
		// release, and 4 or 6 on double click.
		desk.Messages(keys, e.Button, e.X, e.Y, 0, 1);
	}
	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);
		mouseX = e.X;
		mouseY = e.Y;
		// For example, after a press at (100, 100), a move to (103, 100) counts as a drag, while a
		// move to (102, 102) does not.
		if (e.Button != MouseButtons.None && (Math.Abs(e.X - downX) > 2 || Math.Abs(e.Y - downY) > 2))
			dragged = true;
		if (openMenu != null)
			ShowMenu(openMenu, MouseButtons.None, e.X, e.Y);
		else if (desk.screenActive)
			desk.Messages(keys, e.Button, e.X, e.Y, 0, 0);
	}
	protected override void OnMouseUp(MouseEventArgs e)
	{
		base.OnMouseUp(e);
		if (menuClick)
		{
			menuClick = false;
			return;
		}
		if (desk.screenActive)
		{
			// A left drag that began off any icon selects by rectangle, adding to whatever the
			// press left selected; holding Shift prevents this.
			if (e.Button == MouseButtons.Left && dragged && pressed == null && keys != Keys.ShiftKey)
				SelectInside(downX, downY, e.X, e.Y);
			desk.Messages(keys, e.Button, e.X, e.Y, 0, 2);
			if (e.Button == MouseButtons.Right && !dragged)
				OpenMenu(pressed != null ? iconMenu : deskMenu, e.X, e.Y);
		}
		else if (e.Button == MouseButtons.Right && !dragged)
		{
			// If no scene has been picked, the first scene owns the world menu; with no scenes at
			// all, no menu opens.
			if (menuRobot == null && root.robots.Count > 0)
				menuRobot = (Robot)root.robots[0];
			if (menuRobot != null)
			{
				worldMenu.setMenu(menuRobot.getRithtMenu());
				OpenMenu(worldMenu, e.X, e.Y);
			}
		}
		else if (e.Button == MouseButtons.Left)
		{
			//场景拾取：拾取到东西的场景显示边框，其他隐藏
			foreach (Robot robot in root.robots)
			{
				// Each scene is tested with the rectangle from press to release. Every scene that
				// is hit shows its border, the last one hit in list order becomes menuRobot, and
				// menuRobot keeps its old value when nothing is hit.
				string[] picked = robot.select(e.Button, downX, downY, e.X, e.Y);
				bool hit = picked != null && picked.Length > 0;
				robot.ShowBorder(hit);
				if (hit)
					menuRobot = robot;
			}
		}
	}
	protected override void OnMouseDoubleClick(MouseEventArgs e)
	{
		base.OnMouseDoubleClick(e);
		if (openMenu == null)
			desk.Messages(keys, e.Button, e.X, e.Y, 0, desk.screenActive ? 4 : 6);
	}
	private string ShowMenu(ContexMenus menu, MouseButtons bu, int x, int y)
	{
		// Both kinds of menu receive the back buffer size. Only the return value of the
		// left-button call is used, which is the chosen entry or null.
		int w = device.PresentationParameters.BackBufferWidth, h = device.PresentationParameters.BackBufferHeight;
		if (menu == worldMenu)
			return menu.showMenu(bu, x, y, w, h);
		return menu.showDeskMenu(bu, x, y, w, h, false);
	}
	private void OpenMenu(ContexMenus menu, int x, int y)
	{
		// Switching to another menu first calls getMenuFocus on the old one; reopening the same
		// menu skips that call.
		if (openMenu != null && openMenu != menu)
			openMenu.getMenuFocus();
		openMenu = menu;
		ShowMenu(menu, MouseButtons.Right, x, y);
	}
	/// <summary>
	/// 执行菜单项
	/// </summary>
	private void Command(ContexMenus menu, string entry)
	{
		if (menu == worldMenu)
		{
			// menuRobot is always set when worldMenu opens, and the entry text is passed unchanged
			// to that scene.
			menuRobot.RightMenu(entry);
			return;
		}
		switch (entry)
		{
			case "打开": desk.setRuns(); break;
			case "复制": desk.copyIcons(); break;
			case "删除": desk.delIcon(); ClearSelection(); break;
			case "属性": desk.Propers(); break;
			case "更改图标": desk.ResIcon(); break;
			case "粘贴": if (Clipboard.GetDataObject() != null) desk.pasteIcons(); break;	//Mono 下剪贴板空时为 null
			case "新建文件夹": desk.CreateDir(); break;
			case "排列图标": desk.lineIcon(); break;
			case "刷新": desk.iconReload(); desk.ReCreate(); break;
			case "定时器": desk.TimeGo(); break;
			// Close destroys the window, which ends the Run loop with main.reStart set.
			case "重新启动": main.reStart = true; Close(); break;
			// Entries without a case, which here are 注销, 重启电脑, 关机 and 退出, go to desk.exiting with
			// their text, the same strings that TimerForm passes. A renamed menu entry that is not
			// updated in this switch also ends up here.
			default: desk.exiting(entry); break;
		}
	}
	/// <summary>
	/// 用桌面自己的射线检测，逐个图标找出鼠标下的图标
	/// </summary>
	private Icon3d IconAt(int x, int y)
	{
		// desk.deskLostFocus tests the whole iconList, so each icon is put alone into a fresh
		// list. A false result counts as a hit, and the first hit in list order wins; finally
		// restores the real list even if a test throws.
		ArrayList all = desk.iconList;
		Icon3d hit = null;
		try
		{
			foreach (Icon3d icon in all)
			{
				desk.iconList = new ArrayList(new object[] { icon });
				if (!desk.deskLostFocus(MouseButtons.Left, x, y))
				{
					hit = icon;
					break;
				}
			}
		}
		finally
		{
			desk.iconList = all;
		}
		return hit;
	}
	/// <summary>
	/// 选中中心落在拖动矩形里的图标
	/// </summary>
	private void SelectInside(int x0, int y0, int x1, int y1)
	{
		Rectangle rect = Rectangle.FromLTRB(Math.Min(x0, x1), Math.Min(y0, y1), Math.Max(x0, x1), Math.Max(y0, y1));
		Matrix viewProj = Matrix.Multiply(desk.view, device.Transform.Projection);
		foreach (Icon3d icon in desk.iconList)
		{
			// The icon's position is the translation row of its matrix, projected to device
			// coordinates from -1 to 1 and then mapped to pixels. With an 800 by 600 back buffer,
			// (0, 0) becomes (400, 300) and (-1, 1) becomes the top-left corner (0, 0).
			Vector3 p = Vector3.TransformCoordinate(new Vector3(icon.marix.M41, icon.marix.M42, icon.marix.M43), viewProj);
			Point s = new Point((int)((p.X + 1) * device.PresentationParameters.BackBufferWidth / 2), (int)((1 - p.Y) * device.PresentationParameters.BackBufferHeight / 2));
			// Icons that are already selected are skipped so that iconsSelects gets no duplicates;
			// Rectangle.Contains excludes the right and bottom edges.
			if (rect.Contains(s) && !icon.Selected)
				Select(icon);
		}
	}
	/// <summary>
	/// Select and ClearSelection keep each icon's Selected flag in step with desk.iconsSelects.
	/// Select adds without checking for duplicates, so callers test Selected first.
	/// </summary>
	private void Select(Icon3d icon)
	{
		icon.Selected = true;
		desk.iconsSelects.Add(icon);
	}
	private void ClearSelection()
	{
		foreach (Icon3d icon in desk.iconsSelects)
			icon.Selected = false;
		desk.iconsSelects.Clear();
	}
}
