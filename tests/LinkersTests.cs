/*
 * Exercises the shell-link ActiveX wrapper on a Cont form. It makes links to a file and a folder
 * and reads their targets and link string back. It also reads a link file assembled byte by byte
 * and checks each field the wrapper reports, and it shows the wrapper refusing calls when no form
 * hosts it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using Xunit;

/// <summary>The Linkers control through AxLinkers, held by the program's own Cont form.</summary>
public class LinkersTests
{
	[Fact]
	public void LinksMadeToAFileAndAFolderReadBackTheirTargets()
	{
		string dir = Fixture.Temp("links");
		// The non-ASCII characters and the space in the file name check that such paths survive
		// the round trip.
		string file = Path.Combine(dir, "文档 a.txt"), folder = Path.Combine(dir, "folder");
		File.WriteAllText(file, "a");
		Directory.CreateDirectory(folder);
		using (Cont cont = new Cont())
		{
			cont.axLinkers1.CreateLink(file, Path.Combine(dir, "file.lnk"));
			cont.axLinkers1.CreateLink(folder, Path.Combine(dir, "folder.lnk"));
			Assert.Equal(file, cont.axLinkers1.GetLinkPath(Path.Combine(dir, "file.lnk")));
			Assert.Equal(folder, cont.axLinkers1.GetLinkPath(Path.Combine(dir, "folder.lnk")));
			// Keys and values are joined with §; the start-up directory comes back as the target's
			// folder, and run is 1.
			Assert.Equal("target§" + file + "§startupdir§" + dir + "§run§1", cont.axLinkers1.GetLinkString(Path.Combine(dir, "file.lnk")));
			string about = null;
			using (Timer closer = new Timer { Interval = 50 })
			{
				// AboutBox does not return until its window closes, so a 50 ms Windows Forms
				// timer, ticking inside that window's message loop, finds it by title and closes
				// it; about stays null if the box never appeared.
				closer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text == "About Linkers").ToArray()) { about = f.Text; f.Close(); } };
				closer.Start();
				cont.axLinkers1.AboutBox();
			}
			Assert.NotNull(about);
		}
	}

	[Fact]
	public void LinksWrittenOnWindowsReadBack()
	{
		string link = Path.Combine(Fixture.Temp("winlink"), "tool.lnk");
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		// The header fields written from here add up to 76 bytes (0x4C), the size given in this
		// first int: 4 + 16 for the Guid + 4 + 4 + 24 + 4 + 4 + 4 + 12.
		w.Write(0x4C);
		w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
		w.Write(0x1 | 0x2 | 0x20 | 0x40 | 0x80);
		w.Write(0x20);
		w.Write(new byte[24]);
		w.Write(0);
		w.Write(3);
		w.Write(1);
		w.Write(new byte[12]);
		// The value 7 spans the whole id list: one 5-byte item plus the two-byte zero terminator
		// written after it. The value 5 counts the item's own size field and its three bytes,
		// which GetLinkIdList must echo as hex.
		w.Write((short)7);
		w.Write((short)5);
		w.Write(new byte[] { 0x2F, 0x43, 0x3A });
		w.Write((short)0);
		byte[] basePath = Encoding.ASCII.GetBytes(@"C:\Tools\tool.exe" + "\0");
		// Offsets count from the start of this block. The eleven ints and one zero byte take 45
		// bytes (0x1C + 0x11), so the base path starts at lbp = 45. Being 18 bytes with its
		// terminator, it ends at suffix = 63, and the first value, 64, also covers the zero byte
		// written after it.
		int lbp = 0x1C + 0x11, suffix = lbp + basePath.Length;
		foreach (int v in new[] { suffix + 1, 0x1C, 1, 0x1C, lbp, 0, suffix, 0x11, 3, 0, 0x10 })
			w.Write(v);
		w.Write((byte)0);
		w.Write(basePath);
		w.Write((byte)0);
		foreach (string s in new[] { "-x", @"C:\Tools\tool.ico" })
		{
			// Each string is a 16-bit count of characters, not bytes, followed by UTF-16 text.
			w.Write((short)s.Length);
			w.Write(Encoding.Unicode.GetBytes(s));
		}
		w.Write(0);
		File.WriteAllBytes(link, ms.ToArray());
		using (Cont cont = new Cont())
		{
			Assert.Equal(@"C:\Tools\tool.exe", cont.axLinkers1.GetLinkPath(link));
			Assert.Equal("-x", cont.axLinkers1.GetLinkArguments(link));
			Assert.Equal(@"C:\Tools\tool.ico,3", cont.axLinkers1.GetLinkIconPath(link));
			Assert.Contains("2F 43 3A", cont.axLinkers1.GetLinkIdList(link));
		}
	}

	[Fact]
	public void ACallBeforeTheControlIsAttachedThrows()
	{
		AxLinkersLib.AxLinkers linkers = new AxLinkersLib.AxLinkers();
		Exception e = Assert.ThrowsAny<Exception>(() => linkers.GetLinkPath("a.lnk"));
		// A bare AxLinkers is never sited on a form, so its control is not created and the wrapper
		// rejects the call with InvalidActiveXStateException.
		Assert.Equal("InvalidActiveXStateException", e.GetType().Name);
	}
}
