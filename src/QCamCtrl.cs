/*
 * Sends four-byte movement and home commands to a USB device through numbered driver control
 * devices, using DeviceIoControl vendor requests. The constructor probes for device numbers that
 * can be opened, and GetDeviceID turns a position among them into the number Open expects. Open
 * keeps one shared handle in m_hctlUSB, the send methods use it, and Dispose or the finalizer
 * closes it. Each command's bytes come from a static table, indexed by the COMMAND_ID constants.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

namespace PanoramaCam
{
	class QCamCtrl
	{
		#region consts
		private const int		IOCTL_BULKUSB_VENDORREQUEST_OUT	= 0x00220014;
		private const string	CTL_DEVICE_NAME					= @"\\.\filtCtlp";
		private const int		URB_FUNCTION_VENDOR_DEVICE		= 0x00000017;
		private const int		SIZE_PARAM_VENDOR_REQUEST		= 16;
		/// <summary>
		/// Room for data after the header in the write structure; a command uses only
		/// COMMAND_BYTE_LENGTH of it.
		/// </summary>
		private const int		MAX_BUFSIZE_BULK				= 1024+100;
		private const int		COMMAND_ID_UP					= 0;
		private const int		COMMAND_ID_DOWN					= 1;
		private const int		COMMAND_ID_LEFT					= 2;
		private const int		COMMAND_ID_RIGHT				= 3;
		private const int		COMMAND_ID_HOME1				= 4;
		private const int		COMMAND_ID_HOME2				= 5;
		private const int		COMMAND_BYTE_LENGTH				= 4;
		private const int		DEVICE_ID_MAX					= 10;
		#endregion

		#region structs for IOCTL
		// for send command
		public struct PARAM_VENDOR_REQUEST 
		{
			/// <summary>
			/// Same header as the write variant, with no trailing data.
			/// </summary>
			public short	function;
			public int		transferFlags;
			public byte		reservedBits;
			public byte		request;
			public short	value;
			public short	index;
			public byte		dummy1;
			public byte		dummy2;
		}

		// for send data
		public struct PARAM_VENDOR_REQUEST_WRITE 
		{
			/// <summary>
			/// With default sequential layout these header fields take 16 bytes (2, 2 padding, 4,
			/// 1, 1, 2, 2, 1, 1), matching SIZE_PARAM_VENDOR_REQUEST, so the command bytes in buf
			/// start right after the header.
			/// </summary>
			public short	function;
			public int		transferFlags;
			public byte		reservedBits;
			public byte		request;
			public short	value;
			public short	index;
			public byte		dummy1;
			public byte		dummy2;
			/// <summary>
			/// ByValArray places the array inline in the marshalled structure, so buf must hold
			/// MAX_BUFSIZE_BULK bytes before marshalling.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=MAX_BUFSIZE_BULK)]public byte[] buf;
		}
		#endregion

		#region members
		/// <summary>
		/// Open driver handle; -1 means none is open, and every public method tests this value.
		/// </summary>
		private int m_hctlUSB = -1;
		/// <summary>
		/// Filled once by the static constructor; each row is one command of COMMAND_BYTE_LENGTH
		/// bytes.
		/// </summary>
		private static byte[][] COMMAND_BYTES;
		#endregion

		#region Win32API
		private const uint GENERIC_READ = 0x80000000;
		private const uint GENERIC_WRITE = 0x40000000;
		private const uint FILE_SHARE_READ = 0x00000001;
		private const uint FILE_SHARE_WRITE = 0x00000002;
		private const uint OPEN_EXISTING = 3;
		private const int INVALID_HANDLE_VALUE = -1;

		[DllImport("kernel32",SetLastError=true)]
		private static extern Int32 DeviceIoControl(
			Int32 hDevice,
			Int32 dwIoControlCode,
			ref PARAM_VENDOR_REQUEST_WRITE lpInBuffer,
			Int32 nInBufferSize,
			IntPtr lpOutBuffer,
			Int32 nOutBufferSize,
			ref Int32 lpBytesReturned,
			Int32 lpOverlapped
			);

		[DllImport("kernel32",SetLastError=true)]
		private static extern Int32 CreateFile(
			string lpFileName,
			uint dwDesiredAccess,
			uint dwShareMode,
			uint lpSecurityAttributes,
			uint dwCreationDisposition,
			uint dwFlagsAndAttributes,
			uint hTemplateFile
			);

		[DllImport("kernel32",SetLastError=true)]
		private static extern Int32 CloseHandle(
			Int32 hObject
			);

		[DllImport("kernel32",SetLastError=true)]
		private static extern int Sleep(
			int dwMilliseconds
			);
		#endregion

		/// <summary>
		/// Maps position 0, 1, 2, and so on to the device number that opened at that position.
		/// </summary>
		private Hashtable deviceIDHolder = null;

		#region ctor
		/// <summary>
		/// ctor
		/// </summary>
		public QCamCtrl()
		{
			Initialize();
		}

		/// <summary>
		/// dtor
		/// </summary>
		~QCamCtrl()
		{
			Dispose();
		}
		#endregion

		#region public method
		/// <summary>
		/// USBカメラデバイスの初期化
		/// </summary>
		public void Initialize()
		{
			string ioctlFileName;
			int    devIndex = -1;
			int IOCTLhandle = -1;

			deviceIDHolder = new Hashtable();

			for (int n=0; n < DEVICE_ID_MAX; n++)
			{
				devIndex = n;
				ioctlFileName = CTL_DEVICE_NAME + devIndex.ToString();
				// Opened only to test whether the device exists; the handle is closed again at
				// once.
				IOCTLhandle = CreateFile(ioctlFileName, GENERIC_READ|GENERIC_WRITE, FILE_SHARE_READ|FILE_SHARE_WRITE, 0, OPEN_EXISTING, 0, 0);
				if (IOCTLhandle == INVALID_HANDLE_VALUE)
					continue;
				// Keys count up without gaps, so if only devices 2 and 5 open, the table holds 0→2
				// and 1→5.
				deviceIDHolder.Add(deviceIDHolder.Count, devIndex);
				CloseHandle(IOCTLhandle);
			}

			m_hctlUSB = -1;
		}

		public int GetDeviceID(int num)
		{
			// -1 stands for no device found.
			if (deviceIDHolder.Count == 0)
			{
				return -1;
			}
			return (int)deviceIDHolder[num];
		}

		/// <summary>
		/// 有効/無効
		/// </summary>
		/// <returns></returns>
		public bool GetEnabled()
		{
			if (m_hctlUSB != -1)
				return true;
			return false;
		}

		/// <summary>
		/// USBカメラデバイスの後始末
		/// </summary>
		public void Dispose()
		{
			// Returns early once closed, so an explicit Dispose followed by the finalizer closes
			// the handle only once.
			if (m_hctlUSB == -1)
				return;
			CloseHandle(m_hctlUSB);
			m_hctlUSB = -1;
		}

		#region カメラ操作
		/// <summary>
		/// カメラのオープン
		/// </summary>
		/// <returns></returns>
		public bool Open(int id)
		{
			string ioctlFileName;

			// Only one handle at a time; Dispose must come before opening another device.
			if (m_hctlUSB != -1)
				return false;

			// id is a device number, such as a value returned by GetDeviceID, not a position.
			ioctlFileName = CTL_DEVICE_NAME + id.ToString();
			m_hctlUSB = CreateFile(ioctlFileName, GENERIC_READ|GENERIC_WRITE, FILE_SHARE_READ|FILE_SHARE_WRITE, 0, OPEN_EXISTING, 0, 0);

			if (m_hctlUSB != -1)
				return true;
			return false;
		}

		/// <summary>
		/// coommand code send
		/// </summary>
		/// <param name="command">code</param>
		/// <returns>sending is succeeded.</returns>
		public bool SendCommandMove(QcamCommand command)
		{
			if (m_hctlUSB == -1)
				return false;
			// value is a repeat count; zero or less sends nothing and returns false.
			if (command.value <= 0)
				return false;

			try
			{
				// A letter other than U, D, L or R leaves -1, so the table index throws and the
				// catch returns false.
				int commandID = -1;
				switch(command.command)
				{
					case "U": commandID = QCamCtrl.COMMAND_ID_UP; break;
					case "D": commandID = QCamCtrl.COMMAND_ID_DOWN; break;
					case "L": commandID = QCamCtrl.COMMAND_ID_LEFT; break;
					case "R": commandID = QCamCtrl.COMMAND_ID_RIGHT;break;
					default:break;
				}
			
				// One write per step with 100 ms between them; a value of 3 sends three writes
				// over about 300 ms and stops at the first failed write.
				for(int n = 0; n < command.value; n++)
				{
					if (ClassVendorRequestWrite(m_hctlUSB, COMMAND_BYTES[commandID],COMMAND_BYTE_LENGTH) == 0)
						return false;
					System.Threading.Thread.Sleep(100);
				}

				return true;
			}
			catch( Exception )
			{
				return false;
			}
		}

		/// <summary>
		/// coommand home code send
		/// </summary>
		/// <returns>sending is succeeded.</returns>
		public bool SendCommandHome()
		{
			if (m_hctlUSB == -1)
				return false;

			try
			{
				if (ClassVendorRequestWrite(m_hctlUSB, COMMAND_BYTES[QCamCtrl.COMMAND_ID_HOME1],COMMAND_BYTE_LENGTH) == 0)
					return false;
				// HOME1 and HOME2 are sent in this order, with a 1.5 s gap between them.
				System.Threading.Thread.Sleep(1500);
				if (ClassVendorRequestWrite(m_hctlUSB, COMMAND_BYTES[QCamCtrl.COMMAND_ID_HOME2],COMMAND_BYTE_LENGTH) == 0)
					return false;

				return true;
			}
			catch( Exception )
			{
				return false;
			}
		}
		#endregion
		#endregion

		#region private method
		/// <summary>
		/// USBカメラデバイスへのデータ送信
		/// </summary>
		/// <param name="handle">ドライバハンドル</param>
		/// <param name="cmd">送信コマンド4byte</param>
		/// <param name="wLength">空白</param>
		/// <returns></returns>
		private int ClassVendorRequestWrite(int handle, byte[] cmd, short wLength)
		{
			// The header plus the command bytes, 16 + 4 = 20, so the driver is given 20 bytes of
			// the structure, not the whole buffer.
			int sendSize  = SIZE_PARAM_VENDOR_REQUEST + wLength;

			Int32 BytesReturned = 0;
			Int32 iRet = 0;
			PARAM_VENDOR_REQUEST_WRITE param;
			param.function			= URB_FUNCTION_VENDOR_DEVICE;
			param.transferFlags		= 0;
			param.reservedBits		= 0;
			param.request			= 0x0D;
			param.value				= 0x01;
			param.index				= 0x03;
			param.dummy1			= 0x00;
			param.dummy2			= 0x00;
			param.buf				= new byte[MAX_BUFSIZE_BULK];

			param.buf[0]			= cmd[0];
			param.buf[1]			= cmd[1];
			param.buf[2]			= cmd[2];
			param.buf[3]			= cmd[3];

			// Returns nonzero on success and zero on failure, which is the value the callers test
			// against zero.
			iRet = DeviceIoControl(handle, IOCTL_BULKUSB_VENDORREQUEST_OUT,
										ref param, sendSize, IntPtr.Zero, 0, ref BytesReturned, 0);

			wLength = (short)BytesReturned;
			return(iRet);
		}
		#endregion

		static QCamCtrl()
		{
			// Row order must follow the COMMAND_ID constants: rows 0 to 3 for up, down, left and
			// right, then rows 4 and 5 for the two home steps.
			byte[][] ctrlCode = new byte[6][]
			{
				new byte[]{0x00, 0x00, 0x80, 0xFF},
				new byte[]{0x00, 0x00, 0x80, 0x00},
				new byte[]{0x80, 0xFF, 0x00, 0x00},
				new byte[]{0x80, 0x00, 0x00, 0x00},
				new byte[]{0x00, 0x5A, 0x00, 0x5A},
				new byte[]{0x80, 0xEE, 0xC0, 0xF8},
			};

			QCamCtrl.COMMAND_BYTES = ctrlCode;
		}
	}
}
