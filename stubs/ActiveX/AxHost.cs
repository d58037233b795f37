// Stand-in for System.Windows.Forms.AxHost, compiled into the AxLinkersLib assembly when not on
// Windows. Mono's AxHost hosts no ActiveX control (CreateHandle throws NotSupportedException,
// GetOcx throws NotImplementedException, AttachInterfaces never runs) and there is no COM, so the
// aximp wrapper's ocx would stay null and every call would throw InvalidActiveXStateException.
// This class shadows the framework's AxHost inside this assembly, carries only what
// AxInterop.LinkersLib.cs uses, and "hosts" the managed stand-in control whose [Guid] equals the
// CLSID. Otherwise it is a plain Control.
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;

namespace System.Windows.Forms
{
    public abstract class AxHost : Control, ISupportInitialize
    {
        private readonly Guid clsid;
        private object ocx;
        private bool attached, detached;
        private AboutBoxDelegate aboutBox;

        protected AxHost(string clsid)
        {
            this.clsid = new Guid(clsid);
        }

        public void BeginInit() { }

        // A designer-generated form activates the control here, as the real host does.
        public void EndInit() { Activate(); }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Activate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && attached && !detached)
            {
                detached = true;
                DetachSink();
            }
            base.Dispose(disposing);
        }

        // Creates the control registered for the CLSID (the non-ComImport class in this assembly
        // carrying that [Guid]), then lets the wrapper fetch its interface and hook its events. Once.
        private void Activate()
        {
            if (attached) return;
            attached = true;
            Type type = typeof(AxHost).Assembly.GetTypes().FirstOrDefault(t =>
                t.IsClass && !t.IsAbstract && !t.IsImport && t.GetInterfaces().Length > 0 &&
                Attribute.GetCustomAttribute(t, typeof(GuidAttribute), false) is GuidAttribute g &&
                new Guid(g.Value) == clsid);
            if (type != null) ocx = Activator.CreateInstance(type, true);
            AttachInterfaces();
            CreateSink();
        }

        protected object GetOcx() { return ocx; }

        protected virtual void AttachInterfaces() { }
        protected virtual void CreateSink() { }
        protected virtual void DetachSink() { }

        protected void SetAboutBoxDelegate(AboutBoxDelegate d) { aboutBox = d; }

        public delegate void AboutBoxDelegate();

        public enum ActiveXInvokeKind { MethodInvoke, PropertyGet, PropertySet }

        public class InvalidActiveXStateException : Exception
        {
            public InvalidActiveXStateException(string name, ActiveXInvokeKind kind)
                : base("The ActiveX control is not in a valid state for " + kind + " '" + name + "'.") { }
        }

        // The stand-in controls raise no events through COM connection points; the cookie only
        // records the connection until Disconnect.
        public class ConnectionPointCookie
        {
            private object source, sink;

            public ConnectionPointCookie(object source, object sink, Type eventInterface)
            {
                this.source = source;
                this.sink = sink;
            }

            public void Disconnect() { source = sink = null; }
        }

        [AttributeUsage(AttributeTargets.Class, Inherited = false)]
        public sealed class ClsidAttribute : Attribute
        {
            public ClsidAttribute(string clsid) { Value = clsid; }
            public string Value { get; }
        }
    }
}
