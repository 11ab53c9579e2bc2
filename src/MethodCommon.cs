/*
 * Defines plain data records with no behaviour beyond copying. FileObject holds one file's type,
 * version and raw bytes. When NewSoftSpaceBasicAccessor writes files, it turns each FileObject
 * into a FileInfoObject index entry, and JsonFileInfoObjectList wraps that list for JSON
 * serialization. DeviceBaseInfo carries the port name and sender index that the accessor's read
 * and write requests use. ScreenDataInSoftSpace describes a screen that owns lists of
 * OnePortLoadInfo and CabinetInDevice; each of these three classes clones itself by building an
 * empty instance and calling CopyTo on it.
 */
using System;
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;

namespace SCRConversionTool
{
    /// <summary>
    /// Wrapper that CompressFileInfo serializes with JsonConvert, so its member name becomes the
    /// top-level JSON key stored in the compressed file-info area.
    /// </summary>
    [System.SerializableAttribute()]
    public class JsonFileInfoObjectList
    {

        /// <summary>
        /// A public field rather than a property, which Newtonsoft.Json still serializes by
        /// default; renaming it changes the key written to the device, and any reader of that JSON
        /// would no longer match it.
        /// </summary>
        public List<FileInfoObject> SectionFormat;
    }
    /// <summary>
    /// Same wrapper pattern for screen data: if it is serialized, the list appears under a key
    /// equal to the field name ScreenDataInSoftSpace.
    /// </summary>
    public class JsonScreenDataInSoftSpaceList
    {
        public List<ScreenDataInSoftSpace> ScreenDataInSoftSpace;
    }
    /// <summary>
    /// One index entry per compressed file, built by CompressFile in list order and serialized as
    /// part of the SectionFormat JSON; only its public properties reach the JSON.
    /// </summary>
    [System.SerializableAttribute()]
    public class FileInfoObject
    {
        private string _fileType;

        public string FileType
        {
            get
            {
                return this._fileType;
            }
            set
            {
                this._fileType = value;
            }
        }

        /// <summary>
        /// Absolute device address of the file's compressed bytes: the first file gets 0x05002000,
        /// and each later one gets the previous entry's Addr plus its DestLength, so the files sit
        /// back to back.
        /// </summary>
        private uint _addr;

        public uint Addr
        {
            get
            {
                return this._addr;
            }
            set
            {
                this._addr = value;
            }
        }

        /// <summary>
        /// Byte length of the file before compression; DestLength below holds the length after
        /// compression, which is also the gap to the next file's Addr.
        /// </summary>
        private int _srcLength;

        public int SrcLength
        {
            get
            {
                return this._srcLength;
            }
            set
            {
                this._srcLength = value;
            }
        }

        private int _destLength;

        public int DestLength
        {
            get
            {
                return this._destLength;
            }
            set
            {
                this._destLength = value;
            }
        }

        /// <summary>
        /// 16-bit additive checksum of the compressed bytes, computed by Calc_CheckSum with its
        /// fixed starting value.
        /// </summary>
        private ushort _checkSum;

        public ushort CheckSum
        {
            get
            {
                return this._checkSum;
            }
            set
            {
                this._checkSum = value;
            }
        }

        private string _version;

        public string Version
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
            }
        }

        /// <summary>
        /// The five LZMA property bytes stored as a string of five chars, where each char's code
        /// equals one byte (0–255); reversing that mapping recovers the bytes needed for
        /// decompression.
        /// </summary>
        private string _decompressProps;

        public string DecompressProps
        {
            get
            {
                return this._decompressProps;
            }
            set
            {
                this._decompressProps = value;
            }
        }
    }
    /// <summary>
    /// Payload handed to a CompeleteCallBack; it holds only the completion result, settable after
    /// construction.
    /// </summary>
    public class CompeleteCallBackArgs
    {
        private CommonInfoCompeleteResult _result;

        public CommonInfoCompeleteResult Result
        {
            get { return _result; }
            set { _result = value; }
        }
        public CompeleteCallBackArgs(CommonInfoCompeleteResult Result)
        {
            _result = Result;
        }
    }
    //文件类型
    public class FileObject
    {
        /// <summary>
        /// A new FileObject defaults to type "ScreenDataType" and version "1001"; GetSpecFileInfo
        /// and UpdateFileInfo locate files by matching both strings exactly.
        /// </summary>
        private string _fileType = "ScreenDataType";
        //版本号
        private string _version = "1001";

        public string FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        /// <summary>
        /// Uncompressed file contents; AddNewFileInfo and UpdateFileInfo refuse a null here because
        /// CompressFile reads Data.Length.
        /// </summary>
        private byte[] _data;
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
    //设备通讯类
    public class DeviceBaseInfo
    {
        /// <summary>
        /// Port name and sender index are read each time the accessor builds a read or write
        /// request, so changing them redirects later requests.
        /// </summary>
        private string _selectedPortName = string.Empty;
        public DeviceBaseInfo(string selectedPortName, byte curSenderIndex)
        {
            _selectedPortName = selectedPortName;
            _curSenderIndex = curSenderIndex;
        }
        public string SelectedPortName
        {
            get { return _selectedPortName; }
            set { _selectedPortName = value; }
        }
        private byte _curSenderIndex;
        public byte CurSenderIndex
        {
            get { return _curSenderIndex; }
            set { _curSenderIndex = value; }
        }
    }
    /// <summary>
    /// 代表ScreenInEdit中的ScreenData
    /// </summary>
    public class ScreenDataInEditZone
    {

    }
    /// <summary>
    /// 代表SoftSpace中的ScreenData
    /// </summary>
    [Serializable()]
    public class ScreenDataInSoftSpace : ICloneable,ICopy
    {
        /// <summary>
        /// Identifier exposed as UUID; it starts as an empty string, not null, until assigned.
        /// </summary>
        private string _guid = "";
        private LEDDisplyType _scrType;
        private VirtualModeType _virMode;
        private int _screenX;
        private int _screenY;
        /// <summary>
        /// Cabinet grid size as column and row counts, each limited to 0–65535 by the ushort type.
        /// </summary>
        private ushort _cabinetCol;
        private ushort _cabinetRow;
        /// <summary>
        /// Port grid dimensions, each held in a byte, so 0–255.
        /// </summary>
        private byte _portCols;
        private byte _portRows;
        private byte _deviceID;
        private ushort _cabWidth;
        private ushort _cabHeight;
        /// <summary>
        /// Both lists start non-null so a fresh instance can be cloned; if a caller assigns null to
        /// either list property, CopyTo's foreach over it throws NullReferenceException.
        /// </summary>
        private List<OnePortLoadInfo> _portLoadInf = new List<OnePortLoadInfo>();
        private List<CabinetInDevice> _sectionCabintes = new List<CabinetInDevice>();
        public string UUID
        {
            get { return _guid; }
            set { _guid = value; }
        }
        public LEDDisplyType ScrType
        {
            get { return _scrType; }
            set { _scrType = value; }
        }
        public VirtualModeType VirMode
        {
            get { return _virMode; }
            set { _virMode = value; }
        }
        public int ScrX
        {
            get { return _screenX; }
            set { _screenX = value; }
        }
        public int ScrY
        {
            get { return _screenY; }
            set { _screenY = value; }
        }
        public ushort CabinetCol
        {
            get { return _cabinetCol; }
            set { _cabinetCol = value; }
        }
        public ushort CabinetRow
        {
            get { return _cabinetRow; }
            set { _cabinetRow = value; }
        }
        public byte PortCols
        {
            get { return _portCols; }
            set { _portCols = value; }
        }
        public byte PortRows
        {
            get { return _portRows; }
            set { _portRows = value; }
        }
        public byte DeviceID
        {
            get { return _deviceID; }
            set { _deviceID = value; }
        }
        public ushort CabinetWidth
        {
            get { return _cabWidth; }
            set { _cabWidth = value; }
        }
        public ushort CabinetHeight
        {
            get { return _cabHeight; }
            set { _cabHeight = value; }
        }
        public List<OnePortLoadInfo> OnePortLoadInfo
        {
            get { return _portLoadInf; }
            set { _portLoadInf = value; }
        }
        public List<CabinetInDevice> CabinetInDevice
        {
            get { return _sectionCabintes; }
            set { _sectionCabintes = value; }
        }

        #region ICopy成员
        /// <summary>
        /// Builds an empty instance and delegates to CopyTo; the clone gets its own lists but
        /// shares their element objects with this instance.
        /// </summary>
        public object Clone()
        {
            ScreenDataInSoftSpace obj = new ScreenDataInSoftSpace();

            this.CopyTo(obj);

            return obj;

        }

        /// <summary>
        /// Copies every scalar property and gives obj fresh lists that hold the same element
        /// references. Adding or removing entries on the copy leaves this instance's lists
        /// untouched, but editing an element shows through both. A null obj returns false; an
        /// object of another type makes the cast throw InvalidCastException.
        /// </summary>
        public bool CopyTo(object obj)
        {
            ScreenDataInSoftSpace copyobj = (ScreenDataInSoftSpace)obj;
            if (copyobj == null)
            {
                return false;
            }
            copyobj.UUID = this.UUID;
            copyobj.ScrType = this.ScrType;
            copyobj.VirMode = this.VirMode;
            copyobj.ScrX = this.ScrX;
            copyobj.ScrY = this.ScrY;
            copyobj.CabinetCol = this.CabinetCol;
            copyobj.CabinetRow = this.CabinetRow;
            copyobj.PortCols = this.PortCols;
            copyobj.PortRows = this.PortRows;
            copyobj.DeviceID = this.DeviceID;
            copyobj.CabinetWidth = this.CabinetWidth;
            copyobj.CabinetHeight = this.CabinetHeight;

            // Replaces the target's list instead of appending to it, so entries already on obj are
            // dropped rather than merged.
            copyobj.OnePortLoadInfo = new List<OnePortLoadInfo>();

            foreach (OnePortLoadInfo onePort in this.OnePortLoadInfo)
            {
                copyobj.OnePortLoadInfo.Add(onePort);
            }

            copyobj.CabinetInDevice = new List<CabinetInDevice>();

            foreach (CabinetInDevice cab in this.CabinetInDevice)
            {
                copyobj.CabinetInDevice.Add(cab);
            }

            return true;
        }

        #endregion
    }
    /// <summary>
    /// 代表ScreenDataInSoftSpace中每一个端口带载信息
    /// </summary>
    [Serializable()]
    public class OnePortLoadInfo : ICloneable, ICopy
    {
        /// <summary>
        /// Port number, line connection type, and the start and end cabinet column and row recorded
        /// for that port.
        /// </summary>
        private byte _portID;
        private ScanBoardConnectType _lineConnType;
        private ushort _startCabCol;
        private ushort _startCabRow;
        private ushort _endCabCol;
        private ushort _endCabRow;
        public byte Port
        {
            get { return _portID; }
            set { _portID = value; }
        }
        public ScanBoardConnectType LineType
        {
            get { return _lineConnType; }
            set { _lineConnType = value; }
        }
        public ushort StartCabCol
        {
            get { return _startCabCol; }
            set { _startCabCol = value; }
        }
        public ushort StartCabRow
        {
            get { return _startCabRow; }
            set { _startCabRow = value; }
        }
        public ushort EndCabCol
        {
            get { return _endCabCol; }
            set { _endCabCol = value; }
        }
        public ushort EndCabRow
        {
            get { return _endCabRow; }
            set { _endCabRow = value; }
        }
        /// <summary>
        /// Every member is a value type or enum, so this clone shares nothing with the original.
        /// </summary>
        public object Clone()
        {
            OnePortLoadInfo obj = new OnePortLoadInfo();

            this.CopyTo(obj);

            return obj;
        }

        /// <summary>
        /// Returns false only for a null obj; an object of another type makes the cast throw.
        /// </summary>
        public bool CopyTo(object obj)
        {
            OnePortLoadInfo copyobj = (OnePortLoadInfo)obj;
            if (copyobj == null)
            {
                return false;
            }
            copyobj.Port = this.Port;
            copyobj.LineType = this.LineType;
            copyobj.StartCabCol = this.StartCabCol;
            copyobj.StartCabRow = this.StartCabRow;
            copyobj.EndCabCol = this.EndCabCol;
            copyobj.EndCabRow = this.EndCabRow;
            return true;

        }
    }
    /// <summary>
    /// for Gigabit
    /// 代表控制器中带载控制单元ID和局部坐标
    /// </summary>
    [Serializable()]
    public class CabinetInDevice : ICloneable, ICopy
    {
        /// <summary>
        /// Device, network port and connect IDs, plus position, size and group of one control unit;
        /// XPos and YPos are stored as ushort behind int properties.
        /// </summary>
        private uint _deviceID;
        private uint _netPort;
        private uint _connectID;
        private ushort _xPos;
        private ushort _yPos;
        private uint _width;
        private uint _height;
        private byte _groupID;
        public uint DevID
        {
            get { return _deviceID; }
            set { _deviceID = value; }
        }
        public uint NetPort
        {
            get { return _netPort; }
            set { _netPort = value; }
        }
        public uint ConnectID
        {
            get { return _connectID; }
            set { _connectID = value; }
        }
        /// <summary>
        /// In the default unchecked context the setter wraps values modulo 65536: 70000 is stored
        /// and read back as 4464, and -1 as 65535.
        /// </summary>
        public int XPos
        {
            get { return _xPos; }
            set { _xPos = (ushort)value; }
        }
        public int YPos
        {
            get { return _yPos; }
            set { _yPos = (ushort)value; }
        }
        public uint Width
        {
            get { return _width; }
            set { _width = value; }
        }
        public uint Height
        {
            get { return _height; }
            set { _height = value; }
        }
        public byte GroupID
        {
            get { return _groupID; }
            set { _groupID = value; }
        }
        /// <summary>
        /// 该控制单元在箱体集合矩阵中的行号
        /// </summary>
        public int RowIndexInScreen { get; set; }
        /// <summary>
        /// 该控制单元在箱体集合矩阵中的列号
        /// </summary>
        public int ColIndexInScreen { get; set; }
        #region ICopy成员
        /// <summary>
        /// All members are value types, so the clone is fully independent of the original.
        /// </summary>
        public object Clone()
        {
            CabinetInDevice obj = new CabinetInDevice();

            this.CopyTo(obj);

            return obj;
        }

        /// <summary>
        /// XPos and YPos round-trip through int without change, because the stored values are
        /// already in ushort range.
        /// </summary>
        public bool CopyTo(object obj)
        {
            CabinetInDevice copyobj = (CabinetInDevice)obj;
            if (copyobj == null)
            {
                return false;
            }
            copyobj.DevID = this.DevID;
            copyobj.NetPort = this.NetPort;
            copyobj.ConnectID = this.ConnectID;
            copyobj.XPos = this.XPos;
            copyobj.YPos = this.YPos;
            copyobj.Width = this.Width;
            copyobj.Height = this.Height;
            copyobj.GroupID = this.GroupID;
            copyobj.RowIndexInScreen = this.RowIndexInScreen;
            copyobj.ColIndexInScreen = this.ColIndexInScreen;
            return true;
        }
        #endregion
    }
}
