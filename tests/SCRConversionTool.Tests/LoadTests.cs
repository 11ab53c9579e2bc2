/*
 * Checks that Browse parses a .scr file into the form's screen list and that the static parsers
 * refuse malformed input. ThreeScreens builds the shared fixture. The UI tests read form fields
 * through Ui.Field after loading, while the parser tests call Form1's static array converters
 * directly on corrupted bytes. A refused load must leave nothing for OK to convert, and a refused
 * adjustment block must leave the screens' parameters as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

namespace SCRConversionTool.Tests
{
    public class LoadTests
    {
        /// <summary>
        /// Builds one simple screen on sender 0 (3 x 2 boards of 64 x 32 over two ports), one
        /// standard screen on sender 1 at (200, 100) and one irregular screen on sender 2 port 3.
        /// The three Adjust calls apply in screen order: Left zooms X by 2, Middle sets virtual map
        /// 3 and ThreeD 1, and Right zooms Y by 4.
        /// </summary>
        internal static ScrFile ThreeScreens()
        {
            return new ScrFile()
                .Simple(0, 0, 0, 64, 32, 3, 2, ScrFile.Port(ScanBoardConnectType.HorizAndVertNormal, 0, 0, 0, 2, 2),
                    ScrFile.Port(ScanBoardConnectType.HorizNormalVertBottom, 1, 2, 0, 3, 2))
                .Standard(200, 100, 2, 1, ScrFile.Board(1, 0, 0, 200, 100, 64, 32), ScrFile.Board(1, 0, 1, 264, 100, 64, 32))
                .Irregular(ScrFile.Board(2, 3, 0, 400, 300, 32, 32), ScrFile.Board(2, 3, 1, 380, 340, 32, 32))
                .Adjust(ZoomType.Open, 2, ZoomType.Dot, 1, 0, "Left", 0)
                .Adjust(ZoomType.Dot, 1, ZoomType.Dot, 1, 3, "Middle", 1)
                .Adjust(ZoomType.Dot, 1, ZoomType.Open, 4, 0, "Right", 0);
        }

        /// <summary>
        /// Both adjustment block versions must yield the same screens.
        /// </summary>
        [Theory]
        [InlineData(1002)]
        [InlineData(1001)]
        public void BrowseLoadsSimpleStandardAndIrregularScreens(int adjustVersion)
        {
            var scr = ThreeScreens();
            scr.AdjustVersion = adjustVersion;
            var path = scr.Save();
            using (var form = Ui.Start())
            {
                Assert.Equal(new[] { "load Success！" }, Ui.Click(form, "button2", path));

                Assert.Equal(path, Ui.Field<TextBox>(form, "textBox_fileName").Text);
                // The loaded screens are read from the form's _oldDisplayList field.
                var screens = Ui.Field<List<ILEDDisplayInfo>>(form, "_oldDisplayList");
                // The simple screen is stored as a standard one, so two Standard types come before
                // the Irregular one.
                Assert.Equal(new[] { LEDDisplyType.Standard, LEDDisplyType.Standard, LEDDisplyType.Irregular }, screens.Select(s => s.Type).ToArray());
                Assert.Equal(new[] { "Left", "Middle", "Right" }, screens.Select(s => s.ScrAdjustParams.ScreenName).ToArray());
                Assert.Equal(ZoomType.Open, screens[0].ScrAdjustParams.ScreenXZoomType);
                Assert.Equal(2, screens[0].ScrAdjustParams.ScreenXScale);
                Assert.Equal(3, screens[1].ScrAdjustParams.VirtualMap);
                Assert.Equal(1, screens[1].ScrAdjustParams.ThreeD);
                Assert.Equal(4, screens[2].ScrAdjustParams.ScreenYScale);
                // The simple screen became a standard grid of its 3 x 2 boards.
                var simple = (StandardLEDDisplayInfo)screens[0];
                Assert.Equal(6, simple.ScannerCount);
                Assert.Equal(new[] { 0, 0, 0, 0, 1, 1 }, simple.ScannerRegionList.Select(b => (int)b.PortIndex).ToArray());
                // Board [2, 1] sits at 2 × 64 = 128 because the simple screen's corner is at X 0.
                Assert.Equal(128, simple[2, 1].X);
            }
        }

        [Fact]
        public void BrowseRefusesBrokenFilesAndModulationSenders()
        {
            // Bumping byte 4 breaks the header checksum, as in the BrokenFiles case of that name.
            var broken = ThreeScreens().Build();
            broken[4]++;
            var brokenPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".scr");
            File.WriteAllBytes(brokenPath, broken);
            var withSenders = ThreeScreens();
            byte[] modulation;
            // A single modulation entry is enough for the file to be refused. That failure message
            // ends in an ASCII '!' instead of the full-width one used for the checksum failure,
            // which tells the two refusals apart.
            Form1.SenderModulationInfoToArray(new List<SenderModulationInfo>
            {
                new SenderModulationInfo { PortIndex = 1, ModulationModeTypeInfoList = new List<ModulationModeType> { ModulationModeType.EightBit } }
            }, out modulation);
            withSenders.Modulation = modulation;
            using (var form = Ui.Start())
            {
                Assert.Equal(new[] { "load Success！" }, Ui.Click(form, "button2", ThreeScreens().Save()));
                Assert.Equal(new[] { "Load failure！" }, Ui.Click(form, "button2", brokenPath));
                Assert.Equal(new[] { "Load failure!" }, Ui.Click(form, "button2", withSenders.Save()));
                // Neither refused file, nor the one loaded before them, is left to convert.
                Assert.Equal("", Ui.Field<TextBox>(form, "textBox_fileName").Text);
                Assert.Equal(new[] { "Please load the correct .scr file." }, Ui.Click(form, "button1"));

                // The dialog only offers files that exist; one that is gone by the time it is read fails too.
                var screens = new List<ILEDDisplayInfo>();
                var dvi = new GraphicsDVIPortInfo();
                var senders = new List<SenderModulationInfo>();
                Assert.False(form.LoadDviScreenInfo(brokenPath + ".gone", ref screens, ref dvi, ref senders));
            }
        }

        /// <summary>
        /// Maps each fault name to an edit of a freshly built file. Most edits past the header call
        /// SealHeader or SealScreen afterwards, so parsing gets past the earlier checks and meets
        /// the fault the key names.
        /// </summary>
        public static IEnumerable<object[]> BrokenFiles()
        {
            return new Dictionary<string, Func<byte[], byte[]>>
            {
                { "shorter than the header", file => file.Take(ScrFile.DviStart - 1).ToArray() },
                { "another flag", file => { file[3] = (byte)'X'; return file; } },
                { "header checksum", file => { file[4]++; return file; } },
                { "DVI block past the end", file => { file[9] = 1; return ScrFile.SealHeader(file); } },
                { "DVI checksum", file => { file[ScrFile.DviStart + 6]++; return ScrFile.SealHeader(file); } },
                { "screen checksum", file => { file[ScrFile.ScreenStart + 30]++; return ScrFile.SealHeader(file); } },
                { "screen length table", file => { file[ScrFile.ScreenStart + 9]++; return ScrFile.SealScreen(file); } },
                { "undefined screen type", file => { file[ScrFile.ScreenStart + 9 + 12] = 9; return ScrFile.SealScreen(file); } },
                // The last record, the irregular one, then claims three boards but holds two.
                { "record shorter than its boards", file => { file[ScrFile.ScreenStart + BitConverter.ToInt32(file, 10) - 36]++; return ScrFile.SealScreen(file); } },
                // The header checksum ends with the screen block, so it holds for a cut adjustment block.
                { "adjustment block past the end", file => file.Take(file.Length - 1).ToArray() },
            }.Select(broken => new object[] { broken.Key, broken.Value });
        }

        [Theory]
        [MemberData(nameof(BrokenFiles))]
        public void ParserRefusesBrokenFiles(string fault, Func<byte[], byte[]> broken)
        {
            // The fault name serves as the assertion message, so a failing case reports which
            // corruption got through.
            var file = broken(ThreeScreens().Build());
            GraphicsDVIPortInfo dvi = null;
            var screens = new List<ILEDDisplayInfo>();
            ushort dviVersion, screenVersion;

            Assert.False(Form1.ArrayToDviScreenInfo(file, ref dvi, out dviVersion, ref screens, out screenVersion), fault);
        }

        /// <summary>
        /// Bytes 0 and 1 hold 0x03EA = 1002, and offset 132 holds the screen count. Records of 40
        /// bytes follow from offset 133: the first case is one record plus a stray byte, and the
        /// second holds two records for a list of only one screen.
        /// </summary>
        [Theory]
        [InlineData(133 + 40 + 1, 1)]
        [InlineData(133 + 80, 2)]
        public void AdjustmentBlockMustMatchTheScreens(int length, int screenCount)
        {
            var block = new byte[length];
            block[0] = 0xEA;
            block[1] = 0x03;
            block[132] = (byte)screenCount;
            // A name character goes into the first record so the null check below can show it was
            // never applied.
            block[133 + 5] = (byte)'X';
            var screens = new List<ILEDDisplayInfo> { new ComplexLEDDisplayInfo() };
            ushort version;

            Assert.False(Form1.ArrayToScreenAdjustParams(block, ref screens, out version));
            Assert.Null(screens[0].ScrAdjustParams.ScreenName);
        }

        [Fact]
        public void ModulationBlockReadsBackWhatIsWritten()
        {
            // The entries are written with port indexes 2 and 1 but read back numbered by list
            // position, sender 0 then sender 1, with the distributor flag set on the first entry.
            var written = new List<SenderModulationInfo>
            {
                new SenderModulationInfo { PortIndex = 2, ModulationModeTypeInfoList = new List<ModulationModeType> { ModulationModeType.EightBit, ModulationModeType.Transparent } },
                new SenderModulationInfo { PortIndex = 1, ModulationModeTypeInfoList = new List<ModulationModeType> { ModulationModeType.EightBit } },
            };
            byte[] block;
            Form1.SenderModulationInfoToArray(written, out block);
            var read = new List<SenderModulationInfo>();
            ushort version;

            Assert.True(Form1.ArrayToSenderModulationInfo(block, ref read, out version));

            Assert.Equal(1002, version);
            Assert.Equal(new[] { "0: EightBit,Transparent True", "1: EightBit False" },
                read.Select(s => string.Format("{0}: {1} {2}", s.SenderIndex, string.Join(",", s.ModulationModeTypeInfoList), s.IsUseDistributor)).ToArray());
            // Changing the last byte breaks the block's check; the failed read leaves the two
            // entries from the previous read in the list.
            block[block.Length - 1]++;
            Assert.False(Form1.ArrayToSenderModulationInfo(block, ref read, out version));
            Assert.Equal(2, read.Count);
        }
    }
}
