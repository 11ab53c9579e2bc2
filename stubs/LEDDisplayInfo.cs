// Stand-in for the outside SDK (namespace Nova.LCT.GigabitSystem.Common), which is not shipped with
// the project: the screens of a display layout, holding their scan boards, with only the members
// that the project's files call.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Nova.LCT.GigabitSystem.Common
{
    public interface ILEDDisplayInfo
    {
        LEDDisplyType Type { get; }
        VirtualModeType VirtualMode { get; }
        ScreenAdjustParams ScrAdjustParams { get; }
        int ScannerCount { get; }
        ScanBoardRegionInfo this[int index] { get; }
        void GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> senderList);
        void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> portList);
        void GetFirstScanBoardInList(out ScanBoardRegionInfo scanBoard);
    }

    /// <summary>
    /// What the three screen types share: the sender and port lists are taken from the boards.
    /// </summary>
    public abstract class LEDDisplayInfoBase : ILEDDisplayInfo
    {
        private ScreenAdjustParams _scrAdjustParams = new ScreenAdjustParams();

        public abstract LEDDisplyType Type { get; }
        public VirtualModeType VirtualMode { get; set; }
        public ScreenAdjustParams ScrAdjustParams
        {
            get { return _scrAdjustParams; }
            set { _scrAdjustParams = value; }
        }

        /// <summary>
        /// The boards, or the cells of the grid, in list order.
        /// </summary>
        protected abstract List<ScanBoardRegionInfo> ScanBoards { get; }

        public int ScannerCount
        {
            get { return ScanBoards.Count; }
        }

        public ScanBoardRegionInfo this[int index]
        {
            get { return ScanBoards[index]; }
        }

        /// <summary>
        /// The boards in list order, leaving out empty grid cells.
        /// </summary>
        private IEnumerable<ScanBoardRegionInfo> Boards()
        {
            return ScanBoards.Where(board => !CustomTransform.IsDefaultScanRegion(board));
        }

        public void GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> senderList)
        {
            senderList = Boards().Select(board => board.SenderIndex).Distinct()
                .Select(sender => new ScreenSenderAddrInfo { SenderIndex = sender }).ToList();
        }

        public void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> portList)
        {
            portList = Boards().Select(board => new { board.SenderIndex, board.PortIndex }).Distinct()
                .Select(port => new ScreenPortAddrInfo { SenderIndex = port.SenderIndex, PortIndex = port.PortIndex })
                .ToList();
        }

        public void GetFirstScanBoardInList(out ScanBoardRegionInfo scanBoard)
        {
            scanBoard = Boards().FirstOrDefault();
        }
    }

    /// <summary>
    /// A rectangular screen given by its ports: each port loads a block of equal boards.
    /// </summary>
    public class SimpleLEDDisplayInfo : LEDDisplayInfoBase
    {
        public class PortScanBoardInfo
        {
            public ScanBoardConnectType ConnectType { get; set; }
            public byte PortIndex { get; set; }
            public ushort ScanBdBegColNo { get; set; }
            public ushort ScanBdBegRowNo { get; set; }
            /// <summary>
            /// Exclusive.
            /// </summary>
            public ushort ScanBdEndColNo { get; set; }
            /// <summary>
            /// Exclusive.
            /// </summary>
            public ushort ScanBdEndRowNo { get; set; }
        }

        public SimpleLEDDisplayInfo(ushort pixelColsInScanBd, ushort pixelRowsInScanBd, ushort scanBdCols,
            ushort scanBdRows, byte portCols, byte portRows, byte senderIndex, ushort x, ushort y,
            VirtualModeType virtualMode, List<PortScanBoardInfo> portScanBdInfoList)
        {
            PixelColsInScanBd = pixelColsInScanBd;
            PixelRowsInScanBd = pixelRowsInScanBd;
            ScanBdCols = scanBdCols;
            ScanBdRows = scanBdRows;
            PortCols = portCols;
            PortRows = portRows;
            SenderIndex = senderIndex;
            X = x;
            Y = y;
            VirtualMode = virtualMode;
            PortScanBdInfoList = portScanBdInfoList;
        }

        public override LEDDisplyType Type
        {
            get { return LEDDisplyType.Simple; }
        }
        public ushort X { get; set; }
        public ushort Y { get; set; }
        public byte SenderIndex { get; set; }
        public byte PortCols { get; set; }
        public byte PortRows { get; set; }
        public ushort ScanBdCols { get; set; }
        public ushort ScanBdRows { get; set; }
        public ushort PixelColsInScanBd { get; set; }
        public ushort PixelRowsInScanBd { get; set; }
        public List<PortScanBoardInfo> PortScanBdInfoList { get; set; }

        protected override List<ScanBoardRegionInfo> ScanBoards
        {
            get { return ConverSimpleScreenToStandardScreen().ScannerRegionList; }
        }

        public PortScanBoardInfo GetPortScanBoardInfo(int index)
        {
            return PortScanBdInfoList[index];
        }

        public Point GetScreenPosition()
        {
            return new Point(X, Y);
        }

        /// <summary>
        /// Lays the boards out on a standard grid of ScanBdCols x ScanBdRows: each board of a port
        /// gets the port's sender and index, its pixel position and size, and its place along the
        /// port's cable run. Cells that no port covers stay empty.
        /// </summary>
        public StandardLEDDisplayInfo ConverSimpleScreenToStandardScreen()
        {
            var standard = new StandardLEDDisplayInfo();
            standard.X = X;
            standard.Y = Y;
            standard.VirtualMode = VirtualMode;
            standard.ScrAdjustParams = ScrAdjustParams;
            standard.SetScreenSbColsAndRows(ScanBdCols, ScanBdRows);
            foreach (var port in PortScanBdInfoList)
            {
                int cols = port.ScanBdEndColNo - port.ScanBdBegColNo;
                int rows = port.ScanBdEndRowNo - port.ScanBdBegRowNo;
                for (int col = port.ScanBdBegColNo; col < port.ScanBdEndColNo; col++)
                {
                    for (int row = port.ScanBdBegRowNo; row < port.ScanBdEndRowNo; row++)
                    {
                        var board = standard[col, row];
                        board.SenderIndex = SenderIndex;
                        board.PortIndex = port.PortIndex;
                        board.ConnectIndex = (ushort)GetConnectIndex(port.ConnectType, col - port.ScanBdBegColNo,
                            row - port.ScanBdBegRowNo, cols, rows);
                        board.XInPort = (ushort)((col - port.ScanBdBegColNo) * PixelColsInScanBd);
                        board.YInPort = (ushort)((row - port.ScanBdBegRowNo) * PixelRowsInScanBd);
                        board.X = (ushort)(X + col * PixelColsInScanBd);
                        board.Y = (ushort)(Y + row * PixelRowsInScanBd);
                        board.Width = PixelColsInScanBd;
                        board.Height = PixelRowsInScanBd;
                        board.RowIndexInScreen = row;
                        board.ColIndexInScreen = col;
                    }
                }
            }
            return standard;
        }

        /// <summary>
        /// The board's place on a cable that snakes through a cols x rows block, starting at the
        /// corner and along the direction that the connect type names.
        /// </summary>
        private static int GetConnectIndex(ScanBoardConnectType type, int col, int row, int cols, int rows)
        {
            bool alongColumns = type == ScanBoardConnectType.HorizNormalVertBottom || type == ScanBoardConnectType.HorizNormalVertTop ||
                                type == ScanBoardConnectType.HorizReverseVertBottom || type == ScanBoardConnectType.HorizReverseVertTop;
            bool fromBottom = type == ScanBoardConnectType.HorizAndVertReverse || type == ScanBoardConnectType.HorizAndVertReverseReverse ||
                              type == ScanBoardConnectType.HorizNormalVertTop || type == ScanBoardConnectType.HorizReverseVertTop;
            bool fromRight = type == ScanBoardConnectType.HorizAndVertReverseNormal || type == ScanBoardConnectType.HorizAndVertReverseReverse ||
                             type == ScanBoardConnectType.HorizReverseVertBottom || type == ScanBoardConnectType.HorizReverseVertTop;
            int x = fromRight ? cols - 1 - col : col;
            int y = fromBottom ? rows - 1 - row : row;
            if (alongColumns)
            {
                return x * rows + (x % 2 == 0 ? y : rows - 1 - y);
            }
            return y * cols + (y % 2 == 0 ? x : cols - 1 - x);
        }
    }

    /// <summary>
    /// A rectangular grid of boards, each cell set on its own. Cells are kept column by column.
    /// </summary>
    public class StandardLEDDisplayInfo : LEDDisplayInfoBase
    {
        private List<ScanBoardRegionInfo> _scannerRegionList = new List<ScanBoardRegionInfo>();

        public override LEDDisplyType Type
        {
            get { return LEDDisplyType.Standard; }
        }
        public ushort X { get; set; }
        public ushort Y { get; set; }
        public ushort ScanBoardCols { get; private set; }
        public ushort ScanBoardRows { get; private set; }

        public List<ScanBoardRegionInfo> ScannerRegionList
        {
            get { return _scannerRegionList; }
        }

        protected override List<ScanBoardRegionInfo> ScanBoards
        {
            get { return _scannerRegionList; }
        }

        public ScanBoardRegionInfo this[int col, int row]
        {
            get { return _scannerRegionList[col * ScanBoardRows + row]; }
        }

        /// <summary>
        /// Starts a fresh grid of empty cells.
        /// </summary>
        public void SetScreenSbColsAndRows(ushort cols, ushort rows)
        {
            ScanBoardCols = cols;
            ScanBoardRows = rows;
            _scannerRegionList = Enumerable.Range(0, cols * rows).Select(i => new ScanBoardRegionInfo()).ToList();
        }

        public Point GetScreenPosition()
        {
            return new Point(X, Y);
        }
    }

    /// <summary>
    /// An irregular screen: a free list of boards.
    /// </summary>
    public class ComplexLEDDisplayInfo : LEDDisplayInfoBase
    {
        private List<ScanBoardRegionInfo> _scanBoardRegionInfoList = new List<ScanBoardRegionInfo>();

        public override LEDDisplyType Type
        {
            get { return LEDDisplyType.Irregular; }
        }

        public List<ScanBoardRegionInfo> ScanBoardRegionInfoList
        {
            get { return _scanBoardRegionInfoList; }
        }

        protected override List<ScanBoardRegionInfo> ScanBoards
        {
            get { return _scanBoardRegionInfoList; }
        }

        /// <summary>
        /// The top-left corner of the boards.
        /// </summary>
        public Point GetScreenPosition()
        {
            if (_scanBoardRegionInfoList.Count == 0)
            {
                return Point.Empty;
            }
            return new Point(_scanBoardRegionInfoList.Min(board => board.X), _scanBoardRegionInfoList.Min(board => board.Y));
        }
    }
}
