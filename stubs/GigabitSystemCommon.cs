// Stand-in for the outside SDK (namespace Nova.LCT.GigabitSystem.Common), which is not shipped with
// the project: the enums, data classes, constants and helpers that the project's files use, with
// only the members they call.
using System.Collections.Generic;
using System.Threading;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>
    /// The screen type byte of a .scr screen record.
    /// </summary>
    public enum LEDDisplyType
    {
        Simple = 0,
        FourKTimesTwoK = 0,
        Standard = 1,
        Irregular = 2
    }

    public enum VirtualModeType
    {
        VM_NONE = 0,
        OneHairMode = 1,
        Invalid = 0xFF
    }

    public enum ZoomType
    {
        Dot = 0,
        Open = 1
    }

    public enum ModulationModeType
    {
        EightBit = 0,
        SixteenBit = 1,
        Transparent = 2,
        Invalid = 3
    }

    /// <summary>
    /// How the cable runs through the scan boards of a port: which edge it starts from, and
    /// whether it snakes along rows (Horiz...) or along columns (...VertBottom, ...VertTop).
    /// </summary>
    public enum ScanBoardConnectType
    {
        HorizAndVertNormal = 0,
        HorizAndVertReverse = 1,
        HorizNormalVertBottom = 2,
        HorizNormalVertTop = 3,
        HorizAndVertReverseNormal = 4,
        HorizAndVertReverseReverse = 5,
        HorizReverseVertBottom = 6,
        HorizReverseVertTop = 7
    }

    public enum DeviceTypes
    {
        Sender = 0,
        ScanBoard = 1
    }

    public enum CardType
    {
        ScanBoard = 1
    }

    public enum CommonInfoCompeleteResult
    {
    }

    public interface ICopy
    {
        bool CopyTo(object obj);
    }

    /// <summary>
    /// One scan board: its sender, port, place on the cable run, position on the screen and in
    /// its port, and size. Boards sort by X, then by Y.
    /// </summary>
    public class ScanBoardRegionInfo : System.IComparable<ScanBoardRegionInfo>
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
        public ushort ConnectIndex { get; set; }
        public ushort X { get; set; }
        public ushort Y { get; set; }
        public ushort XInPort { get; set; }
        public ushort YInPort { get; set; }
        public ushort Width { get; set; }
        public ushort Height { get; set; }
        public int RowIndexInScreen { get; set; }
        public int ColIndexInScreen { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public int CompareTo(ScanBoardRegionInfo other)
        {
            return X != other.X ? X.CompareTo(other.X) : Y.CompareTo(other.Y);
        }
    }

    public class SenderDVIRegionInfo
    {
        public byte SenderIndex { get; set; }
        public ushort X { get; set; }
        public ushort Y { get; set; }
        public ushort Width { get; set; }
        public ushort Height { get; set; }
    }

    public class SenderPortRegionInfo
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
        public ushort X { get; set; }
        public ushort Y { get; set; }
        public ushort Width { get; set; }
        public ushort Height { get; set; }
        public ushort LoadScanBoardCount { get; set; }
    }

    public class ScreenSenderAddrInfo
    {
        public byte SenderIndex { get; set; }
    }

    public class ScreenPortAddrInfo
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
    }

    public class GraphicsDVIPortInfo
    {
        public byte DviPortCols { get; set; }
        public byte DviPortRows { get; set; }
        public ushort GraphicsWidth { get; set; }
        public ushort GraphicsHeight { get; set; }
    }

    /// <summary>
    /// PortIndex holds the sender's port count, and the list one mode per port.
    /// </summary>
    public class SenderModulationInfo
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
        public List<ModulationModeType> ModulationModeTypeInfoList { get; set; }
        public bool IsUseDistributor { get; set; }
    }

    /// <summary>
    /// A screen's adjustment entry from the .scr file.
    /// </summary>
    public class ScreenAdjustParams
    {
        public ZoomType ScreenXZoomType { get; set; }
        public byte ScreenXScale { get; set; }
        public ZoomType ScreenYZoomType { get; set; }
        public byte ScreenYScale { get; set; }
        public byte VirtualMap { get; set; }
        public string ScreenName { get; set; }
        public byte ThreeD { get; set; }
    }

    /// <summary>
    /// Offsets in the screen block header: version, checksum (over RESERVED to the end of the
    /// block), four reserved bytes, screen count, then one 4-byte length per screen.
    /// </summary>
    public static class ScreenInfoRelativeAddress
    {
        public const int SCREEN_HEADERINFO_VERSION = 0;
        public const int SCREEN_HEADERINFO_CRC = 2;
        public const int SCREEN_HEADERINFO_RESERVED = 4;
        public const int SCREEN_HEADERINFO_SCREENCOUNT = 8;
        public const int SCREEN_HEADERINFO_SCREENLENINFOADDR = 9;
    }

    public static class SystemAddress
    {
        public const byte SENDER_BROADCAST_ADDRESS = 0xFF;
        public const byte PORT_BROADCAST_ADDRESS = 0xFF;
        public const ushort SCANBOARD_BROADCAST_ADDRESS = 0xFFFF;
    }

    public static class MaxValue
    {
        public const int MAX_PORT_LOADED_COUNT = 256;
    }

    public static class SoftwareSpaceBaseAddress
    {
        public const uint MODULATION_BASE_ADDRESS = 0x04000000;
    }

    /// <summary>
    /// Milliseconds.
    /// </summary>
    public static class CommandTimeOut
    {
        public const int SENDER_SIMPLYCOMMAND_TIMEOUT = 1000;
        public const int SENDER_SIMPLYFILE_TIMEOUT = 5000;
        public const int SENDER_SAVEPARAMS_TIMEOUT = 10000;
    }

    public static class CustomTransform
    {
        public static void Delay(int milliseconds, int times)
        {
            for (int i = 0; i < times; i++)
            {
                Thread.Sleep(milliseconds);
            }
        }

        /// <summary>
        /// The 16-bit sum of count bytes from offset, starting at seed.
        /// </summary>
        public static ushort CaculateCRC(byte[] data, int offset, int count, ushort seed)
        {
            ushort sum = seed;
            for (int i = offset; i < offset + count; i++)
            {
                sum += data[i];
            }
            return sum;
        }

        /// <summary>
        /// True for an empty grid cell: no sender, port, connect index or size.
        /// </summary>
        public static bool IsDefaultScanRegion(ScanBoardRegionInfo region)
        {
            return region.SenderIndex == 0 && region.PortIndex == 0 && region.ConnectIndex == 0 &&
                   region.Width == 0 && region.Height == 0;
        }
    }
}
