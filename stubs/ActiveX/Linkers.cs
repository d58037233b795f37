// Stand-in for the Linkers ActiveX control (CLSID 3095DB6D-961E-488C-B592-21F32228D055), which
// creates and reads Windows shortcuts. There is no COM under Mono, so the AxHost stand-in hosts
// this managed class instead. It writes and reads Shell Link (.lnk) files in the MS-SHLLINK binary
// layout: ShellLinkHeader, LinkTargetIDList, LinkInfo, StringData (ExtraData is not read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace AxLinkersLib
{
    [Guid("3095DB6D-961E-488C-B592-21F32228D055")]
    internal sealed class LinkersControl : LinkersLib._DLinkers
    {
        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        // LinkFlags
        private const int HasLinkTargetIDList = 0x1, HasLinkInfo = 0x2, HasWorkingDir = 0x10, IsUnicode = 0x80;

        private sealed class Link
        {
            public string Target = "", WorkingDir = "", Arguments = "", Icon = "";
            public int IconIndex, ShowCommand;
            public List<byte[]> Ids = new List<byte[]>();
        }

        public void CreateLink(string strPathObj, string strPathLink)
        {
            bool isDir = Directory.Exists(strPathObj);
            FileSystemInfo fsi = isDir ? (FileSystemInfo)new DirectoryInfo(strPathObj) : new FileInfo(strPathObj);
            int i = strPathObj.LastIndexOfAny(new[] { '\\', '/' });
            string dir = isDir || i < 0 ? null : strPathObj.Substring(0, i == 0 || strPathObj[i - 1] == ':' ? i + 1 : i);

            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // ShellLinkHeader
            w.Write(0x4C);
            w.Write(LinkClsid.ToByteArray());
            w.Write(HasLinkInfo | IsUnicode | (dir != null ? HasWorkingDir : 0));
            w.Write(isDir ? 0x10 : 0x20); // FILE_ATTRIBUTE_DIRECTORY / FILE_ATTRIBUTE_ARCHIVE
            w.Write(fsi.Exists ? fsi.CreationTimeUtc.ToFileTimeUtc() : 0L);
            w.Write(fsi.Exists ? fsi.LastAccessTimeUtc.ToFileTimeUtc() : 0L);
            w.Write(fsi.Exists ? fsi.LastWriteTimeUtc.ToFileTimeUtc() : 0L);
            w.Write(fsi.Exists && !isDir ? (int)((FileInfo)fsi).Length : 0);
            w.Write(0); // IconIndex
            w.Write(1); // ShowCommand SW_SHOWNORMAL
            w.Write(new byte[12]); // HotKey, Reserved1-3

            // LinkInfo: header with the unicode offsets, VolumeID (fixed drive, no label),
            // LocalBasePath, empty CommonPathSuffix, then both again in unicode.
            byte[] ansi = Encoding.Default.GetBytes(strPathObj + "\0"), uni = Encoding.Unicode.GetBytes(strPathObj + "\0");
            int vol = 0x24, lbp = vol + 0x11, suf = lbp + ansi.Length, lbpU = suf + 1, sufU = lbpU + uni.Length;
            foreach (int v in new[] { sufU + 2, 0x24, 1, vol, lbp, 0, suf, lbpU, sufU, 0x11, 3, 0, 0x10 }) w.Write(v);
            w.Write((byte)0);
            w.Write(ansi);
            w.Write((byte)0);
            w.Write(uni);
            w.Write((short)0);

            // StringData: WORKING_DIR
            if (dir != null)
            {
                w.Write((short)dir.Length);
                w.Write(Encoding.Unicode.GetBytes(dir));
            }
            w.Write(0); // ExtraData TerminalBlock
            File.WriteAllBytes(strPathLink, ms.ToArray());
        }

        public string GetLinkPath(string linkFile) { return Read(linkFile).Target; }

        public string GetLinkIconPath(string linkFile)
        {
            Link l = Read(linkFile);
            return l.Icon == "" ? "" : l.Icon + "," + l.IconIndex;
        }

        public string GetLinkArguments(string linkFile) { return Read(linkFile).Arguments; }

        public string GetLinkString(string linkFile)
        {
            Link l = Read(linkFile);
            return "target\u00A7" + l.Target + "\u00A7startupdir\u00A7" + l.WorkingDir + "\u00A7run\u00A7" + l.ShowCommand;
        }

        // One line per ItemID of the LinkTargetIDList: its ItemIDSize and its data bytes in hex.
        public string GetLinkIdList(string linkFile)
        {
            var lines = new List<string>();
            foreach (byte[] id in Read(linkFile).Ids)
                lines.Add((id.Length + 2) + " " + BitConverter.ToString(id).Replace('-', ' '));
            return string.Join("\r\n", lines);
        }

        public void AboutBox()
        {
            MessageBox.Show("Linkers control stand-in: creates and reads Windows shortcut (.lnk) files in managed code, " +
                "since ActiveX controls cannot be hosted here.", "About Linkers");
        }

        private static Link Read(string linkFile)
        {
            byte[] b = File.ReadAllBytes(linkFile);
            if (b.Length < 0x4C || I32(b, 0) != 0x4C) throw new InvalidDataException(linkFile + " is not a shell link.");
            var l = new Link();
            int flags = I32(b, 20), p = 0x4C;
            l.IconIndex = I32(b, 56);
            l.ShowCommand = I32(b, 60);

            if ((flags & HasLinkTargetIDList) != 0)
            {
                int end = p + 2 + U16(b, p);
                for (p += 2; U16(b, p) != 0; p += U16(b, p))
                {
                    var id = new byte[U16(b, p) - 2];
                    Array.Copy(b, p + 2, id, 0, id.Length);
                    l.Ids.Add(id);
                }
                p = end;
            }

            if ((flags & HasLinkInfo) != 0)
            {
                int headerSize = I32(b, p + 4), infoFlags = I32(b, p + 8);
                bool hasUnicode = headerSize >= 0x24;
                string basePath = "", suffix = hasUnicode && I32(b, p + 32) != 0
                    ? UStr(b, p + I32(b, p + 32)) : AStr(b, p + I32(b, p + 24));
                if ((infoFlags & 1) != 0)
                    basePath = hasUnicode && I32(b, p + 28) != 0 ? UStr(b, p + I32(b, p + 28)) : AStr(b, p + I32(b, p + 16));
                else if ((infoFlags & 2) != 0) // CommonNetworkRelativeLink: NetName + "\" + suffix
                {
                    int n = p + I32(b, p + 20);
                    basePath = AStr(b, n + I32(b, n + 8)) + (suffix == "" ? "" : "\\");
                }
                l.Target = basePath + suffix;
                p += I32(b, p);
            }

            // StringData: NAME, RELATIVE_PATH, WORKING_DIR, COMMAND_LINE_ARGUMENTS, ICON_LOCATION
            Encoding enc = (flags & IsUnicode) != 0 ? Encoding.Unicode : Encoding.Default;
            var s = new string[5];
            for (int i = 0; i < 5; i++)
            {
                s[i] = "";
                if ((flags & (4 << i)) == 0) continue;
                int len = U16(b, p) * ((flags & IsUnicode) != 0 ? 2 : 1);
                s[i] = enc.GetString(b, p + 2, len);
                p += 2 + len;
            }
            if (l.Target == "" && s[1] != "")
                l.Target = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(linkFile)),
                    s[1].Replace('\\', Path.DirectorySeparatorChar)));
            l.WorkingDir = s[2];
            l.Arguments = s[3];
            l.Icon = s[4];
            return l;
        }

        private static int I32(byte[] b, int p) { return BitConverter.ToInt32(b, p); }
        private static int U16(byte[] b, int p) { return BitConverter.ToUInt16(b, p); }

        private static string AStr(byte[] b, int p)
        {
            int e = Array.IndexOf(b, (byte)0, p);
            return Encoding.Default.GetString(b, p, e - p);
        }

        private static string UStr(byte[] b, int p)
        {
            int e = p;
            while (b[e] != 0 || b[e + 1] != 0) e += 2;
            return Encoding.Unicode.GetString(b, p, e - p);
        }
    }
}
