// Stand-in for shutDown.exe, the helper that powers off, logs off or restarts the computer.
// It does none of that: it records the request it got ("power", "restart", or log-off when
// started with no word) in a line on stdout and in shutDown.log beside it.
using System;
using System.IO;

class ShutDown
{
	static void Main(string[] args)
	{
		string request = args.Length > 0 ? args[0] : "logoff";
		string line = DateTime.Now.ToString("s") + " " + request;
		Console.WriteLine(line);
		// The caller names this exe with backslashes: its folder is the one before the last of them.
		string dir = Path.GetDirectoryName(typeof(ShutDown).Assembly.Location.Replace('\\', '/'));
		File.AppendAllText(Path.Combine(dir, "shutDown.log"), line + "\n");
	}
}
