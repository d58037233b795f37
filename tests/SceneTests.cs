/*
 * Builds scene plug-ins while the test runs. A C# source whose Matter class logs every call is
 * compiled with CodeDom, wrapped in a .matter container in the Matters folder, and loaded by the
 * window. The test reads that log to see which calls were made, checks that refused and malformed
 * scenes are dropped, and drives world mode through a double click, the scene's own menu, a pick,
 * a key and frames.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

/// <summary>Scene plug-ins in desktop3d\Matters, and the world mode that hands them the camera.</summary>
public class SceneTests
{
	/// <summary>
	/// ACCEPT is replaced before compiling, so CreateSample's return decides whether the window
	/// keeps the scene. Each call is logged to the file path CreateSample receives plus .log, which
	/// Calls reads back. CameraMessages logs only message 0x100.
	/// </summary>
	const string Plugin = @"
namespace Matters {
public class Matter {
	string log;
	void Log(string s) { if (log != null) System.IO.File.AppendAllText(log, s + ""\n""); }
	public bool CreateSample(Microsoft.DirectX.Direct3D.Device d, Microsoft.DirectX.DirectSound.Device a, Microsoft.DirectX.Direct3D.PresentParameters p, string file, string key) { log = file + "".log""; Log(""CreateSample""); return ACCEPT; }
	public Microsoft.DirectX.Direct3D.Mesh RestoreDeviceObject() { Log(""RestoreDeviceObject""); return null; }
	public void FrameMoves(float t, float e, float x, float y) { Log(""FrameMoves""); }
	public void Render() { Log(""Render""); }
	public void setView() { Log(""setView""); }
	public Microsoft.DirectX.Vector3 GetPov(int i, Microsoft.DirectX.Vector3 to, bool can) { return new Microsoft.DirectX.Vector3(1, 2, 3); }
	public void setProperType(string t) { Log(""menu "" + t); }
	public string[] getProperType() { return new string[] { ""light"", ""dark"" }; }
	public void CameraMessages(int h, int m, int w, int l, int x, int y) { if (m == 0x100) Log(""key "" + w); }
	public void CamerMove(float e, float x, float y) { Log(""CamerMove""); }
	public string[] Pick(System.Windows.Forms.MouseButtons b, int x0, int y0, int x, int y) { Log(""Pick""); return new string[] { ""thing"" }; }
	public void showBorder(bool s) { Log(""border "" + s); }
}}";

	static void Scene(string name, bool accept)
	{
		CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Windows.Forms.dll", Path.Combine(Fixture.Out, "Microsoft.DirectX.dll") });
		options.OutputAssembly = Path.Combine(Fixture.Temp("plugin-" + name), "Matter.dll");
		CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options, Plugin.Replace("ACCEPT", accept ? "true" : "false"));
		// Compile errors fail the test here rather than later as a missing scene.
		Assert.Empty(built.Errors);
		byte[] data = File.ReadAllBytes(options.OutputAssembly);
		// The container is a fixed header followed by the assembly's length and bytes;
		// BinaryWriter writes the string length-prefixed.
		using (BinaryWriter w = new BinaryWriter(File.Create(Path.Combine(World.Data, "Matters", name + ".matter"))))
		{
			w.Write("matter");
			w.Write(1);
			w.Write((char)30721);
			w.Write(data.Length);
			w.Write(data);
		}
	}

	static string[] Calls(string name)
	{
		string log = Path.Combine(World.Data, "Matters", name + ".matter.log");
		// A scene that was never created has no log, which gives an empty list rather than an
		// exception.
		return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
	}

	[Fact]
	public void ScenesLoadRunAndAnswerTheWorldMenuPicksAndKeys()
	{
		string matters = Path.Combine(World.Data, "Matters");
		string refused = null;
		// The timer closes the message box shown for a scene that does not fit, and refused
		// records that it appeared.
		Timer closer = new Timer { Interval = 50 };
		closer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Text.Contains("场景格式不符")).ToArray()) { refused = f.Text; f.Close(); } };
		try
		{
			Scene("good", true);
			Scene("refused", false);
			File.WriteAllText(Path.Combine(matters, "bad.matter"), "not a scene");
			closer.Start();
			using (World w = new World())
			{
				// Only the accepting plug-in becomes a robot; the refused one and the text file
				// are both dropped.
				Assert.Equal(new[] { "good" }, w.root.robots.Cast<Melvomex.MatterWorld.Windows.Robot>().Select(r => r.RobotName));
				Assert.NotNull(refused);
				// The exact sequence matches one construction with one frame: creation, device
				// objects, then one frame move, view and render.
				Assert.Equal(new[] { "CreateSample", "RestoreDeviceObject", "FrameMoves", "setView", "Render" }, Calls("good"));

				Point empty = new Point(700, 500);
				// A double click on empty space leaves screen mode for the scene world, and the
				// one at the end brings it back.
				w.DoubleClick(empty);
				Assert.False(w.desk.screenActive);
				// This menu lists the plug-in's own getProperType entries, so the second row calls
				// setProperType("dark").
				w.Menu(new Point(300, 400), "dark", new[] { "light", "dark" });
				w.Click(MouseButtons.Left, new Point(100, 100));
				w.Key(Keys.W, true);
				// 0x100 and 0x101 are the Windows key-down and key-up messages; passed to WndProc
				// they reach CameraMessages.
				w.Message(0x100, (int)Keys.W);
				w.Frame();
				w.Frame();
				w.Message(0x101, (int)Keys.W);
				w.Key(Keys.W, false);
				// X and Y must equal the (1, 2, 3) the plug-in's GetPov returns, while Z only has
				// to exceed 3 after the two frames with W held.
				Microsoft.DirectX.Vector3 eye = w.camera.GetEyePt();
				Assert.Equal(1, eye.X, 3);
				Assert.Equal(2, eye.Y, 3);
				Assert.True(eye.Z > 3);
				string[] calls = Calls("good");
				Assert.Contains("menu dark", calls);
				Assert.Contains("Pick", calls);
				Assert.Contains("border True", calls);
				Assert.Contains("key " + (int)Keys.W, calls);
				Assert.Contains("CamerMove", calls);
				w.DoubleClick(empty);
				Assert.True(w.desk.screenActive);
			}
		}
		finally
		{
			closer.Dispose();
			// Every file in Matters is removed, logs included, so later windows load no scenes.
			foreach (string file in Directory.GetFiles(matters))
				File.Delete(file);
		}
	}
}
