// A stand-in for the document-scanner ActiveX control and its camera, which need Windows COM and
// the device. Programs and tests create it where a Windows program creates ScanCtrlClass: it keeps
// the control's settings in public fields, captures blank pages, and raises ScanFinished through
// the library's own _DScanCtrlEvents_EventProvider, joined to it as to the control's connection
// point.
namespace SCANCTRLLib.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Text;

    public class ScanCtrlStandIn : ScanCtrl, _DScanCtrlEvents_Event, IConnectionPointContainer, IConnectionPoint, IDisposable
    {
        private const int CONNECT_E_NOCONNECTION = unchecked((int) 0x80040200);
        private const short ScanSizeCount = 4;
        private static readonly short[] ResolutionWidths = { 640, 1280, 1600, 2048 };
        private static readonly short[] ResolutionHeights = { 480, 960, 1200, 1536 };

        private readonly string[] m_Devices;
        private readonly Dictionary<int, _DScanCtrlEvents> m_Sinks = new Dictionary<int, _DScanCtrlEvents>();
        private readonly List<byte[]> m_Pages = new List<byte[]>();
        private int m_LastCookie;
        private _DScanCtrlEvents_Event m_EventProvider;
        private byte[] m_LastFrame;
        private string[] m_RecognizedCard;

        public short CurrentDevice;
        public bool Open;
        public bool Previewing;
        public short Resolution;
        public short ScanSize;
        public short VideoRotate;
        public short VideoColor;
        public short ThresVal;
        public short[] ScanSizeCustom;
        public float JpegQuality;
        public bool Mirror;
        public bool Flip;
        public short CenterX;
        public short CenterY;
        public bool TifZip;
        public short FrameWidth = ResolutionWidths[0];
        public short FrameHeight = ResolutionHeights[0];

        /// <summary>
        /// The card on the glass: name, sex, nation, born, address, number, police and active, in
        /// the getters' order; null when there is none.
        /// </summary>
        public string[] IDCard;

        public ScanCtrlStandIn(params string[] devices)
        {
            this.m_Devices = devices;
        }

        /// <summary>
        /// Made on first use as the runtime makes it for the control: the provider named on
        /// _DScanCtrlEvents_Event, around this object as its connection point container.
        /// </summary>
        private _DScanCtrlEvents_Event EventProvider
        {
            get
            {
                if (this.m_EventProvider == null)
                {
                    Type providerType = typeof(_DScanCtrlEvents_Event).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
                    this.m_EventProvider = (_DScanCtrlEvents_Event) Activator.CreateInstance(providerType, this);
                }
                return this.m_EventProvider;
            }
        }

        public event _DScanCtrlEvents_ScanFinishedEventHandler ScanFinished
        {
            add { this.EventProvider.ScanFinished += value; }
            remove { this.EventProvider.ScanFinished -= value; }
        }

        /// <summary>
        /// What releasing the control's wrapper does: the provider detaches its sinks.
        /// </summary>
        public void Dispose()
        {
            (this.m_EventProvider as IDisposable)?.Dispose();
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(_DScanCtrlEvents).GUID)
            {
                throw new COMException("No connection point for " + riid, CONNECT_E_NOCONNECTION);
            }
            ppCP = this;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            // COM's IConnectionPointContainer must hand back an enumerator here and does not allow
            // E_NOTIMPL; this stub throws NotImplementedException instead, so nothing can
            // enumerate its connection points.
            throw new NotImplementedException();
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(_DScanCtrlEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++this.m_LastCookie;
            // COM's Advise queries the sink for the outgoing interface and fails with
            // CONNECT_E_CANNOTCONNECT when it is missing, and refuses a null sink with E_POINTER;
            // this stub casts instead, so such a sink throws InvalidCastException and a null sink
            // is stored.
            this.m_Sinks.Add(pdwCookie, (_DScanCtrlEvents) pUnkSink);
        }

        public void Unadvise(int dwCookie)
        {
            if (!this.m_Sinks.Remove(dwCookie))
            {
                throw new COMException("No connection for cookie " + dwCookie, CONNECT_E_NOCONNECTION);
            }
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotImplementedException();
        }

        public short GetDeviceCount()
        {
            return (short) this.m_Devices.Length;
        }

        public string GetDevName(short iIndex)
        {
            return iIndex >= 0 && iIndex < this.m_Devices.Length ? this.m_Devices[iIndex] : "";
        }

        public bool SetCurDev(short iIndex)
        {
            return Accept(iIndex, this.m_Devices.Length, ref this.CurrentDevice);
        }

        public bool OpenDevice()
        {
            this.Open = this.m_Devices.Length > 0;
            return this.Open;
        }

        public bool IsConnect()
        {
            return this.Open;
        }

        public bool CloseDevice()
        {
            this.Open = false;
            this.Previewing = false;
            return true;
        }

        public void StartPreview()
        {
            this.Previewing = this.Open;
        }

        public void StopPreview()
        {
            this.Previewing = false;
        }

        public short GetResolutionCount()
        {
            return (short) ResolutionWidths.Length;
        }

        public short GetResolutionWidth(short idx)
        {
            return ResolutionWidths[idx];
        }

        public short GetResolutionHeight(short idx)
        {
            return ResolutionHeights[idx];
        }

        public bool SetResolution(short idx)
        {
            if (!Accept(idx, ResolutionWidths.Length, ref this.Resolution))
            {
                return false;
            }
            this.FrameWidth = ResolutionWidths[idx];
            this.FrameHeight = ResolutionHeights[idx];
            return true;
        }

        public short GetScanSizeCount()
        {
            return ScanSizeCount;
        }

        public bool SetScanSize(short idx)
        {
            return Accept(idx, ScanSizeCount, ref this.ScanSize);
        }

        public bool SetVideoRotate(short idx)
        {
            return Accept(idx, 4, ref this.VideoRotate);
        }

        public bool SetVideoColor(short idx)
        {
            return Accept(idx, 3, ref this.VideoColor);
        }

        public bool SetThresVal(short idx)
        {
            return Accept(idx, 256, ref this.ThresVal);
        }

        public void SetScanSizeCustom(short t, short b, short l, short r)
        {
            this.ScanSizeCustom = new short[] { t, b, l, r };
        }

        public void SetJpegQuality(float quality)
        {
            this.JpegQuality = quality;
        }

        public void SetMirror(bool bMirror)
        {
            this.Mirror = bMirror;
        }

        public void SetFlip(bool bFlip)
        {
            this.Flip = bFlip;
        }

        public void SetCenter(short x, short y)
        {
            this.CenterX = x;
            this.CenterY = y;
        }

        public void SetCenterX(short x)
        {
            this.CenterX = x;
        }

        public void SetCenterY(short y)
        {
            this.CenterY = y;
        }

        public bool SetTifZip(bool unzip)
        {
            this.TifZip = unzip;
            return true;
        }

        /// <summary>
        /// The control's own property and about dialogs, which the stand-in does not have.
        /// </summary>
        public void Property()
        {
        }

        public void AboutBox()
        {
        }

        public bool Scan(string filename)
        {
            if (!this.Open)
            {
                return false;
            }
            File.WriteAllBytes(filename, this.Frame());
            foreach (_DScanCtrlEvents sink in new List<_DScanCtrlEvents>(this.m_Sinks.Values))
            {
                sink.ScanFinished(filename);
            }
            return true;
        }

        public bool QuickScan(string filename)
        {
            return this.Scan(filename);
        }

        public string ScanBase64(string filename)
        {
            return this.Scan(filename) ? Convert.ToBase64String(File.ReadAllBytes(filename)) : "";
        }

        public string GetPhotoBuffer()
        {
            return this.m_LastFrame == null ? "" : Convert.ToBase64String(this.m_LastFrame);
        }

        public short ScanPage()
        {
            this.m_Pages.Add(this.Frame());
            return (short) this.m_Pages.Count;
        }

        public short ScanFront()
        {
            return this.ScanPage();
        }

        public string ScanBack()
        {
            return Convert.ToBase64String(this.Frame());
        }

        public short SaveTifFile(string filename)
        {
            using (FileStream file = File.Create(filename))
            {
                foreach (byte[] page in this.m_Pages)
                {
                    file.Write(page);
                }
            }
            short count = (short) this.m_Pages.Count;
            this.m_Pages.Clear();
            return count;
        }

        public bool SaveToURL(string url, string filename)
        {
            return Post(url, File.ReadAllBytes(filename));
        }

        public bool Scan2HttpServer(string url)
        {
            return Post(url, this.Frame());
        }

        /// <summary>
        /// ftppath is the server and folder; the new frame goes there as filename.
        /// </summary>
        public bool Scan2FTP(string username, string password, string ftppath, string filename, short ftpport)
        {
            try
            {
#pragma warning disable SYSLIB0014
                FtpWebRequest request = (FtpWebRequest) WebRequest.Create(new UriBuilder("ftp://" + ftppath + "/" + filename) { Port = ftpport }.Uri);
#pragma warning restore SYSLIB0014
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(username, password);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(this.Frame());
                }
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        /// <summary>
        /// The stand-in draws no text; it answers whether there is a file to draw on.
        /// </summary>
        public bool AddText(string filepath, short x, short y, string text)
        {
            return File.Exists(filepath);
        }

        public bool ResampleImage(short width, short height)
        {
            if (width <= 0 || height <= 0)
            {
                return false;
            }
            this.FrameWidth = width;
            this.FrameHeight = height;
            return true;
        }

        public bool DeleteMyFile(string filename)
        {
            bool existed = File.Exists(filename);
            File.Delete(filename);
            return existed;
        }

        public bool IDCardRecognize()
        {
            this.m_RecognizedCard = this.Open ? this.IDCard : null;
            return this.m_RecognizedCard != null;
        }

        public string GetIDCardName()
        {
            return this.IDCardField(0);
        }

        public string GetIDCardSex()
        {
            return this.IDCardField(1);
        }

        public string GetIDCardNation()
        {
            return this.IDCardField(2);
        }

        public string GetIDCardBorn()
        {
            return this.IDCardField(3);
        }

        public string GetIDCardAddr()
        {
            return this.IDCardField(4);
        }

        public string GetIDCardNo()
        {
            return this.IDCardField(5);
        }

        public string GetIDCardPolice()
        {
            return this.IDCardField(6);
        }

        public string GetIDCardActive()
        {
            return this.IDCardField(7);
        }

        /// <summary>
        /// Writes the card's photo, a frame, to the file and returns its base64.
        /// </summary>
        public string GetIDCardPICBase64(string filename)
        {
            if (this.m_RecognizedCard == null)
            {
                return "";
            }
            byte[] photo = this.Frame();
            File.WriteAllBytes(filename, photo);
            return Convert.ToBase64String(photo);
        }

        private string IDCardField(int index)
        {
            return this.m_RecognizedCard == null ? "" : this.m_RecognizedCard[index];
        }

        /// <summary>
        /// The camera sees a blank page: a white 8-bit PGM of the current frame size.
        /// </summary>
        private byte[] Frame()
        {
            byte[] header = Encoding.ASCII.GetBytes("P5\n" + this.FrameWidth + " " + this.FrameHeight + "\n255\n");
            byte[] frame = new byte[header.Length + this.FrameWidth * this.FrameHeight];
            header.CopyTo(frame, 0);
            Array.Fill(frame, (byte) 255, header.Length, frame.Length - header.Length);
            this.m_LastFrame = frame;
            return frame;
        }

        private static bool Accept(short idx, int count, ref short setting)
        {
            if (idx < 0 || idx >= count)
            {
                return false;
            }
            setting = idx;
            return true;
        }

        private static bool Post(string url, byte[] body)
        {
            try
            {
                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(body) }))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }
    }
}
