/*
 * Detaches event sinks: under a lock on this object it unadvises each sink helper still held, by
 * its cookie, then drops the helper list and the connection point.
 */
namespace LinkersLib {
    using System.Runtime.InteropServices;
    
    internal sealed partial class _DLinkersEvents_EventProvider {
        
        /// <summary>
        ///Unadvises the sink helpers still held and lets the connection point go
        ///</summary>
        public new void Finalize() {
            System.Threading.Monitor.Enter(this);
            try {
                if (this.m_aEventSinkHelpers != null) {
                    foreach (_DLinkersEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                        // If an Unadvise throws, the empty catch ends the method, and the list and
                        // the connection point stay as they were.
                        this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                    }
                    this.m_aEventSinkHelpers = null;
                }
                this.m_ConnectionPoint = null;
            }
            catch (System.Exception) {
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
