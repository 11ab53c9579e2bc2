/*
 * Checks what the Convert button stores and the software space image format. The first test reads
 * the .bin file back and inspects its last eight records: a modulation block, a two-byte record,
 * one software space image per sender, then three store commands. The second test writes two files
 * through NewSoftSpaceBasicAccessor. It checks the header's offsets, lengths and 0x55AA-seeded
 * checksums, and that each file reads back through SoftSpace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Nova.Equipment.Protocol.TGProtocol;
using Nova.LCT.GigabitSystem.Common;
using Xunit;

namespace SCRConversionTool.Tests
{
    public class StoreTests
    {
        [Fact]
        public void ConvertStoresModulationScreenDataAndParameters()
        {
            var bin = ConvertTests.TempBin();
            using (var form = Ui.Start())
            {
                Ui.Click(form, "button2", LoadTests.ThreeScreens().Save());
                // Convert, button3, reports success with its own text, not the OK button's.
                Assert.Equal(new[] { "转化成功！" }, Ui.Click(form, "button3", bin));
            }

            var records = BinRecord.Read(File.ReadAllBytes(bin));
            // Only the last eight records are checked here; the record just before them must carry
            // a 2000 delay.
            var stored = records.Skip(records.Count - 8).ToList();
            Assert.Equal(2000, records[records.Count - 9].Delay);
            var modulation = stored[0];
            Assert.Equal(SoftwareSpaceBaseAddress.MODULATION_BASE_ADDRESS, modulation.Address);
            // The modulation image is a fixed 256 bytes that opens with a 4-byte ASCII tag.
            Assert.Equal(256, modulation.Data.Length);
            Assert.Equal("SSPE", Encoding.ASCII.GetString(modulation.Data, 0, 4));
            Assert.Equal(0, modulation.Data[10]);
            Assert.Equal(new byte[] { 0x55, 0 }, stored[1].Data);
            Assert.Equal(500, stored[1].Delay);
            // One software space image per display, to the sender of its first board.
            Assert.Equal(new[] { 0, 1, 2 }, stored.Skip(2).Take(3).Select(r => (int)r.Sender).ToArray());
            foreach (var record in stored.Skip(2).Take(3))
            {
                Assert.Equal(SoftSpace.BaseAddress, record.Address);
                Assert.Equal("NSSD", Encoding.ASCII.GetString(record.Data, 0, 4));
                // SoftSpace parses the image, and its single index entry holds the screens as
                // JSON.
                var space = new SoftSpace(record.Data);
                var file = Assert.Single(space.Index);
                Assert.Equal("ScreenDataType", file.FileType);
                var screens = JsonConvert.DeserializeObject<JsonScreenDataInSoftSpaceList>(space.File(file)).ScreenDataInSoftSpace;
                // The first sender's part: the simple screen, as a standard grid of 3 x 2 cabinets.
                var screen = Assert.Single(screens);
                Assert.Equal(LEDDisplyType.Standard, screen.ScrType);
                Assert.Equal(6, screen.CabinetInDevice.Count);
            }
            Assert.Equal(new[]
            {
                BinRecord.Of(TGProtocolParser.SetSaveSendCardsParameters("", SystemAddress.SENDER_BROADCAST_ADDRESS, 0, "", false, 0, null, null), 10),
                BinRecord.Of(TGProtocolParser.SetSaveDistributeParameters("", SystemAddress.SENDER_BROADCAST_ADDRESS, SystemAddress.PORT_BROADCAST_ADDRESS,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, 0, "", false, 0, null, null), 10),
                BinRecord.Of(TGProtocolParser.SetParameterStore2SpiFlash("", SystemAddress.SENDER_BROADCAST_ADDRESS, SystemAddress.PORT_BROADCAST_ADDRESS,
                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS, 0, "", false, 0, null, null), 10),
            }.Select(r => r.ToString()).ToArray(), stored.Skip(5).Select(r => r.ToString()).ToArray());
        }

        [Fact]
        public void SoftSpaceHeaderDescribesItsAreasAndFilesFollowEachOther()
        {
            var accessor = new NewSoftSpaceBasicAccessor();
            // 440 bytes of repeated text, so the stored copy ends up shorter than the source.
            var first = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("first file ", 40)));
            var second = Encoding.UTF8.GetBytes("second file, with other words in it");
            accessor.AddNewFileInfo(new FileObject { Data = first });
            accessor.AddNewFileInfo(new FileObject { FileType = "Other", Version = "2", Data = second });

            // The pack targets device address 4 and splits SoftSpace.BaseAddress into its high and
            // low 16-bit halves.
            var pack = accessor.BeginWriteSoftSpaceData(4);

            Assert.Equal(4, pack.DesAddr);
            Assert.Equal(SoftSpace.BaseAddress, (uint)(pack.HighAddr << 16 | pack.LowAddr));
            var data = pack.Data;
            // Every area checksum is 0x55AA plus the byte sum of that area, kept to 16 bits.
            Func<int, int, int> checksum = (offset, count) => (0x55AA + data.Skip(offset).Take(count).Sum(b => b)) & 0xFFFF;
            Assert.Equal(0x03E9, BitConverter.ToUInt16(data, 6));
            // The non-compressed area holds the 2-byte length and the 5 props of the file index.
            Assert.Equal(7, BitConverter.ToUInt16(data, 8));
            Assert.Equal(new byte[] { 5, 0 }, data.Skip(512).Take(2).ToArray());
            // The header holds three checksums. Offset 10 covers the index bytes 512..518, offset
            // 20 covers the area from 1024 whose Int32 length sits at offset 12, and offset 4
            // covers header bytes 6..511.
            Assert.Equal(checksum(512, 7), BitConverter.ToUInt16(data, 10));
            Assert.Equal(checksum(1024, BitConverter.ToInt32(data, 12)), BitConverter.ToUInt16(data, 20));
            Assert.Equal(checksum(6, 506), BitConverter.ToUInt16(data, 4));
            var space = new SoftSpace(data);
            Assert.Equal(new[] { "ScreenDataType", "Other" }, space.Index.Select(f => f.FileType).ToArray());
            // Files start 8192 bytes past the base and follow each other without gaps, so the
            // image length is 8192 plus every stored length.
            Assert.Equal(0x05002000u, space.Index[0].Addr);
            Assert.Equal(space.Index[0].Addr + space.Index[0].DestLength, space.Index[1].Addr);
            Assert.True(space.Index[0].DestLength < first.Length);
            Assert.Equal(8192 + space.Index.Sum(f => f.DestLength), data.Length);
            Assert.Equal(checksum((int)(space.Index[1].Addr - SoftSpace.BaseAddress), space.Index[1].DestLength), space.Index[1].CheckSum);
            Assert.Equal(Encoding.UTF8.GetString(first), space.File(space.Index[0]));
            Assert.Equal(Encoding.UTF8.GetString(second), space.File(space.Index[1]));
        }
    }
}
