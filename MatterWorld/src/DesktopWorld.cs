/*
 * Provides a windowed Direct3D form with a DirectSound device and a frame loop that subclasses
 * fill through four virtual hooks. CreateGraphicsSample must return true before Run is called,
 * because Run uses the device on every frame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
/// <summary>
/// Direct3D 窗口：在自身上创建设备和声音设备，并运行帧循环
/// </summary>
public class DesktopWorld : Form
{
	protected Device device;
	protected Microsoft.DirectX.DirectSound.Device soundDevice;
	protected PresentParameters presentParams = new PresentParameters();
	protected float appTime;
	protected float elapsedTime;

	public DesktopWorld()
	{
		this.ClientSize = new Size(800, 600);
		this.Text = "Desktop";
	}
	/// <summary>
	/// 创建窗口模式的设备，失败时返回false
	/// </summary>
	public bool CreateGraphicsSample()
	{
		try
		{
			presentParams.Windowed = true;
			presentParams.SwapEffect = SwapEffect.Discard;
			presentParams.EnableAutoDepthStencil = true;
			presentParams.AutoDepthStencilFormat = DepthFormat.D16;
			// Back buffer width and height stay 0, so Direct3D sizes the back buffer from the
			// window's client area, which is 800 by 600 here.
			device = new Device(0, DeviceType.Hardware, this, CreateFlags.SoftwareVertexProcessing, presentParams);
			soundDevice = new Microsoft.DirectX.DirectSound.Device();
			soundDevice.SetCooperativeLevel(this, Microsoft.DirectX.DirectSound.CooperativeLevel.Normal);
			// The hooks run inside the try, so a DirectXException thrown by a subclass hook also
			// makes this method return false, while other exception types pass out.
			InitializeDeviceObjects();
			RestoreDeviceObjects();
		}
		catch (DirectXException)
		{
			return false;
		}
		return true;
	}
	protected virtual void InitializeDeviceObjects() { }
	protected virtual void RestoreDeviceObjects() { }
	protected virtual void FrameMove() { }
	protected virtual void Render() { }
	/// <summary>
	/// 显示窗口，窗口存在时循环：计时，更新，渲染，呈现，处理消息
	/// </summary>
	public void Run()
	{
		this.Show();
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		while (this.Created)
		{
			float now = (float)watch.Elapsed.TotalSeconds;
			// appTime starts at 0, so the first elapsedTime is the time since the stopwatch
			// started; after that it is the time between frames.
			elapsedTime = now - appTime;
			appTime = now;
			FrameMove();
			device.BeginScene();
			Render();
			device.EndScene();
			device.Present();
			Application.DoEvents();
		}
	}
}
