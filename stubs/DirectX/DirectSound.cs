// Stand-in for Managed DirectX 9 that draws and plays nothing: a sound device that plays nothing.
using System;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
    public enum CooperativeLevel { Normal = 1, Priority = 2 }

    public class Device : IDisposable
    {
        public Device() { }

        public void SetCooperativeLevel(Control owner, CooperativeLevel level) { }

        public void Dispose() { }
    }
}
