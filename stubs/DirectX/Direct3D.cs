// Stand-in for Managed DirectX 9 that draws and plays nothing. The device keeps the state set
// through it (transforms, render and texture states, material, vertex format) but renders nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX
{
    public class DirectXException : Exception
    {
        public DirectXException(string message) : base(message) { }
    }

    // Keeps the objects written since the owning buffer was last locked.
    public class GraphicsStream
    {
        private readonly List<object> written = new List<object>();

        public void Write(object value) { written.Add(value); }

        public object[] Read() => written.ToArray();

        internal void Clear() { written.Clear(); }
    }
}

namespace Microsoft.DirectX.Direct3D
{
    public enum DeviceType { Hardware = 1, Reference = 2 }

    [Flags]
    public enum CreateFlags { SoftwareVertexProcessing = 0x20, HardwareVertexProcessing = 0x40 }

    public enum SwapEffect { Discard = 1 }

    public enum DepthFormat { D16 = 80 }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }

    public enum TransformType { View = 2, Projection = 3, World = 256 }

    public enum TextureOperation { Disable = 1, SelectArg1 = 2, Modulate = 4, Add = 7 }

    public enum TextureArgument { Current = 1, TextureColor = 2 }

    public enum Blend { Zero = 1, One = 2, SourceAlpha = 5, InvSourceAlpha = 6 }

    public enum Compare { GreaterEqual = 7, Always = 8 }

    public enum PrimitiveType { TriangleList = 4 }

    [Flags]
    public enum LockFlags { None = 0 }

    [Flags]
    public enum Usage { None = 0 }

    public enum Pool { Default = 0, Managed = 1 }

    [Flags]
    public enum VertexFormats { Transformed = 0x004, Diffuse = 0x040, Texture1 = 0x100 }

    public enum FontWeight { Bold = 700 }

    public enum CharacterSet { Default = 1 }

    public enum Precision { Default = 0 }

    public enum FontQuality { Default = 0 }

    public enum PitchAndFamily { DefaultPitch = 0 }

    [Flags]
    public enum DrawTextFormat { NoClip = 0x100 }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public bool EnableAutoDepthStencil;
        public DepthFormat AutoDepthStencilFormat;
        public int BackBufferWidth;
        public int BackBufferHeight;

        internal PresentParameters Copy() => (PresentParameters)MemberwiseClone();
    }

    public struct Material
    {
        public Color Diffuse;
        public Color Ambient;
        public Color Specular;
        public Color Emissive;
        public float SpecularSharpness;
    }

    public class Device : IDisposable
    {
        private readonly PresentParameters presentParams;
        private readonly Dictionary<TransformType, Matrix> transforms = new Dictionary<TransformType, Matrix>
        {
            { TransformType.World, Matrix.Identity },
            { TransformType.View, Matrix.Identity },
            { TransformType.Projection, Matrix.Identity }
        };

        // Only the first presentation parameters are used. A windowed back buffer dimension of 0
        // takes the client size of the render window, written back into the caller's parameters
        // as Direct3D does.
        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
            params PresentParameters[] presentationParameters)
        {
            // This constructor never fails, unlike Direct3D, which throws when the device cannot
            // be created, so DesktopWorld's catch never runs here. The adapter, device type and
            // flags are ignored.
            PresentParameters given = presentationParameters[0];
            if (given.Windowed)
            {
                if (given.BackBufferWidth == 0) given.BackBufferWidth = renderWindow.ClientSize.Width;
                if (given.BackBufferHeight == 0) given.BackBufferHeight = renderWindow.ClientSize.Height;
            }
            presentParams = given.Copy();
            Transform = new Transforms(this);
            RenderState = new RenderStates { ZBufferEnable = presentParams.EnableAutoDepthStencil };
            TextureState = new TextureStates();
        }

        // A new copy on every read.
        public PresentParameters PresentationParameters => presentParams.Copy();

        public Transforms Transform { get; }
        public RenderStates RenderState { get; }
        public TextureStates TextureState { get; }
        public VertexFormats VertexFormat { get; set; }
        public Material Material { get; set; }

        public void SetTransform(TransformType state, Matrix matrix) { transforms[state] = matrix; }

        public Matrix GetTransform(TransformType state) => transforms[state];

        /// <summary>
        /// SetTexture and SetStreamSource store nothing, unlike Direct3D, which binds the texture
        /// and stream for later draws.
        /// </summary>
        public void SetTexture(int stage, BaseTexture texture) { }

        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes) { }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) { }

        public void BeginScene() { }

        public void EndScene() { }

        // Nothing is shown; like the default presentation interval, it waits for the next
        // vertical blank of a 60 Hz screen.
        private readonly System.Diagnostics.Stopwatch sinceLast = System.Diagnostics.Stopwatch.StartNew();

        public void Present()
        {
            int wait = 16 - (int)sinceLast.ElapsedMilliseconds;
            if (wait > 0) System.Threading.Thread.Sleep(wait);
            sinceLast.Restart();
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }

        public void Dispose() { }
    }

    public class Transforms
    {
        private readonly Device device;

        internal Transforms(Device device) { this.device = device; }

        public Matrix World
        {
            get => device.GetTransform(TransformType.World);
            set => device.SetTransform(TransformType.World, value);
        }

        public Matrix View
        {
            get => device.GetTransform(TransformType.View);
            set => device.SetTransform(TransformType.View, value);
        }

        public Matrix Projection
        {
            get => device.GetTransform(TransformType.Projection);
            set => device.SetTransform(TransformType.Projection, value);
        }
    }

    // Defaults are those of a new Direct3D 9 device.
    public class RenderStates
    {
        internal RenderStates() { }

        public bool ZBufferEnable { get; set; }
        public bool AlphaBlendEnable { get; set; }
        public Color Ambient { get; set; } = Color.FromArgb(0);
        public Blend SourceBlend { get; set; } = Blend.One;
        public Blend DestinationBlend { get; set; } = Blend.Zero;
        public bool AlphaTestEnable { get; set; }
        public int ReferenceAlpha { get; set; }
        public Compare AlphaFunction { get; set; } = Compare.Always;
    }

    public class TextureStates
    {
        private readonly TextureState[] stages = new TextureState[8];

        internal TextureStates()
        {
            for (int i = 0; i < stages.Length; i++) stages[i] = new TextureState(i == 0);
        }

        public TextureState this[int stage] => stages[stage];
    }

    public class TextureState
    {
        internal TextureState(bool firstStage)
        {
            ColorOperation = firstStage ? TextureOperation.Modulate : TextureOperation.Disable;
            AlphaOperation = firstStage ? TextureOperation.SelectArg1 : TextureOperation.Disable;
        }

        public TextureOperation ColorOperation { get; set; }
        public TextureArgument ColorArgument1 { get; set; } = TextureArgument.TextureColor;
        public TextureArgument ColorArgument2 { get; set; } = TextureArgument.Current;
        public TextureOperation AlphaOperation { get; set; }
    }

    public abstract class BaseTexture : IDisposable
    {
        public void Dispose() { }
    }

    public class Texture : BaseTexture
    {
        internal Texture() { }

        /// <summary>
        /// The bitmap is ignored here, whereas Direct3D copies its pixels into the texture.
        /// </summary>
        public static Texture FromBitmap(Device device, Bitmap image, Usage usage, Pool pool) => new Texture();
    }

    public static class TextureLoader
    {
        // The file is opened to prove it can be read, but not decoded.
        public static Texture FromFile(Device device, string srcFile)
        {
            // Any readable file gives a texture here, unlike Direct3D, which throws for data it
            // cannot decode as an image.
            using (File.OpenRead(srcFile)) { }
            return new Texture();
        }
    }

    public class VertexBuffer
    {
        private readonly GraphicsStream stream = new GraphicsStream();

        public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool) { }

        // Every lock returns the same stream, emptied, so it holds what was written since.
        public GraphicsStream Lock(int offsetToLock, int sizeToLock, LockFlags flags)
        {
            // The offset and size are ignored here, whereas Direct3D locks that byte range, with a
            // size of 0 meaning the whole buffer.
            stream.Clear();
            return stream;
        }

        public void Unlock() { }
    }

    public static class CustomVertex
    {
        public struct TransformedColored
        {
            public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse;
            public float X, Y, Z, Rhw;
            public int Color;
        }

        public struct TransformedColoredTextured
        {
            public const VertexFormats Format = VertexFormats.Transformed | VertexFormats.Diffuse | VertexFormats.Texture1;
            public float X, Y, Z, Rhw;
            public int Color;
            public float Tu, Tv;
        }
    }

    public class Sprite
    {
        public Sprite(Device device) { }
    }

    public class Font : IDisposable
    {
        public Font(Device device, int height, int width, FontWeight weight, int miplevels, bool italic,
            CharacterSet charset, Precision outputPrecision, FontQuality quality, PitchAndFamily pitchFamily, string faceName) { }

        public Font(Device device, System.Drawing.Font font) { }

        /// <summary>
        /// Draws nothing and always returns 0, whereas Direct3D returns the height of the drawn
        /// text.
        /// </summary>
        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color) => 0;

        public void Dispose() { }
    }
}
