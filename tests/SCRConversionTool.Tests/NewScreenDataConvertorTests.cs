/*
 * Round-trips screens through NewScreenDataConvertor. GetScreenDataInSoftSpace splits the loaded
 * screens into parts per sender, and GetScreenDataInEditZone joins those parts back into whole
 * screens. The test checks that splitting groups cabinets by sender and that joining restores each
 * screen's position, type and every board.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

namespace SCRConversionTool.Tests
{
    public class NewScreenDataConvertorTests
    {
        /// <summary>
        /// Renders each board as sender/port/connect index, position and size, so two screens can
        /// be compared as string arrays.
        /// </summary>
        private static string[] Boards(ILEDDisplayInfo screen)
        {
            return Enumerable.Range(0, screen.ScannerCount).Select(i => screen[i])
                .Select(b => string.Format("{0}/{1}/{2} {3},{4} {5}x{6}", b.SenderIndex, b.PortIndex, b.ConnectIndex, b.X, b.Y, b.Width, b.Height))
                .ToArray();
        }

        [Fact]
        public void ScreensSplitBySenderAndComeBackWhole()
        {
            // The standard screen's two boards go to senders 1 and 2 and the irregular screen's to
            // senders 2 and 3, so sender 2 holds part of both.
            var scr = new ScrFile()
                .Standard(200, 100, 2, 1, ScrFile.Board(1, 0, 0, 200, 100, 64, 32), ScrFile.Board(2, 0, 0, 264, 100, 64, 32))
                .Irregular(ScrFile.Board(2, 3, 0, 400, 300, 32, 32), ScrFile.Board(3, 3, 1, 380, 340, 32, 32))
                .Save();
            var screens = new List<ILEDDisplayInfo>();
            var dvi = new GraphicsDVIPortInfo();
            var senders = new List<SenderModulationInfo>();
            using (var form = new Form1())
            {
                Assert.True(form.LoadDviScreenInfo(scr, ref screens, ref dvi, ref senders));
            }
            // A simple screen on sender 5 at (10, 20), with a 2 x 1 grid of 64 x 32 boards, is
            // added after loading.
            var simple = new SimpleLEDDisplayInfo(64, 32, 2, 1, 1, 1, 5, 10, 20, VirtualModeType.VM_NONE,
                new List<SimpleLEDDisplayInfo.PortScanBoardInfo> { ScrFile.Port(ScanBoardConnectType.HorizAndVertNormal, 1, 0, 0, 2, 1) });
            screens.Add(simple);
            var convertor = new NewScreenDataConvertor();
            Dictionary<byte, List<ScreenDataInSoftSpace>> bySender;

            Assert.True(convertor.GetScreenDataInSoftSpace(screens, out bySender));

            Assert.Equal(new byte[] { 1, 2, 3, 5 }, bySender.Keys.ToArray());
            Assert.Equal(new[] { LEDDisplyType.Standard, LEDDisplyType.Irregular }, bySender[2].Select(s => s.ScrType).ToArray());
            // Every cabinet of senders 1 to 3 carries its own sender as DevID; the simple screen's
            // part on sender 5 is left out of this check.
            Assert.All(bySender.Where(part => part.Key != 5), part =>
                Assert.All(part.Value.SelectMany(s => s.CabinetInDevice), cabinet => Assert.Equal(part.Key, cabinet.DevID)));
            List<ILEDDisplayInfo> back;

            Assert.True(convertor.GetScreenDataInEditZone(bySender, out back));

            // Joining gives three screens again, in their original order.
            Assert.Equal(3, back.Count);
            var standard = (StandardLEDDisplayInfo)back[0];
            Assert.Equal(new[] { 200, 100 }, new int[] { standard.X, standard.Y });
            Assert.Equal(Boards(screens[0]), Boards(standard));
            Assert.Equal(Boards(screens[1]), Boards(back[1]));
            var simpleBack = (SimpleLEDDisplayInfo)back[2];
            Assert.Equal(new[] { 10, 20, 5, 2, 1, 64, 32 }, new int[] { simpleBack.X, simpleBack.Y, simpleBack.SenderIndex, simpleBack.ScanBdCols,
                simpleBack.ScanBdRows, simpleBack.PixelColsInScanBd, simpleBack.PixelRowsInScanBd });
            Assert.Equal(Boards(simple), Boards(simpleBack));
        }
    }
}
