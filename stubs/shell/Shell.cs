// Stand-in for the Windows shell's "open" of a file: Mono hands a file it cannot run to xdg-open,
// which this folder's xdg-open passes here. A .lnk is resolved with the Linkers control stand-in
// (through AxLinkers) and an executable target is started with the link's arguments; any other
// target (a folder, a document) is only reported as opened, on stdout.
using System;
using System.ComponentModel;
using System.Diagnostics;

class Shell
{
	static void Main(string[] args)
	{
		string target = args[0], arguments = "";
		if (target.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
		{
			AxLinkersLib.AxLinkers linkers = new AxLinkersLib.AxLinkers();
			((ISupportInitialize)linkers).BeginInit();
			((ISupportInitialize)linkers).EndInit();
			arguments = linkers.GetLinkArguments(target);
			target = linkers.GetLinkPath(target);
		}
		try
		{
			Process.Start(new ProcessStartInfo(target, arguments) { UseShellExecute = false });
			Console.WriteLine("started " + target);
		}
		catch (Win32Exception)
		{
			Console.WriteLine("opened " + target);
		}
	}
}
