/*
 * Drives CFirstPersonCamera with raw window messages and FrameMove steps, then checks the eye
 * point, the look direction and the point FrameMove returns, and checks LocalMove and LocalView
 * with chosen facings and positions.
 */
using System;
using Microsoft.DirectX;
using Xunit;

/// <summary>CFirstPersonCamera as plug-ins call it, fed window messages as GraphicsClass feeds them.</summary>
public class CameraTests
{
	/// <summary>
	/// The cursor is packed into lParam the Win32 way, with y in the high 16 bits and x in the low
	/// 16, so both must fit in 16 bits.
	/// </summary>
	static void Send(CFirstPersonCamera camera, int msg, int wParam, int x, int y)
	{
		camera.HandleMessages(IntPtr.Zero, msg, (IntPtr)wParam, (IntPtr)((y << 16) | x));
	}

	[Fact]
	public void KeysMoveTheEyeAndTheRightDragTurnsItWithPitchKeptStraightDownAtMost()
	{
		CFirstPersonCamera camera = new CFirstPersonCamera();
		Send(camera, 0x100, (int)System.Windows.Forms.Keys.W, 0, 0);
		camera.FrameMove(0.1f);
		Assert.Equal(5f, camera.GetEyePt().Z, 3);
		Send(camera, 0x101, (int)System.Windows.Forms.Keys.W, 0, 0);
		// 0x204 and 0x205 are WM_RBUTTONDOWN and WM_RBUTTONUP, and 0x200 is WM_MOUSEMOVE; the drop
		// from y 10 to 5000 is far more than a quarter turn, so the expected -1 ahead shows pitch
		// stopping at straight down.
		Send(camera, 0x204, 0, 10, 10);
		Send(camera, 0x200, 0, 10, 5000);
		POINT p = camera.FrameMove(0.1f);
		Assert.Equal(5000, p.y);
		Assert.Equal(-1f, camera.GetWorldAhead().Y, 3);
		Assert.Equal(5f, camera.GetEyePt().Z, 3);
		Send(camera, 0x205, 0, 10, 5000);
		Assert.Equal(-100, camera.FrameMove(0.1f).x);
	}

	[Fact]
	public void LocalMoveTurnsTowardTheCameraAndStepsOnlyWithin30Degrees()
	{
		CFirstPersonCamera camera = new CFirstPersonCamera();
		Vector3 vo = new Vector3(0, 0, 0);
		float facing = 0;
		camera.LocalMove(ref vo, ref facing, 2, 0.2f, 0.1f);
		Assert.Equal(0.2f, facing, 4);
		Assert.Equal(new Vector3(0, 0, 0), vo);
		facing = (float)Math.PI / 2 - 0.3f;
		camera.LocalMove(ref vo, ref facing, 2, 0.2f, 0.1f);
		Assert.Equal((float)Math.PI / 2, facing, 4);
		Assert.Equal(0f, vo.X, 4);
		Assert.Equal(2f, vo.Z, 4);
	}

	[Fact]
	public void LocalViewPutsTheEyeFourUnitsBehindThePoint()
	{
		CFirstPersonCamera camera = new CFirstPersonCamera();
		camera.LocalView(new Vector3(1, 2, 10), 0.1f);
		Vector3 eye = camera.GetEyePt();
		Assert.Equal(1f, eye.X, 3);
		Assert.Equal(2f, eye.Y, 3);
		Assert.Equal(6f, eye.Z, 3);
	}
}
