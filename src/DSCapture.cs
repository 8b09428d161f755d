using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using DShowNET;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace PanoramaCam
{
    public class DSCapture : Form, ISampleGrabberCB
    {
        private const int WS_CHILD = 0x40000000;

        private const int WS_CLIPCHILDREN = 0x2000000;

        /// <summary>
        /// WM_APP + 1, a private message for graph events.
        /// </summary>
        public const int WM_GRAPHNOTIFY = 0x8001;

        private bool active = false;

        private bool capturedFlag = false;

        private bool updatedFlag = false;

        private ArrayList captureDevices; /* Capture device moniker enumeration */

        private IBaseFilter captureFilter; /* Capture device */

        private IGraphBuilder graphBuilder; /* Main filter graph */

        private IVideoWindow videoWindow; /* Preview window for video image */

        private IMediaControl mediaControl; /* Media control */

        private IMediaEventEx mediaEvent; /* Stream event notification */

        private ICaptureGraphBuilder2 captureGraphBuilder; /* Overall graph builder */

        private ISampleGrabber sampleGrabber; /* Interface to grab still image */

        private IBaseFilter grabFilter; /* Filter to grab still image */

        /// <summary>
        /// Copied from the connected media type in SetupGraph. Its width, height and ImageSize
        /// drive StartGrabber and OnCaptureDone.
        /// </summary>
        private VideoInfoHeader videoInfoHeader;

        private byte[] frameArray; /* Pointer to captured image buffer */

        private Bitmap capturedBitmap; /* Recent captured bitmap */

        private ISpecifyPropertyPages specifyPropertyPages; /* Interface to capture device  property pages  */

        private Thread propertyThread;        /* Thread used to generate property page */

        private CaptureForm parentForm;

        Panel videoPanel;

        private int videoNum;

        private bool previewEnabled;

        public DSCapture()
        {
        }

        public DSCapture(CaptureForm parentForm, Panel videoPanel, int videoNum)
        {
            this.parentForm = parentForm;
            this.videoPanel = videoPanel;
            this.videoNum = videoNum;

            /* Find the video input devices and start the one numbered videoNum */
            if (!DShowNET.Device.DsDev.GetDevicesOfCat(FilterCategory.VideoInputDevice, out this.captureDevices) || videoNum >= this.captureDevices.Count) return;
            // videoNum is a zero-based index into the enumerated devices. active stays false if
            // enumeration fails, the index is too high, or any init step fails.
            this.active = InitVideo(((DShowNET.Device.DsDevice)this.captureDevices[videoNum]).Mon);
        }

        /// <summary>
        /// With cObjects 1, ppUnk passes a pointer to a single interface pointer.
        /// </summary>
        [DllImport("olepro32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        private static extern int OleCreatePropertyFrame(
        IntPtr hwndOwner, /* Parent window */
        int x, /* Horizontal position for dialog box */
        int y, /* Vertical position for dialog box */
        [MarshalAs(UnmanagedType.LPWStr)] string lpszCaption, /* Caption for dialog box */
        int cObjects, /* Number of pointers in lpUnk */
        [In, MarshalAs(UnmanagedType.Interface)] ref object ppUnk, /* Pointer to objects for which to display property pages */
        int cPages, /* Number of property pages */
        IntPtr pPageClsID, /* Array of CLSIDs for property pages */
        int lcid, /* Locale identifier for the dialog box */
        int dwReserved, /* Reserved */
        IntPtr pvReserved); /* Reserved */

        ~DSCapture()
        {
            if (this.propertyThread != null)
            {
                this.propertyThread.Abort();
                this.propertyThread = null;
            }

            CloseInterfaces();
        }


        private Boolean InitVideo(UCOMIMoniker moniker)
        {
            try
            {
                // Order matters: the graph needs the filter, window setup needs the graph
                // interfaces, and Run comes last. Each step shows its own message and returns
                // false on failure.
                if (!CreateCaptureDevice(moniker)) return false; /* create capture device */

                if (!GetInterfaces()) return false; /* Get the interfaces */
                if (!SetupGraph()) return false; /* build filter graph */
                if (!SetupVideoWindow()) return false; /* setup video window */

                int hr = mediaControl.Run(); /* start capturing */
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("ビデオストリームを正常に読み込めません．\r\n" + ex.ToString());
                return false;
            }
        }

        /* Create the video capture device */
        private Boolean CreateCaptureDevice(UCOMIMoniker moniker)
        {
            object capObject = null;

            try
            {
                Guid capFilterID = typeof(IBaseFilter).GUID;

                moniker.BindToObject(null, null, ref capFilterID, out capObject); /* Create a capture filter for the device */
                captureFilter = (IBaseFilter)capObject;

                // A device filter without ISpecifyPropertyPages throws here, so creation fails.
                this.specifyPropertyPages = (ISpecifyPropertyPages)captureFilter;

                // Ownership passes to captureFilter; clearing capObject keeps the finally block
                // from releasing it.
                capObject = null;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("キャプチャデバイスを作成できません．\r\n" + ex.ToString());
                return false;
            }
            finally
            {
                if (capObject != null)
                {
                    Marshal.ReleaseComObject(capObject);
                    capObject = null;
                }
            }
        }

        /* Get the required interfaces */
        private Boolean GetInterfaces()
        {
            Type comType = null;
            object comObj = null;
            try
            {
                comType = Type.GetTypeFromCLSID(Clsid.FilterGraph); /* Get filter graph interface */
                if (comType == null) throw new NotImplementedException(@"DirectShowのFiterGraphオブジェクトが作成できません．");
                comObj = Activator.CreateInstance(comType);
                this.graphBuilder = (IGraphBuilder)comObj;
                // Cleared once stored, so the finally block releases only an object left from a
                // failing step.
                comObj = null;

                comType = Type.GetTypeFromCLSID(Clsid.CaptureGraphBuilder2); /* Get capture graph builder interface */
                comObj = Activator.CreateInstance(comType);
                this.captureGraphBuilder = (ICaptureGraphBuilder2)comObj;
                comObj = null;

                comType = Type.GetTypeFromCLSID(Clsid.SampleGrabber); /* Get grabber interface */
                if (comType == null) throw new NotImplementedException(@"DirectShowのSampleGrabberオブジェクトが作成できません．");
                comObj = Activator.CreateInstance(comType);
                this.sampleGrabber = (ISampleGrabber)comObj;
                comObj = null;

                // These casts query the graph and grabber for further interfaces, not new objects.
                // So CloseInterfaces releases only graphBuilder and sampleGrabber.
                this.mediaControl = (IMediaControl)this.graphBuilder;
                this.videoWindow = (IVideoWindow)this.graphBuilder;
                this.mediaEvent = (IMediaEventEx)this.graphBuilder;
                this.grabFilter = (IBaseFilter)this.sampleGrabber;

                return true;

            }
            catch (Exception ex)
            {
                MessageBox.Show("インタフェースの取得に失敗しました．\r\n" + ex.ToString());
                return false;
            }
            finally
            {
                if (comObj != null)
                {
                    Marshal.ReleaseComObject(comObj);
                    comObj = null;
                }
            }
        }

        private Boolean SetupGraph()
        {
            try
            {
                // Binds the builder to graphBuilder; the RenderStream calls below depend on it.
                int hr = this.captureGraphBuilder.SetFiltergraph(this.graphBuilder);
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                hr = this.graphBuilder.AddFilter(captureFilter, @"Video Capture Device"); /* Add capture filter to our graph. */
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                AMMediaType mediaType = new AMMediaType();
                mediaType.majorType = DShowNET.MediaType.Video;
                mediaType.subType = MediaSubType.RGB24;
                mediaType.formatType = FormatType.VideoInfo;

                // Must precede RenderStream: the grabber then connects only as video RGB24 with a
                // VIDEOINFOHEADER. OnCaptureDone relies on 3 bytes per pixel.
                hr = this.sampleGrabber.SetMediaType(mediaType);
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                hr = this.graphBuilder.AddFilter(this.grabFilter, @"Frame Grab Filter"); /* add Sample Grabber hook */
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                Guid cat = PinCategory.Capture; /* Render the capture pin on the video capture filter */
                Guid med = DShowNET.MediaType.Video; /* Use this instead of hr = my._graphBuilder.Render(pinOut); */
                // With the grabber as sink, frames from the capture pin reach BufferCB.
                hr = this.captureGraphBuilder.RenderStream(
                    ref cat,
                    ref med,
                    this.captureFilter, /* not reference ! */
                    null,
                    this.grabFilter);

                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                cat = PinCategory.Preview; /* Render the capture pin on the video capture filter */
                med = DShowNET.MediaType.Video; /* Use this instead of hr = my._graphBuilder.Render(pinOut); */
                // A null sink renders the preview pin to the default video renderer, whose window
                // videoWindow controls.
                hr = this.captureGraphBuilder.RenderStream(
                    ref cat,
                    ref med,
                    this.captureFilter, /* not reference ! */
                    null,
                    null);

                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                mediaType = new AMMediaType();
                hr = this.sampleGrabber.GetConnectedMediaType(mediaType); /* Get information of captured frame */
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                // Only VIDEOINFOHEADER layouts are read. Any other format throws into the message
                // box and init fails.
                if (mediaType.formatType != FormatType.VideoInfo || mediaType.formatPtr == IntPtr.Zero) throw new NotSupportedException(@"キャプチャ(Grab)できないメディアフォーマットです．");

                /* Retrieve the video dimensions	for saving captured image */
                this.videoInfoHeader = (VideoInfoHeader)Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader));
                // The header has been copied, so the CoTaskMem format block the grabber allocated
                // is freed here.
                Marshal.FreeCoTaskMem(mediaType.formatPtr); mediaType.formatPtr = IntPtr.Zero;

                /* Don't buffer the samples as they pass through */
                hr = this.sampleGrabber.SetBufferSamples(false);

                /* Keep grabbing continuously */
                if (hr == 0) hr = this.sampleGrabber.SetOneShot(false);

                /* No callback until a grab is requested */
                if (hr == 0) hr = this.sampleGrabber.SetCallback(null, 0);

                // If one of the three calls returns nonzero, the later ones are skipped. A
                // positive result skips them without throwing.
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                return true;

            }
            catch (Exception ex)
            {
                MessageBox.Show(@"フィルターグラフの設定に失敗しました．" + ex.ToString());
                return false;
            }
        }

        private Boolean SetupVideoWindow()
        {
            try
            {
                // The renderer window becomes a clipped child of the panel. It is sized to the
                // panel's client area before it is shown.
                int hr = this.videoWindow.put_Owner(this.videoPanel.Handle);/* attach video window to Panel for video display */
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                hr = this.videoWindow.put_WindowStyle(WS_CHILD | WS_CLIPCHILDREN);
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                ResizeVideoWindow(); /* Adjust video image size in the panel */

                hr = this.videoWindow.put_Visible(DsHlp.OATRUE); /* make it visible */
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                // Graph events arrive as WM_GRAPHNOTIFY posted to this form; reading Handle here
                // creates the handle.
                hr = this.mediaEvent.SetNotifyWindow(this.Handle, WM_GRAPHNOTIFY, IntPtr.Zero); /* set window to receive events */
                if (hr < 0) Marshal.ThrowExceptionForHR(hr);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("ビデオウインドウ（表示領域）の初期化に失敗しました．\r\n" + ex.ToString());
                return false;
            }
        }

        /* Adjust the size of video image in the panel */
        private void ResizeVideoWindow()
        {
            if (this.videoWindow != null)
            {
                Rectangle rc = videoPanel.ClientRectangle;
                // SetWindowPosition takes width and height. The client rectangle starts at 0,0, so
                // Right and Bottom are those sizes.
                this.videoWindow.SetWindowPosition(0, 0, rc.Right, rc.Bottom);
            }
        }

        /* Taking and setup space to save captured image  */
        public Boolean StartGrabber()
        {
            // Null when initialization failed or after CloseInterfaces.
            if (this.sampleGrabber == null) return false;

            int hr, bufferSize;

            if (this.frameArray == null)
            {
                bufferSize = this.videoInfoHeader.BmiHeader.ImageSize;
                if (bufferSize < 1000 || bufferSize > 16000000) return false;
                // ImageSize is bytes per frame, e.g. 640x480 RGB24 gives 921600, so the array
                // holds 985600. Sizes outside 1000..16000000 refuse the grab.
                this.frameArray = new byte[bufferSize + 64000]; /* Allocate enough space for bitmap buffer */
            }

            // Detach the shown image from the picture box before disposing it, so the control
            // never holds a disposed image.
            Image image = this.parentForm.PictureBoxImage;
            this.parentForm.PictureBoxImage = null;
            if (image != null) image.Dispose();

            // Must be cleared before the callback is armed, or BufferCB would drop every frame.
            this.capturedFlag = false;

            try
            {
                // Mode 1 routes samples to BufferCB rather than SampleCB.
                hr = this.sampleGrabber.SetCallback(this, 1);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }

            return true;
        }

        protected override void WndProc(ref Message m)
        {
            // Graph messages are consumed here and not passed to the base form.
            if (m.Msg == WM_GRAPHNOTIFY)
            {
                if (this.mediaEvent != null) OnGraphNotify();
            }
            else base.WndProc(ref m);
        }

        public void OnGraphNotify()
        {
            DsEvCode code;
            int p1, p2;
            int hr = 0;

            // Drains every queued event. The zero timeout returns at once on an empty queue,
            // ending the loop. Each retrieved event's parameters are freed.
            while (hr == 0)
            {
                hr = this.mediaEvent.GetEvent(out code, out p1, out p2, 0); /* Get each event parameters from queue */
                if (hr < 0) return;
                hr = this.mediaEvent.FreeEventParams(code, p1, p2); /* Free memory assigned by callee */
            }
        }

        /* These methods are not used, but must be present.*/
        int ISampleGrabberCB.SampleCB(double SampleTime, IMediaSample pSample)
        {
            return 0;
        }

        /* Callback which is called when buffer filled with image becomes availale to use */
        int ISampleGrabberCB.BufferCB(double SampleTime, IntPtr pBuffer, int BufferLength)
        {
            // Runs on the graph's streaming thread. Only the first buffer after StartGrabber is
            // kept. capturedFlag and the nulled frameArray make later calls return at once until
            // the next StartGrabber.
            if (this.capturedFlag || this.frameArray == null) return 0; /* Already recorded */

            this.capturedFlag = true; /* Set the flag to inform that image data was updated */

            // Copies only when the sample fits the array sized from ImageSize plus slack.
            if (pBuffer != IntPtr.Zero && BufferLength > 1000 && BufferLength <= this.frameArray.Length)
                Marshal.Copy(pBuffer, this.frameArray, 0, BufferLength); /* Save image to managed code byte array */

            try
            {
                // BeginInvoke hands the conversion to the form's UI thread. The form handle this
                // needs was created when SetupVideoWindow read this.Handle.
                this.BeginInvoke(new CaptureDone(OnCaptureDone)); /* This function is called from different thread, so it should be synchronized */
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return 0;
        }

        private delegate void CaptureDone();

        private void OnCaptureDone()
        {
            try
            {
                if (this.sampleGrabber == null) return; /* Stop the grabber	*/
                // Disarm first so no further BufferCB calls arrive while frameArray is converted
                // and then dropped.
                int hr = this.sampleGrabber.SetCallback(null, 0); /* ignore future callbacks */

                /* Convert array of bytes into array of pixels */

                int width = this.videoInfoHeader.BmiHeader.Width;
                int height = this.videoInfoHeader.BmiHeader.Height;
                // A width that is a multiple of 4 makes width * 3 a multiple of 4, so source rows
                // carry no padding and stride matches the buffer layout. An out-of-range size
                // returns after the callback is disarmed. In that case frameArray is kept and
                // isUpdated is not set.
                if ((width & 3) != 0 || width < 32 || width > 4096 || height < 32 || height > 4096) return;
                // Bytes per 24-bit row, e.g. 640 pixels give 1920.
                int stride = width * 3;

                /* Copy the bottom-up rows into a bitmap that owns its pixels: Mono's GDI+ can't draw or copy a 24-bit bitmap over the caller's buffer */
                this.capturedBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                System.Drawing.Imaging.BitmapData bitmapData = this.capturedBitmap.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                for (int y = 0; y < height; y++)
                {
                    // The sample buffer is bottom-up, so bitmap row y comes from source row
                    // height-1-y. At height 480, y = 0 reads from offset 479 * stride. Destination
                    // rows step by bitmapData.Stride, which may be larger than stride.
                    Marshal.Copy(this.frameArray, (height - 1 - y) * stride, new IntPtr(bitmapData.Scan0.ToInt64() + (long)y * bitmapData.Stride), stride);
                }
                this.capturedBitmap.UnlockBits(bitmapData);
                // Dropping the array makes BufferCB ignore stray calls and makes the next
                // StartGrabber allocate afresh.
                this.frameArray = null;

                // Read through isUpdated, whose setter lets the reader reset it.
                this.updatedFlag = true;

            }
            catch (Exception ex)
            {
                MessageBox.Show("フレームのキャプチャ（Grab）に失敗しました．" + ex.ToString());
                return;
            }
        }

        /*  終了処理 Clean up capture resources */
        public void CloseInterfaces()
        {
            // Each field is nulled after use, so a repeat call, including the one from the
            // finalizer, skips finished steps.
            try
            {
                if (this.mediaControl != null)
                {
                    mediaControl.Stop();
                    Thread.Sleep(100);
                    this.mediaControl = null;
                }

                if (this.mediaEvent != null)
                {
                    // Detach the notify window so no more WM_GRAPHNOTIFY reaches this form.
                    this.mediaEvent.SetNotifyWindow(IntPtr.Zero, WM_GRAPHNOTIFY, IntPtr.Zero);
                    this.mediaEvent = null;
                }

                if (this.videoWindow != null)
                {
                    // Hide and unparent the renderer window before the graph is released, so it
                    // stops referring to the panel.
                    this.videoWindow.put_Visible(DsHlp.OAFALSE);
                    this.videoWindow.put_Owner(IntPtr.Zero);
                    this.videoWindow = null;
                }

                // grabFilter is the sampleGrabber object, released just below.
                if (this.grabFilter != null) this.grabFilter = null;
                if (this.sampleGrabber != null)
                {
                    Marshal.ReleaseComObject(this.sampleGrabber); this.sampleGrabber = null;
                }

                if (this.captureGraphBuilder != null)
                {
                    Marshal.ReleaseComObject(this.captureGraphBuilder); this.captureGraphBuilder = null;
                }

                if (this.graphBuilder != null)
                {
                    Marshal.ReleaseComObject(this.graphBuilder); this.graphBuilder = null;
                }

                if (this.captureFilter != null)
                {
                    this.captureFilter.Stop();
                    Marshal.ReleaseComObject(this.captureFilter);
                    this.captureFilter = null;
                }

                if (this.captureDevices != null)               
                {
                    // The device list owns the monikers, including the one bound in the
                    // constructor.
                    foreach (DShowNET.Device.DsDevice captureDevice in this.captureDevices)
                    {
                        captureDevice.Dispose();
                    }
                    this.captureDevices = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(@"インタフェースの終了に失敗しました．" + ex.ToString());
            }
        }

        public Boolean isActive
        {
            get
            {
                return this.active;
            }
        }

        public Boolean isUpdated
        {
            get
            {
                return this.updatedFlag;
            }
            set
            {
                this.updatedFlag = value;
            }
        }

        public Bitmap CapturedBitmap
        {
            get
            {
                return this.capturedBitmap;
            }
        }

        /* Open property dialog */
        public void ShowPropertyPages()
        {
            DsUtils.ShowCapPinDialog(this.captureGraphBuilder, this.captureFilter, this.Handle);
        }

        /* Open detailed property dialog */
        public void ShowDetailPropertyPages()
        {
            // OleCreatePropertyFrame needs an STA thread. Running it here keeps the UI thread
            // responsive while the modal dialog is open.
            propertyThread = new Thread(new ThreadStart(ShowDetailPropertyWorker)); propertyThread.SetApartmentState(ApartmentState.STA); propertyThread.Start();
        }

        /* Run as different thread because to prevent the GUI thread from stopping */
        public void ShowDetailPropertyWorker()
        {
            DsCAUUID pages = new DsCAUUID();

            if (specifyPropertyPages == null)
            {
                return;
            }

            try
            {
                int hr = this.specifyPropertyPages.GetPages(out pages);
                // Any nonzero result, S_FALSE included, throws.
                if (hr != 0) Marshal.ThrowExceptionForHR(hr);

                object filterObject = this.specifyPropertyPages;

                hr = OleCreatePropertyFrame(this.Handle, 30, 30, null, 1, ref filterObject, pages.cElems, pages.pElems, 0, 0, IntPtr.Zero);
            }

            finally
            {
                // GetPages allocates the CLSID array; it is freed even when the dialog call
                // throws.
                if (pages.pElems != IntPtr.Zero) Marshal.FreeCoTaskMem(pages.pElems);
            }
        }       
    }
}
