/*
 * Checks each entry of the icon and desktop context menus from end to end. World opens a menu with
 * a right click and picks a row with a left click. The test then inspects the clipboard, the
 * desktop folders, the per-user links and icon pictures under the data folder, the properties
 * dialog fed by registry types, and the icon layout.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// The tests take this point to be free of icons, so a right click there opens the desktop menu
	/// rather than an icon's.
	/// </summary>
	static readonly Point Empty = new Point(300, 200);

	static string User(string folder, string name)
	{
		// Per-user copies live under Data/screen/users/<user name>/<folder>, where links holds a
		// .lnk and icons a .lnk.jpg per desktop item.
		return Path.Combine(World.Data, "screen", "users", SystemInformation.UserName, folder, name);
	}

	[Fact]
	public void CopyPutsTheSelectedLinksOnTheClipboard()
	{
		using (World w = new World())
		{
			w.IconMenuPick("note", "复制");
			// Copy stores an array of link paths under the Serializable format; Single requires
			// exactly one, since only the picked icon was selected.
			string[] files = (string[])Clipboard.GetDataObject().GetData(DataFormats.Serializable);
			Assert.Equal("note.lnk", Path.GetFileName(files.Single()));
		}
	}

	[Fact]
	public void EachEntryIsDrawnInTheRowThatPicksIt()
	{
		using (World w = new World())
		{
			Point p = w.At(w.Icon("note"));
			w.Click(MouseButtons.Left, p);
			w.Click(MouseButtons.Right, p);
			ContexMenus menu = w.OpenMenu;
			// fontbitmap is private, so it is read by reflection; the loops below assume it is 256
			// by 256.
			Bitmap text = (Bitmap)typeof(ContexMenus).GetField("fontbitmap", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu);
			// the bitmap is stretched over the menu's rows, so row i covers its i-th share
			for (int i = 0; i < menu.len; i++)
			{
				int ink = 0;
				// Integer bounds make the rows tile without gaps: with 5 entries, row 1 covers y
				// 51 to 101 (256·1/5 = 51, 256·2/5 = 102 exclusive).
				for (int y = 256 * i / menu.len; y < 256 * (i + 1) / menu.len; y++)
					for (int x = 0; x < 256; x++)
						if (text.GetPixel(x, y).A > 0) ink++;
				Assert.True(ink > 0, "row " + i);
			}
		}
	}

	[Fact]
	public void DeleteRemovesIconLinkPictureAndDesktopItem()
	{
		using (World w = new World())
		{
			// Deleting removes the icon and clears the selection, and also deletes the real
			// desktop file with its link and picture in the user's mirror.
			w.IconMenuPick("note", "删除");
			Assert.DoesNotContain("note", w.Icons.Select(i => i.IconName));
			Assert.Empty(w.Selected);
			Assert.False(File.Exists(Path.Combine(World.Desktop, "note.txt")));
			Assert.False(File.Exists(User("links", "note.lnk")));
			Assert.False(File.Exists(User("icons", "note.lnk.jpg")));
		}
	}

	[Fact]
	public void PropertiesShowTheFileAndTheFolderAndOkAppliesTheAttribute()
	{
		// The type shown comes from the classes root: .txt maps to txtfile, whose default value is
		// displayed.
		Registry.ClassesRoot.CreateSubKey(".txt").SetValue("", "txtfile");
		Registry.ClassesRoot.CreateSubKey("txtfile").SetValue("", "text/plain");
		using (World w = new World())
		{
			w.IconMenuPick("note", "属性");
			FileProper file = Application.OpenForms.OfType<FileProper>().Single();
			Assert.Equal("text/plain", file.textBox2.Text);
			// note.txt holds "note", which is 4 bytes, so the size text starts with "4 ".
			Assert.StartsWith("4 ", file.textBox4.Text);
			file.Close();
			w.IconMenuPick("folderA", "属性");
			FileProper per = Application.OpenForms.OfType<FileProper>().Single();
			Assert.Equal("folderA", per.textBox1.Text);
			Assert.Equal("文件夹", per.textBox2.Text);
			// checkBox1 carries the read-only attribute; button1 applies it to the folder and
			// disposes the dialog.
			per.checkBox1.Checked = true;
			per.button1.PerformClick();
			string folder = Path.Combine(World.Desktop, "folderA");
			Assert.True((File.GetAttributes(folder) & FileAttributes.ReadOnly) != 0);
			Assert.True(per.IsDisposed);
			// Reopening reads the attribute back from the folder, so the box comes up ticked.
			w.IconMenuPick("folderA", "属性");
			per = Application.OpenForms.OfType<FileProper>().Single();
			Assert.True(per.checkBox1.Checked);
			per.Close();
			File.SetAttributes(folder, FileAttributes.Normal);
		}
	}

	[Fact]
	public void ChangeIconWritesThePickedPictureAsTheIconsJpg()
	{
		using (World w = new World())
		{
			w.IconMenuPick("note", "更改图标");
			IconNewSet set = Application.OpenForms.OfType<IconNewSet>().Single();
			Bitmap red = new Bitmap(16, 16);
			using (Graphics g = Graphics.FromImage(red))
				g.Clear(Color.Red);
			// The picture is set directly instead of through a file dialog; button1 saves it over
			// the icon's jpg.
			set.pictureBox1.Image = red;
			set.button1.PerformClick();
			using (Bitmap saved = new Bitmap(User("icons", "note.lnk.jpg")))
				Assert.True(saved.GetPixel(8, 8).R > 200);
		}
	}

	[Fact]
	public void PasteCopiesFilesAndFoldersToTheDesktopWithNewNamesWhenTaken()
	{
		// The source holds a folder and a file named like those FreshDesktops puts on the desktop,
		// so the paste has to choose new names.
		string src = Fixture.Temp("source");
		Directory.CreateDirectory(Path.Combine(src, "folderA", "sub"));
		File.WriteAllText(Path.Combine(src, "folderA", "sub", "inner.txt"), "inner");
		File.WriteAllText(Path.Combine(src, "note.txt"), "other note");
		using (World w = new World())
		{
			DataObject data = new DataObject();
			data.SetData(DataFormats.FileDrop, new[] { Path.Combine(src, "folderA"), Path.Combine(src, "note.txt") });
			Clipboard.SetDataObject(data);
			w.Menu(Empty, "粘贴", World.DeskMenu);
			// A taken name gets a Copy_ prefix, and the folder is copied with its subfolders while
			// the desktop's own folderA stays empty.
			Assert.Equal("inner", File.ReadAllText(Path.Combine(World.Desktop, "Copy_folderA", "sub", "inner.txt")));
			Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(World.Desktop, "folderA")));
			Assert.Equal("other note", File.ReadAllText(Path.Combine(World.Desktop, "Copy_note.txt")));
			// Each pasted item also gets a link in the user's mirror under its new name.
			Assert.True(File.Exists(User("links", "Copy_folderA.lnk")));
			Assert.True(File.Exists(User("links", "Copy_note.lnk")));
		}
	}

	[Fact]
	public void PasteWithAnEmptyClipboardLeavesTheDesktopAndTheWindow()
	{
		using (World w = new World())
		{
			// With nothing to paste, the window must stay open and the desktop listing must be
			// unchanged, in the same order.
			Clipboard.Clear();
			string[] before = Directory.GetFileSystemEntries(World.Desktop);
			w.Menu(Empty, "粘贴", World.DeskMenu);
			Assert.True(w.Created);
			Assert.Equal(before, Directory.GetFileSystemEntries(World.Desktop));
		}
	}

	[Fact]
	public void NewFolderIsMadeOnTheDesktopWithItsLink()
	{
		using (World w = new World())
		{
			// Folder names are numbered from 0, and the second pick takes the next number.
			w.Menu(Empty, "新建文件夹", World.DeskMenu);
			w.Menu(Empty, "新建文件夹", World.DeskMenu);
			Assert.True(Directory.Exists(Path.Combine(World.Desktop, "新文件夹0")));
			Assert.True(Directory.Exists(Path.Combine(World.Desktop, "新文件夹1")));
			Assert.True(File.Exists(User("links", "新文件夹1.lnk")));
		}
	}

	[Fact]
	public void ArrangePutsIconsBackOnTheGrid()
	{
		using (World w = new World())
		{
			Icon3d note = w.Icon("note");
			Point p = w.At(note);
			// The drag first moves note off the grid, so arranging has something to put back.
			w.Drag(MouseButtons.Left, p, new Point(p.X + 200, p.Y + 100));
			w.Menu(Empty, "排列图标", World.DeskMenu);
			// The fresh desktops give four icons. Mapping each position to its cell and sorting
			// must give 0 to 3, so every cell holds exactly one icon and none lies off the grid,
			// where Grid returns -1.
			Assert.Equal(Enumerable.Range(0, 4).Select(i => i), w.Icons.Select(i => i.point).Select(v => Grid(v)).OrderBy(i => i));
		}
	}

	static int Grid(Microsoft.DirectX.Vector3 v)
	{
		int[][] cells = { new[] { -60, 40 }, new[] { -40, 40 }, new[] { -40, 20 }, new[] { -60, 20 } };
		// Each cell yields its index when both coordinates match exactly and -1 otherwise; Max
		// picks the match, or -1 if the point is on no cell.
		return cells.Select((c, i) => c[0] == v.X && c[1] == v.Y ? i : -1).Max();
	}

	[Fact]
	public void RefreshRebuildsTheIconsFromTheDesktops()
	{
		using (World w = new World())
		{
			// The file is added behind the window's back and pageZ is pushed far out, so the
			// refresh must rescan the desktops (five icons, including "later") and reset the zoom
			// to 160.
			File.WriteAllText(Path.Combine(World.Desktop, "later.txt"), "later");
			w.desk.pageZ = 500;
			w.Menu(Empty, "刷新", World.DeskMenu);
			Assert.Equal(5, w.Icons.Length);
			Assert.Contains("later", w.Icons.Select(i => i.IconName));
			Assert.Equal(160, w.desk.pageZ);
		}
	}

	[Fact]
	public void RestartClosesTheWindowForMainToStartAgain()
	{
		using (World w = new World())
		{
			// Restart sets the flag on Main and closes the window, leaving Created false.
			w.Menu(Empty, "重新启动", World.DeskMenu);
			Assert.True(w.Main.reStart);
			Assert.False(w.Created);
		}
	}
}
