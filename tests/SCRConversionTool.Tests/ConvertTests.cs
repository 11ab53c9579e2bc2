/*
 * Drives the main form through Browse and OK and checks the binary command file that OK writes.
 * Each conversion test builds a .scr file with the ScrFile helper and converts it into a temporary
 * .bin file. It then parses that file with BinRecord and compares the records as strings against
 * records built directly from the protocol parser, so order, payload and delay must all match. The
 * last test presses OK before any file has been loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

namespace SCRConversionTool.Tests
{
    public class ConvertTests
    {
        /// <summary>
        /// Returns a new path in the temp folder, named by a fresh GUID, so repeated or parallel
        /// runs do not share an output file; nothing deletes the file afterwards.
        /// </summary>
        internal static string TempBin()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
        }

        [Fact]
        public void OkWritesOneRecordPerCommand()
        {
            // One standard screen of two boards on sender 1, each on its own port.
            var scr = new ScrFile()
                .Standard(100, 50, 2, 1, ScrFile.Board(1, 0, 0, 100, 50, 64, 32), ScrFile.Board(1, 1, 0, 164, 50, 61, 32))
                .Save();
            var bin = TempBin();
            using (var form = Ui.Start())
            {
                // Browse gets the .scr path and OK gets the output path; the OK click must produce
                // exactly one message, the success text.
                Ui.Click(form, "button2", scr);
                Assert.Equal(new[] { "OK！" }, Ui.Click(form, "button1", bin));
            }

            var file = File.ReadAllBytes(bin);
            // The file opens with a 4-byte ASCII tag, followed by the length of the whole file as
            // an Int32 at offset 4.
            Assert.Equal("RCCB", Encoding.ASCII.GetString(file, 0, 4));
            Assert.Equal(file.Length, BitConverter.ToInt32(file, 4));
            // The 16-bit checksum at offset 8 is 0x5555 plus the sum of every byte from offset 64
            // on, truncated to 16 bits, so bytes before offset 64 are not summed.
            Assert.Equal((0x5555 + file.Skip(64).Sum(b => b)) & 0xFFFF, BitConverter.ToUInt16(file, 8));
            Assert.Equal(1001, BitConverter.ToUInt16(file, 10));
            // Records are compared by their string forms, so the expected list below must follow
            // the converter's exact order, including each delay.
            var records = BinRecord.Read(file).Select(r => r.ToString()).ToList();
            // Expected order: a master/slave record for each of 16 ports to broadcast sender 0xff,
            // then sender-wide DVI setup, per-port geometry, XY tables, scale info, control sizes
            // and a final broadcast recalculate. The DVI offset (100, 50) is the first board's
            // corner. The width 125 is 164 + 61 - 100. Port offsets are relative to the DVI, so
            // port 1 starts at 164 - 100 = 64.
            var expected = Enumerable.Range(0, 16).Select(port => BinRecord.Of(TGProtocolParser.SetMasterOrSlave("", 0xff, 0, "", false, port, true, null, null), 10))
                .Concat(new[]
                {
                    BinRecord.Of(TGProtocolParser.SetSender_DistributePortSeting("", 0xff, 0, "", false, new byte[2], null, null), 0),
                    BinRecord.Of(TGProtocolParser.SetSender_ComplexCfgScreenFlagSpace("", 1, 0, "", false, false, null, null), 0),
                    BinRecord.Of(TGProtocolParser.SetVirtualEnable("", 0xff, 0, "", false, VirtualModeType.Invalid, null, null), 0),
                    BinRecord.Of(TGProtocolParser.SetVirtualEnable("", 1, 0, "", false, VirtualModeType.VM_NONE, null, null), 0),
                    BinRecord.Of(TGProtocolParser.SetVirtualMap("", 1, 0, "", false, 0, null, null), 0),
                    BinRecord.Of(TGProtocolParser.SetDviOffsetX("", 1, 0, "", false, 0, 100, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetDviOffsetY("", 1, 0, "", false, 0, 50, null, null), 10),
                    // The DVI width of 125 is rounded up to 128; the real width follows.
                    BinRecord.Of(TGProtocolParser.SetDviWidth("", 1, 0, "", false, 0, 128, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetDviHeight("", 1, 0, "", false, 0, 32, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetRealDviWidth("", 1, 0, "", false, 125, null, null), 10),
                })
                .Concat(new[] { new { Port = (byte)0, X = 0, Width = 64 }, new { Port = (byte)1, X = 64, Width = 61 } }.SelectMany(port => new[]
                {
                    BinRecord.Of(TGProtocolParser.SetPortOffsetX("", 1, 0, "", false, port.Port, (ushort)port.X, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetPortOffsetY("", 1, 0, "", false, port.Port, 0, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetPortWidth("", 1, 0, "", false, port.Port, (ushort)port.Width, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetPortHeight("", 1, 0, "", false, port.Port, 32, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetNumberOfCardOrScanBoardInPort("", 1, 0, "", false, port.Port, CardType.ScanBoard, 1, null, null), 10),
                    BinRecord.Of(TGProtocolParser.SetPortEnable("", 1, 0, "", false, port.Port, new byte[1], null, null), 10),
                }))
                // Each port's XY table repeats its one board, at (0, 0) in the port.
                .Concat(new byte[] { 0, 1 }.Select(port => BinRecord.Of(TGProtocolParser.SetEthernetPortScannerXYData("", 1, 0, "", false, port,
                    new byte[4 * MaxValue.MAX_PORT_LOADED_COUNT], null, null), 10)))
                .Concat(new byte[] { 0, 1 }.Select(port => BinRecord.Of(TGProtocolParser.SetScaleInfo("", 1, port,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, 0, "", false, 0, null, null), 10)))
                .Concat(new[] { new { Port = (byte)0, Width = 64 }, new { Port = (byte)1, Width = 61 } }.SelectMany(board => new[]
                {
                    BinRecord.Of(TGProtocolParser.SetControlWidth("", 1, board.Port, 0, 0, "", false, (ushort)board.Width, null, null), 20),
                    BinRecord.Of(TGProtocolParser.SetControlHeight("", 1, board.Port, 0, 0, "", false, 32, null, null), 100),
                }))
                .Concat(new[]
                {
                    BinRecord.Of(TGProtocolParser.SetRecaculateParameter("", SystemAddress.SENDER_BROADCAST_ADDRESS, SystemAddress.PORT_BROADCAST_ADDRESS,
                        SystemAddress.SCANBOARD_BROADCAST_ADDRESS, 0, "", false, 0, null, null), 500)
                });
            Assert.Equal(expected.Select(r => r.ToString()).ToList(), records);
        }

        [Fact]
        public void OkScalesEachScreenByItsOwnZoom()
        {
            var bin = TempBin();
            using (var form = Ui.Start())
            {
                // ThreeScreens places one screen on each of senders 0, 1 and 2, and each screen
                // has its own zoom settings.
                Ui.Click(form, "button2", LoadTests.ThreeScreens().Save());
                Assert.Equal(new[] { "OK！" }, Ui.Click(form, "button1", bin));
            }

            // Only this template's DeviceType and Address are used, to pick out the scale-info
            // records; its sender and port values play no part in the filter.
            var scale = BinRecord.Of(TGProtocolParser.SetScaleInfo("", 0, 0, SystemAddress.SCANBOARD_BROADCAST_ADDRESS, 0, "", false, 0, null, null), 10);
            // Each match is printed as sender/port plus its first data byte. The simple screen's
            // two ports on sender 0 give two records with the same value, and the unzoomed
            // standard screen on sender 1 gives zero.
            var scales = BinRecord.Read(File.ReadAllBytes(bin)).Where(r => r.DeviceType == scale.DeviceType && r.Address == scale.Address)
                .Select(r => string.Format("{0}/{1}: {2}", r.Sender, r.Port, r.Data[0])).ToArray();
            // X zoom only, no zoom, then Y zoom only.
            Assert.Equal(new[] { "0/0: 21", "0/1: 21", "1/0: 0", "2/3: 69" }, scales);
        }

        [Fact]
        public void OkWithNothingLoadedAsksForAFile()
        {
            using (var form = Ui.Start())
            {
                // Without a loaded file, OK shows only the load prompt, and no output path is
                // passed to the click.
                Assert.Equal(new[] { "Please load the correct .scr file." }, Ui.Click(form, "button1"));
            }
        }
    }
}
