namespace PanoramaCam
{
    using System;
    using System.Drawing;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.IO;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using System.Threading;
    using Tamir.SharpSsh;
    using Mobiquitous.Util;

    /// <summary>
    /// キャプチャフォーム.
    /// </summary>
    public class CaptureForm : System.Windows.Forms.Form
    {
        #region 定数
        ///モード
        private enum GUIModes
        {
            /// <summary>
            /// 全操作可能モード
            /// </summary>
            All,
            /// <summary>
            /// 静止画記録モード
            /// </summary>
            StillRecord,
            /// <summary>
            /// バッチ記録モード
            /// </summary>
            WebcamRecord,
        }

        /// <summary>
        /// scpの動作状況フラグ
        /// </summary>
        private enum ScpFlags
        {
            /// <summary>
            /// 動作キャンセル
            /// </summary>
            Cancel,

            /// <summary>
            /// 初期値
            /// </summary>
            None,

            /// <summary>
            /// 動作中
            /// </summary>
            Working,


            /// <summary>
            /// 完了
            /// </summary>
            Completed
        }

        /// <summary>
        /// テキストボックス書き込み行数制限
        /// </summary>
        private const int TEXTBOX_CNT_MAX=5000;
        #endregion

        #region GUIコンポーネント
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// ビデオキャプチャの描画用パネル.
        /// </summary>
        private System.Windows.Forms.Panel videoPanel;
        /// <summary>
        /// キャプチャ表示画面
        /// </summary>
        private System.Windows.Forms.PictureBox pictureBoxCapture;
        /// <summary>
        /// 静止画撮影ボタン
        /// </summary>
        private System.Windows.Forms.Button buttonCaptureStill;
        /// <summary>
        /// 静止画キャプチャグループ
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxCaptureStill;
        /// <summary>
        /// キャプチャ画像保存ボタン
        /// </summary>
        private System.Windows.Forms.Button buttonSaveStill;
        /// <summary>
        /// プレビューグループ
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox3;
        /// <summary>
        /// オプショングループ
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox4;
        /// <summary>
        /// キャプチャ設定グループ
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxCaptureSetting;
        /// <summary>
        /// カメラのオプションボタン
        /// </summary>
        private System.Windows.Forms.Button buttonOptionDetail;
        /// <summary>
        /// カメラのオプションボタン
        /// </summary>
        private System.Windows.Forms.Button buttonOption;
        /// <summary>
        /// カメラ首振りグループ
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxCaptureSwing;
        /// <summary>
        /// カメラのホームボタン
        /// </summary>
        private System.Windows.Forms.Button buttonCamHome;
        /// <summary>
        /// カメラ右ボタン
        /// </summary>
        private System.Windows.Forms.Button buttonCamRight;
        /// <summary>
        /// カメラ左ボタン
        /// </summary>
        private System.Windows.Forms.Button buttonCamLeft;
        /// <summary>
        /// カメラド下ボタン
        /// </summary>
        private System.Windows.Forms.Button buttonCamDown;
        /// <summary>
        /// カメラ上ボタン
        /// </summary>
        private System.Windows.Forms.Button buttonCamUp;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button buttonWebcamStart;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageMain;
        private System.Windows.Forms.TabPage tabPageDebug;
        /// <summary>
        /// Webカム設定グループ
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxWebcamSetting;
        private System.Windows.Forms.Panel panelPanorama;
        private System.Windows.Forms.Button buttonOpenQcamCommand;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxQcamCommand;
        private System.Windows.Forms.Button buttonEditNetFolder;
        private System.Windows.Forms.Button buttonDeleteNetFolder;
        private System.Windows.Forms.ComboBox comboBoxNet;
        private System.Windows.Forms.Button buttonAddNetFolder;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel panelLine;
        private System.Windows.Forms.Panel panelLine2;
        private System.Windows.Forms.Button buttonEditQcamCommand;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.Button buttonWebcamStop;
        private System.Windows.Forms.CheckBox checkBoxPanoramaPreview;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.CheckBox checkBoxDebug;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.Button buttonClearMessage;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.Button buttonPosition;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox comboBoxCaptureInterval;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxKeepPeriod;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBoxSettingSwing;
        private System.Windows.Forms.GroupBox groupBoxDebug;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonUpload;
        private NumericUpDown numericUpDownPanoramaY;
        private System.Windows.Forms.Label label3;
        private NumericUpDown numericUpDownPanoramaX;
        private System.Windows.Forms.Label label1;
        private Panel panelDummy;
        private TextBox textBoxTitle;
        private System.Windows.Forms.Label label8;
        private NumericUpDown numericUpDownThumb;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Button buttonCreatePanorama;

        /// <summary>
        /// キャプチャデバイス
        /// </summary>
        private DSCapture dsCapture1;

        /// <summary>
        /// 首振り用のコントローラ
        /// </summary>
        private QCamCtrl qcamCtrl;

        /// <summary>
        /// 描画バッファのコンテキスト
        /// </summary>
        private BufferedGraphicsContext currentContext;

        #endregion

        #region フォーム設定
        private string IMAGE_DIRECTORY = @"./image";
        private string TMP_DIRECTORY = @"./tmp";
        private string ENBLEND_FILE = @"./enblend.exe";
        private string SETTING_FILE = @"./setting.txt";
        private string NETWORK_FOLDER_FILE = @"./setting_net.txt";
        private string IMAGE_POSITION_FILE = @"./image_position.txt";
        private string COMMAND_FILE = @"./command-default.txt";
        private string WEBCAM_SETTING_FILE = @"./tmp/setting_webcam.txt";

        /// <summary>
        /// webカム設定ファイルの初期化が終了したか
        /// </summary>
        private bool webcamSettingInitialized = false;

        /// <summary>
        /// 首振りのコマンド保存用
        /// </summary>
        private Hashtable commandHolder = new Hashtable();

        /// <summary>
        /// パノラマプレビュー描画用バッファ
        /// </summary>
        private BufferedGraphics graphicsBuffer = null;

        /// <summary>
        /// パノラマプレビューの描画先
        /// </summary>
        private Graphics panelGraphics = null;

        /// <summary>
        /// グラフィック更新中かどうか
        /// </summary>
        private bool graphicUpdating = false;

        /// <summary>
        /// 画像のサイズ
        /// </summary>
        private Size IMAGE_SIZE = new Size(300, 220);

        /// <summary>
        /// サムネイル画像のサイズ
        /// </summary>
        private Size THUMBNAIL_SIZE = new Size(60, 44);

        /// <summary>
        /// 画像の切り取りのサイズ
        /// </summary>
        private Rectangle IMAGE_RECT_CROPPED=new Rectangle(10,10,300,220);

        /// <summary>
        /// パノラマの横の連続画像数
        /// </summary>
        private int panoramaXMax = 5;
        /// <summary>
        /// パノラマの縦の連続画像数
        /// </summary>
        private int panoramaYMax = 3;

        /// <summary>
        /// 切り取られた画像のサイズと位置.
        /// </summary>
        private Rectangle imageRegion = Rectangle.Empty;

        /// <summary>
        /// サムネールの座標.
        /// </summary>
        private Rectangle thumbRegion = Rectangle.Empty;

        /// <summary>
        /// サムネール画像保存用
        /// </summary>
        private Hashtable panoramaThumbHolder = new Hashtable();

        /// <summary>
        /// 元画像の位置
        /// </summary>
        private Hashtable panoramaRectHolder = new Hashtable();

        /// <summary>
        /// サムネール画像の位置
        /// </summary>
        private Hashtable panoramaThumbRectHolder = new Hashtable();

        /// <summary>
        /// 保存用のアルファ値
        /// </summary>
        private Hashtable panoramaAlphaHolder = new Hashtable();

        private String[] panoramaFiles = null;
        private String panoramaJpeg = "";
        private String panoramaThumbJpeg = "";

        private DateTime panoramaTimePre = DateTime.Now;
        private int panoramaCntOfDay = 0;
        private int[] PANORAMA_KEEP_PERIODS = { 1, 7,31,365,0};

        private int autoSaveCnt = -1;
        private bool autoSaveFlag = false;
        private bool autoSaveBusy = false;

        private Thread captureThread = null;
        private Thread webcamThread = null;

        private Process extProcess = null;
        private ScpFlags scpFlag=ScpFlags.None;

        /// <summary>
        /// ネットワーク
        /// </summary>
        private Hashtable netFolders=new Hashtable();

        /// <summary>
        /// 現在の設定中のネットフォルダ
        /// </summary>
        private NetSetting currentNet = null;

        private Tamir.SharpSsh.SshStream ssh = null;
        private Thread sshThread = null;
        private bool sshCompleted = false;

        #endregion


        #region フォーム処理
        ///
        /// 　コンストラクタ．
        ///
        public CaptureForm()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            //必要ないかも
            Control.CheckForIllegalCrossThreadCalls = false;

            //コマンドファイル初期化
            textBoxQcamCommand.Text = COMMAND_FILE;

            comboBoxNet.SelectedIndex = 0;
            comboBoxCaptureInterval.SelectedIndex = 0;
            comboBoxKeepPeriod.SelectedIndex = 0;

            //ネットワークパス設定読み込み
            LoadNetSetting();

            //設定読み込み
            LoadSetting();

            GetCurrentNet();

            panoramaXMax = (int)numericUpDownPanoramaX.Value;
            panoramaYMax = (int)numericUpDownPanoramaY.Value;
           
            panoramaFiles = new String[panoramaYMax * panoramaXMax];

            //グラフィックの初期化
            InitGraphics();

            //パノラマ画像読み込み
            LoadPanoramaImage();

            //元画像の座標データを初期化
            if (!LoadPanoramaPosition())
            {
                InitPanoramaPosition();
            }


            //保存用アルファのバイトを取得
            GetPanoramaAlpha();

            //サムネールの初期化
            CalcThumbPosition();

            //デバイスが接続されていたら有効にする
            dsCapture1 = new DSCapture(this,videoPanel,0);

            if (!dsCapture1.isActive)
                Dispose();

            //カムのコントローラをオンにする
            groupBoxCaptureSwing.Enabled = false;
            qcamCtrl = new QCamCtrl();
            int deviceID = qcamCtrl.GetDeviceID(0);
            if (deviceID != -1 && qcamCtrl.Open(deviceID))
            {
                groupBoxCaptureSwing.Enabled = true;
            }

            //GUI初期化
            ChangeGuiMode(GUIModes.All);
        }

        /// 
        /// 使用中のリソースをすべてクリーンアップします。
        /// 
        /// 
        /// マネージ リソースが破棄される場合 true、破棄されない場合は false です。
        /// 
        protected override void Dispose( bool disposing )
        {
            //設定保存
            SaveSetting();
            //ネット設定保存
            SaveNetSetting();

            //キャプチャのwebカム
            if (dsCapture1 != null)
                dsCapture1.CloseInterfaces();

            //カムのコントローラを終了する
            if(qcamCtrl!=null)
                qcamCtrl.Dispose();


            //スレッド終了させる
            if (captureThread != null)
            {
                captureThread.Abort();
                captureThread = null;
            }
            if (webcamThread != null)
            {
                webcamThread.Abort();
                webcamThread = null;
            }
            if (sshThread != null)
            {
                sshThread.Abort();
                sshThread = null;
            }
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CaptureForm));
            this.videoPanel = new System.Windows.Forms.Panel();
            this.pictureBoxCapture = new System.Windows.Forms.PictureBox();
            this.buttonCaptureStill = new System.Windows.Forms.Button();
            this.groupBoxCaptureStill = new System.Windows.Forms.GroupBox();
            this.buttonSaveStill = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBoxCaptureSetting = new System.Windows.Forms.GroupBox();
            this.buttonOptionDetail = new System.Windows.Forms.Button();
            this.buttonOption = new System.Windows.Forms.Button();
            this.groupBoxCaptureSwing = new System.Windows.Forms.GroupBox();
            this.buttonCamHome = new System.Windows.Forms.Button();
            this.buttonCamRight = new System.Windows.Forms.Button();
            this.buttonCamLeft = new System.Windows.Forms.Button();
            this.buttonCamDown = new System.Windows.Forms.Button();
            this.buttonCamUp = new System.Windows.Forms.Button();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.buttonWebcamStop = new System.Windows.Forms.Button();
            this.buttonWebcamStart = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageMain = new System.Windows.Forms.TabPage();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.buttonClearMessage = new System.Windows.Forms.Button();
            this.checkBoxDebug = new System.Windows.Forms.CheckBox();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.panelDummy = new System.Windows.Forms.Panel();
            this.panelPanorama = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBoxPanoramaPreview = new System.Windows.Forms.CheckBox();
            this.buttonPosition = new System.Windows.Forms.Button();
            this.groupBoxWebcamSetting = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.numericUpDownThumb = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxTitle = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxKeepPeriod = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxCaptureInterval = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.panelLine2 = new System.Windows.Forms.Panel();
            this.buttonEditNetFolder = new System.Windows.Forms.Button();
            this.buttonDeleteNetFolder = new System.Windows.Forms.Button();
            this.comboBoxNet = new System.Windows.Forms.ComboBox();
            this.buttonAddNetFolder = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.panelLine = new System.Windows.Forms.Panel();
            this.tabPageDebug = new System.Windows.Forms.TabPage();
            this.groupBoxDebug = new System.Windows.Forms.GroupBox();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonUpload = new System.Windows.Forms.Button();
            this.buttonCreatePanorama = new System.Windows.Forms.Button();
            this.groupBoxSettingSwing = new System.Windows.Forms.GroupBox();
            this.numericUpDownPanoramaY = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.numericUpDownPanoramaX = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonEditQcamCommand = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonOpenQcamCommand = new System.Windows.Forms.Button();
            this.textBoxQcamCommand = new System.Windows.Forms.TextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCapture)).BeginInit();
            this.groupBoxCaptureStill.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBoxCaptureSetting.SuspendLayout();
            this.groupBoxCaptureSwing.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageMain.SuspendLayout();
            this.groupBox9.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.panelDummy.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBoxWebcamSetting.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownThumb)).BeginInit();
            this.tabPageDebug.SuspendLayout();
            this.groupBoxDebug.SuspendLayout();
            this.groupBoxSettingSwing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPanoramaY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPanoramaX)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // videoPanel
            // 
            this.videoPanel.Location = new System.Drawing.Point(8, 20);
            this.videoPanel.Name = "videoPanel";
            this.videoPanel.Size = new System.Drawing.Size(320, 240);
            this.videoPanel.TabIndex = 0;
            // 
            // pictureBoxCapture
            // 
            this.pictureBoxCapture.Location = new System.Drawing.Point(12, 19);
            this.pictureBoxCapture.Name = "pictureBoxCapture";
            this.pictureBoxCapture.Size = new System.Drawing.Size(320, 240);
            this.pictureBoxCapture.TabIndex = 1;
            this.pictureBoxCapture.TabStop = false;
            // 
            // buttonCaptureStill
            // 
            this.buttonCaptureStill.Location = new System.Drawing.Point(8, 16);
            this.buttonCaptureStill.Name = "buttonCaptureStill";
            this.buttonCaptureStill.Size = new System.Drawing.Size(64, 23);
            this.buttonCaptureStill.TabIndex = 7;
            this.buttonCaptureStill.Text = "撮影";
            this.buttonCaptureStill.Click += new System.EventHandler(this.buttonCaptureStill_Click);
            // 
            // groupBoxCaptureStill
            // 
            this.groupBoxCaptureStill.Controls.Add(this.buttonSaveStill);
            this.groupBoxCaptureStill.Controls.Add(this.buttonCaptureStill);
            this.groupBoxCaptureStill.Location = new System.Drawing.Point(6, 6);
            this.groupBoxCaptureStill.Name = "groupBoxCaptureStill";
            this.groupBoxCaptureStill.Size = new System.Drawing.Size(168, 48);
            this.groupBoxCaptureStill.TabIndex = 10;
            this.groupBoxCaptureStill.TabStop = false;
            this.groupBoxCaptureStill.Text = "静止画";
            // 
            // buttonSaveStill
            // 
            this.buttonSaveStill.Location = new System.Drawing.Point(88, 16);
            this.buttonSaveStill.Name = "buttonSaveStill";
            this.buttonSaveStill.Size = new System.Drawing.Size(64, 23);
            this.buttonSaveStill.TabIndex = 8;
            this.buttonSaveStill.Text = "保存";
            this.buttonSaveStill.Click += new System.EventHandler(this.buttonSaveStill_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.videoPanel);
            this.groupBox3.Location = new System.Drawing.Point(6, 136);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(344, 269);
            this.groupBox3.TabIndex = 12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "プレビュー";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.pictureBoxCapture);
            this.groupBox4.Location = new System.Drawing.Point(366, 136);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(344, 269);
            this.groupBox4.TabIndex = 13;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "キャプチャ";
            // 
            // groupBoxCaptureSetting
            // 
            this.groupBoxCaptureSetting.Controls.Add(this.buttonOptionDetail);
            this.groupBoxCaptureSetting.Controls.Add(this.buttonOption);
            this.groupBoxCaptureSetting.Location = new System.Drawing.Point(180, 6);
            this.groupBoxCaptureSetting.Name = "groupBoxCaptureSetting";
            this.groupBoxCaptureSetting.Size = new System.Drawing.Size(176, 48);
            this.groupBoxCaptureSetting.TabIndex = 14;
            this.groupBoxCaptureSetting.TabStop = false;
            this.groupBoxCaptureSetting.Text = "カメラの設定";
            // 
            // buttonOptionDetail
            // 
            this.buttonOptionDetail.Location = new System.Drawing.Point(88, 16);
            this.buttonOptionDetail.Name = "buttonOptionDetail";
            this.buttonOptionDetail.Size = new System.Drawing.Size(80, 23);
            this.buttonOptionDetail.TabIndex = 8;
            this.buttonOptionDetail.Text = "高度な設定";
            this.buttonOptionDetail.Click += new System.EventHandler(this.buttonOptionDetail_Click);
            // 
            // buttonOption
            // 
            this.buttonOption.Location = new System.Drawing.Point(8, 16);
            this.buttonOption.Name = "buttonOption";
            this.buttonOption.Size = new System.Drawing.Size(72, 23);
            this.buttonOption.TabIndex = 7;
            this.buttonOption.Text = "基本設定";
            this.buttonOption.Click += new System.EventHandler(this.buttonOption_Click);
            // 
            // groupBoxCaptureSwing
            // 
            this.groupBoxCaptureSwing.Controls.Add(this.buttonCamHome);
            this.groupBoxCaptureSwing.Controls.Add(this.buttonCamRight);
            this.groupBoxCaptureSwing.Controls.Add(this.buttonCamLeft);
            this.groupBoxCaptureSwing.Controls.Add(this.buttonCamDown);
            this.groupBoxCaptureSwing.Controls.Add(this.buttonCamUp);
            this.groupBoxCaptureSwing.Enabled = false;
            this.groupBoxCaptureSwing.Location = new System.Drawing.Point(366, 6);
            this.groupBoxCaptureSwing.Name = "groupBoxCaptureSwing";
            this.groupBoxCaptureSwing.Size = new System.Drawing.Size(248, 70);
            this.groupBoxCaptureSwing.TabIndex = 15;
            this.groupBoxCaptureSwing.TabStop = false;
            this.groupBoxCaptureSwing.Text = "首振りコマンド";
            // 
            // buttonCamHome
            // 
            this.buttonCamHome.Location = new System.Drawing.Point(168, 23);
            this.buttonCamHome.Name = "buttonCamHome";
            this.buttonCamHome.Size = new System.Drawing.Size(47, 23);
            this.buttonCamHome.TabIndex = 4;
            this.buttonCamHome.Text = "Home";
            this.buttonCamHome.UseVisualStyleBackColor = true;
            this.buttonCamHome.Click += new System.EventHandler(this.buttonCamHome_Click);
            // 
            // buttonCamRight
            // 
            this.buttonCamRight.Location = new System.Drawing.Point(96, 23);
            this.buttonCamRight.Name = "buttonCamRight";
            this.buttonCamRight.Size = new System.Drawing.Size(37, 23);
            this.buttonCamRight.TabIndex = 3;
            this.buttonCamRight.Text = "→";
            this.buttonCamRight.UseVisualStyleBackColor = true;
            this.buttonCamRight.Click += new System.EventHandler(this.buttonCamRight_Click);
            // 
            // buttonCamLeft
            // 
            this.buttonCamLeft.Location = new System.Drawing.Point(8, 23);
            this.buttonCamLeft.Name = "buttonCamLeft";
            this.buttonCamLeft.Size = new System.Drawing.Size(37, 23);
            this.buttonCamLeft.TabIndex = 2;
            this.buttonCamLeft.Text = "←";
            this.buttonCamLeft.UseVisualStyleBackColor = true;
            this.buttonCamLeft.Click += new System.EventHandler(this.buttonCamLeft_Click);
            // 
            // buttonCamDown
            // 
            this.buttonCamDown.Location = new System.Drawing.Point(52, 42);
            this.buttonCamDown.Name = "buttonCamDown";
            this.buttonCamDown.Size = new System.Drawing.Size(37, 23);
            this.buttonCamDown.TabIndex = 1;
            this.buttonCamDown.Text = "↓";
            this.buttonCamDown.UseVisualStyleBackColor = true;
            this.buttonCamDown.Click += new System.EventHandler(this.buttonCamDown_Click);
            // 
            // buttonCamUp
            // 
            this.buttonCamUp.Location = new System.Drawing.Point(52, 12);
            this.buttonCamUp.Name = "buttonCamUp";
            this.buttonCamUp.Size = new System.Drawing.Size(37, 23);
            this.buttonCamUp.TabIndex = 0;
            this.buttonCamUp.Text = "↑";
            this.buttonCamUp.UseVisualStyleBackColor = true;
            this.buttonCamUp.Click += new System.EventHandler(this.buttonCamUp_Click);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.buttonWebcamStop);
            this.groupBox6.Controls.Add(this.buttonWebcamStart);
            this.groupBox6.Location = new System.Drawing.Point(8, 6);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(263, 62);
            this.groupBox6.TabIndex = 16;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "連続撮影";
            // 
            // buttonWebcamStop
            // 
            this.buttonWebcamStop.Location = new System.Drawing.Point(101, 20);
            this.buttonWebcamStop.Name = "buttonWebcamStop";
            this.buttonWebcamStop.Size = new System.Drawing.Size(72, 23);
            this.buttonWebcamStop.TabIndex = 9;
            this.buttonWebcamStop.Text = "撮影停止";
            this.buttonWebcamStop.Click += new System.EventHandler(this.buttonWebcamStop_Click);
            // 
            // buttonWebcamStart
            // 
            this.buttonWebcamStart.Location = new System.Drawing.Point(17, 20);
            this.buttonWebcamStart.Name = "buttonWebcamStart";
            this.buttonWebcamStart.Size = new System.Drawing.Size(72, 23);
            this.buttonWebcamStart.TabIndex = 8;
            this.buttonWebcamStart.Text = "撮影開始";
            this.buttonWebcamStart.Click += new System.EventHandler(this.buttonWebcamStart_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageMain);
            this.tabControl1.Controls.Add(this.tabPageDebug);
            this.tabControl1.Location = new System.Drawing.Point(0, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(723, 437);
            this.tabControl1.TabIndex = 17;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPageMain
            // 
            this.tabPageMain.Controls.Add(this.groupBox9);
            this.tabPageMain.Controls.Add(this.groupBox8);
            this.tabPageMain.Controls.Add(this.groupBoxWebcamSetting);
            this.tabPageMain.Controls.Add(this.groupBox6);
            this.tabPageMain.Location = new System.Drawing.Point(4, 21);
            this.tabPageMain.Name = "tabPageMain";
            this.tabPageMain.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageMain.Size = new System.Drawing.Size(715, 412);
            this.tabPageMain.TabIndex = 0;
            this.tabPageMain.Text = "メイン";
            this.tabPageMain.UseVisualStyleBackColor = true;
            // 
            // groupBox9
            // 
            this.groupBox9.Controls.Add(this.buttonClearMessage);
            this.groupBox9.Controls.Add(this.checkBoxDebug);
            this.groupBox9.Controls.Add(this.textBoxMessage);
            this.groupBox9.Location = new System.Drawing.Point(8, 74);
            this.groupBox9.Name = "groupBox9";
            this.groupBox9.Size = new System.Drawing.Size(323, 112);
            this.groupBox9.TabIndex = 20;
            this.groupBox9.TabStop = false;
            this.groupBox9.Text = "メッセージ";
            // 
            // buttonClearMessage
            // 
            this.buttonClearMessage.Location = new System.Drawing.Point(253, 13);
            this.buttonClearMessage.Name = "buttonClearMessage";
            this.buttonClearMessage.Size = new System.Drawing.Size(52, 20);
            this.buttonClearMessage.TabIndex = 2;
            this.buttonClearMessage.Text = "クリア";
            this.buttonClearMessage.UseVisualStyleBackColor = true;
            this.buttonClearMessage.Click += new System.EventHandler(this.buttonClearMessage_Click);
            // 
            // checkBoxDebug
            // 
            this.checkBoxDebug.AutoSize = true;
            this.checkBoxDebug.Location = new System.Drawing.Point(18, 15);
            this.checkBoxDebug.Name = "checkBoxDebug";
            this.checkBoxDebug.Size = new System.Drawing.Size(157, 16);
            this.checkBoxDebug.TabIndex = 1;
            this.checkBoxDebug.Text = "デバッグメッセージを表示する";
            this.checkBoxDebug.UseVisualStyleBackColor = true;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.Location = new System.Drawing.Point(17, 34);
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxMessage.Size = new System.Drawing.Size(289, 72);
            this.textBoxMessage.TabIndex = 0;
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.panelDummy);
            this.groupBox8.Controls.Add(this.groupBox2);
            this.groupBox8.Location = new System.Drawing.Point(8, 196);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(672, 212);
            this.groupBox8.TabIndex = 19;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "パノラマ";
            // 
            // panelDummy
            // 
            this.panelDummy.AutoScroll = true;
            this.panelDummy.Controls.Add(this.panelPanorama);
            this.panelDummy.Location = new System.Drawing.Point(148, 18);
            this.panelDummy.Name = "panelDummy";
            this.panelDummy.Size = new System.Drawing.Size(518, 192);
            this.panelDummy.TabIndex = 21;
            this.panelDummy.Scroll += new System.Windows.Forms.ScrollEventHandler(this.panelDummy_Scroll);
            // 
            // panelPanorama
            // 
            this.panelPanorama.Location = new System.Drawing.Point(3, 3);
            this.panelPanorama.Name = "panelPanorama";
            this.panelPanorama.Size = new System.Drawing.Size(500, 190);
            this.panelPanorama.TabIndex = 17;
            this.panelPanorama.MouseEnter += new System.EventHandler(this.panelWebcamHistory_MouseEnter);
            this.panelPanorama.Paint += new System.Windows.Forms.PaintEventHandler(this.panelWebcamHistory_Paint);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBoxPanoramaPreview);
            this.groupBox2.Controls.Add(this.buttonPosition);
            this.groupBox2.Location = new System.Drawing.Point(12, 18);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(130, 72);
            this.groupBox2.TabIndex = 20;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "コマンド";
            // 
            // checkBoxPanoramaPreview
            // 
            this.checkBoxPanoramaPreview.AutoSize = true;
            this.checkBoxPanoramaPreview.Checked = true;
            this.checkBoxPanoramaPreview.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxPanoramaPreview.Location = new System.Drawing.Point(13, 18);
            this.checkBoxPanoramaPreview.Name = "checkBoxPanoramaPreview";
            this.checkBoxPanoramaPreview.Size = new System.Drawing.Size(101, 16);
            this.checkBoxPanoramaPreview.TabIndex = 18;
            this.checkBoxPanoramaPreview.Text = "プレビューを表示";
            this.checkBoxPanoramaPreview.UseVisualStyleBackColor = true;
            this.checkBoxPanoramaPreview.CheckedChanged += new System.EventHandler(this.checkBoxWebcamHistory_CheckedChanged);
            // 
            // buttonPosition
            // 
            this.buttonPosition.Location = new System.Drawing.Point(25, 44);
            this.buttonPosition.Name = "buttonPosition";
            this.buttonPosition.Size = new System.Drawing.Size(72, 20);
            this.buttonPosition.TabIndex = 19;
            this.buttonPosition.Text = "配置調整";
            this.buttonPosition.UseVisualStyleBackColor = true;
            this.buttonPosition.Click += new System.EventHandler(this.buttonPosition_Click);
            // 
            // groupBoxWebcamSetting
            // 
            this.groupBoxWebcamSetting.Controls.Add(this.label10);
            this.groupBoxWebcamSetting.Controls.Add(this.numericUpDownThumb);
            this.groupBoxWebcamSetting.Controls.Add(this.label9);
            this.groupBoxWebcamSetting.Controls.Add(this.textBoxTitle);
            this.groupBoxWebcamSetting.Controls.Add(this.label8);
            this.groupBoxWebcamSetting.Controls.Add(this.comboBoxKeepPeriod);
            this.groupBoxWebcamSetting.Controls.Add(this.label7);
            this.groupBoxWebcamSetting.Controls.Add(this.label6);
            this.groupBoxWebcamSetting.Controls.Add(this.comboBoxCaptureInterval);
            this.groupBoxWebcamSetting.Controls.Add(this.label5);
            this.groupBoxWebcamSetting.Controls.Add(this.panelLine2);
            this.groupBoxWebcamSetting.Controls.Add(this.buttonEditNetFolder);
            this.groupBoxWebcamSetting.Controls.Add(this.buttonDeleteNetFolder);
            this.groupBoxWebcamSetting.Controls.Add(this.comboBoxNet);
            this.groupBoxWebcamSetting.Controls.Add(this.buttonAddNetFolder);
            this.groupBoxWebcamSetting.Controls.Add(this.label4);
            this.groupBoxWebcamSetting.Controls.Add(this.panelLine);
            this.groupBoxWebcamSetting.Location = new System.Drawing.Point(337, 5);
            this.groupBoxWebcamSetting.Name = "groupBoxWebcamSetting";
            this.groupBoxWebcamSetting.Size = new System.Drawing.Size(343, 180);
            this.groupBoxWebcamSetting.TabIndex = 18;
            this.groupBoxWebcamSetting.TabStop = false;
            this.groupBoxWebcamSetting.Text = "設定";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(163, 115);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(11, 12);
            this.label10.TabIndex = 44;
            this.label10.Text = "%";
            // 
            // numericUpDownThumb
            // 
            this.numericUpDownThumb.Location = new System.Drawing.Point(95, 110);
            this.numericUpDownThumb.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownThumb.Name = "numericUpDownThumb";
            this.numericUpDownThumb.Size = new System.Drawing.Size(61, 19);
            this.numericUpDownThumb.TabIndex = 43;
            this.numericUpDownThumb.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(21, 112);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(56, 12);
            this.label9.TabIndex = 42;
            this.label9.Text = "サムネイル:";
            // 
            // textBoxTitle
            // 
            this.textBoxTitle.Location = new System.Drawing.Point(104, 147);
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.Size = new System.Drawing.Size(204, 19);
            this.textBoxTitle.TabIndex = 41;
            this.textBoxTitle.Text = "パノラマカム";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(30, 150);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(42, 12);
            this.label8.TabIndex = 40;
            this.label8.Text = "タイトル:";
            // 
            // comboBoxKeepPeriod
            // 
            this.comboBoxKeepPeriod.FormattingEnabled = true;
            this.comboBoxKeepPeriod.Items.AddRange(new object[] {
            "1日",
            "1週間",
            "1ヶ月",
            "1年",
            "無期限"});
            this.comboBoxKeepPeriod.Location = new System.Drawing.Point(264, 85);
            this.comboBoxKeepPeriod.Name = "comboBoxKeepPeriod";
            this.comboBoxKeepPeriod.Size = new System.Drawing.Size(56, 20);
            this.comboBoxKeepPeriod.TabIndex = 39;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(195, 88);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(55, 12);
            this.label7.TabIndex = 38;
            this.label7.Text = "保存期間:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(161, 88);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(17, 12);
            this.label6.TabIndex = 37;
            this.label6.Text = "分";
            // 
            // comboBoxCaptureInterval
            // 
            this.comboBoxCaptureInterval.FormattingEnabled = true;
            this.comboBoxCaptureInterval.Items.AddRange(new object[] {
            "1",
            "5",
            "10",
            "15",
            "30",
            "60"});
            this.comboBoxCaptureInterval.Location = new System.Drawing.Point(95, 85);
            this.comboBoxCaptureInterval.Name = "comboBoxCaptureInterval";
            this.comboBoxCaptureInterval.Size = new System.Drawing.Size(61, 20);
            this.comboBoxCaptureInterval.TabIndex = 36;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(22, 88);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(55, 12);
            this.label5.TabIndex = 35;
            this.label5.Text = "撮影間隔:";
            // 
            // panelLine2
            // 
            this.panelLine2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panelLine2.Location = new System.Drawing.Point(24, 134);
            this.panelLine2.Name = "panelLine2";
            this.panelLine2.Size = new System.Drawing.Size(300, 1);
            this.panelLine2.TabIndex = 34;
            // 
            // buttonEditNetFolder
            // 
            this.buttonEditNetFolder.Location = new System.Drawing.Point(197, 50);
            this.buttonEditNetFolder.Name = "buttonEditNetFolder";
            this.buttonEditNetFolder.Size = new System.Drawing.Size(37, 19);
            this.buttonEditNetFolder.TabIndex = 33;
            this.buttonEditNetFolder.Text = "編集";
            this.buttonEditNetFolder.UseVisualStyleBackColor = true;
            this.buttonEditNetFolder.Click += new System.EventHandler(this.buttonEditNetFolder_Click);
            // 
            // buttonDeleteNetFolder
            // 
            this.buttonDeleteNetFolder.Location = new System.Drawing.Point(151, 50);
            this.buttonDeleteNetFolder.Name = "buttonDeleteNetFolder";
            this.buttonDeleteNetFolder.Size = new System.Drawing.Size(37, 19);
            this.buttonDeleteNetFolder.TabIndex = 32;
            this.buttonDeleteNetFolder.Text = "削除";
            this.buttonDeleteNetFolder.UseVisualStyleBackColor = true;
            this.buttonDeleteNetFolder.Click += new System.EventHandler(this.buttonDeleteNetFolder_Click);
            // 
            // comboBoxNet
            // 
            this.comboBoxNet.FormattingEnabled = true;
            this.comboBoxNet.Items.AddRange(new object[] {
            "コピーしない"});
            this.comboBoxNet.Location = new System.Drawing.Point(106, 22);
            this.comboBoxNet.Name = "comboBoxNet";
            this.comboBoxNet.Size = new System.Drawing.Size(203, 20);
            this.comboBoxNet.TabIndex = 31;
            this.comboBoxNet.SelectedIndexChanged += new System.EventHandler(this.comboBoxNet_SelectedIndexChanged);
            this.comboBoxNet.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxNet_KeyPress);
            // 
            // buttonAddNetFolder
            // 
            this.buttonAddNetFolder.Location = new System.Drawing.Point(105, 50);
            this.buttonAddNetFolder.Name = "buttonAddNetFolder";
            this.buttonAddNetFolder.Size = new System.Drawing.Size(37, 19);
            this.buttonAddNetFolder.TabIndex = 30;
            this.buttonAddNetFolder.Text = "追加";
            this.buttonAddNetFolder.UseVisualStyleBackColor = true;
            this.buttonAddNetFolder.Click += new System.EventHandler(this.buttonAddNetFolder_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(22, 26);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(72, 12);
            this.label4.TabIndex = 29;
            this.label4.Text = "アップロード先:";
            // 
            // panelLine
            // 
            this.panelLine.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.panelLine.Location = new System.Drawing.Point(24, 76);
            this.panelLine.Name = "panelLine";
            this.panelLine.Size = new System.Drawing.Size(300, 1);
            this.panelLine.TabIndex = 28;
            // 
            // tabPageDebug
            // 
            this.tabPageDebug.Controls.Add(this.groupBoxDebug);
            this.tabPageDebug.Controls.Add(this.groupBoxSettingSwing);
            this.tabPageDebug.Controls.Add(this.groupBoxCaptureStill);
            this.tabPageDebug.Controls.Add(this.groupBox3);
            this.tabPageDebug.Controls.Add(this.groupBox4);
            this.tabPageDebug.Controls.Add(this.groupBoxCaptureSwing);
            this.tabPageDebug.Controls.Add(this.groupBoxCaptureSetting);
            this.tabPageDebug.Location = new System.Drawing.Point(4, 21);
            this.tabPageDebug.Name = "tabPageDebug";
            this.tabPageDebug.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDebug.Size = new System.Drawing.Size(715, 412);
            this.tabPageDebug.TabIndex = 1;
            this.tabPageDebug.Text = "デバッグ";
            this.tabPageDebug.UseVisualStyleBackColor = true;
            // 
            // groupBoxDebug
            // 
            this.groupBoxDebug.Controls.Add(this.buttonRemove);
            this.groupBoxDebug.Controls.Add(this.buttonUpload);
            this.groupBoxDebug.Controls.Add(this.buttonCreatePanorama);
            this.groupBoxDebug.Location = new System.Drawing.Point(366, 82);
            this.groupBoxDebug.Name = "groupBoxDebug";
            this.groupBoxDebug.Size = new System.Drawing.Size(248, 44);
            this.groupBoxDebug.TabIndex = 21;
            this.groupBoxDebug.TabStop = false;
            this.groupBoxDebug.Text = "動作テスト";
            // 
            // buttonRemove
            // 
            this.buttonRemove.Location = new System.Drawing.Point(172, 17);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(72, 20);
            this.buttonRemove.TabIndex = 22;
            this.buttonRemove.Text = "削除";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonUpload
            // 
            this.buttonUpload.Location = new System.Drawing.Point(94, 17);
            this.buttonUpload.Name = "buttonUpload";
            this.buttonUpload.Size = new System.Drawing.Size(72, 20);
            this.buttonUpload.TabIndex = 21;
            this.buttonUpload.Text = "アップロード";
            this.buttonUpload.UseVisualStyleBackColor = true;
            this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
            // 
            // buttonCreatePanorama
            // 
            this.buttonCreatePanorama.Location = new System.Drawing.Point(8, 18);
            this.buttonCreatePanorama.Name = "buttonCreatePanorama";
            this.buttonCreatePanorama.Size = new System.Drawing.Size(80, 20);
            this.buttonCreatePanorama.TabIndex = 20;
            this.buttonCreatePanorama.Text = "パノラマ作成";
            this.buttonCreatePanorama.UseVisualStyleBackColor = true;
            this.buttonCreatePanorama.Click += new System.EventHandler(this.buttonSaveWideImage_Click);
            // 
            // groupBoxSettingSwing
            // 
            this.groupBoxSettingSwing.Controls.Add(this.numericUpDownPanoramaY);
            this.groupBoxSettingSwing.Controls.Add(this.label3);
            this.groupBoxSettingSwing.Controls.Add(this.numericUpDownPanoramaX);
            this.groupBoxSettingSwing.Controls.Add(this.label1);
            this.groupBoxSettingSwing.Controls.Add(this.buttonEditQcamCommand);
            this.groupBoxSettingSwing.Controls.Add(this.label2);
            this.groupBoxSettingSwing.Controls.Add(this.buttonOpenQcamCommand);
            this.groupBoxSettingSwing.Controls.Add(this.textBoxQcamCommand);
            this.groupBoxSettingSwing.Location = new System.Drawing.Point(6, 60);
            this.groupBoxSettingSwing.Name = "groupBoxSettingSwing";
            this.groupBoxSettingSwing.Size = new System.Drawing.Size(343, 66);
            this.groupBoxSettingSwing.TabIndex = 16;
            this.groupBoxSettingSwing.TabStop = false;
            this.groupBoxSettingSwing.Text = "首振り設定";
            // 
            // numericUpDownPanoramaY
            // 
            this.numericUpDownPanoramaY.Location = new System.Drawing.Point(292, 39);
            this.numericUpDownPanoramaY.Name = "numericUpDownPanoramaY";
            this.numericUpDownPanoramaY.Size = new System.Drawing.Size(38, 19);
            this.numericUpDownPanoramaY.TabIndex = 39;
            this.numericUpDownPanoramaY.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.numericUpDownPanoramaY.ValueChanged += new System.EventHandler(this.numericUpDownPanoramaY_ValueChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(260, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(31, 12);
            this.label3.TabIndex = 38;
            this.label3.Text = "縦軸:";
            // 
            // numericUpDownPanoramaX
            // 
            this.numericUpDownPanoramaX.Location = new System.Drawing.Point(218, 40);
            this.numericUpDownPanoramaX.Name = "numericUpDownPanoramaX";
            this.numericUpDownPanoramaX.Size = new System.Drawing.Size(38, 19);
            this.numericUpDownPanoramaX.TabIndex = 37;
            this.numericUpDownPanoramaX.Value = new decimal(new int[] { 5, 0, 0, 0 });
            this.numericUpDownPanoramaX.ValueChanged += new System.EventHandler(this.numericUpDownPanoramaX_ValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(186, 43);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 12);
            this.label1.TabIndex = 36;
            this.label1.Text = "横軸:";
            // 
            // buttonEditQcamCommand
            // 
            this.buttonEditQcamCommand.Location = new System.Drawing.Point(135, 40);
            this.buttonEditQcamCommand.Name = "buttonEditQcamCommand";
            this.buttonEditQcamCommand.Size = new System.Drawing.Size(38, 19);
            this.buttonEditQcamCommand.TabIndex = 35;
            this.buttonEditQcamCommand.Text = "編集";
            this.buttonEditQcamCommand.UseVisualStyleBackColor = true;
            this.buttonEditQcamCommand.Click += new System.EventHandler(this.buttonEditQcamCommand_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 18);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 11;
            this.label2.Text = "動作ファイル:";
            // 
            // buttonOpenQcamCommand
            // 
            this.buttonOpenQcamCommand.Location = new System.Drawing.Point(91, 40);
            this.buttonOpenQcamCommand.Name = "buttonOpenQcamCommand";
            this.buttonOpenQcamCommand.Size = new System.Drawing.Size(38, 19);
            this.buttonOpenQcamCommand.TabIndex = 12;
            this.buttonOpenQcamCommand.Text = "参照";
            this.buttonOpenQcamCommand.UseVisualStyleBackColor = true;
            this.buttonOpenQcamCommand.Click += new System.EventHandler(this.buttonOpenQcamCommand_Click);
            // 
            // textBoxQcamCommand
            // 
            this.textBoxQcamCommand.Location = new System.Drawing.Point(98, 15);
            this.textBoxQcamCommand.Name = "textBoxQcamCommand";
            this.textBoxQcamCommand.Size = new System.Drawing.Size(202, 19);
            this.textBoxQcamCommand.TabIndex = 10;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 445);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(724, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 18;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(200, 16);
            // 
            // CaptureForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
            this.ClientSize = new System.Drawing.Size(724, 467);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "CaptureForm";
            this.Text = "PanoramaCam";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCapture)).EndInit();
            this.groupBoxCaptureStill.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBoxCaptureSetting.ResumeLayout(false);
            this.groupBoxCaptureSwing.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageMain.ResumeLayout(false);
            this.groupBox9.ResumeLayout(false);
            this.groupBox9.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.panelDummy.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBoxWebcamSetting.ResumeLayout(false);
            this.groupBoxWebcamSetting.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownThumb)).EndInit();
            this.tabPageDebug.ResumeLayout(false);
            this.groupBoxDebug.ResumeLayout(false);
            this.groupBoxSettingSwing.ResumeLayout(false);
            this.groupBoxSettingSwing.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPanoramaY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPanoramaX)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Webカム

        private void buttonWebcamStart_Click(object sender, EventArgs e)
        {
            //コマンドの読み込み
            OpenCommandFile();

            autoSaveFlag = true;
            InitCntOfDay();

            if (!PrepareCopy()) {
                comboBoxNet.SelectedIndex = 0;
            }

            if (webcamThread == null)
            {
                webcamThread = new Thread(new ThreadStart(WebcamWorker));
                webcamThread.Start();
            }

            ChangeGuiMode(GUIModes.WebcamRecord);
        }

        /// <summary>
        /// その日のパノラマ画像の枚数を算出する
        /// </summary>
        private void InitCntOfDay()
        {
            //画像の保存先のフォルダ内のファイルリストを取得
            String[] files = Directory.GetFiles(IMAGE_DIRECTORY);

            String imageHeader = CalcImageHeader(DateTime.Now);
            string restr = imageHeader + @"_(\d+).jpg";

            //基本的に日毎1万枚だが，落ちた時に保存されていないように，
            //再度最大枚数を確認する．
            int result = 0;
            bool first = false;
            foreach (string file in files)
            {
                try
                {
                    Match m = Regex.Match(file, restr);
                    if (m.Success)
                    {
                        result = int.Parse(m.Groups[1].ToString()) + 1;
                        if (result > panoramaCntOfDay)
                        {
                            panoramaCntOfDay = result;
                        }
                        first = true;
                    }
                }
                catch (Exception e)
                {
                    PrintError(e.Message);
                }
            }
            if (first)
            {
                PrintDebug("Initial Cnt:{0}", panoramaCntOfDay);
            }
        }

        private void buttonWebcamStop_Click(object sender, EventArgs e)
        {
            autoSaveFlag = false;
            if (webcamThread != null)
            {
                webcamThread.Abort();
                webcamThread = null;
            }

            ChangeGuiMode(GUIModes.All);
        }

        /// <summary>
        /// Webカムワーカー
        /// </summary>
        private void WebcamWorker()
        {
            try
            {
                while (true)
                {
                    //カラカラカラ　っという音が鳴ってしまうので，そのための待ち
                    autoSaveCnt = 0;

                    //首振りと静止画撮影
                    for (int i = 0; i < commandHolder.Count; i++)
                    {
                        QcamCommand command = (QcamCommand)commandHolder[i];

                        SendComand(command);

                        UpdateGraphics();
                    }

                    //待たせないと終わったヤシとかが画像作成している時にパノラマ画像を作成しているせいで落ちる．
                    WaitForAutoSave();

                    //固有番号を取得．
                    DateTime now = DateTime.Now;
                    if (now.Date != panoramaTimePre.Date)
                    {
                        panoramaCntOfDay = 0;
                        RemoveFiles(now.Date);
                    }
                    String num = CalcImageName(now, panoramaCntOfDay);

                    //パノラマ画像を作成
                    CreatePanoramaImage(num);

                    //サーバーに送信している情報ファイルをコピー
                    if (!webcamSettingInitialized)
                    {
                        SendWebcamSetting();
                        webcamSettingInitialized = true;
                    }

                    //ファイルを送信
                    if (!NetCopy(new String[] { panoramaJpeg, panoramaThumbJpeg }))
                    {
                        PrintError("アップロード失敗:{0},{1}", panoramaJpeg,panoramaThumbJpeg);
                    }
                    else {
                        panoramaCntOfDay++;
                    }

                    //ファイルの名称を約束事を忘れないように
                    panoramaFiles = new String[panoramaYMax * panoramaXMax];
                    panoramaTimePre = now;

                    //待ち
                    Wait(int.Parse(comboBoxCaptureInterval.Text));
                }
            }
            catch (ThreadAbortException)
            {
                //突然の終了に備えて，スレッドの終了検査
            }
            catch (Exception e)
            {
                PrintError(e.ToString());
            }
            finally
            {
                autoSaveFlag = false;
                ChangeGuiMode(GUIModes.All);
            }
        }

        private bool SendWebcamSetting()
        {
            StreamWriter sw = null;
            String line="";

            bool result = false;
            try
            {
                sw = new StreamWriter(WEBCAM_SETTING_FILE);
                line = String.Format("Title\t{0}", textBoxTitle.Text);
                sw.WriteLine(line);
                DateTime now = DateTime.Now;
                line = String.Format("StartDate\t{0}", now.ToShortDateString()+" "+now.ToShortTimeString());
                sw.WriteLine(line);
                line = String.Format("ImageSize\t{0}\t{1}", imageRegion.Width, imageRegion.Height);
                sw.WriteLine(line);
                line = String.Format("ThumbSize\t{0}\t{1}", thumbRegion.Width, thumbRegion.Height);
                sw.WriteLine(line);
                line = String.Format("CaptureInterval\t{0}", comboBoxCaptureInterval.Text);
                sw.WriteLine(line);
                line = String.Format("KeepPeriod\t{0}", PANORAMA_KEEP_PERIODS[comboBoxKeepPeriod.SelectedIndex]);
                sw.WriteLine(line);

                sw.Close();

                if (NetCopy(new String[] {WEBCAM_SETTING_FILE})){
                    result=true;
                }
                else {
                    result = false;
                }
            }
            catch (Exception e)
            {
                PrintError(e.ToString());
            }
            finally
            {
                if (sw != null) sw.Close();
            }
            return result;
        }

        /// <summary>
        /// プログラムファイルからコマンドを読み込む
        /// </summary>
        private void OpenCommandFile()
        {
            string fileName = textBoxQcamCommand.Text;

            StreamReader sr = null;
            int i = 0;
     
            commandHolder.Clear();

            try
            {
                sr = new StreamReader(fileName);

                while (true)
                {
                    String line = sr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    String command = line.Substring(0, 1);
                    if (QcamCommand.CheckValidCommand(command))
                    {
                        QcamCommand c = new QcamCommand(command);
                        if (line.Length > 1)
                        {
                            try
                            {
                                c.value = int.Parse(line.Substring(1));
                            }
                            catch
                            {
                                c.value = -1;
                            }
                        }
                        commandHolder.Add(i, c);
                        i++;
                    }
                }
            }
            catch (Exception e)
            {
                commandHolder.Clear();
                commandHolder.Add(0, new QcamCommand("C"));
                PrintError(e.ToString());
            }
            finally
            {
                if (sr != null) sr.Close();
            }
        }

        /// <summary>
        /// カメラにコマンドを送信する
        /// </summary>
        public bool SendComand(QcamCommand command)
        {
            try
            {
                switch (command.command)
                {
                    case "H"://フォーカスのリセット
                        qcamCtrl.SendCommandHome();
                        break;
                    case "C": //撮影
                        WaitForAutoSave();
                        autoSaveBusy = true;
                        CaptureStillImage();
                        //キャプチャしてAutoSaveImageが実行されるまでを待つ
                        Thread.Sleep(1000);
                        Thread.Sleep(1000);
                        break;
                    case "S": //待ち
                        Wait(command.value);
                        break;
                    default:
                        qcamCtrl.SendCommandMove(command);
                        break;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 静止画キャプチャ
        /// </summary>
        private void CaptureStillImage()
        {
            if (captureThread != null)
            {
                captureThread.Abort();
                captureThread = null;
            }

            captureThread = new Thread(new ThreadStart(CaptureStillWorker));
            captureThread.Priority = ThreadPriority.AboveNormal;
            captureThread.Start();
        }

        /// <summary>
        /// 静止画キャプチャワーカー
        /// </summary>
        private void CaptureStillWorker()
        {
            try
            {
                //動画をキャプチャする
                dsCapture1.StartGrabber();

                //更新の完了を待つ
                while (!dsCapture1.isUpdated)
                {
                    Thread.Sleep(10);
                }
                dsCapture1.isUpdated = false;

                //キャプチャしたイメージを表示する
                PictureBoxImage = dsCapture1.CapturedBitmap;

                if (autoSaveFlag)
                {
                    //自動保存の時
                    Bitmap image = new Bitmap(dsCapture1.CapturedBitmap);
                    //画像を保存する
                    AutoSaveImage(image, autoSaveCnt);
                    image.Dispose();
                    autoSaveCnt++;
                    autoSaveBusy = false;
                }
                else
                {
                    //手動保存の時
                    ChangeGuiMode(GUIModes.All);
                }
            }
            catch (Exception e)
            {
                PrintError(e.ToString());
            }
            finally
            {
                //失敗しても次の撮影を待たせない
                if (autoSaveBusy)
                {
                    autoSaveCnt++;
                    autoSaveBusy = false;
                }
            }
        }

        /// <summary>
        /// 画像の自動保存
        /// </summary>
        /// <param name="image">自動保存するCaputureInfo</param>
        /// <param name="num">保存する番号</param>
        private void AutoSaveImage(Bitmap image, int num)
        {

            String wfile = TMP_DIRECTORY + @"/" + num + "-w.tif";
            String destNormalFile = TMP_DIRECTORY + @"/" + num + ".jpg";
            String destThumbFile = TMP_DIRECTORY + @"/" + num + "-mini.jpg";

            Bitmap cropped = image.Clone(IMAGE_RECT_CROPPED, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            cropped.Save(destNormalFile, System.Drawing.Imaging.ImageFormat.Jpeg);
            Bitmap thumbnail = new Bitmap(cropped,THUMBNAIL_SIZE);
            thumbnail.Save(destThumbFile, System.Drawing.Imaging.ImageFormat.Jpeg);

            //アルファ値調整したいので
            AddAlphaBytes(ref cropped, (byte[,])panoramaAlphaHolder[num]);
            Bitmap wide=CreateWideImage(cropped, num);

            wide.Save(wfile, System.Drawing.Imaging.ImageFormat.Tiff);

            //残した方がいいかも
            panoramaFiles[num]=wfile;

            if (checkBoxPanoramaPreview.Checked)
            {
                if (!panoramaThumbHolder.Contains(num))
                {
                    panoramaThumbHolder.Add(num, thumbnail);
                }
                else
                {
                    ((Bitmap)panoramaThumbHolder[num]).Dispose();
                    panoramaThumbHolder[num] = thumbnail;
                }
            }
            else
            {
                thumbnail.Dispose();
            }

            cropped.Dispose();
            wide.Dispose();
        }

        /// <summary>
        /// アルファ値の付加
        /// </summary>
        private void AddAlphaBytes(ref System.Drawing.Bitmap bitmap, byte[,] alphaBytes)
        {
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            int pixelSize = (bitmapData.Stride / bitmapData.Width);
            IntPtr scan0 = bitmapData.Scan0;

            for (int y = 0; y < bitmapData.Height; y++)
            {
                for (int x = 0; x < bitmapData.Width; x++)
                {
                    int rh = bitmapData.Stride * y + x * pixelSize;
                    Byte alphaByte = alphaBytes[x, y];
                    Marshal.WriteByte(scan0, rh + 3, alphaByte);
                }
            }
            bitmap.UnlockBits(bitmapData);
        }

        /// <summary>
        /// 合成用のアルファ値取得
        /// </summary>
        private void GetPanoramaAlpha()
        {
            //写す画像を決めていなかったら無視する
            if (panoramaRectHolder.Count == 0) return;

            //ひとつひとつの正方形について繰り返し
            for (int num = 0; num < panoramaRectHolder.Count; num++)
            {
                Rectangle rect = (Rectangle)panoramaRectHolder[num];

                //元画像のサイズだけメモリを確保する
                byte[,] alphaBytes = new byte[IMAGE_SIZE.Width, IMAGE_SIZE.Height];


                //いつもネガティブならいいので初期化する
                for (int width = 0; width < IMAGE_SIZE.Width; width++)
                {
                    for (int height = 0; height < IMAGE_SIZE.Height; height++)
                    {
                        alphaBytes[width, height] = 0xff;
                    }
                }

                //正方形が被っている場合処理する
                for (int num2 = 0; num2 < panoramaRectHolder.Count; num2++)
                {
                    Rectangle rect2 = (Rectangle)panoramaRectHolder[num2];

                    if (num2 > num && rect.IntersectsWith(rect2))
                    {
                        Rectangle intersect = new Rectangle(rect.Location, rect.Size);
                        intersect.Intersect(rect2);

                        for (int width = 0; width < intersect.Width; width++)
                        {
                            for (int height = 0; height < intersect.Height; height++)
                            {
                                //注目している矩形の座標指定
                                int rx = width + intersect.X - rect.X;
                                int ry = height + intersect.Y - rect.Y;

                                if (rx < IMAGE_SIZE.Width
                                    && ry < IMAGE_SIZE.Height
                                    && rx >= 0
                                    && ry >= 0)
                                {
                                    alphaBytes[rx, ry] = 0;
                                }
                            }
                        }

                    }
                }

                if (panoramaAlphaHolder.Contains(num))
                {
                    panoramaAlphaHolder[num] = alphaBytes;
                }
                else
                {
                    panoramaAlphaHolder.Add(num, alphaBytes);

                }
            }

        }


        /// <summary>
        /// 横長の画像の作成.
        /// </summary>
        private Bitmap CreateWideImage(Bitmap bitmap, int cnt)
        {
            //元の画像のサイズを取得する
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(
               new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr scan0 = bitmapData.Scan0;
            int pixelSize = bitmapData.Stride / bitmapData.Width;
            int size = bitmap.Width * bitmap.Height * pixelSize;
            byte[] pixelValues = new byte[size];
            System.Runtime.InteropServices.Marshal.Copy(scan0, pixelValues, 0, size);
            bitmap.UnlockBits(bitmapData);

            //配置された矩形を取得する
            Rectangle position = (Rectangle)panoramaRectHolder[cnt];

            //横長画像
            Bitmap wideImage = new Bitmap(position.X + position.Width, position.Y + position.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            System.Drawing.Imaging.BitmapData wideBitmapData = wideImage.LockBits(
                new Rectangle(0, 0, wideImage.Width, wideImage.Height),
                System.Drawing.Imaging.ImageLockMode.ReadWrite,
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr wideScan0 = wideBitmapData.Scan0;
            int wideSize = wideBitmapData.Stride * wideBitmapData.Height;
            byte[] widePixelValues = new byte[wideSize];

            for (int y = 0; y < wideImage.Height; y++)
            {
                if (y<position.Y||y>=position.Y+position.Height)
                {
                    continue;
                }

                int orgin = bitmap.Width * pixelSize * (y - position.Y);
                int wide = wideBitmapData.Stride * y + position.X * pixelSize;
                Array.Copy(pixelValues, orgin, widePixelValues, wide, bitmap.Width * pixelSize);

            }
            System.Runtime.InteropServices.Marshal.Copy(widePixelValues, 0, wideScan0, wideSize);
            wideImage.UnlockBits(wideBitmapData);

            Application.DoEvents();

            return wideImage;
        }

        /// <summary>
        /// パノラマ画像の作成
        /// </summary>
        private void CreatePanoramaImage(String filename)
        {
            panoramaJpeg = filename;
            panoramaThumbJpeg = Path.GetDirectoryName(panoramaJpeg) + @"/" + Path.GetFileNameWithoutExtension(panoramaJpeg) + "-mini.jpg";

            String files = "";

            // 行で合成
            for (int i = 0; i < panoramaYMax; i++)
            {
                //ファイル名を連結する
                files="";
                String outfile = TMP_DIRECTORY+ @"/" + @"panorama_tmp_" + i + ".tif";

                for (int j = 0; j < panoramaXMax; j++)
                {
                    int num = i * panoramaXMax + j;
                    files = files + " " + panoramaFiles[num] ;
                }

                if (extProcess != null)
                {
                    extProcess.Dispose();
                    extProcess = null;
                }

                extProcess = new Process();
                extProcess.StartInfo.FileName = ENBLEND_FILE;

                extProcess.StartInfo.Arguments = " -l 29 -o " + outfile + " " + files;
                extProcess.Start();
                extProcess.WaitForExit();
            }

            //縦で合成
            String outfileTotal =TMP_DIRECTORY+ @"/panorama.tif";
            files = "";
            for (int i = 0; i < panoramaYMax; i++)
            {
                String outfile =TMP_DIRECTORY+ @"/" + @"panorama_tmp_" + i + ".tif";
                files = files + " " + outfile;
            }

            if (extProcess != null)
            {
                extProcess.Dispose();
                extProcess = null;
            }

            extProcess = new Process();
            extProcess.StartInfo.FileName = ENBLEND_FILE;

            extProcess.StartInfo.Arguments = " -l 29 -o " + outfileTotal + " " + files;
            extProcess.Start();
            extProcess.WaitForExit();

            //画像のサイズを指摘
            Bitmap image = (Bitmap)Image.FromFile(outfileTotal);

            //画像の位置を特定する
            if (imageRegion == Rectangle.Empty)
            {
                imageRegion = CalcImageRegion(panoramaRectHolder, image.Size);
                int sw = (int)(imageRegion.Width*((double)numericUpDownThumb.Value*0.01));
                int sh = (int)(imageRegion.Height*((double)numericUpDownThumb.Value * 0.01));
                //サムネイルの座標は原点で固定
                thumbRegion = new Rectangle(0, 0, sw, sh);
            }

            //指定した画像の位置で切り取る．
            Bitmap cropped = image.Clone(imageRegion, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            cropped.Save(panoramaJpeg, System.Drawing.Imaging.ImageFormat.Jpeg);

            Bitmap thumbnail= new Bitmap(cropped, thumbRegion.Size);

            //写しておく
            thumbnail.Save(panoramaThumbJpeg, System.Drawing.Imaging.ImageFormat.Jpeg);

            thumbnail.Dispose();
            cropped.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// 写真の撮影名を指定する．
        /// </summary>
        /// <returns></returns>
        private String CalcImageName(DateTime date,int cnt)
        {
            return String.Format(@"{0}/{1}{2:00}{3:00}_{4}.jpg",
                                                  IMAGE_DIRECTORY,
                                                  date.Year,
                                                  date.Month,
                                                  date.Day,
                                                  cnt);
        }
        /// <summary>
        /// 写真のヘッダを算出する．
        /// </summary>
        /// <returns></returns>
        private String CalcImageHeader(DateTime date)
        {
            return String.Format(@"{0}{1:00}{2:00}",
                                                  date.Year,
                                                  date.Month,
                                                  date.Day);
        }

        /// <summary>
        /// 画像のサイズを作成計算する．
        /// </summary>
        /// <param name="panoramaRectHolder">パノラマの位置データの参照</param>
        /// <param name="originalSize">元画像のサイズ</param>
        /// <returns>矩形データ</returns>
        private Rectangle CalcImageRegion(Hashtable panoramaRectHolder,Size originalSize)
        {
            int xnum = panoramaXMax;
            int ynum = panoramaYMax;

            //デフォルトの座標とサイズ
            Rectangle result = new Rectangle(0, 0, IMAGE_SIZE.Width * xnum, IMAGE_SIZE.Height * ynum);

            if (panoramaRectHolder.Count != (xnum * ynum))
            {
                return result;
            }

            Hashtable x0s = new Hashtable();
            Hashtable y0s = new Hashtable();
            Hashtable x1s = new Hashtable();
            Hashtable y1s = new Hashtable();

            for (int i = 0; i < ynum;i++)
            {
                for (int j = 0; j < xnum; j++)
                {
                    Rectangle rect = (Rectangle)panoramaRectHolder[i*xnum+j];
                    if (j == 0)
                    {
                        x0s.Add(x0s.Count, rect.X);
                    }
                    else if (j == xnum - 1)
                    {
                        x1s.Add(x1s.Count, rect.X + rect.Width);
                    }

                    if (i == 0)
                    {
                        y0s.Add(y0s.Count, rect.Y);
                    }
                    else if (i == ynum - 1)
                    {
                        y1s.Add(y1s.Count, rect.Y + rect.Height);
                    }


                }
            }

            //x0の中で一番大きい数値を導出
            foreach (int ix in x0s.Values)
            {
                if(ix>result.X)
                    result.X = ix;
            }

            //y0の中で一番大きい数値を導出
            foreach (int ix in y0s.Values)
            {
                if(ix>result.Y)
                    result.Y = ix;
            }

            //x1の中で一番小さい数値を導出
            foreach (int ix in x1s.Values)
			{
                 if (ix - result.X < result.Width)
                     result.Width = ix - result.X;
			}

            //y1の中で一番小さい数値を導出
            foreach (int ix in y1s.Values)
			{
                 if (ix - result.Y < result.Height)
                     result.Height = ix - result.Y;
			}

            //x0+width>xorg_l なら　width=xorg_l-x0;
            if(!(result.X+result.Width<originalSize.Width))
                result.Width = originalSize.Width - result.X;

            if (!(result.Y + result.Height < originalSize.Height))
                result.Height = originalSize.Height - result.Y;

            return result;
        }


        /// <summary>
        /// AutoSaveが終わるまで待つ．
        /// </summary>
        private void WaitForAutoSave()
        {
            while (autoSaveBusy)
            {
                Thread.Sleep(100);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// 指定の分数を待つ．
        /// </summary>
        private void Wait(int minutes)
        {
            toolStripProgressBar1.Maximum = minutes ;
            toolStripProgressBar1.Value = 0;
            toolStripProgressBar1.Step = 1;

            toolStripStatusLabel1.Text = String.Format("待機中:{0}/{1}分", 0, minutes);
            for (int i = 0; i < minutes; i++)
            {
                for (int j = 0; j < 600; j++)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                toolStripProgressBar1.PerformStep();
            }
        }

        private void RemoveFiles(DateTime now)
        {
            if (PANORAMA_KEEP_PERIODS[comboBoxKeepPeriod.SelectedIndex] == 0) return;
            DateTime past = now.AddDays(- PANORAMA_KEEP_PERIODS[comboBoxKeepPeriod.SelectedIndex]);
            String header=CalcImageHeader(past);
            RemoveLocalFiles(IMAGE_DIRECTORY,header);
            if(currentNet!=null)
                RemoveNetFiles(currentNet, header);
        }

        /// <summary>
        /// ローカルのJPEGファイルを消去する
        /// </summary>
        private void RemoveLocalFiles(string directory, String header)
        {
            //画像の保存先のフォルダ内のファイルリストを取得
            String[] files = Directory.GetFiles(directory);

            foreach (string file in files)
            {
                try
                {
                    Match m = Regex.Match(file, header);
                    if (m.Success)
                    {
                        File.Delete(file);
                        PrintDebug("ファイルを削除しました:{0}", file);
                    }
                }
                catch (Exception e)
                {
                    PrintError(e.Message);
                }
            }

        }

        /// <summary>
        /// SSHを用いてJPEGを削除する
        /// </summary>
        private void RemoveNetFiles(NetSetting netSetting, String header)
        {
            try{
                sshCompleted = false;
                ssh = new SshStream(netSetting.host, netSetting.user, netSetting.pass);
            }
            catch (Exception e)
            {
                PrintError(e.Message);
                return;
            }

            try
            {
                ssh.Prompt = "%";
                ssh.RemoveTerminalEmulationCharacters = true;

                //受信スレッド
                if (sshThread != null)
                {
                    sshThread.Abort();
                    sshThread = null;
                }
                sshThread = new Thread(new ThreadStart(SshRxWorker));
                sshThread.Start();

                //コマンド送信
                //パスを移動
                SshWriteLine("cd " + QuoteShellArgument(netSetting.path));

                //JPEGを削除

                SshWriteLine("rm "+ header+"*.jpg");

                Thread.Sleep(TEXTBOX_CNT_MAX);
                PrintDebug("{0}:{1}上のファイルを削除しました",netSetting.host, netSetting.path);
                sshCompleted = true;
            }
            catch (Exception e)
            {
                PrintError(e.ToString());
            }
            finally
            {
            }
        }

        /// <summary>
        /// シェルに渡す引数を引用符で囲む
        /// </summary>
        private static String QuoteShellArgument(String value)
        {
            if (value == null) value = "";
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// SSHを使用してコマンドを送信する
        /// </summary>
        /// <param name="command"></param>
        private void SshWriteLine(String command)
        {
            if (!ssh.CanWrite) return;
            ssh.Write(command + "\r\n");
            Thread.Sleep(1000);
        }

        /// <summary>
        /// SSHの送信結果を受信するためのスレッド
        /// </summary>
        private void SshRxWorker()
        {
            SshStream rxSsh = ssh;
            try
            {
                while (true)
                {
                    if (!ssh.CanRead || sshCompleted)
                    {
                        break;
                    }

                    String line = SshReadLine();
                    if (line != "") PrintDebug(line);
                }
            }
            catch (ThreadAbortException)
            {
                //突然の終了に備えて，スレッドの終了検査
            }
            catch (Exception e)
            {
                PrintError(e.ToString());
            }
            finally
            {
                if (rxSsh != null) rxSsh.Close();
            }
        }


        /// <summary>
        /// SSHの改行を受け取る
        /// </summary>
        private String SshReadLine()
        {
            Hashtable buf = new Hashtable();
            int pos = 0;
            string result="";

            while (true)
            {
                int b = ssh.ReadByte();

                //改行
                if (b == 13 || b == 10)
                {
                    break;
                }

                //ストリームの終端
                if (b == -1)
                {
                    break;
                }

                buf.Add(pos, b);
                pos++;
            }

            if (buf.Count > 0)
            {
                char[] chars = new char[pos];
                for (int i = 0; i < buf.Count; i++)
                {
                    chars[i]=Convert.ToChar((int)buf[i]);
                }

                result = new string(chars);
            }

            return result;
        }

        #endregion

        #region Qcam
        /// <summary>
        /// コマンドファイルのオープンボタン
        /// </summary>
        private void buttonOpenQcamCommand_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();

            ofd.RestoreDirectory = true;
            ofd.InitialDirectory = Application.StartupPath;
            ofd.Multiselect = false;
            ofd.Filter = "Text File (*.txt)|*.txt";

            if (DialogResult.OK == ofd.ShowDialog())
            {
                textBoxQcamCommand.Text = Regex.Replace(ofd.FileName, Regex.Escape(Application.StartupPath), ".");
            }
        }

        private void buttonEditQcamCommand_Click(object sender, EventArgs e)
        {
            Process p = new Process();
            p.StartInfo.FileName = textBoxQcamCommand.Text;
            p.Start();
        }

        private bool PrepareCopy()
        {
            if (comboBoxNet.SelectedIndex == 0)
            {
                return false;
            }

            //パスワードが保存されていないときはパスワードの入力を促す
            currentNet.pass = GetNetPassword();
            if (currentNet.pass == "")
            {
                String message = String.Format("パスワードが入力されていません．\r\n[{1}@{0}]", currentNet.host, currentNet.user);
                MessageBox.Show(message, "エラー");

                return false;
            }

            if (!TestSSH())
            {
                String message = String.Format("サーバーに接続できません．\r\n[{1}@{0}]", currentNet.host, currentNet.user);
                MessageBox.Show(message, "エラー");

                return false;
            }

            return true;
        }

        /// <summary>
        /// ネットコピーを行う
        /// </summary>
        /// <param name="files"></param>
        private bool NetCopy(String[] files)
        {
            bool result = false;
            Scp scp = null;

            if (comboBoxNet.SelectedIndex == 0) {
                result = true;
            }
            else {
                scp = new Scp();
                scp.OnConnecting += new FileTansferEvent(scp_OnConnecting);
                scp.OnStart += new FileTansferEvent(scp_OnProgress);
                scp.OnEnd += new FileTansferEvent(scp_OnEnd);
                scp.OnProgress += new FileTansferEvent(scp_OnProgress);

                try
                {
                    foreach (String file in files)
                    {
                        //動作キャンセルの時
                        if (scpFlag == ScpFlags.Cancel)
                        {
                            toolStripStatusLabel1.Text = "コピーを中断しました．";
                            result = false;
                            break;
                        }

                        //ファイルが存在しない時
                        if (!File.Exists(file))
                        {
                            PrintError("ファイルが存在しません:{0}", file);
                            continue;
                        }

                        String dpath = currentNet.path + Path.GetFileName(file);

                        scpFlag = ScpFlags.Working;
                        scp.To(file, currentNet.host, dpath, currentNet.user, currentNet.pass);

                        while (scpFlag == ScpFlags.Working)
                        {
                            Thread.Sleep(100);
                            Application.DoEvents();
                        }
                        toolStripStatusLabel1.Text = "ネットコピー:" + Path.GetFileName(file);
                        toolStripProgressBar1.PerformStep();
                        Application.DoEvents();
                    }

                    toolStripStatusLabel1.Text = "ネットコピー完了";
                    result = true;
                }
                catch (Exception)
                {
                    toolStripStatusLabel1.Text = "ネットコピー失敗";
                    result = false;
                }
                finally {
                    scp = null;
                }
            }
            return result;

        }

        private String GetNetPassword()
        {
            String pass = "";

            if (currentNet.pass == "")
            {
                //パスワードが保存されていないときパスワードの入力を促す
                PassForm passForm = new PassForm(currentNet.host, currentNet.user);
                DialogResult result = passForm.ShowDialog();
                if (result == DialogResult.OK)
                {
                    pass = passForm.password;
                }
            }
            else
            {
                pass = currentNet.pass;
            }

            return pass;
        }

        private bool TestSSH()
        {
            bool result = false;

            //パスワードチェック
            SshStream ssh = null;

            try
            {
                ssh = new SshStream(currentNet.host, currentNet.user, currentNet.pass);
                string read = ssh.ReadResponse();

                if (read != null)
                {
                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            finally { 
                if (ssh != null) ssh.Close();
            }
            return result;
        }
        #endregion

        #region プログレスバー
        private void InitProgressBar()
        {
            this.toolStripProgressBar1.Value = 0;
            this.toolStripProgressBar1.Visible = true;
        }

        private void SetProgress(int transferredBytes, int totalBytes){
            if (totalBytes == 0)
            {
                return;
            }
            else
            {
                int value = (int)((double)transferredBytes / (double)totalBytes * toolStripProgressBar1.Maximum);
                toolStripProgressBar1.Value = value;
            }
        }

        private void ClearProgressBar()
        {
            toolStripProgressBar1.Value = 0;
            toolStripProgressBar1.Visible = false;
        }

        #endregion

        #region scpっぽいチェック
        private bool GetCurrentNet()
        {
            //フォルダ内を検索する
            foreach (NetSetting ns in netFolders.Values)
            {
                if (ns.name == comboBoxNet.Text)
                {
                    currentNet = ns;
                }
            }

            //見つからなかった
            if (comboBoxNet.SelectedIndex != 0 && currentNet == null)
            {
                String message = String.Format("ネットワーク設定が見つかりません．[{0}]\r\n再度選択してください．", comboBoxNet.Text);
                MessageBox.Show(message, "エラー");
               return false;

            }

            return true;
        }

        private void scp_OnConnecting(int transferredBytes, int totalBytes, string message)
        {
            InitProgressBar();
        }

        private void scp_OnProgress(int transferredBytes, int totalBytes, string message)
        {
            SetProgress(transferredBytes, totalBytes);
        }

        private void scp_OnEnd(int transferredBytes, int totalBytes, string message)
        {
            this.scpFlag = ScpFlags.Completed;

            if (transferredBytes < 0)
            {
                return;
            }

            SetProgress(transferredBytes, totalBytes);
        }
        #endregion

        #region コンボボックス
        /// <summary>
        /// ネットワークの選択
        /// </summary>
        private void comboBoxNet_SelectedIndexChanged(object sender, EventArgs e)
        {
            //選択されたものを変数にセットする
            String selectName = (String)comboBoxNet.SelectedItem;
            currentNet=null;
            foreach (NetSetting ns in netFolders.Values)
            {
                if (ns.name == selectName)
                {
                    currentNet = ns;
                    break;
                }
            }
        }

        /// <summary>
        /// ネットワーク名のキー入力
        /// </summary>
        private void comboBoxNet_KeyPress(object sender, KeyPressEventArgs e)
        {
            bool hit = false;
            String name=comboBoxNet.Text;

            switch ((Keys)e.KeyChar)
            {
                case Keys.Return:
                    foreach (int key in netFolders.Keys)
                    {
                        NetSetting netSetting = (NetSetting)netFolders[key];
                        if (name == netSetting.name)
                        {
                            hit = true;
                            break;
                        }
                    }
                    if (!hit)
                    {
                        AddNetFolder(name);
                    }
                    else
                    {
                        EditNetFolder(name);
                    }
                    break;
                case Keys.Delete:
                    DeleteNetFolder(name);
                    break;
            }
        }

        #endregion

        #region ネットワーク
        /// <summary>
        /// ネットワーク追加ボタン
        /// </summary>
        private void buttonAddNetFolder_Click(object sender, EventArgs e)
        {
            AddNetFolder(comboBoxNet.Text);
        }

        /// <summary>
        /// ネットワーク削除ボタン
        /// </summary>
        private void buttonDeleteNetFolder_Click(object sender, EventArgs e)
        {
            DeleteNetFolder(comboBoxNet.Text);
        }

        /// <summary>
        /// ネットワーク編集ボタン
        /// </summary>
        private void buttonEditNetFolder_Click(object sender, EventArgs e)
        {
            EditNetFolder(comboBoxNet.Text);
        }
        private void AddNetFolder(String name)
        {
            int id = GetMinimumID();

            if (comboBoxNet.SelectedIndex == 0){
                name = "";
            }

            NetSetting netSetting=new NetSetting(id, name);
            NetForm netForm = new NetForm(netSetting);

            DialogResult result = netForm.ShowDialog();
            if (result == DialogResult.OK)
            {
                netFolders.Add(netSetting.id,netSetting);
                comboBoxNet.Items.Add(netSetting.name);
                comboBoxNet.SelectedItem = netSetting.name;
                currentNet = netSetting;
                ShowNetGUI();
            }
        }
        private void DeleteNetFolder(String name)
        {
            foreach (int key in netFolders.Keys)
            {
                NetSetting netSetting = (NetSetting)netFolders[key];
                if (name == netSetting.name)
                {
                    netFolders.Remove(key);
                    comboBoxNet.Items.Remove(name);
                    comboBoxNet.SelectedIndex = 0;
                    currentNet = null;
                    ShowNetGUI();
                    break;
                }
            }
        }
        private void EditNetFolder(String name)
        {
            //項目が見つからない場合（多分ありえない）
            int index = comboBoxNet.Items.IndexOf(name);
            if (index == -1 || currentNet==null)
            {
                String message = String.Format("ネット設定が見つかりません．[{0}]\r\n再度選択してください", name);
                MessageBox.Show(message, "エラー");
                return ;
            }


            NetForm netForm = new NetForm(currentNet);

            DialogResult result = netForm.ShowDialog();
            if (result == DialogResult.OK)
            {
                currentNet=netForm.netSetting;
                netFolders[currentNet.id] = currentNet;
                comboBoxNet.Items[index] = currentNet.name;
            }
          
        }

        /// <summary>
        /// ネットワークの表示のGUIの管理
        /// </summary>
        private void ShowNetGUI()
        {
            if (netFolders.Count == 0)
            {
                buttonDeleteNetFolder.Enabled = false;
                buttonEditNetFolder.Enabled = false;
            }
            else
            {
                buttonDeleteNetFolder.Enabled = true;
                buttonEditNetFolder.Enabled = true;
            }
        }


        /// <summary>
        /// ネットIDの初期化
        /// </summary>
        private int GetMinimumID()
        {
            int hit = netFolders.Count;
            int current = hit;
            for (int i = 0; i < hit; i++)
            {
                if (!netFolders.Contains(i))
                {
                    current = i;
                    break;
                }
            }
            return current;
        }

        #endregion

        #region save load
        /// <summary>
        /// ネットワーク設定を保存する
        /// </summary>
        private void SaveNetSetting()
        {
            StreamWriter sw = new StreamWriter(NETWORK_FOLDER_FILE);
            try
            {
                string line;
                foreach (NetSetting ns in netFolders.Values)
                {
                    //書式として書き出します
                    line = ns.ToString();
                    sw.WriteLine(line);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                if (sw != null) sw.Close();
            }
        }


        /// <summary>
        /// ネットワーク設定を読み込む
        /// </summary>
        private void LoadNetSetting()
        {
            String file = NETWORK_FOLDER_FILE;
            if (!File.Exists(file)) return;

            //ファイルを開く
            StreamReader sr = new StreamReader(file);

            try
            {
                for (; ; )
                {
                    //一行読む
                    String line = sr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    //解析結果
                    NetSetting parsed = NetSetting.Parse(line);
                    if (parsed != null)
                    {
                        netFolders.Add(parsed.id, parsed);
                        comboBoxNet.Items.Add(parsed.name);
                    }
                }
            }
            catch (Exception)
            {
                //書式エラーはほっておきます
            }
            finally
            {
                //ファイルを閉じる
                if (sr != null) sr.Close();
            }
        }

        /// <summary>
        /// 設定を保存する
        /// </summary>
        private void SaveSetting()
        {
            Setting setting = new Setting(SETTING_FILE);
            setting.Set(comboBoxNet.Name, comboBoxNet.SelectedItem.ToString());
            setting.Set(comboBoxCaptureInterval.Name, comboBoxCaptureInterval.SelectedItem.ToString());
            setting.Set(comboBoxKeepPeriod.Name, comboBoxKeepPeriod.SelectedItem.ToString());
            setting.Set(textBoxQcamCommand.Name, textBoxQcamCommand.Text);
            setting.Set(numericUpDownThumb.Name,numericUpDownThumb.Value.ToString());
            setting.Set(checkBoxDebug.Name, checkBoxDebug.Checked.ToString());
            setting.Set(checkBoxPanoramaPreview.Name, checkBoxPanoramaPreview.Checked.ToString());
            setting.Set(textBoxTitle.Name, textBoxTitle.Text);
            setting.Save();
        }

        /// <summary>
        /// 設定を読み込む
        /// </summary>
        private void LoadSetting()
        {
            string line = "";

            Setting setting = new Setting(SETTING_FILE);
            if (setting.Load())
            {
                setting.Get(comboBoxNet.Name, ref line);
                comboBoxNet.SelectedItem = line;
                setting.Get(comboBoxCaptureInterval.Name, ref line);
                comboBoxCaptureInterval.SelectedItem = line;
                setting.Get(comboBoxKeepPeriod.Name, ref line);
                comboBoxKeepPeriod.SelectedItem = line;
                setting.Get(textBoxQcamCommand.Name, ref line);
                textBoxQcamCommand.Text = line;
                setting.Get(numericUpDownThumb.Name,ref line);
                numericUpDownThumb.Value = decimal.Parse(line);
                setting.Get(checkBoxDebug.Name, ref line);
                checkBoxDebug.Checked = bool.Parse(line);

                setting.Get(checkBoxPanoramaPreview.Name, ref line);
                checkBoxPanoramaPreview.Checked = bool.Parse(line);

                setting.Get(textBoxTitle.Name, ref line);
                textBoxTitle.Text = line;
            }
        }

        /// <summary>
        /// 画像の座標を保存する
        /// </summary>
        private void SaveImageRectangles()
        {
            StreamWriter sw = new StreamWriter(IMAGE_POSITION_FILE);
            try
            {
                for (int i = 0; i < this.panoramaRectHolder.Count; i++)
                {
                    Rectangle rect = (Rectangle)panoramaRectHolder[i];
                    string line = String.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}", "\t", i, rect.X, rect.Y, rect.Width, rect.Height);
                    sw.WriteLine(line);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                if (sw != null) sw.Close();
            }

        }

        /// <summary>
        /// 画像の座標を読み込む
        /// </summary>
        private bool LoadPanoramaPosition()
        {
            String file = IMAGE_POSITION_FILE;
            bool result = false;

            if (!File.Exists(file)) return false;

            //ファイルを開く
            StreamReader sr = new StreamReader(file);

            try
            {
                for (; ; )
                {
                    //一行読む
                    String line = sr.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    string[] split = line.Split("\t".ToCharArray());
                    int num = int.Parse(split[0]);
                    Rectangle parsed = new Rectangle(int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]), int.Parse(split[4]));

                    if (panoramaRectHolder.Contains(num))
                    {
                        panoramaRectHolder[num] = parsed;
                    }
                    else
                    {
                        panoramaRectHolder.Add(num, parsed);
                    }
                }

                result = true;
            }
            catch (Exception)
            {
                //書式エラーはほっておきます
            }
            finally
            {
                //ファイルを閉じる
                if (sr != null) sr.Close();
            }
            return result;
        }

        #endregion

        #region GUIモードの変更
        /// <summary>
        /// 状況に応じてGUIを制限をする
        /// </summary>
        /// <param name="mode"></param>
        private void ChangeGuiMode(GUIModes mode)
        {
            switch (mode)
            {
                case GUIModes.All:
                    tabPageDebug.Enabled= true;
                    groupBoxWebcamSetting.Enabled = true;
                    checkBoxPanoramaPreview.Enabled = true;
                    buttonCaptureStill.Enabled = true;
                    buttonOption.Enabled = true;
                    buttonOptionDetail.Enabled = true;
                    buttonSaveStill.Enabled = true;
                    buttonWebcamStart.Enabled = true;
                    buttonWebcamStop.Enabled = false;
                    break;
                case GUIModes.WebcamRecord:
                    tabPageDebug.Enabled = false;
                    tabControl1.Update();
                    buttonWebcamStart.Enabled = false;
                    buttonWebcamStop.Enabled = true;
                    groupBoxWebcamSetting.Enabled = false;
                    checkBoxPanoramaPreview.Enabled = false;
                    buttonCaptureStill.Enabled = false;
                    buttonOption.Enabled = false;
                    buttonOptionDetail.Enabled = false;
                    buttonSaveStill.Enabled = false;
                    break;
                case GUIModes.StillRecord:
                    buttonCaptureStill.Enabled = false;
                    buttonOption.Enabled = false;
                    buttonOptionDetail.Enabled = false;
                    buttonSaveStill.Enabled = false;
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 表示用PictureBoxにビットマップを表示する
        /// </summary>
        public System.Drawing.Image PictureBoxImage
        {
            get
            {
                return pictureBoxCapture.Image;
            }
            set
            {
                pictureBoxCapture.Image = value;
            }
        }

        private void buttonOption_Click(object sender, System.EventArgs e)
        {
            dsCapture1.ShowPropertyPages();
        }

        private void buttonOptionDetail_Click(object sender, System.EventArgs e)
        {
            dsCapture1.ShowDetailPropertyPages();
        }

        private void buttonCaptureStill_Click(object sender, System.EventArgs e)
        {
            CaptureStillImage();
        }

      
        private void buttonSaveStill_Click(object sender, System.EventArgs e)
        {
            //SaveFileDialogクラスのインスタンスを作成
            SaveFileDialog sfd = new SaveFileDialog();

            //[ファイルの種類]に表示される選択肢を指定する
            sfd.Filter = "Jpg File (*.jpg)|*.jpg |PngFile (*.png)|*.png |Bitmap File (*.bmp)|*.bmp";
            //ダイアログボックスを閉じる前に現在のディレクトリを復元するようにする
            sfd.RestoreDirectory = true;

            //ダイアログを表示する
            if (pictureBoxCapture.Image == null)
            {
                MessageBox.Show("現在キャプチャされている静止画はありません．");
                return;
            }


            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //OKボタンがクリックされたとき
                String fileName = sfd.FileName;
                int fIndex = sfd.FilterIndex - 1;

                System.Drawing.Imaging.ImageFormat[] formats = {	System.Drawing.Imaging.ImageFormat.Jpeg ,
																	System.Drawing.Imaging.ImageFormat.Png,
																	System.Drawing.Imaging.ImageFormat.Bmp
                };

                pictureBoxCapture.Image.Save(fileName, formats[fIndex]);
            }
            else
            {
                //キャンセルされたとき
            }
        }

        private void buttonCamHome_Click(object sender, System.EventArgs e)
        {
            if (qcamCtrl.GetEnabled())
                qcamCtrl.SendCommandHome();
        }


        #region フォームセットアップ系

        private void numericUpDownPanoramaX_ValueChanged(object sender, EventArgs e)
        {
            panoramaXMax = (int)numericUpDownPanoramaX.Value;
            InitGraphics();
            ResizePanoramaTables();
        }

        private void numericUpDownPanoramaY_ValueChanged(object sender, EventArgs e)
        {
            panoramaYMax = (int)numericUpDownPanoramaY.Value;
            InitGraphics();
            ResizePanoramaTables();
        }


        /// <summary>
        /// 枚数に合わせて画像のファイル名と位置，アルファ値，サムネールの位置を作り直す
        /// </summary>
        private void ResizePanoramaTables()
        {
            panoramaFiles = new String[panoramaYMax * panoramaXMax];
            panoramaRectHolder.Clear();
            InitPanoramaPosition();
            GetPanoramaAlpha();
            CalcThumbPosition();
        }

        #endregion

        #region カムの動き
        private void buttonCamUp_Click(object sender, System.EventArgs e)
        {
            if (qcamCtrl.GetEnabled())
                qcamCtrl.SendCommandMove(new QcamCommand("U", 1));
        }

        private void buttonCamDown_Click(object sender, System.EventArgs e)
        {
            if (qcamCtrl.GetEnabled())
                qcamCtrl.SendCommandMove(new QcamCommand("D", 1));
        }

        private void buttonCamLeft_Click(object sender, System.EventArgs e)
        {
            if (qcamCtrl.GetEnabled())
                qcamCtrl.SendCommandMove(new QcamCommand("L", 1));
        }

        private void buttonCamRight_Click(object sender, System.EventArgs e)
        {
            if (qcamCtrl.GetEnabled())
                qcamCtrl.SendCommandMove(new QcamCommand("R", 1));
        }
        #endregion

        #region webカメラの画像の表示

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private void panelDummy_Scroll(object sender, ScrollEventArgs e)
        {
            UpdateGraphics();
        }

        private void checkBoxWebcamHistory_CheckedChanged(object sender, EventArgs e)
        {
            UpdateGraphics();
        }

        private void panelWebcamHistory_Paint(object sender, PaintEventArgs e)
        {
            UpdateGraphics();
        }

        /// <summary>
        /// 前に起動していたときのパノラマ画像の読み込み
        /// </summary>
        private void LoadPanoramaImage()
        {
            //前回保存されていたやつを読込む．
            string[] files = Directory.GetFiles(TMP_DIRECTORY);
            foreach (String file in files)
            {
                String name = Path.GetFileName(file);
                Match mc = Regex.Match(name, @"(\d+)-mini[.](jpg)$");
                if (mc.Success)
                {
                    int num = int.Parse(mc.Groups[1].Value);
                    Image image = Image.FromFile(file);
                    if (panoramaThumbHolder.Contains(num))
                    {
                        panoramaThumbHolder[num] = new Bitmap(image);
                    }
                    else
                    {
                        panoramaThumbHolder.Add(num, new Bitmap(image));

                    }
                    image.Dispose();

                }
            }

           
        }

        /// <summary>
        /// 画像を更新する
        /// </summary>
        private void UpdateGraphics()
        {
            if (graphicsBuffer == null || graphicUpdating)
                return;

            graphicUpdating = true;
            lock (this)
            {
                //バッファに書き込み
                graphicsBuffer.Graphics.Clear(Color.White);

                //プレビューしない場合は終了する
                if (!checkBoxPanoramaPreview.Checked)
                {
                    graphicUpdating = false;
                    return;
                }

                for (int i = 0; i < panoramaThumbHolder.Count; i++)
                {
                    Bitmap im = (Bitmap)panoramaThumbHolder[i];
                    if (im == null || !panoramaThumbRectHolder.Contains(i))
                    {
                        continue;
                    }

                    Rectangle rect = (Rectangle)panoramaThumbRectHolder[i];

                    if (i == autoSaveCnt && autoSaveBusy)
                    {
                        graphicsBuffer.Graphics.DrawRectangle(Pens.Blue, rect);
                    }
                    else
                    {
                        try
                        {
                            graphicsBuffer.Graphics.DrawImage(im, rect);
                        }
                        catch (Exception e)
                        {
                            PrintError(e.ToString());
                        }
                    }
                }
                graphicsBuffer.Render();
                panelPanorama.Update();
            }
            graphicUpdating = false;
                
        }

        #endregion

        private void buttonPosition_Click(object sender, EventArgs e)
        {
            PositionForm form = new PositionForm(TMP_DIRECTORY,panoramaXMax,panoramaYMax,IMAGE_SIZE,panoramaRectHolder);
            DialogResult result = form.ShowDialog();

            if (result == DialogResult.OK)
            {
                panoramaRectHolder = form.PanoramaRectHolder;
                SaveImageRectangles();
                GetPanoramaAlpha();
                UpdateWideImages();
                CalcThumbPosition();
            }
        }

        /// <summary>
        /// 保存されている画像を更新する
        /// </summary>
        private void UpdateWideImages()
        {
            //前回保存されていたやつを読込む．
            string[] files = Directory.GetFiles(TMP_DIRECTORY);

            toolStripProgressBar1.Value = 0;
            toolStripProgressBar1.Maximum = files.Length;
            toolStripProgressBar1.Step = 1;

            toolStripStatusLabel1.Text = "配置更新中";

            foreach (String file in files)
            {
                String name = Path.GetFileName(file);
                Match mc = Regex.Match(name, @"(\d+)[.](jpg)$");

                if (mc.Success)
                {
                    int num = int.Parse(mc.Groups[1].Value);

                    String wfile = TMP_DIRECTORY + @"/" + num + "-w.tif";

                    //アルファ値調整したいので
                    Image image = Image.FromFile(file);
                    Bitmap bitmap = new Bitmap(image);
                    image.Dispose();
                    AddAlphaBytes(ref bitmap, (byte[,])panoramaAlphaHolder[num]);

                    Bitmap wide=CreateWideImage(bitmap, num);
                    wide.Save(wfile, System.Drawing.Imaging.ImageFormat.Tiff);
                    bitmap.Dispose();
                    wide.Dispose();

                }
                toolStripProgressBar1.PerformStep();
                Application.DoEvents();
            }

            toolStripProgressBar1.Value = 0;
            toolStripStatusLabel1.Text = "更新完了";
        }



        #region 画像の合成・切り取り


        /// <summary>
        /// グラフィックの初期化
        /// </summary>
        private void InitGraphics()
        {
            panelPanorama.Width = panoramaXMax * THUMBNAIL_SIZE.Width;
            panelPanorama.Height = panoramaYMax * THUMBNAIL_SIZE.Height;

            if (graphicsBuffer != null)
            {
                graphicsBuffer.Dispose();
                panelGraphics.Dispose();
            }
            panelGraphics = panelPanorama.CreateGraphics();
            currentContext = BufferedGraphicsManager.Current;
            graphicsBuffer = currentContext.Allocate(
                                    panelGraphics, panelPanorama.DisplayRectangle);
        }

        /// <summary>
        /// 画像の初期化の最初に座標を登録するためのもの
        /// </summary>
        private void InitPanoramaPosition()
        {
            //画像を張り合わせる，合成する．
            for (int i = 0; i < panoramaYMax; i++)
            {
                for (int j = 0; j < panoramaXMax; j++)
                {
                    int current = i * panoramaXMax + j;
                    int x = IMAGE_SIZE.Width * j;
                    int y = IMAGE_SIZE.Height * i;

                    Rectangle rect = new Rectangle(x, y, IMAGE_SIZE.Width, IMAGE_SIZE.Height);

                    if (panoramaRectHolder.Contains(current))
                    {
                        panoramaRectHolder[current] = rect;
                    }
                    else
                    {
                        panoramaRectHolder.Add(current, rect);
                    }
                }
            }
        }

        /// <summary>
        /// サムネールの初期化
        /// </summary>
        private void CalcThumbPosition()
        {
            panoramaThumbRectHolder.Clear();

            //画像を張り合わせる，合成する．
            for (int i = 0; i < panoramaYMax; i++)
            {
                for (int j = 0; j < panoramaXMax; j++)
                {
                    int current = i * panoramaXMax + j;
                    Rectangle origin = (Rectangle)panoramaRectHolder[current];
                  
                    int x = origin.X / (IMAGE_SIZE.Width / THUMBNAIL_SIZE.Width);
                    int y = origin.Y / (IMAGE_SIZE.Height / THUMBNAIL_SIZE.Height);

                    Rectangle rect = new Rectangle(x, y, THUMBNAIL_SIZE.Width, THUMBNAIL_SIZE.Height);

                    if (panoramaThumbRectHolder.Contains(current))
                    {
                        panoramaThumbRectHolder[current] = rect;
                    }
                    else
                    {
                        panoramaThumbRectHolder.Add(current, rect);
                    }
                }
            }
        }
        #endregion

        private void panelWebcamHistory_MouseEnter(object sender, EventArgs e)
        {
            UpdateGraphics();
        }

        /// <summary>
        /// エントリーポイント
        /// </summary>
        [STAThread]
        static void Main()
        {
            CaptureForm mainForm = new CaptureForm();

            try
            {
                if (mainForm != null)
                {
                    Application.Run(mainForm);
                }
                else
                {
                    Application.ExitThread();
                    Application.Exit();
                }
            }
            catch (Exception)
            {
                //ごみ箱
            }
        }

        #region パノラマ動作テスト

        private void buttonSaveWideImage_Click(object sender, EventArgs e)
        {
            //画像の保存先のフォルダ内のファイルリストを取得
            String[] files = Directory.GetFiles(TMP_DIRECTORY);
            panoramaFiles = new String[panoramaXMax * panoramaYMax];

            try
            {
                foreach (String file in files)
                {
                    string fname = Path.GetFileName(file);

                    String rs = @"(\d+)-w[.]tif$";

                    Match m = Regex.Match(fname, rs, RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        int num = int.Parse(m.Groups[1].ToString());
                        if (num >= 0 && num < panoramaFiles.Length)
                        {
                            panoramaFiles[num] = file;
                        }
                    }
                }

                //パノラマ画像を作成
                String filename = CalcImageName(DateTime.Now,0);

                CreatePanoramaImage(filename);
            }
            catch (Exception es)
            {
                PrintError(es.ToString());
            }

        }
        private void buttonUpload_Click(object sender, EventArgs e)
        {
            try
            {
                if (panoramaJpeg != "" && panoramaThumbJpeg!="")
                {
                    if (!PrepareCopy())
                    {
                        comboBoxNet.SelectedIndex = 0;
                    }
                    NetCopy(new String[] {panoramaThumbJpeg,panoramaJpeg});
                }
                else {
                    PrintError("パノラマ画像が見つかりません．まずパノラマ画像を作成してください．");
                }
            }
            catch (Exception){
            }
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                if (!PrepareCopy())
                {
                    comboBoxNet.SelectedIndex = 0;
                }
                RemoveFiles(DateTime.Now);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// メッセージボックスのクリアボタン
        /// </summary>
        private void buttonClearMessage_Click(object sender, EventArgs e)
        {
            textBoxMessage.Clear();
        }

        #region メッセージ表示のメソッド
        public void PrintMessage(String m, params Object[] args)
        {
            if (textBoxMessage.TextLength> TEXTBOX_CNT_MAX)
            {
                textBoxMessage.Clear();
            }
            textBoxMessage.Text=String.Format(m,args)+"\r\n"+textBoxMessage.Text;
        }

        public void PrintDebug(String m, params Object[] args)
        {
            if (checkBoxDebug.Checked)
            {
                PrintMessage(m, args);
            }
        }

        public void PrintError(String m, params Object[] args)
        {
            PrintMessage("Error: "+m, args);
        }
        #endregion

    }
}
