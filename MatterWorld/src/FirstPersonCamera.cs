using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

public struct POINT
{
    public int x;
    public int y;

    public POINT(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
};
	

/// <summary>
/// A first person camera class.
/// </summary>
public class CFirstPersonCamera : CBaseCamera
{
    public Matrix m_mCameraWorld = new Matrix();

    public CFirstPersonCamera()
        : base()
	{
        
    }


   	/// <summary>
   	/// Returns the mouse delta result only while the middle or right button is held, otherwise
   	/// (-100, -100).
   	/// </summary>
   	public POINT FrameMove( float fElapsedTime)
    {
        // Start off screen
        POINT mousePos = new POINT(-100, -100);

        // Update the camera's position based on user input 
		
        if (IsKeyDown(m_aKeys[(int)CameraKeys.Reset]))
			Reset();
        if( m_bMouseMButtonDown || m_bMouseRButtonDown)
                mousePos = UpdateMouseDelta( fElapsedTime );

        UpdateVelocity( fElapsedTime );
        Vector3 vPosDelta = 10*m_vVelocity * fElapsedTime;


        if( m_bMouseMButtonDown || m_bMouseRButtonDown )
        {
            // Calculate mouse velocity.  Note that the velocity is not 
            // dependent on the velocity of user's mouse movement
            // in the last 100 ms
            float fYawVelocity   = m_vRotVelocity.X;
            float fPitchVelocity = m_vRotVelocity.Y;
            if (m_bInvertPitch)
				fPitchVelocity = -fPitchVelocity;

            m_fCameraPitchAngle += fPitchVelocity;
            m_fCameraYawAngle += fYawVelocity;

            // Limit pitch to straight up or straight down
            m_fCameraPitchAngle = (float)Math.Max( -Math.PI/2.0f, m_fCameraPitchAngle );
            // Pitch stays within [-PI/2, PI/2] after each update.
            m_fCameraPitchAngle = (float)Math.Min( +Math.PI/2.0f, m_fCameraPitchAngle );
        }

        // Make a rotation matrix based on the camera's yaw & pitch
        Matrix mCameraRot;
        mCameraRot = Matrix.RotationYawPitchRoll( m_fCameraYawAngle, m_fCameraPitchAngle, 0 );


        // Transform vectors based on camera's rotation matrix
        Vector3 vWorldUp, vWorldAhead;
        // Only the direction matters to LookAtLH, not the length of 3.
        Vector3 vLocalUp = new Vector3( 0, 3, 0 );
        Vector3 vLocalAhead = new Vector3( 0, 0, 3 );
        vWorldUp = Vector3.TransformCoordinate( vLocalUp, mCameraRot );
        vWorldAhead = Vector3.TransformCoordinate( vLocalAhead, mCameraRot );

		// Transform the position delta by the camera's rotation 
        Vector3 vPosDeltaWorld;
		vPosDeltaWorld = Vector3.TransformCoordinate( vPosDelta, mCameraRot );
				
        // Move the eye position 
        if (!m_bEnableYAxisMovement)
			vPosDeltaWorld.Y = 0.0f;


			
			
		m_vEye += vPosDeltaWorld;
		if( m_bClipToBoundary )
            m_vEye = ConstrainToBoundary( m_vEye );
                 
        // Update the lookAt position based on the eye position 
        m_vLookAt = m_vEye + vWorldAhead;

        // Update the view matrix
        m_mView = Matrix.LookAtLH( m_vEye, m_vLookAt, vWorldUp );
        // The inverse view is the camera's world matrix. Its rows are right, up, ahead and eye
        // position, as read by the getters below.
        m_mCameraWorld = Matrix.Invert( m_mView );

        return mousePos;
    }
    
    
    /// <summary>
    /// Turns m_fFacing toward the camera yaw by at most per each call and moves vo by dScale along
    /// the facing. vo and m_fFacing are written back to the caller.
    /// </summary>
    public void LocalMove(ref Vector3 vo, ref float m_fFacing, float dScale, float per, float fElapsedTime) {
        // Update the camera's position based on user input     
		float moveStep = 0;
			
		if (IsKeyDown(m_aKeys[(int)CameraKeys.Reset]))
			Reset();
        if( m_bMouseMButtonDown || m_bMouseRButtonDown)
              UpdateMouseDelta( fElapsedTime );


        if( m_bMouseMButtonDown || m_bMouseRButtonDown )
        {
            // Calculate mouse velocity.  Note that the velocity is not 
            // dependent on the velocity of user's mouse movement
            // in the last 100 ms
            float fYawVelocity   = m_vRotVelocity.X;

            m_fCameraYawAngle += fYawVelocity;

            // Limit pitch to straight down
            m_fCameraPitchAngle = (float)Math.Max( -Math.PI/2.0f, m_fCameraPitchAngle );
        }
        // Make a rotation matrix based on the camera's yaw
        Matrix mCameraRot;
        // Yaw only, so the direction stays horizontal.
        mCameraRot = Matrix.RotationYawPitchRoll( m_fCameraYawAngle, 0, 0 ); 


        // Transform vectors based on camera's rotation matrix
        Vector3 vWorldAhead;
        Vector3 vLocalAhead = new Vector3( 0, 0, 3 );
        vWorldAhead = Vector3.TransformCoordinate( vLocalAhead, mCameraRot );
        m_vLookAt = vo + vWorldAhead;
        
        
        Vector3 vDirection = Vector3.Subtract( m_vLookAt, vo);
        vDirection = Vector3.Normalize(vDirection);
        // The direction has no Y part, so Z == 0 means X is exactly +1 or -1.
        if (vDirection.Z == 0) {
		    if (vDirection.X > 0) {
		        moveStep = 0.0f;
		    } else {
                moveStep = (float) Math.PI;
		    }
		} else if (vDirection.Z > 0) {
		    // Z > 0 gives an angle in [0, PI] and Z < 0 gives one in [PI, 2*PI], so X = cos and Z
		    // = sin of moveStep. For example, (0,0,1) gives acos(0) = PI/2.
		    moveStep = (float) Math.Acos(vDirection.X);
		} else {
		    moveStep = (float)(Math.Acos(-vDirection.X) + Math.PI);
		}
		// 30*2*PI/360 is 30 degrees, about 0.5236 rad. A larger gap only turns the facing by per
		// and leaves vo in place. A smaller gap snaps the facing and takes a step.
		if (Math.Abs(moveStep - m_fFacing) > 30*2*Math.PI/360) {
		    float mm;
		    mm = moveStep;
		    // Shifting mm below m_fFacing makes dif lie in [0, 2*PI), so dif < PI picks the
		    // shorter way round.
		    if (moveStep > m_fFacing) {
		        mm = (float)(mm - Math.PI*2);
		    }
		    float dif = m_fFacing - mm;
		    if (dif < Math.PI) {
			    // Snap rather than step past the target when it is within per.
			    if (m_fFacing - per <= mm) {
				    m_fFacing = moveStep;
				} else {
				    m_fFacing = (float) (m_fFacing - per);
			    }
			} else {
			    if (m_fFacing + per - 2*Math.PI >= mm) {
				    m_fFacing = moveStep;
				} else {
				    m_fFacing = (float) (m_fFacing + per);
			    }
			}
		} else {
		    m_fFacing = moveStep;
		    // Transform the position delta by the camera's rotation 
            Vector3 vPosDeltaWorld;
            Vector3 vPosDeltaLocal = new Vector3(1, 0, 0);
            // Negating the facing makes the unit X step (cos f, 0, sin f), the same angle
            // convention moveStep was measured in. dScale is then the step length.
            mCameraRot = Matrix.RotationY(-m_fFacing);
		    vPosDeltaWorld = Vector3.TransformCoordinate( vPosDeltaLocal, mCameraRot );
		    vPosDeltaWorld = Vector3.Scale(vPosDeltaWorld, dScale);
		    vPosDeltaWorld = Vector3.Add(vPosDeltaWorld, vo);
		    vo.X = vPosDeltaWorld.X;
		    vo.Y = vPosDeltaWorld.Y;
		    vo.Z = vPosDeltaWorld.Z;
		}
    }
    
    public Matrix LocalView(Vector3 vpo, float fElapsedTime)
    {
        Vector3 vpEye = vpo;

        // Update the camera's position based on user input 
        if( m_bMouseMButtonDown || m_bMouseRButtonDown)
                UpdateMouseDelta( fElapsedTime );

        UpdateVelocity( fElapsedTime );


        if( m_bMouseMButtonDown || m_bMouseRButtonDown )
        {
            // Calculate mouse velocity.  Note that the velocity is not 
            // dependent on the velocity of user's mouse movement
            // in the last 100 ms
            float fYawVelocity   = m_vRotVelocity.X;
            float fPitchVelocity = m_vRotVelocity.Y;
            if (m_bInvertPitch)
				fPitchVelocity = -fPitchVelocity;

            m_fCameraPitchAngle += fPitchVelocity;
            m_fCameraYawAngle += fYawVelocity;

            // Limit pitch to straight up or straight down
            m_fCameraPitchAngle = (float)Math.Max( -Math.PI/2.0f, m_fCameraPitchAngle );
            m_fCameraPitchAngle = (float)Math.Min( +Math.PI/2.0f, m_fCameraPitchAngle );
        }

        // Make a rotation matrix based on the camera's yaw & pitch
        Matrix mCameraRot;
        mCameraRot = Matrix.RotationYawPitchRoll( m_fCameraYawAngle, m_fCameraPitchAngle, 0 ); 


        // Transform vectors based on camera's rotation matrix
        Vector3 vWorldUp, vWorldAhead;
        Vector3 vLocalUp = new Vector3( 0, 3, 0 );
        Vector3 vLocalAhead = new Vector3( 0, 0, 3 );
        vWorldUp = Vector3.TransformCoordinate( vLocalUp, mCameraRot );
        vWorldAhead = Vector3.TransformCoordinate( vLocalAhead, mCameraRot );

        // Transform the position delta by the camera's rotation 
        Vector3 vPosDeltaWorld;
        // The eye trails vpo by 4 units against the view direction.
        Vector3 vPosDeltaLocal = new Vector3(0, 0, 4);
		vPosDeltaWorld = Vector3.TransformCoordinate( vPosDeltaLocal, mCameraRot );
				
        // Move the eye position 
				
		vpEye -= vPosDeltaWorld; 
		if( m_bClipToBoundary )
            vpEye = ConstrainToBoundary( vpEye );
                 
        // Update the lookAt position based on the eye position 
        m_vLookAt = vpEye + vWorldAhead;

        // Update the view matrix
        Matrix mView = Matrix.LookAtLH( vpEye, m_vLookAt, vWorldUp );
        // m_mView is left untouched, but m_mCameraWorld is replaced, so the getters reflect
        // whichever of FrameMove or LocalView ran last.
        m_mCameraWorld = Matrix.Invert( mView );

        return mView;
    }
    
    
	public Vector3 GetWorldRight()
    { 
        return new Vector3( m_mCameraWorld.M11, m_mCameraWorld.M12, m_mCameraWorld.M13); 

    }
    public Vector3 GetWorldUp()
    { 
        return new Vector3( m_mCameraWorld.M21, m_mCameraWorld.M22, m_mCameraWorld.M23); 
    }
    public Vector3 GetWorldAhead() 
    { 
        return new Vector3( m_mCameraWorld.M31, m_mCameraWorld.M32, m_mCameraWorld.M33);
    }
    public Vector3 GetEyePt() 
    {  
        return new Vector3( m_mCameraWorld.M41, m_mCameraWorld.M42, m_mCameraWorld.M43); 
    }

};
