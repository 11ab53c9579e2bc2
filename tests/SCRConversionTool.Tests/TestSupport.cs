/*
 * Test helpers that drive Form1 through its real buttons and dialogs, and that make and read the
 * binary files it handles. Ui clicks a button while a timer answers each dialog that opens, either
 * with a queued path or by closing it. ScrFile assembles a .scr byte image block by block and
 * seals its checksums, and Save writes it to a path a test can hand to a dialog. BinRecord parses
 * the records of a .bin file and also builds the matching record from a packet. SoftSpace uses the
 * Lzma helper to unpack a compressed JSON file index and the files it lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Nova.LCT.GigabitSystem.Common;
using Newtonsoft.Json;
using Nova.Message.Common;
using SharpCompress.Compressors.LZMA;
using Xunit;

// The forms share one UI; tests that open them must not run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SCRConversionTool.Tests
{
    /// <summary>
    /// Works Form1 as a user does: clicks its buttons, answers each file dialog with the next path
    /// and closes each message box, keeping its text.
    /// </summary>
    internal static class Ui
    {
        public static Form1 Start()
        {
            var form = new Form1();
            // Showing the form makes it an open form, which Click then excludes by reference when
            // it looks for dialogs.
            form.Show();
            return form;
        }

        public static T Field<T>(Form1 form, string name)
        {
            // A wrong field name makes GetField return null, so the GetValue call throws; a wrong
            // T fails the cast.
            return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static List<string> Click(Form1 form, string buttonName, params string[] paths)
        {
            var messages = new List<string>();
            var answers = new Queue<string>(paths);
            // The timer must run before the click, because PerformClick on a button that opens a
            // modal dialog only returns once the dialog closes, and ticks fire from that dialog's
            // message loop.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    // ToList snapshots the visible forms, because closing one changes
                    // Application.OpenForms while it is being walked.
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList())
                    {
                        // A form with a private msgbox_text field counts as a message box; its
                        // text is kept in the order seen and the box is closed.
                        var text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null)
                        {
                            messages.Add((string)text.GetValue(dialog));
                            dialog.Close();
                        }
                        else if (answers.Count == 0)
                        {
                            // With no paths left, any other dialog is closed without an answer.
                            dialog.Close();
                        }
                        else
                        {
                            // A file dialog: type the path into its file name box and accept.
                            var nameBox = Controls(dialog).OfType<ComboBox>()
                                .Single(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown);
                            // Single throws unless exactly one plain ComboBox (no subclass) with
                            // DropDown style is found; paths are used one per dialog, in the order
                            // given.
                            nameBox.Text = answers.Dequeue();
                            ((Button)dialog.AcceptButton).PerformClick();
                        }
                    }
                };
                timer.Start();
                // When this returns, the handler and every dialog it opened are done, and leaving
                // the using block disposes the timer so later dialogs are not answered.
                Field<Button>(form, buttonName).PerformClick();
            }
            return messages;
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            // Depth-first: each child comes before its own descendants, so controls nested at any
            // depth are reached.
            return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));
        }
    }

    /// <summary>
    /// Builds a .scr file in the layout that Form1.ArrayToDviScreenInfo reads: the 54-byte header,
    /// the DVI block, the screen block, the adjustment block and the modulation block.
    /// </summary>
    internal class ScrFile
    {
        public const int DviStart = 54;
        /// <summary>
        /// 64 holds only because Build's DVI block is exactly 10 bytes long.
        /// </summary>
        public const int ScreenStart = 64;
        /// <summary>
        /// Screen records in call order; Build writes each record's length, then all the records.
        /// </summary>
        private readonly List<byte[]> _screens = new List<byte[]>();
        private readonly List<byte[]> _adjustEntries = new List<byte[]>();
        /// <summary>
        /// Appended after the adjustment block; no header field counts these bytes and no checksum
        /// covers them.
        /// </summary>
        public byte[] Modulation = new byte[0];
        /// <summary>
        /// Written as the first two bytes of the adjustment block, so a test can set another
        /// version.
        /// </summary>
        public int AdjustVersion = 1002;

        public static SimpleLEDDisplayInfo.PortScanBoardInfo Port(ScanBoardConnectType type, byte port, int begCol, int begRow, int endCol, int endRow)
        {
            return new SimpleLEDDisplayInfo.PortScanBoardInfo
            {
                ConnectType = type, PortIndex = port, ScanBdBegColNo = (ushort)begCol, ScanBdBegRowNo = (ushort)begRow,
                ScanBdEndColNo = (ushort)endCol, ScanBdEndRowNo = (ushort)endRow
            };
        }

        public static ScanBoardRegionInfo Board(byte sender, byte port, int connect, int x, int y, int width, int height)
        {
            return new ScanBoardRegionInfo
            {
                SenderIndex = sender, PortIndex = port, ConnectIndex = (ushort)connect, X = (ushort)x, Y = (ushort)y,
                Width = (ushort)width, Height = (ushort)height
            };
        }

        /// <summary>
        /// A simple screen whose ports stand in one row.
        /// </summary>
        public ScrFile Simple(byte sender, int x, int y, int pixelCols, int pixelRows, int boardCols, int boardRows,
            params SimpleLEDDisplayInfo.PortScanBoardInfo[] ports)
        {
            // Layout: type, virtual mode, x, y, sender, port count, a fixed 1, board columns and
            // rows, pixel columns and rows, then 10 bytes per port; with two ports the record is
            // 2+4+3+8+20 = 37 bytes.
            var record = new List<byte> { (byte)LEDDisplyType.Simple, (byte)VirtualModeType.VM_NONE };
            record.AddRange(Le(x, 2).Concat(Le(y, 2)));
            // The port count is one byte, so more than 255 ports wraps.
            record.AddRange(new byte[] { sender, (byte)ports.Length, 1 });
            record.AddRange(Le(boardCols, 2).Concat(Le(boardRows, 2)).Concat(Le(pixelCols, 2)).Concat(Le(pixelRows, 2)));
            foreach (var port in ports)
            {
                record.AddRange(new[] { (byte)port.ConnectType, port.PortIndex });
                record.AddRange(Le(port.ScanBdBegColNo, 2).Concat(Le(port.ScanBdBegRowNo, 2))
                    .Concat(Le(port.ScanBdEndColNo, 2)).Concat(Le(port.ScanBdEndRowNo, 2)));
            }
            _screens.Add(record.ToArray());
            return this;
        }

        /// <summary>
        /// A standard screen; its boards are given column by column.
        /// </summary>
        public ScrFile Standard(int x, int y, int cols, int rows, params ScanBoardRegionInfo[] boards)
        {
            // Type, mode, x, y, columns and rows, then 18 bytes per board from BoardBytes in the
            // given order; no board count is written.
            var record = new List<byte> { (byte)LEDDisplyType.Standard, (byte)VirtualModeType.VM_NONE };
            record.AddRange(Le(x, 2).Concat(Le(y, 2)).Concat(Le(cols, 2)).Concat(Le(rows, 2)));
            record.AddRange(boards.SelectMany(BoardBytes));
            _screens.Add(record.ToArray());
            return this;
        }

        public ScrFile Irregular(params ScanBoardRegionInfo[] boards)
        {
            var record = new List<byte> { (byte)LEDDisplyType.Irregular, (byte)VirtualModeType.VM_NONE };
            // The irregular record carries a 4-byte board count before its boards.
            record.AddRange(Le(boards.Length, 4));
            record.AddRange(boards.SelectMany(BoardBytes));
            _screens.Add(record.ToArray());
            return this;
        }

        /// <summary>
        /// The adjustment entry of the next screen.
        /// </summary>
        public ScrFile Adjust(ZoomType xZoom, byte xScale, ZoomType yZoom, byte yScale, byte virtualMap, string name, byte threeD)
        {
            // A fixed 40-byte entry: x zoom and scale, y zoom and scale, the virtual map byte, the
            // UTF-16 name from byte 5 and the 3D byte at 25. A name of up to 10 characters fits
            // bytes 5 to 24; a longer one reaches byte 25, which the 3D byte then overwrites, and
            // more than 17 characters makes CopyTo throw.
            var entry = new byte[40];
            entry[0] = (byte)xZoom;
            entry[1] = xScale;
            entry[2] = (byte)yZoom;
            entry[3] = yScale;
            entry[4] = virtualMap;
            Encoding.Unicode.GetBytes(name).CopyTo(entry, 5);
            entry[25] = threeD;
            _adjustEntries.Add(entry);
            return this;
        }

        public byte[] Build()
        {
            // Bytes 2-3 hold the sum of the six bytes from 4 on: 1+1+0x80+0x07+0x38+0x04 = 197.
            var dvi = new byte[] { 1, 0, 0, 0, 1, 1 }.Concat(Le(1920, 2)).Concat(Le(1080, 2)).ToArray();
            Le(Sum(dvi, 4, dvi.Length - 4), 2).CopyTo(dvi, 2);
            // Bytes 2-3 stay zero until SealScreen fills them; byte 8 is the one-byte record
            // count, then come a 4-byte length per record and the records.
            var screen = new List<byte> { 0, 1, 0, 0, 0, 0, 0, 0, (byte)_screens.Count };
            screen.AddRange(_screens.SelectMany(record => Le(record.Length, 4)));
            screen.AddRange(_screens.SelectMany(record => record));
            var adjust = new List<byte>();
            if (_adjustEntries.Count > 0)
            {
                // The block exists only if Adjust was called: version, 130 zero bytes, an entry
                // count byte, then the entries.
                adjust.AddRange(Le(AdjustVersion, 2).Concat(new byte[130]).Concat(new[] { (byte)_adjustEntries.Count }));
                adjust.AddRange(_adjustEntries.SelectMany(entry => entry));
            }
            var header = new byte[DviStart];
            // Header: magic at 0, checksum at 4, DVI length at 6, screen length at 10, two-byte
            // adjustment length at 14, the rest zero.
            Encoding.ASCII.GetBytes("DSCI").CopyTo(header, 0);
            Le(dvi.Length, 4).CopyTo(header, 6);
            Le(screen.Count, 4).CopyTo(header, 10);
            Le(adjust.Count, 2).CopyTo(header, 14);
            var file = header.Concat(dvi).Concat(screen).Concat(adjust).Concat(Modulation).ToArray();
            // The screen checksum must be set first, because the header checksum covers the screen
            // block.
            return SealScreen(file);
        }

        /// <summary>
        /// Sets the screen block's checksum, then the file's.
        /// </summary>
        public static byte[] SealScreen(byte[] file)
        {
            // The length is read from the header, so a caller can edit a built file and reseal it;
            // the sum skips the block's first four bytes.
            int screenLength = BitConverter.ToInt32(file, 10);
            Le(Sum(file, ScreenStart + 4, screenLength - 4), 2).CopyTo(file, ScreenStart + 2);
            return SealHeader(file);
        }

        public static byte[] SealHeader(byte[] file)
        {
            // The sum covers from byte 6 of the header to the end of the screen block, leaving out
            // the adjustment and modulation bytes.
            int blocksEnd = DviStart + BitConverter.ToInt32(file, 6) + BitConverter.ToInt32(file, 10);
            Le(Sum(file, 6, blocksEnd - 6), 2).CopyTo(file, 4);
            return file;
        }

        public string Save()
        {
            // A GUID name gives each call its own file in the temp folder; nothing here deletes
            // it.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".scr");
            File.WriteAllBytes(path, Build());
            return path;
        }

        private static IEnumerable<byte> BoardBytes(ScanBoardRegionInfo board)
        {
            // 18 bytes: sender, port, then two bytes each for connect index, X, Y, XInPort,
            // YInPort, Width and Height. Board does not set XInPort or YInPort, so they are
            // written as the object holds them.
            return new[] { board.SenderIndex, board.PortIndex }.Concat(Le(board.ConnectIndex, 2))
                .Concat(Le(board.X, 2)).Concat(Le(board.Y, 2)).Concat(Le(board.XInPort, 2)).Concat(Le(board.YInPort, 2))
                .Concat(Le(board.Width, 2)).Concat(Le(board.Height, 2));
        }

        public static byte[] Le(long value, int size)
        {
            // Little-endian, with higher bytes dropped: Le(1920, 2) is {0x80, 0x07} and Le(70000,
            // 2) is {0x70, 0x11}.
            return Enumerable.Range(0, size).Select(i => (byte)(value >> (8 * i))).ToArray();
        }

        public static int Sum(byte[] data, int offset, int count)
        {
            // A plain byte sum kept to 16 bits: 300 bytes of 0xFF sum to 76500, which gives 10964.
            return data.Skip(offset).Take(count).Sum(b => b) & 0xFFFF;
        }
    }

    /// <summary>
    /// One record of a .bin command file, and the record that a packet with a delay must become.
    /// </summary>
    internal class BinRecord
    {
        public int DeviceType;
        public uint Address;
        public int Delay;
        public byte Sender;
        public byte Port;
        public ushort ScanBoard;
        public byte[] Data;

        public static BinRecord Of(PackageRequestWriteData pack, int delay)
        {
            return new BinRecord
            {
                DeviceType = pack.DeviceType, Address = (uint)(pack.HighAddr << 16 | pack.LowAddr), Delay = delay,
                Sender = pack.DesAddr, Port = pack.PortAddr, ScanBoard = pack.ScanBoardAddr, Data = pack.Data.Take(pack.DataLength).ToArray()
            };
        }

        /// <summary>
        /// The records after the 64-byte header: a 32-byte head each, then the data.
        /// </summary>
        public static List<BinRecord> Read(byte[] file)
        {
            var records = new List<BinRecord>();
            // Each record's first 4 bytes hold its total length, which is the step to the next
            // record.
            for (int start = 64; start < file.Length; start += BitConverter.ToInt32(file, start))
            {
                // Head fields: type at 4, address at 6, data length at 10, delay at 14, sender at
                // 16, port at 17, scan board at 18, and data from 32; Take gives fewer bytes if
                // the file ends first.
                records.Add(new BinRecord
                {
                    DeviceType = BitConverter.ToUInt16(file, start + 4), Address = BitConverter.ToUInt32(file, start + 6),
                    Delay = BitConverter.ToUInt16(file, start + 14), Sender = file[start + 16], Port = file[start + 17],
                    ScanBoard = BitConverter.ToUInt16(file, start + 18),
                    Data = file.Skip(start + 32).Take(BitConverter.ToInt32(file, start + 10)).ToArray()
                });
            }
            return records;
        }

        public override string ToString()
        {
            // The address is printed as 8 hex digits and the data as dash-joined hex, so two
            // records can be compared by text.
            return string.Format("type {0} addr {1:X8} delay {2} sender {3} port {4} board {5} data {6}", DeviceType, Address, Delay,
                Sender, Port, ScanBoard, BitConverter.ToString(Data));
        }
    }

    internal static class Lzma
    {
        public static byte[] Decompress(byte[] props, byte[] data, int offset, int length, int originalLength)
        {
            using (var stream = new LzmaStream(props, new MemoryStream(data, offset, length), length, originalLength))
            {
                var result = new byte[originalLength];
                int read = 0;
                int count;
                // Read may return fewer bytes than asked, so it loops; once the buffer is full it
                // asks for 0 bytes and the loop ends.
                while ((count = stream.Read(result, read, originalLength - read)) > 0)
                {
                    read += count;
                }
                // Only the bytes actually read are returned, so a short stream gives a shorter
                // array.
                return result.Take(read).ToArray();
            }
        }
    }

    /// <summary>
    /// A software space image as NewSoftSpaceBasicAccessor packs it: the 512-byte header, the props
    /// of the file index at 512, the compressed file index at 1024 and the compressed files from
    /// 8192 on.
    /// </summary>
    internal class SoftSpace
    {
        public const uint BaseAddress = 0x05000000;
        public readonly byte[] Data;
        public readonly List<FileInfoObject> Index;

        public SoftSpace(byte[] data)
        {
            Data = data;
            // The index's five LZMA property bytes start at 514, two bytes into the props area.
            var props = data.Skip(512 + 2).Take(5).ToArray();
            // Header offset 12 holds the compressed index length and offset 16 its unpacked
            // length.
            var index = Lzma.Decompress(props, data, 1024, BitConverter.ToInt32(data, 12), BitConverter.ToInt32(data, 16));
            Index = JsonConvert.DeserializeObject<JsonFileInfoObjectList>(Encoding.UTF8.GetString(index)).SectionFormat;
        }

        public string File(FileInfoObject entry)
        {
            // The props are stored as characters, and each one is cast to a byte.
            var props = entry.DecompressProps.Select(c => (byte)c).ToArray();
            // Addr is absolute; subtracting BaseAddress gives the offset in Data, so 0x05002000
            // gives 8192. DestLength serves as the compressed length and SrcLength as the unpacked
            // length.
            return Encoding.UTF8.GetString(Lzma.Decompress(props, Data, (int)(entry.Addr - BaseAddress), entry.DestLength, entry.SrcLength));
        }
    }
}
