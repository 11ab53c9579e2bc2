/*
 * Checks how the hardware distribution calculator places scan boards through
 * GetSenderAllRegionInfo, which returns true and fills its out lists. For a simple screen, the
 * test checks the order in which a port's cable visits its boards and their pixel positions. For a
 * mix of standard and irregular screens, it checks the bounding DVI and port regions of each
 * sender and each board's offset inside its port.
 */
using System.Collections.Generic;
using System.Linq;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

namespace SCRConversionTool.Tests
{
    public class HardwareDistributionCaculatorTests
    {
        /// <summary>
        /// Every test uses one 1920 x 1080 graphics output laid out as a single DVI port.
        /// </summary>
        private static HardwareDistributionCaculator Caculator()
        {
            return new HardwareDistributionCaculator(new GraphicsDVIPortInfo { GraphicsWidth = 1920, GraphicsHeight = 1080, DviPortCols = 1, DviPortRows = 1 });
        }

        // Connect indexes of a port of 3 x 2 boards, row by row from the top left.
        [Theory]
        [InlineData(ScanBoardConnectType.HorizAndVertNormal, new[] { 0, 1, 2, 5, 4, 3 })]
        [InlineData(ScanBoardConnectType.HorizAndVertReverse, new[] { 5, 4, 3, 0, 1, 2 })]
        [InlineData(ScanBoardConnectType.HorizNormalVertBottom, new[] { 0, 3, 4, 1, 2, 5 })]
        [InlineData(ScanBoardConnectType.HorizNormalVertTop, new[] { 1, 2, 5, 0, 3, 4 })]
        [InlineData(ScanBoardConnectType.HorizAndVertReverseNormal, new[] { 2, 1, 0, 3, 4, 5 })]
        [InlineData(ScanBoardConnectType.HorizAndVertReverseReverse, new[] { 3, 4, 5, 2, 1, 0 })]
        [InlineData(ScanBoardConnectType.HorizReverseVertBottom, new[] { 4, 3, 0, 5, 2, 1 })]
        [InlineData(ScanBoardConnectType.HorizReverseVertTop, new[] { 5, 2, 1, 4, 3, 0 })]
        public void CableSnakesThroughThePortFromItsStartCorner(ScanBoardConnectType type, int[] connectIndexes)
        {
            // 64 x 32 boards in a 4 x 2 grid on sender 0, with the screen's corner at (10, 20).
            var screen = new SimpleLEDDisplayInfo(64, 32, 4, 2, 1, 1, 0, 10, 20, VirtualModeType.VM_NONE,
                new List<SimpleLEDDisplayInfo.PortScanBoardInfo> { ScrFile.Port(type, 2, 1, 0, 4, 2) });
            List<ScanBoardRegionInfo> boards;

            Assert.True(Caculator().GetSenderAllRegionInfo(screen, out boards));

            Assert.Equal(connectIndexes, boards.Select(b => (int)b.ConnectIndex).ToArray());
            // The port starts at board column 1, so its boards sit 64 pixels in from the screen.
            Assert.Equal(new[] { 74, 138, 202, 74, 138, 202 }, boards.Select(b => (int)b.X).ToArray());
            // Worked: X is 10 + 1 × 64 = 74 for the port's first column and grows by 64 per
            // column; Y is 20 for the top row and 20 + 32 = 52 for the row below.
            Assert.Equal(new[] { 20, 20, 20, 52, 52, 52 }, boards.Select(b => (int)b.Y).ToArray());
        }

        [Fact]
        public void RegionsAreTheBoundingBoxesOfEachSendersAndPortsBoards()
        {
            // A 2 x 2 standard grid at (100, 50). Sender 0 has two boards stacked on port 0 and
            // one to their right on port 1, and the fourth cell belongs to sender 255.
            var standard = new StandardLEDDisplayInfo { X = 100, Y = 50 };
            standard.SetScreenSbColsAndRows(2, 2);
            var boards = new[]
            {
                ScrFile.Board(0, 0, 0, 100, 50, 64, 32), ScrFile.Board(0, 0, 1, 100, 82, 64, 32),
                ScrFile.Board(0, 1, 0, 164, 50, 64, 32), ScrFile.Board(255, 0, 0, 164, 82, 64, 32),
            };
            // Cells are filled by list index, in the order the boards are given above.
            for (int i = 0; i < boards.Length; i++)
            {
                standard.ScannerRegionList[i] = boards[i];
            }
            var irregular = new ComplexLEDDisplayInfo();
            irregular.ScanBoardRegionInfoList.Add(ScrFile.Board(1, 0, 0, 500, 400, 32, 32));
            irregular.ScanBoardRegionInfoList.Add(ScrFile.Board(1, 0, 1, 600, 420, 32, 32));
            // Open zoom at scale 2 halves each board's distance from the irregular screen's corner.
            irregular.ScrAdjustParams.ScreenXZoomType = ZoomType.Open;
            irregular.ScrAdjustParams.ScreenXScale = 2;
            List<SenderDVIRegionInfo> dviRegions, realDviRegions;
            List<SenderPortRegionInfo> portRegions;
            List<ScanBoardRegionInfo> boardRegions;

            Assert.True(Caculator().GetSenderAllRegionInfo(new List<ILEDDisplayInfo> { standard, irregular },
                out dviRegions, out realDviRegions, out portRegions, out boardRegions));

            // The sender-255 cell is left out.
            Assert.Equal(5, boardRegions.Count);
            // Sender 0's DVI box spans 100..228 by 50..114 over its three boards, which gives 128
            // x 64. For sender 1, the X offset 600 - 500 = 100 halves to 50, and 50 + 32 gives 82.
            // Y is not zoomed, so its height is 20 + 32 = 52.
            Assert.Equal(new[] { "0: 100,50 128x64", "1: 500,400 82x52" },
                dviRegions.Select(r => string.Format("{0}: {1},{2} {3}x{4}", r.SenderIndex, r.X, r.Y, r.Width, r.Height)).ToArray());
            // Port regions are relative to their DVI region and carry the number of boards they
            // load.
            Assert.Equal(new[] { "0/0: 0,0 64x64 2", "0/1: 64,0 64x32 1", "1/0: 0,0 82x52 2" },
                portRegions.Select(r => string.Format("{0}/{1}: {2},{3} {4}x{5} {6}", r.SenderIndex, r.PortIndex, r.X, r.Y, r.Width, r.Height,
                    r.LoadScanBoardCount)).ToArray());
            Assert.Equal(new[] { "0,0", "0,32", "0,0", "0,0", "50,20" },
                boardRegions.Select(b => b.XInPort + "," + b.YInPort).ToArray());
        }
    }
}
