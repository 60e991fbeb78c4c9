/*
 * Wraps a COM scanner control for .NET. ScanCtrl and ScanCtrlClass turn each managed call into a
 * late-bound call to the dispatch member with the matching DispId. The ScanFinished event reaches
 * managed code through a COM connection point. Adding a handler goes through
 * _DScanCtrlEvents_EventProvider, which looks up the connection point on first use, advises one
 * _DScanCtrlEvents_SinkHelper per handler and keeps the helpers in a list. The helpers pass the
 * file path from the COM object to their delegates; removing the last handler releases the
 * connection point, and the provider locks on itself while the subscriptions change.
 */
namespace SCANCTRLLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security.Permissions;
    using System.Threading;


    /// <summary>
    /// Declares no members of its own: the dual dispatch interface takes all of them from
    /// _DScanCtrl, and its Guid is the identity COM uses for it.
    /// </summary>
    [ComImport, 
    Guid("F94AEF23-805A-4cfb-9224-D489B95E9EB2"), 
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch), 
    TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), 
    BestFitMapping(false, ThrowOnUnmappableChar=true)]
    public interface ScanCtrl : _DScanCtrl
    {
    }

    /// <summary>
    /// ComImport with ClassInterfaceType.None means no class interface is generated. The
    /// ComSourceInterfaces string is a null-separated list ending in a double null, and here it
    /// names one outgoing event interface.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl), Guid("090457CB-DF21-41EB-84BB-39AAFC9E271A"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("SCANCTRLLib._DScanCtrlEvents\0\0")]
    [ComImport]
	public class ScanCtrlClass : _DScanCtrl, ScanCtrl, _DScanCtrlEvents_Event
    {
        /// <summary>
        /// Has no managed body; adding or removing a handler is routed to the event provider named
        /// on _DScanCtrlEvents_Event.
        /// </summary>
        public virtual extern event _DScanCtrlEvents_ScanFinishedEventHandler ScanFinished;

        /// <summary>
        /// Every extern method below has no managed body; each call is sent to the COM member with
        /// the DispId in its attribute.
        /// </summary>
        [DispId(3)]
        public virtual extern void StartPreview();
        [DispId(4)]
        public virtual extern void StopPreview();
        [DispId(5)]
        public virtual extern short GetResolutionCount();
        [DispId(6)]
        public virtual extern short GetResolutionWidth([In] short idx);
        [DispId(7)]
        public virtual extern short GetResolutionHeight([In] short idx);
        [DispId(8)]
        public virtual extern short GetScanSizeCount();
        [DispId(9)]
        public virtual extern bool Scan([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(10)]
        public virtual extern bool SetResolution([In] short idx);
        [DispId(11)]
        public virtual extern bool SetScanSize([In] short idx);
        [DispId(12)]
        public virtual extern bool SetVideoRotate([In] short idx);
        [DispId(13)]
        public virtual extern bool SetVideoColor([In] short idx);
        [DispId(14)]
        public virtual extern bool SetThresVal([In] short idx);
        [DispId(15)]
        public virtual extern void Property();
        [DispId(16)]
        public virtual extern bool Scan2FTP([In, MarshalAs(UnmanagedType.BStr)] string username, [In, MarshalAs(UnmanagedType.BStr)] string password, [In, MarshalAs(UnmanagedType.BStr)] string ftppath, [In, MarshalAs(UnmanagedType.BStr)] string filename, [In] short ftpport);
        [DispId(17)]
        public virtual extern bool SaveToURL([In, MarshalAs(UnmanagedType.BStr)] string url, [In, MarshalAs(UnmanagedType.BStr)] string filename);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(18)]
        public virtual extern string GetPhotoBuffer();
        /// <summary>
        /// DispIds switch between hex and decimal but stay consecutive: 0x13 is 19, between 18
        /// above and 20 below, and 0x1d is 29, just before 30.
        /// </summary>
        [DispId(0x13)]
        public virtual extern void SetJpegQuality([In] float quality);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(20)]
        public virtual extern string ScanBase64([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(0x15)]
        public virtual extern short ScanFront();
        [DispId(0x16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string ScanBack();
        [DispId(0x17)]
        public virtual extern bool QuickScan([MarshalAs(UnmanagedType.BStr), In] string filename);
        [DispId(0x18)]
        public virtual extern bool Scan2HttpServer([In, MarshalAs(UnmanagedType.BStr)] string url);
        [DispId(0x19)]
        public virtual extern bool ResampleImage([In] short width, [In] short height);
        [DispId(0x1a)]
        public virtual extern bool AddText([In, MarshalAs(UnmanagedType.BStr)] string filepath, [In] short x, [In] short y, [In, MarshalAs(UnmanagedType.BStr)] string text);
        [DispId(0x1b)]
        public virtual extern short ScanPage();
        [DispId(0x1c)]
        public virtual extern short SaveTifFile([MarshalAs(UnmanagedType.BStr), In] string filename);
        [DispId(0x1d)]
        public virtual extern void SetScanSizeCustom([In] short t, [In] short b, [In] short l, [In] short r);
        [DispId(30)]
        public virtual extern void SetMirror([In] bool bMirror);
        [DispId(0x1f)]
        public virtual extern void SetFlip([In] bool bFlip);
        [DispId(0x20)]
        public virtual extern bool DeleteMyFile([In, MarshalAs(UnmanagedType.BStr)] string filename);
        [DispId(0x21)]
        public virtual extern void SetCenter([In] short x, [In] short y);
        [DispId(0x22)]
        public virtual extern void SetCenterX([In] short x);
        [DispId(0x23)]
        public virtual extern void SetCenterY([In] short y);
        [DispId(0x24)]
        public virtual extern bool OpenDevice();
        [DispId(0x25)]
        public virtual extern bool CloseDevice();
        [DispId(0x26)]
        public virtual extern bool IsConnect();
        [DispId(0x27)]
        public virtual extern bool SetTifZip([In] bool unzip);
        [DispId(40)]
        public virtual extern short GetDeviceCount();
        [DispId(0x29)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetDevName([In] short iIndex);
        [DispId(0x2a)]
        public virtual extern bool SetCurDev([In] short iIndex);
        [DispId(0x2b)]
        public virtual extern bool IDCardRecognize();
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x2c)]
        public virtual extern string GetIDCardName();
        [DispId(0x2d)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIDCardSex();
        [DispId(0x2e)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIDCardNation();
        [DispId(0x2f)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIDCardBorn();
        [DispId(0x30)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIDCardAddr();
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(0x31)]
        public virtual extern string GetIDCardNo();
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(50)]
        public virtual extern string GetIDCardPolice();
        [DispId(0x33)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIDCardActive();
        [DispId(0x34)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIDCardPICBase64([MarshalAs(UnmanagedType.BStr), In] string filename);

        /// <summary>
        /// -552 is the standard OLE dispatch ID for a control's About box, which is why it lies
        /// outside the 3 to 0x34 run.
        /// </summary>
        [DispId(-552)]
        public virtual extern void AboutBox();
    }

    /// <summary>
    /// Ties the event interface to its provider, so the runtime builds a
    /// _DScanCtrlEvents_EventProvider and passes it the COM object when a handler is first added.
    /// </summary>
    [ComEventInterface(typeof(_DScanCtrlEvents), typeof(_DScanCtrlEvents_EventProvider))]
    public interface _DScanCtrlEvents_Event
    {
        event _DScanCtrlEvents_ScanFinishedEventHandler ScanFinished;
    }

    [ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _DScanCtrlEvents_SinkHelper : _DScanCtrlEvents
    {
        /// <summary>
        /// Cookie returned by Advise; Unadvise needs this exact value to disconnect this helper.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Holds one handler, because the add accessor combines the new handler with a null
        /// delegate.
        /// </summary>
        public _DScanCtrlEvents_ScanFinishedEventHandler m_ScanFinishedDelegate;

        internal _DScanCtrlEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ScanFinishedDelegate = null;
        }
        
        /// <summary>
        /// Called by the COM object through the connection point. The null check matters because
        /// the add accessor calls Advise before it assigns the delegate, and an event raised in
        /// that gap is dropped.
        /// </summary>
        public void ScanFinished(string filepath)
        {
            if (this.m_ScanFinishedDelegate != null)
            {
                this.m_ScanFinishedDelegate(filepath);
            }
        }
    }

    internal sealed partial class _DScanCtrlEvents_EventProvider : _DScanCtrlEvents_Event, IDisposable 
    {
        /// <summary>
        /// Null until the first handler is added and again after the last one is removed, so the
        /// add accessor uses it to decide whether to call Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One sink helper per added handler, in the order the handlers were added.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Needs the container set by the constructor. Looks up the connection point by the event
        /// interface's GUID and starts a new helper list, replacing any earlier one.
        /// </summary>
        private void Init()
        {
            Guid riid = typeof(_DScanCtrlEvents).GUID;
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out this.m_ConnectionPoint);
            this.m_aEventSinkHelpers = new ArrayList();
        }
        public event _DScanCtrlEvents_ScanFinishedEventHandler ScanFinished
        {
            add
            {
                // Locks on the provider so that concurrent adds and removes cannot interleave
                // their changes to the connection point and the list.
                Monitor.Enter(this);
                try
                {
                    if (this.m_ConnectionPoint == null)
                    {
                        this.Init();
                    }
                    _DScanCtrlEvents_SinkHelper helper = new _DScanCtrlEvents_SinkHelper();
                    // Each handler gets its own COM connection, so three handlers mean three
                    // Advise calls and three cookies.
                    this.m_ConnectionPoint.Advise(helper, out helper.m_dwCookie);
                    // Combining a null delegate with value gives back value itself, so the helper
                    // holds just this handler.
                    helper.m_ScanFinishedDelegate = (_DScanCtrlEvents_ScanFinishedEventHandler) Delegate.Combine(helper.m_ScanFinishedDelegate, value);
                    this.m_aEventSinkHelpers.Add(helper);
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
            remove
            {
                Monitor.Enter(this);
                try
                {
                    // Null before any add and after the last removal, so removing a handler then
                    // does nothing.
                    if (this.m_aEventSinkHelpers != null)
                    {
                        int count = this.m_aEventSinkHelpers.Count;
                        // count is read before RemoveAt changes the list; the loop stops after the
                        // first match, so the shifted indexes are never read.
                        for (int i = 0; i < count; i++)
                        {
                            _DScanCtrlEvents_SinkHelper helper = (_DScanCtrlEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                            // Delegate equality compares target and method. If the same handler
                            // was added twice, only the first matching helper is removed.
                            if ((helper.m_ScanFinishedDelegate != null) && helper.m_ScanFinishedDelegate.Equals(value))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // count is the list size before the removal, so this branch runs
                                // only when the removed helper was the last one. For example, with
                                // two handlers the first removal sees count 2 and keeps the
                                // connection point, and the second sees count 1 and releases it,
                                // so the next add runs Init again.
                                if (count <= 1)
                                {
                                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(this);
                }
            }
        }
        /// <summary>
        /// Throws InvalidCastException if the object passed in does not implement
        /// IConnectionPointContainer.
        /// </summary>
        public _DScanCtrlEvents_EventProvider(object pCPC)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) pCPC;
        }

        /// <summary>
        /// Runs the class's Finalize logic now, then tells the garbage collector not to run it a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            GC.SuppressFinalize(this);
        }
    }

}
