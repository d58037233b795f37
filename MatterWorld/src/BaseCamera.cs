/*
 * Turns raw window messages into camera input. Key messages are mapped to movement slots in
 * m_aKeys, and mouse messages update the button flags and the cursor position. Subclasses call
 * UpdateVelocity and UpdateMouseDelta each frame to turn that state into a movement vector scaled
 * by m_fMoveScaler and a rotation velocity scaled by m_fRotationScaler. SetViewParams stores the
 * default eye and look-at that Reset returns to, and derives the yaw and pitch from them.
 * ConstrainToBoundary clamps a position into the min/max box.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
/// <summary>
/// 相机的按键
/// </summary>
public enum CameraKeys
{
	StrafeLeft,
	StrafeRight,
	MoveForward,
	MoveBackward,
	MoveUp,
	MoveDown,
	Reset,
	ControlDown,
	/// <summary>
	/// MaxKeys is the count of real keys and sizes m_aKeys. Unknown lies outside that range, and
	/// HandleMessages checks for it before indexing.
	/// </summary>
	MaxKeys,
	Unknown = 0xFF
}
/// <summary>
/// 相机基类：从窗口消息得到按键和鼠标状态，算出移动和旋转速度
/// </summary>
public class CBaseCamera
{
	protected bool[] m_aKeys = new bool[(int)CameraKeys.MaxKeys];
	protected Matrix m_mView;
	protected Vector3 m_vDefaultEye, m_vDefaultLookAt;
	protected Vector3 m_vEye, m_vLookAt;
	protected float m_fCameraYawAngle, m_fCameraPitchAngle;
	protected Vector3 m_vVelocity;
	protected Vector2 m_vRotVelocity;
	protected float m_fMoveScaler = 5.0f;
	protected float m_fRotationScaler = 0.01f;
	protected bool m_bMouseLButtonDown, m_bMouseMButtonDown, m_bMouseRButtonDown;
	protected bool m_bInvertPitch;
	protected bool m_bEnableYAxisMovement = true;
	protected bool m_bClipToBoundary;
	/// <summary>
	/// This is the box used by ConstrainToBoundary, by default -1 to 1 on every axis.
	/// </summary>
	protected Vector3 m_vMinBoundary = new Vector3(-1, -1, -1), m_vMaxBoundary = new Vector3(1, 1, 1);
	private POINT m_ptMousePosition, m_ptLastMousePosition;

	public CBaseCamera()
	{
		// The default camera sits at the origin looking along +Z. There dir is (0,0,1), so yaw is
		// atan2(0,1) = 0 and pitch is also 0.
		SetViewParams(new Vector3(0, 0, 0), new Vector3(0, 0, 1));
	}
	/// <summary>
	/// 设置眼睛和观察点，并由此得到偏航角和俯仰角
	/// </summary>
	public void SetViewParams(Vector3 eye, Vector3 lookAt)
	{
		m_vDefaultEye = m_vEye = eye;
		m_vDefaultLookAt = m_vLookAt = lookAt;
		m_mView = Matrix.LookAtLH(eye, lookAt, new Vector3(0, 1, 0));
		Vector3 dir = Vector3.Subtract(lookAt, eye);
		// Yaw is measured from +Z toward +X. Looking along +X gives atan2(1,0), a quarter turn.
		m_fCameraYawAngle = (float)Math.Atan2(dir.X, dir.Z);
		// Pitch is negated, so looking upward gives a negative angle. For dir (0,1,1) it is
		// -atan2(1,1), minus an eighth of a turn.
		m_fCameraPitchAngle = -(float)Math.Atan2(dir.Y, Math.Sqrt(dir.X * dir.X + dir.Z * dir.Z));
	}
	public Matrix GetViewMatrix()
	{
		return m_mView;
	}
	public void Reset()
	{
		// SetViewParams also overwrites the defaults, so Reset returns to the last eye and look-at
		// passed to SetViewParams, not to the first ones.
		SetViewParams(m_vDefaultEye, m_vDefaultLookAt);
	}
	protected static bool IsKeyDown(bool key)
	{
		return key;
	}
	/// <summary>
	/// 处理窗口消息：按键（WASD、方向键、PageUp/PageDown、Home复位）和鼠标按键、位置
	/// </summary>
	public void HandleMessages(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
	{
		// The low 16 bits of lParam give x and the high bits give y. Each is cast to short, so
		// positions left of or above the window come out negative.
		int lp = (int)lParam.ToInt64();
		POINT pos = new POINT((short)(lp & 0xFFFF), (short)(lp >> 16));
		switch (msg)
		{
			case 0x100:	//WM_KEYDOWN
			case 0x101:	//WM_KEYUP
				CameraKeys key = MapKey((Keys)(int)wParam.ToInt64());
				// Key down stores true and key up stores false, so a movement slot stays active
				// until its release message arrives.
				if (key != CameraKeys.Unknown)
					m_aKeys[(int)key] = msg == 0x100;
				return;
			case 0x200:	//WM_MOUSEMOVE
				m_ptMousePosition = pos;
				return;
			// Button-press codes set their flag and break out of the switch, which re-anchors the
			// mouse below. Release codes clear the flag and return without touching positions.
			case 0x201: case 0x203: m_bMouseLButtonDown = true; break;
			case 0x204: case 0x206: m_bMouseRButtonDown = true; break;
			case 0x207: case 0x209: m_bMouseMButtonDown = true; break;
			case 0x202: m_bMouseLButtonDown = false; return;
			case 0x205: m_bMouseRButtonDown = false; return;
			case 0x208: m_bMouseMButtonDown = false; return;
			default: return;
		}
		//按下鼠标时从当前位置开始计算移动量
		m_ptMousePosition = m_ptLastMousePosition = pos;
	}
	private static CameraKeys MapKey(Keys key)
	{
		switch (key)
		{
			// Arrow keys and WASD share slots, and Prior/Next pair with E/Q, so either key of a
			// pair drives the same movement.
			case Keys.ControlKey: return CameraKeys.ControlDown;
			case Keys.Left: case Keys.A: return CameraKeys.StrafeLeft;
			case Keys.Right: case Keys.D: return CameraKeys.StrafeRight;
			case Keys.Up: case Keys.W: return CameraKeys.MoveForward;
			case Keys.Down: case Keys.S: return CameraKeys.MoveBackward;
			case Keys.Prior: case Keys.E: return CameraKeys.MoveUp;
			case Keys.Next: case Keys.Q: return CameraKeys.MoveDown;
			case Keys.Home: return CameraKeys.Reset;
		}
		return CameraKeys.Unknown;
	}
	/// <summary>
	/// 记下鼠标移动量作为旋转速度，返回鼠标当前位置
	/// </summary>
	protected POINT UpdateMouseDelta(float fElapsedTime)
	{
		POINT current = m_ptMousePosition;
		// Rotation velocity is the pixel change since the previous call times m_fRotationScaler. A
		// 50-pixel move to the right gives X = 50 × 0.01 = 0.5. The last position is then
		// advanced, so each move is counted once.
		m_vRotVelocity = new Vector2((current.x - m_ptLastMousePosition.x) * m_fRotationScaler, (current.y - m_ptLastMousePosition.y) * m_fRotationScaler);
		m_ptLastMousePosition = current;
		return current;
	}
	/// <summary>
	/// 由按下的键得到移动速度（相机自己的坐标系）
	/// </summary>
	protected void UpdateVelocity(float fElapsedTime)
	{
		// Opposite keys cancel: forward and backward held together leave Z at 0. Each axis is -1,
		// 0 or 1 before scaling, so forward plus strafe gives (5,0,5), about 7.07 long, against 5
		// for a single key.
		Vector3 dir = new Vector3(0, 0, 0);
		if (m_aKeys[(int)CameraKeys.MoveForward]) dir.Z += 1;
		if (m_aKeys[(int)CameraKeys.MoveBackward]) dir.Z -= 1;
		if (m_aKeys[(int)CameraKeys.StrafeRight]) dir.X += 1;
		if (m_aKeys[(int)CameraKeys.StrafeLeft]) dir.X -= 1;
		if (m_aKeys[(int)CameraKeys.MoveUp]) dir.Y += 1;
		if (m_aKeys[(int)CameraKeys.MoveDown]) dir.Y -= 1;
		m_vVelocity = Vector3.Scale(dir, m_fMoveScaler);
	}
	protected Vector3 ConstrainToBoundary(Vector3 v)
	{
		// Each axis is clamped on its own. With the default box, (3, 0, -2) becomes (1, 0, -1).
		v.X = Math.Max(m_vMinBoundary.X, Math.Min(m_vMaxBoundary.X, v.X));
		v.Y = Math.Max(m_vMinBoundary.Y, Math.Min(m_vMaxBoundary.Y, v.Y));
		v.Z = Math.Max(m_vMinBoundary.Z, Math.Min(m_vMaxBoundary.Z, v.Z));
		return v;
	}
}
