// Stand-in for DirectShow and the USB camera, which this machine lacks: a filter graph with its video
// window, a capture graph builder, a sample grabber and one capture device. The program reaches them
// through its own COM code: CoCreateInstance of the native ole32 stand-in (ole32.c) hands each request
// to ComServer.Create here.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DShowNET
{
    /* Makes the stand-in objects for the native CoCreateInstance */
    internal static class ComServer
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        private delegate int Creator(ref Guid clsid, ref Guid iid, out IntPtr ppv);

        private static readonly Creator creator = Create;

        [DllImport("ole32")]
        private static extern void RegisterCreator(Creator creator);

        internal static void Register()
        {
            RegisterCreator(creator);
        }

        private static int Create(ref Guid clsid, ref Guid iid, out IntPtr ppv)
        {
            ppv = IntPtr.Zero;
            object created;
            if (clsid == Clsid.FilterGraph) created = new FilterGraph();
            else if (clsid == Clsid.CaptureGraphBuilder2) created = new CaptureGraphBuilder();
            else if (clsid == Clsid.SampleGrabber) created = new SampleGrabber();
            else if (clsid == Clsid.StandInCamera) created = new StandInCamera();
            else return REGDB_E_CLASSNOTREG;

            IntPtr unknown = Marshal.GetIUnknownForObject(created);
            int hr = Marshal.QueryInterface(unknown, ref iid, out ppv);
            Marshal.Release(unknown);
            return hr;
        }
    }

    /* Where a filter hands its frames on: 320x240 RGB24 bottom-up */
    internal interface IFrameSink
    {
        void Deliver(double sampleTime, IntPtr buffer, int length);
    }

    /* The stand-in camera's device moniker: binding it makes the capture filter through COM activation */
    internal class StandInMoniker : UCOMIMoniker
    {
        public void BindToObject(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, ref Guid riidResult, out object ppvResult)
        {
            ppvResult = Activator.CreateInstance(Type.GetTypeFromCLSID(Clsid.StandInCamera));
        }

        public void GetClassID(out Guid pClassID) { throw new NotImplementedException(); }
        public int IsDirty() { throw new NotImplementedException(); }
        public void Load(UCOMIStream pStm) { throw new NotImplementedException(); }
        public void Save(UCOMIStream pStm, bool fClearDirty) { throw new NotImplementedException(); }
        public void GetSizeMax(out long pcbSize) { throw new NotImplementedException(); }
        public void BindToStorage(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, ref Guid riid, out object ppvObj) { throw new NotImplementedException(); }
        public void Reduce(UCOMIBindCtx pbc, int dwReduceHowFar, ref UCOMIMoniker ppmkToLeft, out UCOMIMoniker ppmkReduced) { throw new NotImplementedException(); }
        public void ComposeWith(UCOMIMoniker pmkRight, bool fOnlyIfNotGeneric, out UCOMIMoniker ppmkComposite) { throw new NotImplementedException(); }
        public void Enum(bool fForward, out UCOMIEnumMoniker ppenumMoniker) { throw new NotImplementedException(); }
        public void IsEqual(UCOMIMoniker pmkOtherMoniker) { throw new NotImplementedException(); }
        public void Hash(out int pdwHash) { throw new NotImplementedException(); }
        public void IsRunning(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, UCOMIMoniker pmkNewlyRunning) { throw new NotImplementedException(); }
        public void GetTimeOfLastChange(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, out FILETIME pFileTime) { throw new NotImplementedException(); }
        public void Inverse(out UCOMIMoniker ppmk) { throw new NotImplementedException(); }
        public void CommonPrefixWith(UCOMIMoniker pmkOther, out UCOMIMoniker ppmkPrefix) { throw new NotImplementedException(); }
        public void RelativePathTo(UCOMIMoniker pmkOther, out UCOMIMoniker ppmkRelPath) { throw new NotImplementedException(); }
        public void GetDisplayName(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, out string ppszDisplayName) { throw new NotImplementedException(); }
        public void ParseDisplayName(UCOMIBindCtx pbc, UCOMIMoniker pmkToLeft, string pszDisplayName, out int pchEaten, out UCOMIMoniker ppmkOut) { throw new NotImplementedException(); }
        public void IsSystemMoniker(out int pdwMksys) { throw new NotImplementedException(); }
    }

    /* The capture device: draws its own frames, which change from frame to frame, on its own thread */
    internal class StandInCamera : IBaseFilter, ISpecifyPropertyPages
    {
        internal const int Width = 320;
        internal const int Height = 240;
        internal const int ImageSize = Width * Height * 3;
        private const int FrameMilliseconds = 66;

        internal IFrameSink captureSink;
        internal IFrameSink previewSink;
        private Thread thread;
        private volatile bool running;

        internal void Run()
        {
            if (running) return;
            running = true;
            thread = new Thread(Stream);
            thread.IsBackground = true;
            thread.Start();
        }

        public int Stop()
        {
            running = false;
            if (thread != null && thread != Thread.CurrentThread) thread.Join();
            thread = null;
            return 0;
        }

        public int GetPages(out DsCAUUID pPages)
        {
            pPages = new DsCAUUID();
            return 0;
        }

        private void Stream()
        {
            byte[] frame = new byte[ImageSize];
            IntPtr buffer = Marshal.AllocHGlobal(ImageSize);
            try
            {
                for (int number = 0; running; number++)
                {
                    Draw(frame, number);
                    Marshal.Copy(frame, 0, buffer, ImageSize);
                    double sampleTime = number * FrameMilliseconds / 1000.0;
                    IFrameSink sink = captureSink;
                    if (sink != null) sink.Deliver(sampleTime, buffer, ImageSize);
                    sink = previewSink;
                    if (sink != null) sink.Deliver(sampleTime, buffer, ImageSize);
                    Thread.Sleep(FrameMilliseconds);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /* A colour gradient whose red part and a light bar move with the frame number; rows bottom-up, BGR */
        private static void Draw(byte[] frame, int number)
        {
            int bar = (number * 4) % Width;
            for (int row = 0; row < Height; row++)
            {
                int y = Height - 1 - row;
                for (int x = 0; x < Width; x++)
                {
                    int i = (row * Width + x) * 3;
                    bool onBar = x >= bar && x < bar + 8;
                    frame[i] = onBar ? (byte)255 : (byte)(x * 255 / Width);
                    frame[i + 1] = onBar ? (byte)255 : (byte)(y * 255 / Height);
                    frame[i + 2] = onBar ? (byte)255 : (byte)((number * 8 + x / 2) & 0xff);
                }
            }
        }
    }

    /* The filter graph, with its media control, media events and video window */
    internal class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IVideoWindow, IFrameSink
    {
        private const int E_ABORT = unchecked((int)0x80004004);

        private ArrayList filters = new ArrayList();
        private VideoRenderer renderer;
        private Rectangle position;
        private bool visible;

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            filters.Add(pFilter);
            return 0;
        }

        public int Run()
        {
            foreach (object filter in filters)
            {
                if (filter is StandInCamera) ((StandInCamera)filter).Run();
            }
            return 0;
        }

        public int Stop()
        {
            foreach (IBaseFilter filter in filters) filter.Stop();
            return 0;
        }

        public int GetEvent(out DsEvCode lEventCode, out int lParam1, out int lParam2, int msTimeout)
        {
            lEventCode = DsEvCode.None;
            lParam1 = lParam2 = 0;
            return E_ABORT;
        }

        public int FreeEventParams(DsEvCode lEventCode, int lParam1, int lParam2)
        {
            return 0;
        }

        public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData)
        {
            return 0;
        }

        public int put_WindowStyle(int windowStyle)
        {
            return 0;
        }

        public int put_Visible(int visible)
        {
            this.visible = visible != DsHlp.OAFALSE;
            if (renderer != null) renderer.Visible = this.visible;
            return 0;
        }

        /* The video window is a child of the owner window */
        public int put_Owner(IntPtr owner)
        {
            if (renderer != null)
            {
                VideoRenderer old = renderer;
                renderer = null;
                old.Parent = null;
                old.Dispose();
            }
            Control ownerControl = Control.FromHandle(owner);
            if (ownerControl == null) return 0;

            renderer = new VideoRenderer();
            renderer.Bounds = position;
            renderer.Visible = visible;
            ownerControl.Controls.Add(renderer);
            renderer.CreateControl();
            return 0;
        }

        public int SetWindowPosition(int left, int top, int width, int height)
        {
            position = new Rectangle(left, top, width, height);
            if (renderer != null) renderer.Bounds = position;
            return 0;
        }

        public void Deliver(double sampleTime, IntPtr buffer, int length)
        {
            VideoRenderer target = renderer;
            if (target != null) target.ShowFrame(buffer);
        }
    }

    /* Draws the frames of the preview into its window */
    internal class VideoRenderer : Control
    {
        private Bitmap frame;

        public VideoRenderer()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        internal void ShowFrame(IntPtr buffer)
        {
            Bitmap bitmap = new Bitmap(StandInCamera.Width, StandInCamera.Height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[bitmap.Width * 3];
            for (int y = 0; y < bitmap.Height; y++)
            {
                Marshal.Copy(new IntPtr(buffer.ToInt64() + (bitmap.Height - 1 - y) * row.Length), row, 0, row.Length);
                Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + y * data.Stride), row.Length);
            }
            bitmap.UnlockBits(data);

            Bitmap old;
            lock (this)
            {
                old = frame;
                frame = bitmap;
            }
            if (old != null) old.Dispose();
            try
            {
                if (IsHandleCreated && !IsDisposed) BeginInvoke(new MethodInvoker(Invalidate));
            }
            catch (Exception)
            {
                /* the window has gone */
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            lock (this)
            {
                if (frame != null) e.Graphics.DrawImage(frame, ClientRectangle);
            }
        }
    }

    /* The capture graph builder: connects the camera's capture pin to a filter, its preview pin to the video window */
    internal class CaptureGraphBuilder : ICaptureGraphBuilder2
    {
        private const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        private const int E_INVALIDARG = unchecked((int)0x80070057);

        private FilterGraph graph;

        public int SetFiltergraph(IGraphBuilder pfg)
        {
            graph = pfg as FilterGraph;
            return graph == null ? E_INVALIDARG : 0;
        }

        public int RenderStream(ref Guid pCategory, ref Guid pType, object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer)
        {
            StandInCamera camera = pSource as StandInCamera;
            if (graph == null) return E_UNEXPECTED;
            if (camera == null || pType != MediaType.Video) return E_INVALIDARG;

            IFrameSink sink = pfRenderer == null ? graph : pfRenderer as IFrameSink;
            if (sink == null) return E_INVALIDARG;
            if (pCategory == PinCategory.Capture) camera.captureSink = sink;
            else if (pCategory == PinCategory.Preview) camera.previewSink = sink;
            else return E_INVALIDARG;
            return 0;
        }
    }

    /* The sample grabber: hands each frame to its callback (BufferCB) while it has one */
    internal class SampleGrabber : IBaseFilter, ISampleGrabber, IFrameSink
    {
        private ISampleGrabberCB callback;
        private int whichMethod;

        public int Stop()
        {
            return 0;
        }

        public int SetOneShot(bool OneShot)
        {
            return 0;
        }

        public int SetMediaType(AMMediaType pmt)
        {
            return 0;
        }

        public int SetBufferSamples(bool BufferThem)
        {
            return 0;
        }

        public int GetConnectedMediaType(AMMediaType pmt)
        {
            VideoInfoHeader header = new VideoInfoHeader();
            header.BmiHeader.Size = Marshal.SizeOf(typeof(BitmapInfoHeader));
            header.BmiHeader.Width = StandInCamera.Width;
            header.BmiHeader.Height = StandInCamera.Height;
            header.BmiHeader.Planes = 1;
            header.BmiHeader.BitCount = 24;
            header.BmiHeader.ImageSize = StandInCamera.ImageSize;

            pmt.majorType = MediaType.Video;
            pmt.subType = MediaSubType.RGB24;
            pmt.formatType = FormatType.VideoInfo;
            pmt.sampleSize = StandInCamera.ImageSize;
            pmt.formatSize = Marshal.SizeOf(typeof(VideoInfoHeader));
            pmt.formatPtr = Marshal.AllocCoTaskMem(pmt.formatSize);
            Marshal.StructureToPtr(header, pmt.formatPtr, false);
            return 0;
        }

        public int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback)
        {
            lock (this)
            {
                callback = pCallback;
                whichMethod = WhichMethodToCallback;
            }
            return 0;
        }

        public void Deliver(double sampleTime, IntPtr buffer, int length)
        {
            ISampleGrabberCB cb;
            lock (this)
            {
                cb = whichMethod == 1 ? callback : null;
            }
            if (cb != null) cb.BufferCB(sampleTime, buffer, length);
        }
    }
}
