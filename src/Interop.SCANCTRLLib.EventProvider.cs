namespace SCANCTRLLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    internal sealed partial class _DScanCtrlEvents_EventProvider
    {
        /// <summary>
        /// The work Dispose calls: detaches every sink still advised and releases the connection
        /// point, as the remove accessor does for its last handler, so a later add runs Init again.
        /// A plain method, not a destructor, and like a finalizer it lets no exception out.
        /// </summary>
#pragma warning disable CS0465
        private void Finalize()
#pragma warning restore CS0465
        {
            Monitor.Enter(this);
            try
            {
                // With no connection point no sink was advised, and there is nothing to undo.
                if (this.m_ConnectionPoint != null)
                {
                    foreach (_DScanCtrlEvents_SinkHelper helper in this.m_aEventSinkHelpers)
                    {
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
                Monitor.Exit(this);
            }
        }
    }
}
