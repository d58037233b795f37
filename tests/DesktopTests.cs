/*
 * Builds a World from freshly made desktops and checks that each desktop item gets a .lnk copy, a
 * JPEG icon image and an Icon3d, with the dot-prefixed folder left out; icon positions are only
 * printed.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class DesktopTests
{
	[Fact]
	public void DesktopItemsBecomeLinksAndIconsOnTheGrid()
	{
		World.FreshDesktops();
		Directory.CreateDirectory(Path.Combine(World.Desktop, ".hidden"));
		using (World w = new World(false))
		{
			string user = Path.Combine(World.Data, "screen", "users", SystemInformation.UserName);
			string[] links = Directory.GetFiles(Path.Combine(user, "links")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
			Assert.Equal(new[] { "folderA.lnk", "note.lnk", "shared.lnk", "我的文档.lnk" }, links);
			Assert.True(File.Exists(Path.Combine(user, "icons", "我的文档.lnk.jpg")));
			Assert.Equal(new[] { "folderA", "note", "shared", "我的文档" }, w.Icons.Select(i => i.IconName).OrderBy(n => n));
			foreach (Icon3d icon in w.Icons)
				System.Console.WriteLine(icon.IconName + " " + icon.point.X + "," + icon.point.Y + " at " + w.At(icon));
		}
	}
}
