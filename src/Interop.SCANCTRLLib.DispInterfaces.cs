/*
 * Declares the COM surface of a scanner ActiveX control for managed callers. A dispatch
 * interface's methods drive preview, resolution and scan-size selection, scanning to files, FTP,
 * URLs or Base64 strings, image adjustments, device selection and ID card reading. An event
 * interface and a matching delegate carry the scan-finished notification. No code runs here: the
 * runtime builds IDispatch calls from the DispId attributes when a method is invoked on the
 * control object.
 */
namespace SCANCTRLLib {
	using System;
	using System.Runtime.InteropServices;
	
	/// <summary>
	/// Dispatch-only COM interface: InterfaceIsIDispatch means every call goes through IDispatch by
	/// DispId, so the numbers must match the control's type library; method order here does not
	/// matter.
	/// </summary>
	[Guid("3FA71A06-4D49-4BD7-8F93-C74B769C2FB5")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FHidden)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComImport]
	public interface _DScanCtrl {
		[DispId(3)]
		void StartPreview();
		
		[DispId(4)]
		void StopPreview();
		
		/// <summary>
		/// Index arguments such as those of GetResolutionWidth and GetResolutionHeight are short
		/// and are marshalled as 16-bit VT_I2, so only values up to 32767 can be passed.
		/// </summary>
		[DispId(5)]
		short GetResolutionCount();
		
		[DispId(6)]
		short GetResolutionWidth(short idx);
		
		[DispId(7)]
		short GetResolutionHeight(short idx);
		
		[DispId(8)]
		short GetScanSizeCount();
		
		/// <summary>
		/// bool results travel as VARIANT_BOOL, and a failing HRESULT from the dispatch call
		/// surfaces as a COMException instead of a false return.
		/// </summary>
		[DispId(9)]
		bool Scan([MarshalAs(UnmanagedType.BStr)] string filename);
		
		[DispId(10)]
		bool SetResolution(short idx);
		
		[DispId(11)]
		bool SetScanSize(short idx);
		
		[DispId(12)]
		bool SetVideoRotate(short idx);
		
		[DispId(13)]
		bool SetVideoColor(short idx);
		
		[DispId(14)]
		bool SetThresVal(short idx);
		
		[DispId(15)]
		void Property();
		
		/// <summary>
		/// ftpport is a signed short, so a port such as 50000 cannot be expressed, and only ports 0
		/// to 32767 fit.
		/// </summary>
		[DispId(16)]
		bool Scan2FTP(
						[MarshalAs(UnmanagedType.BStr)] string username,
						[MarshalAs(UnmanagedType.BStr)] string password,
						[MarshalAs(UnmanagedType.BStr)] string ftppath,
						[MarshalAs(UnmanagedType.BStr)] string filename,
						short ftpport);
		
		[DispId(17)]
		bool SaveToURL(
						[MarshalAs(UnmanagedType.BStr)] string url,
						[MarshalAs(UnmanagedType.BStr)] string filename);
		
		/// <summary>
		/// For BStr returns, the interop marshaller turns the native BSTR into a managed string and
		/// frees the native copy.
		/// </summary>
		[DispId(18)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetPhotoBuffer();
		
		[DispId(19)]
		void SetJpegQuality(float quality);
		
		[DispId(20)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ScanBase64([MarshalAs(UnmanagedType.BStr)] string filename);
		
		[DispId(21)]
		short ScanFront();
		
		[DispId(22)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ScanBack();
		
		[DispId(23)]
		bool QuickScan([MarshalAs(UnmanagedType.BStr)] string filename);
		
		[DispId(24)]
		bool Scan2HttpServer([MarshalAs(UnmanagedType.BStr)] string url);
		
		[DispId(25)]
		bool ResampleImage(short width, short height);
		
		[DispId(26)]
		bool AddText(
						[MarshalAs(UnmanagedType.BStr)] string filepath,
						short x,
						short y,
						[MarshalAs(UnmanagedType.BStr)] string text);
		
		[DispId(27)]
		short ScanPage();
		
		[DispId(28)]
		short SaveTifFile([MarshalAs(UnmanagedType.BStr)] string filename);
		
		[DispId(29)]
		void SetScanSizeCustom(short t, short b, short l, short r);
		
		[DispId(30)]
		void SetMirror(bool bMirror);
		
		[DispId(31)]
		void SetFlip(bool bFlip);
		[DispId(32)]
		bool DeleteMyFile([MarshalAs(UnmanagedType.BStr)] string filename);
		[DispId(33)]
		void SetCenter(short x, short y);
		
		[DispId(34)]
		void SetCenterX(short x);
		
		[DispId(35)]
		void SetCenterY(short y);
		
		[DispId(36)]
		bool OpenDevice();
		
		[DispId(37)]
		bool CloseDevice();
		
		[DispId(38)]
		bool IsConnect();
		
		[DispId(39)]
		bool SetTifZip(bool unzip);
		
		/// <summary>
		/// GetDeviceCount, GetDevName and SetCurDev all take short device indexes.
		/// </summary>
		[DispId(40)]
		short GetDeviceCount();
		
		[DispId(41)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDevName(short iIndex);
		
		[DispId(42)]
		bool SetCurDev(short iIndex);
		
		[DispId(43)]
		bool IDCardRecognize();
		
		/// <summary>
		/// The GetIDCard getters take no arguments, so what they return comes from state held
		/// inside the control, not from a parameter.
		/// </summary>
		[DispId(44)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardName();
		
		[DispId(45)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardSex();
		
		[DispId(46)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardNation();
		
		[DispId(47)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardBorn();
		
		[DispId(48)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardAddr();
		
		[DispId(49)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardNo();
		
		[DispId(50)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardPolice();
		
		[DispId(51)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardActive();
		
		[DispId(52)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIDCardPICBase64([MarshalAs(UnmanagedType.BStr)] string filename);
		
		/// <summary>
		/// -552 is the standard DISPID_ABOUTBOX that ActiveX controls use for their About dialog.
		/// </summary>
		[DispId(-552)]
		void AboutBox();
	}
	
	[Guid("27F742CB-5180-4C78-B04D-D617E057347D")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[ComImport]
	public interface _DScanCtrlEvents {
		/// <summary>
		/// The control calls this method on its event sink by DispId 1 when it raises the event,
		/// passing the path as a BSTR.
		/// </summary>
		[DispId(1)]
		void ScanFinished([MarshalAs(UnmanagedType.BStr)] string filepath);
	}

	/// <summary>
	/// ComVisible(false) hides this delegate from COM, and its signature mirrors ScanFinished so
	/// managed handlers can match the event.
	/// </summary>
	[ComVisible(false)]
	public delegate void _DScanCtrlEvents_ScanFinishedEventHandler([MarshalAs(UnmanagedType.BStr)] string filepath);
}
