/*
 * Holds one icon that is drawn on the Desktop's shared icon mesh with its own texture and world
 * matrix, and can be turned by a right-button drag or spun automatically. loadTexture builds the
 * texture from a JPEG that sits beside the link name. Messages records the mouse button and the
 * drag's start and current positions. FrameMove turns those into rotation angles and rebuilds
 * marix around point, then applies the caller's matrix. draw uses that matrix, so FrameMove should
 * run first in each frame; draw can also place the name text through TextPoint.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Windows.Forms;
/// <summary>
/// 屏幕視角中間的圖片類
/// </summary>
public class Icon3d
{
    /// <summary>
    /// Picks the texture blend in draw: added when true, multiplied when false.
    /// </summary>
    public bool Selected;
    public string IconpathName;
    public string linkName;
    public string IconName;
    public Texture meshTextures;
    public Vector3 point;  //座標點
    public Matrix marix; //物件矩陣
    private Vector3 movePoint;
    public float Xangle = 0f;
    public float Yangle = 0f;

    /// <summary>
    /// Screen pixel position of the name text, set by TextPoint just before the text is drawn.
    /// </summary>
    private int tox;
    private int toy;
    private Desktop desk = null;

    /// <summary>
    /// Drag start position; x and y below hold the current position, and their difference gives the
    /// rotation angles.
    /// </summary>
    private int x0 = 0;
    private int y0 = 0;

    private int x = 0;
    private int y = 0;

    private MouseButtons mouse;
    private Keys keys;

    public Icon3d(Desktop desk)
        : base()
    {
        this.marix = Matrix.Identity;
        this.desk = desk;
    }
    /// <summary>
    /// 載入紋理貼圖
    /// </summary>
    /// <param name="linkpath">連結路徑</param>
    /// <param name="iconP"></param>
    /// <returns></returns>
    public bool loadTexture(string linkpath, string iconP)
    {
        bool OK = true;
        linkName = linkpath;
        string linkpathName = Path.GetFileName(linkpath);
        // A name with no dot gives -1 here, and Substring then throws; this comes before the try
        // block, so the caller gets the exception instead of false. For "notes.txt.lnk", IconName
        // becomes "notes.txt".
        int index = linkpathName.LastIndexOf(".");
        IconName = linkpathName.Substring(0, index);

        try
        {
            if (meshTextures != null) meshTextures.Dispose();
            // The folder and the file name are joined with no separator, so iconP must end in one:
            // "icons\" plus "app.lnk" gives "icons\app.lnk.jpg".
            IconpathName = iconP + linkpathName + ".jpg";

            Bitmap image = new Bitmap(IconpathName);
            Bitmap b = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(b);
            g.DrawImage(image, 0, 0, image.Width, image.Height);
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    Color c = image.GetPixel(x, y);
                    // Pixels with every channel below 40 get an alpha equal to their red value, so
                    // darker pixels turn more transparent; (10,20,30) becomes alpha 10, while
                    // brighter pixels are copied as read.
                    if (c.R < 40 && c.G < 40 && c.B < 40)
                    {
                        Color nc = Color.FromArgb(c.R, c.R, c.G, c.B);
                        b.SetPixel(x, y, nc);
                    }
                    else
                        b.SetPixel(x, y, c);
                }
            }
            this.meshTextures = Texture.FromBitmap(desk.device, b, 0, Pool.Managed);
            g.Dispose(); b.Dispose(); image.Dispose();
        }
        catch (Exception)
        {
            // Any failure here, such as a missing image file, turns into a false return.
            OK = false;
        }
        return OK;
    }
    /// <summary>
    /// 物件移動
    /// </summary>
    /// <param name="xy"></param>
    public void FrameMove(Matrix xy)
    {
       
        // Drag rotation follows the right button only; Messages stores the button, and mouseType 2
        // clears it to None, which ends the drag.
        if (this.mouse == MouseButtons.Right)
        {

            // The angles are pixel distances from the press point, so a new press resets them to
            // zero.
            float anglefactor = 1f;
            Yangle = (y - y0) * anglefactor;
            Xangle = (x - x0) * anglefactor;

            // Dividing by the back-buffer size makes a drag across the full width turn the icon -6
            // radians; on an 800-pixel buffer, a 400-pixel drag to the right gives -3.
            Matrix matX = Matrix.RotationY(-6 * Xangle / desk.presentParams.BackBufferWidth);
            Matrix matY = Matrix.RotationX(-5 * Yangle / desk.presentParams.BackBufferHeight);
            // X rotation comes first, then Y rotation, then the move to point, and last the
            // caller's matrix.
            matX = Matrix.Multiply(matY, matX);

            Matrix matTranslation = Matrix.Translation(point);
            this.marix = Matrix.Multiply(matX, matTranslation);

            this.marix = Matrix.Multiply(this.marix, xy);

        }
        else if (desk.iconMoveY || desk.iconMoveX)
        {
            float angleX = 0;
            float angleY = 0;
            // The matrix is rebuilt from nothing each frame, so the turn is only this frame's
            // elapsed time and does not add up; Xangle and Yangle are left as they were.
            if (desk.iconMoveY) angleY += -desk.elapsedTime;
            if (desk.iconMoveX) angleX += -desk.elapsedTime;
            Matrix matX = Matrix.RotationY(angleY);
            Matrix matY = Matrix.RotationX(angleX);
            matX = Matrix.Multiply(matY, matX);

            Matrix matTranslation = Matrix.Translation(point);
            this.marix = Matrix.Multiply(matX, matTranslation);

            this.marix = Matrix.Multiply(this.marix, xy);
        }
        else
        {
            // With no drag and no auto-spin, the last drag angles are reused, so the icon keeps
            // the pose it had when released.
            Matrix matX = Matrix.RotationY(-6 * Xangle / desk.presentParams.BackBufferWidth);
            Matrix matY = Matrix.RotationX(-5 * Yangle / desk.presentParams.BackBufferHeight);

            matX = Matrix.Multiply(matY, matX);
            Matrix matTranslation = Matrix.Translation(point);
            this.marix = Matrix.Multiply(matX, matTranslation);
            this.marix = Matrix.Multiply(this.marix, xy);
        }
    }
    /// <summary>
    /// 文字座標
    /// </summary>
    private void TextPoint()
    {


        // Integer division gives the screen's center in pixels.
        float x0 = desk.device.PresentationParameters.BackBufferWidth / 2;
        float y0 = desk.device.PresentationParameters.BackBufferHeight / 2;
        float near = 1.0f;
        float fieldOfView = (float)Math.PI / 4.0f;

        Matrix view = desk.view;
        Matrix t = this.marix;
        t.Multiply(view);

        float x = -4f;
        float y = -5f;

        // Local point (-4, -5, point.Z) is multiplied by world times view as a row vector, giving
        // its position in camera space.
        float tx = x * t.M11 + y * t.M21 + point.Z * t.M31 + t.M41;
        float ty = x * t.M12 + y * t.M22 + point.Z * t.M32 + t.M42;
        float tz = x * t.M13 + y * t.M23 + point.Z * t.M33 + t.M43;

        float px = near * ty / tz;
        float halfDistToPlane = near * (float)Math.Tan(fieldOfView / 2);

        // Dividing by tan(22.5°) ≈ 0.414 maps the ratio to the range -1..1; with y0 = 300 and
        // ty/tz = 0.2, offsetY ≈ 145 and toy ≈ 155.
        float offsetY = (px * y0) / halfDistToPlane;

        float px1 = near * tx / tz;
        float halfDistToPlane1 = halfDistToPlane * (x0 / y0);

        float offsetX = (px1 * x0) / halfDistToPlane1;

        this.tox = (int)(x0 + offsetX);
        // Y is subtracted because screen rows grow downward.
        this.toy = (int)(y0 - offsetY);
    }
    /// <summary>
    /// draw
    /// </summary>
    public void draw()
    {
        desk.device.SetTransform(TransformType.World, this.marix);
        desk.device.SetTexture(0, this.meshTextures);

        // These texture states stay set on the device, so every icon sets them again before it
        // draws.
        if (Selected)
        {
            //設定貼圖的混色方式
            desk.device.TextureState[0].ColorOperation = TextureOperation.Add;
            desk.device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
            desk.device.TextureState[0].ColorArgument2 = TextureArgument.Current;
        }
        else
        {
            //設定貼圖的混色方式
            desk.device.TextureState[0].ColorOperation = TextureOperation.Modulate;
            desk.device.TextureState[0].ColorArgument1 = TextureArgument.TextureColor;
            desk.device.TextureState[0].ColorArgument2 = TextureArgument.Current;
        }
        desk.iconMesh.DrawSubset(0);
        if (desk.showIconText)
        {

            this.TextPoint();
            // A zero-size rectangle with NoClip puts the text's corner at (tox, toy).
            desk.firstFont.DrawText(null, this.IconName, new Rectangle(tox, toy, 0, 0), DrawTextFormat.NoClip, desk.fontColor);
        }
    }

    /// <summary>
    /// mouseType 0 is a move and updates the current position; 1 is a press and sets both the start
    /// and the current position; 2 clears the stored button; 3 does nothing.
    /// </summary>
    public void Messages(Keys key, MouseButtons bu, int xk, int yk, int keyType, int mouseType)
    {

        mouse = bu;
        keys = key;
        if (mouseType == 0)
        {

            // The left button updates the same fields as the right button, but FrameMove only
            // rotates on right.
            if (bu == MouseButtons.Left)
            {
                this.x = xk; this.y = yk;
            }
            else if (bu == MouseButtons.Right)
            {
                this.x = xk; this.y = yk;
            }
        }
        else if (mouseType == 1)
        {

            if (bu == MouseButtons.Left)
            {
                // Setting the start and the current position together makes the drag angles zero
                // at the moment of the press.
                x0 = xk; y0 = yk;
                y = yk; x = xk;
            }
            else if (bu == MouseButtons.Right)
            {
                x0 = xk; y0 = yk;
                y = yk; x = xk;
            }
        }
        else if (mouseType == 2)
        {
            keys = Keys.None;
            mouse = MouseButtons.None;
        }
        else if (mouseType == 3)
        {
        }
    }
}
