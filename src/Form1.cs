/*
 * Reads an LED screen configuration file (.scr) into display objects and turns that layout into a
 * batch of sender and scan-board write commands, saved as a .bin file. The .scr layout is a
 * 54-byte header, a DVI block, a screen list, optional per-screen adjustment values and an
 * optional sender modulation block. Each block is checked with a 16-bit byte sum before use. The
 * Browse click runs LoadDviScreenInfo, which hands the bytes to ArrayToDviScreenInfo and then to
 * one parser per block, and keeps the results in form fields. The OK and conversion clicks read
 * those fields, compute regions with HardwareDistributionCaculator and build packets in a fixed
 * order. Each packet passes through SendRequestWritePack, which appends a record to
 * ScanBdRdAndSendParamsList instead of transmitting it, and GetScannerBinData then frames the
 * records in that order for the output file.
 */
using Newtonsoft.Json;
using Nova.LCT.GigabitSystem.Common;
using Nova.Message.Common;
using Nova.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Nova.Equipment.Protocol.TGProtocol;

namespace SCRConversionTool
{
    /// <summary>
    /// Window that holds the layout from the last successful load until a conversion click uses it.
    /// The byte-array parsers are static and need no form state, while the two conversion handlers
    /// read the instance fields set by the Browse handler.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// This is the length of the fixed .scr header.
        /// </summary>
        public static int FileHeaderInfoLen = 54;
        /// <summary>
        /// Four ASCII bytes every .scr file must start with. ArrayToDviScreenInfo rejects a file
        /// whose first four bytes spell anything else.
        /// </summary>
        public static string FileFlag = "DSCI";
        /// <summary>
        /// Four ASCII bytes that open a sender modulation block. ArrayToSenderModulationInfo checks
        /// them when reading, and SenderModulationInfoToArray writes them at offset 0 when building
        /// a block.
        /// </summary>
        public static string SenderModulationFlag = "SSPE";
        /// <summary>
        /// Version written low byte first into bytes 4 and 5 of every modulation block this form
        /// builds. The reader hands the stored version back to its caller but does not branch on
        /// it.
        /// </summary>
        public static ushort SenderModulationDataVer = 1002;

        /// <summary>
        /// Displays from the last load, with Simple screens already replaced by Standard ones. Both
        /// conversion handlers refuse to run while this is null or empty, and they pass it to the
        /// region calculator and to the per-screen steps.
        /// </summary>
        private List<ILEDDisplayInfo> _oldDisplayList = new List<ILEDDisplayInfo>();
        /// <summary>
        /// Fixed one-by-one DVI layout of 1920 by 1080 that is rebuilt on every conversion and
        /// given to the region calculator. It is not taken from the loaded file.
        /// </summary>
        private GraphicsDVIPortInfo _graphicsDviInf;
        /// <summary>
        /// Region calculator, created anew on each conversion from the fixed DVI layout above, so
        /// no results carry over between runs.
        /// </summary>
        private HardwareDistributionCaculator _ledDisplayCaculator;
        /// <summary>
        /// Receives the DVI block parsed from the file during Browse. The conversions use the fixed
        /// layout in _graphicsDviInf instead.
        /// </summary>
        private GraphicsDVIPortInfo _loadedDviInfo;
        /// <summary>
        /// Per-sender port modes from the file's modulation block. Browse replaces the list on
        /// every load, and the conversion handler swaps in an empty list before it writes its own
        /// modulation block.
        /// </summary>
        private List<SenderModulationInfo> senderModulationInfoList;

        private IContainer components;
        private GroupBox groupBox1;
        private TextBox textBox_fileName;
        private Button button2;
        private Label label1;
        private Button button1;
        private Button button3;

        public Form1()
        {
            InitializeComponent();
        }
        /// <summary>
        ///     从文件导入当前大屏结构信息
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="ledDisplayInfo">导入屏体信息队列</param>
        /// <param name="graphicsDviInfo">导入图形信息</param>
        /// <returns>是否成功</returns>
        public bool LoadDviScreenInfo(string fileName, ref List<ILEDDisplayInfo> ledDisplayInfo,
            ref GraphicsDVIPortInfo graphicsDviInfo, ref List<SenderModulationInfo> modulationInfo)
        {
            // A missing file fails at once, so the caller shows its load failure message without
            // an exception being raised.
            if (!File.Exists(fileName))
	        {
                return false;
	        }
            //将的数据读到byte[]位数组中。
            byte[] byteInfo;
            try
            {
                // Opens the file read-only and shared for reading, then copies it whole into
                // memory. Every later parsing step works on this array and never touches the file
                // again.
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var fileSize = (int)fs.Length;
                    byteInfo = new byte[fileSize];
                    fs.Read(byteInfo, 0, fileSize);
                }
            }
            catch (Exception)
            {
                // Any exception while opening or reading, such as denied access, is reported only
                // as false. The Browse handler then shows its generic failure message.
                return false;
            }
            // The three versions come back from the parser but are not used by this method or
            // passed on.
            ushort dviVersion, screenVersion, modulationInfoVersion;
            var isReadFileSuccess = ArrayToDviScreenInfo(byteInfo, ref graphicsDviInfo, out dviVersion, ref ledDisplayInfo, out screenVersion, ref modulationInfo, out modulationInfoVersion);
            // The Simple-to-Standard swap runs before the success check, so ledDisplayInfo holds
            // whatever the parser left in it. It becomes null when that list is null or empty.
            ledDisplayInfo = ReplaceSimpleScreenToStandardScreen(ledDisplayInfo);
            if (!isReadFileSuccess)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 将简单屏体信息转换成标准屏体信息
        /// </summary>
        /// <param name="srcScreens">复合显示信息队列</param>
        /// <returns></returns>
        private List<ILEDDisplayInfo> ReplaceSimpleScreenToStandardScreen(List<ILEDDisplayInfo> srcScreens)
        {
            // Null and empty input both give null, not an empty list. For this reason callers test
            // the result for null as well as for its count.
            if ((srcScreens != null) && (srcScreens.Count > 0))
            {
                var listDisplays = new List<ILEDDisplayInfo>();
                foreach (var display in srcScreens)
                {
                    // A Simple display is replaced by the object its own
                    // ConverSimpleScreenToStandardScreen returns. Standard and Complex entries are
                    // kept as the same instances, and the list order is kept.
                    if (display.Type == LEDDisplyType.Simple)
                    {
                        listDisplays.Add(((SimpleLEDDisplayInfo)display).ConverSimpleScreenToStandardScreen());
                    }
                    else
                    {
                        listDisplays.Add(display);
                    }
                }
                return listDisplays;
            }
            return null;
        }

        #region 显示自定义提示框   从Form.cs中提取出来
        /// <summary>
        /// 显示自定义提示框。
        /// </summary>
        /// <param name="parent">父亲窗体</param>
        /// <param name="sMsg">信息</param>
        /// <param name="sTitle">标题</param>
        /// <param name="Button">按钮信息</param>
        /// <returns></returns>
        private delegate DialogResult ShowCustomMessageDele(Form parent, string sMsg, string sTitle, MessageBoxButtons Button, MessageBoxIconType messageType);
        /// <summary>
        /// Shows the custom message box on the UI thread. When called from another thread it calls
        /// itself again through Invoke with the same arguments, which blocks until the dialog
        /// closes and returns the dialog's result.
        /// </summary>
        private DialogResult ShowCustomMessage(Form parent, string sMsg, string sTitle, MessageBoxButtons Button, MessageBoxIconType messageType)
        {
            if (!InvokeRequired)
            {
                return CustomMessageBox.ShowCustomMessageBox(parent, sMsg, sTitle, Button, messageType);
            }
            ShowCustomMessageDele showCustom = ShowCustomMessage;
            return (DialogResult)Invoke(showCustom, parent, sMsg, sTitle, Button, messageType);
        }
        /// <summary>
        /// dvi screen 文件转到结构体
        /// </summary>
        /// <param name="byteInfo"></param>
        /// <param name="dviInfo"></param>
        /// <param name="screenInfo"></param>
        public static bool ArrayToDviScreenInfo(byte[] byteInfo, ref GraphicsDVIPortInfo dviInfo, out ushort dviVersion, ref List<ILEDDisplayInfo> screenInfo, out ushort screenVersion)
        {
            // Lets callers parse a file that may contain a modulation block while ignoring that
            // block and its version.
            List<SenderModulationInfo> modulationInfo = new List<SenderModulationInfo>();
            ushort modulationInfoVersion = 0;
            // The local list and version exist only to fill the ref and out parameters of the
            // longer overload and are discarded afterwards.
            return ArrayToDviScreenInfo(byteInfo, ref dviInfo, out dviVersion, ref screenInfo, out screenVersion, ref modulationInfo, out modulationInfoVersion);
        }
        /// <summary>
        /// dvi screen 文件转到结构体
        /// </summary>
        /// <param name="byteInfo"></param>
        /// <param name="dviInfo"></param>
        /// <param name="screenInfo"></param>
        public static bool ArrayToDviScreenInfo(byte[] byteInfo,ref GraphicsDVIPortInfo dviInfo,out ushort dviVersion,ref List<ILEDDisplayInfo> screenInfo,out ushort screenVersion, ref List<SenderModulationInfo> modulationInfo,out ushort modulationInfoVersion)
        {
            #region 局部变量初始化
            // Every out value starts at zero, so each early return leaves defined versions for the
            // caller.
            dviVersion = 0;
            screenVersion = 0;
            modulationInfoVersion = 0;
            int modulationInfoStarPoint = 0;
            ushort adjustParamsVer = 0;
            #endregion

            #region 公共部分代码
                #region 反序列化FileHeaderInfo
                // An array shorter than the fixed header cannot hold the section lengths read
                // below, so it fails before any index is taken.
                if (byteInfo.Length < FileHeaderInfoLen)
                {
                    return false;
                }
                // The first four header bytes are compared as ASCII text against FileFlag.
                var fileFlag = new byte[4];
                Array.Copy(byteInfo, 0, fileFlag, 0, fileFlag.Length);
                var fileFlagStr = Encoding.ASCII.GetString(fileFlag);
                if (fileFlagStr != FileFlag)
                {
                    return false;
                }
                var byteFileHeaderInfo = new byte[FileHeaderInfoLen];
                Array.Copy(byteInfo, 0, byteFileHeaderInfo, 0, byteFileHeaderInfo.Length);
                // Header fields are little-endian: bytes 6 to 9 hold the DVI block length, 10 to
                // 13 the screen block length and 14 and 15 the adjustment block length. For
                // example, bytes 6 to 9 of 0x20 0x01 0x00 0x00 give 0x0120, a 288-byte DVI block.
                int dviDataLen = byteFileHeaderInfo[9] << 24 | byteFileHeaderInfo[8] << 16 |
                                 byteFileHeaderInfo[7] << 8 | byteFileHeaderInfo[6];
                // Each length is checked against the array size before the next section is read,
                // so a truncated file returns false here rather than failing inside Array.Copy.
                if (byteInfo.Length < FileHeaderInfoLen + dviDataLen)
                {
                    return false;
                }
                int screenDataLen = byteFileHeaderInfo[13] << 24 | byteFileHeaderInfo[12] << 16 |
                                    byteFileHeaderInfo[11] << 8 | byteFileHeaderInfo[10];
                if (byteInfo.Length < FileHeaderInfoLen + dviDataLen + screenDataLen)
                {
                    return false;
                }
                // The stored value covers header bytes 6 onward plus the DVI and screen blocks. It
                // does not cover the adjustment or modulation blocks, which carry their own
                // handling. With a 288-byte DVI block and a 400-byte screen block it sums 54 + 288
                // + 400 - 6 = 736 bytes.
                ushort crcFile = CaculateCRC(byteInfo, 6, FileHeaderInfoLen + dviDataLen + screenDataLen - 6);
                // The file's check value is stored low byte first in header bytes 4 and 5.
                ushort storedCrc = (ushort)((byteInfo[5] << 8) + byteInfo[4]);
                if (crcFile != storedCrc)
                {
                    return false;
                }
                #endregion
                #region dvi部分公共数据
                // The DVI block starts right after the 54-byte header and is copied into its own
                // array, so ArrayToDviInfo reads its fields from offset zero.
                var byteDviInfo = new byte[dviDataLen];
                Array.Copy(byteInfo, FileHeaderInfoLen, byteDviInfo, 0, dviDataLen);
                // A DVI block failure ends the whole load, and the screen block is never read.
                bool isReadSuccess = ArrayToDviInfo(byteDviInfo, ref dviInfo, out dviVersion);
                if (!isReadSuccess)
                {
                    return false;
                }
                #endregion
                #region screen部分公共数据
                // The screen block follows the DVI block directly and is also copied out, so its
                // parser sees offsets relative to the block.
                var byteScreenInfo = new byte[screenDataLen];
                Array.Copy(byteInfo, FileHeaderInfoLen + dviDataLen, byteScreenInfo, 0, byteScreenInfo.Length);
                // Screen records are parsed into the caller's list. The adjustment step below then
                // updates those same objects in place.
                isReadSuccess = ArrayToScreenInfo(byteScreenInfo, ref screenInfo, out screenVersion);
                if (!isReadSuccess)
                {
                    return false;
                }
                #endregion
                #region 校正部分数据
                // The adjustment length is a 16-bit little-endian field, so that block holds at
                // most 65535 bytes.
                int adjustParamsLen = (byteFileHeaderInfo[15] << 8) + byteFileHeaderInfo[14];
                if (byteInfo.Length < FileHeaderInfoLen + dviDataLen + screenDataLen + adjustParamsLen)
                {
                    return false;
                }
                // A zero length skips the block, and each screen keeps the adjustment values it
                // was built with. The result of ArrayToScreenAdjustParams is ignored, so a block
                // it rejects does not fail the load.
                if (adjustParamsLen != 0)
                {
                    var byteAdjustInfo = new byte[adjustParamsLen];
                    Array.Copy(byteInfo, FileHeaderInfoLen + dviDataLen + screenDataLen, byteAdjustInfo, 0, adjustParamsLen);
                    ArrayToScreenAdjustParams(byteAdjustInfo, ref screenInfo, out adjustParamsVer);
                }
                #endregion

            #endregion
            #region 复合方式数据
                // The modulation block is optional. When present, it runs from the end of the
                // adjustment block to the end of the file.
                modulationInfoStarPoint = screenDataLen + FileHeaderInfoLen + dviDataLen + adjustParamsLen;
                // Parsing is tried only when at least 12 bytes remain. Its result is ignored, so a
                // block that fails its flag or check test leaves modulationInfo unchanged and the
                // load still reports success.
                if (modulationInfoStarPoint + 11 < byteInfo.Length)
                {
                    byte[] byteModulationInfo = new byte[byteInfo.Length - modulationInfoStarPoint];
                    Array.Copy(byteInfo, modulationInfoStarPoint, byteModulationInfo, 0, byteInfo.Length - modulationInfoStarPoint);
                    ArrayToSenderModulationInfo(byteModulationInfo, ref modulationInfo, out modulationInfoVersion);
                }
            #endregion
            return true;
        }
        /// <summary>
        /// 转换校正参数信息到数组
        /// </summary>
        /// <param name="byteAdjustInfo"></param>
        /// <param name="screenInfo"></param>
        public static bool ArrayToScreenAdjustParams(byte[] byteAdjustInfo,ref List<ILEDDisplayInfo> screenInfo,out ushort version)
        {
            // Layout: a 133-byte head with the version in bytes 0 and 1 (low byte first) and the
            // screen count in byte 132, followed by one 40-byte record per screen in list order.
            version = 0;
            if (byteAdjustInfo == null || byteAdjustInfo.Length < 133)
            {
                return false;
            }
            version = (ushort)((byteAdjustInfo[1] << 8) + byteAdjustInfo[0]);
            var screenNum = (int)byteAdjustInfo[132];
            // The length must match exactly. Two screens need 133 + 2 * 40 = 213 bytes, and one
            // extra trailing byte makes the call fail.
            if (byteAdjustInfo.Length != 133 + screenNum * 40)
            {
                return false;
            }
            //判断数据长度是否与屏体数目相符
            if (screenInfo.Count != screenNum)
            {
                return false;
            }
            // Offsets within each 40-byte record: 0 X zoom type, 1 X scale, 2 Y zoom type, 3 Y
            // scale, 4 virtual map, 5 to 24 the name as 20 bytes of UTF-16 little-endian (ten
            // characters with trailing NULs trimmed), 25 the 3D value. Bytes 26 to 39 are not
            // read.
            var startPoint = 133;
            if (version <= 1001)
            {
                for (int i = 0; i < screenNum; i++)
                {
                    // Values are written into the existing display objects by list index. The
                    // records must therefore be in the same order as the screens parsed from the
                    // screen block.
                    screenInfo[i].ScrAdjustParams.ScreenXZoomType = GetZoomType(byteAdjustInfo[startPoint]);
                    screenInfo[i].ScrAdjustParams.ScreenXScale = byteAdjustInfo[startPoint + 1];
                    screenInfo[i].ScrAdjustParams.ScreenYZoomType = GetZoomType(byteAdjustInfo[startPoint + 2]);
                    screenInfo[i].ScrAdjustParams.ScreenYScale = byteAdjustInfo[startPoint + 3];
                    screenInfo[i].ScrAdjustParams.VirtualMap = byteAdjustInfo[startPoint + 4];
                    screenInfo[i].ScrAdjustParams.ScreenName = Encoding.Unicode.GetString(byteAdjustInfo, startPoint + 5, 20).TrimEnd('\0');
                    screenInfo[i].ScrAdjustParams.ThreeD = byteAdjustInfo[startPoint + 25];
                    startPoint += 40;
                }
            }
            else
            {
                for (int i = 0; i < screenNum; i++)
                {
                    screenInfo[i].ScrAdjustParams.ScreenXZoomType = GetZoomType(byteAdjustInfo[startPoint]);
                    screenInfo[i].ScrAdjustParams.ScreenXScale = byteAdjustInfo[startPoint + 1];
                    screenInfo[i].ScrAdjustParams.ScreenYZoomType = GetZoomType(byteAdjustInfo[startPoint + 2]);
                    screenInfo[i].ScrAdjustParams.ScreenYScale = byteAdjustInfo[startPoint + 3];
                    screenInfo[i].ScrAdjustParams.VirtualMap = byteAdjustInfo[startPoint + 4];
                    screenInfo[i].ScrAdjustParams.ScreenName = Encoding.Unicode.GetString(byteAdjustInfo, startPoint + 5, 20).TrimEnd('\0');
                    screenInfo[i].ScrAdjustParams.ThreeD = byteAdjustInfo[startPoint + 25];
                    startPoint += 40;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns a raw byte into a zoom type and falls back to Dot for any value the enum does not
        /// define, so a corrupt byte never throws here.
        /// </summary>
        private static ZoomType GetZoomType(int data)
        {
            var result = ZoomType.Dot;
            // Enum.IsDefined with an int checks the numeric value. Parsing its decimal text then
            // gives that same member.
            if (Enum.IsDefined(typeof(ZoomType), data))
            {
                result = (ZoomType)Enum.Parse(typeof(ZoomType), data.ToString());
            }
            return result;
        }
        /// <summary>
        /// 转换发送卡接口模式信息到数组
        /// </summary>
        /// <param name="byteModulationInfo"></param>
        /// <param name="modulationInfo"></param>
        /// <param name="modulationInfoVersion"></param>
        /// <returns></returns>
        public static bool ArrayToSenderModulationInfo(byte[] byteModulationInfo, ref List<SenderModulationInfo> modulationInfo, out ushort modulationInfoVersion)
        {
            // Block layout: bytes 0 to 3 hold the flag, 4 and 5 the version, 6 and 7 the check
            // value, 8 and 9 a data length that is not read here, byte 10 the sender count, and
            // sender data starts at offset 256.
            modulationInfoVersion = 0;

            if (byteModulationInfo == null || byteModulationInfo.Length < 11)
            {
                return false;
            }
            var fileFlag = new byte[4];
            Array.Copy(byteModulationInfo, 0, fileFlag, 0, fileFlag.Length);
            var fileFlagStr = Encoding.ASCII.GetString(fileFlag);
            if (fileFlagStr != SenderModulationFlag)
            {
                return false;
            }
            // The version is read low byte first and returned even when a later check fails.
            modulationInfoVersion = (ushort)((byteModulationInfo[5] << 8) + byteModulationInfo[4]);
            // The check value is the 16-bit byte sum from offset 8 to the end. It therefore covers
            // the data length field, the sender count and all sender data, but not the flag or
            // version.
            ushort crc16 = CaculateCRC(byteModulationInfo, 8, byteModulationInfo.Length - 8);
            ushort storedCrc = (ushort)(byteModulationInfo[7] << 8 | byteModulationInfo[6]);
            if (crc16 != storedCrc)
            {
                OutPutDebugInfo("校验码错误");
                return false;
            }
            // Each sender begins with a port-count byte followed by one mode byte per port, and
            // every field takes its own 128-byte step. A first sender with two ports uses offsets
            // 256, 384 and 512, so the next sender starts at 640.
            int senderPort = 256;

            // The caller's list is cleared only after the flag and check value pass, so a rejected
            // block leaves it untouched.
            modulationInfo.Clear();


            SenderModulationInfo senderModulationTemp = null;
            // The sender count comes from byte 10. Each entry's SenderIndex is its position in the
            // loop, because the block stores no sender numbers.
            for (int i = 0; i < byteModulationInfo[10]; i++)
            {
                senderModulationTemp = new SenderModulationInfo();
                senderModulationTemp.SenderIndex = (byte)i;
                senderModulationTemp.ModulationModeTypeInfoList = new List<ModulationModeType>();
                //port position
                senderModulationTemp.PortIndex = byteModulationInfo[senderPort];
                senderPort += 128;
                for (int p = 0; p < senderModulationTemp.PortIndex;p++)
                {
                    byte modulationMode = byteModulationInfo[senderPort];
                    // Mode byte 0 maps to EightBit, 1 to SixteenBit, 2 to Transparent and any
                    // other value to Invalid. Either of the two wider modes marks the sender as
                    // using a distributor.
                    if (modulationMode == 0)
                    {
                        senderModulationTemp.ModulationModeTypeInfoList.Add(ModulationModeType.EightBit);
                    }
                    else if (modulationMode == 1)
                    {
                        senderModulationTemp.ModulationModeTypeInfoList.Add(ModulationModeType.SixteenBit);
                        if (!senderModulationTemp.IsUseDistributor)
	                    {
		                    senderModulationTemp.IsUseDistributor = true;
	                    }
                    }
                    else if (modulationMode == 2)
                    {
                        senderModulationTemp.ModulationModeTypeInfoList.Add(ModulationModeType.Transparent);
                        if (!senderModulationTemp.IsUseDistributor)
                        {
                            senderModulationTemp.IsUseDistributor = true;
                        }
                    }
                    else
                    {
                        senderModulationTemp.ModulationModeTypeInfoList.Add(ModulationModeType.Invalid);
                    }
                    senderPort += 128;
                }
                if (senderModulationTemp.PortIndex > senderModulationTemp.ModulationModeTypeInfoList.Count)
                {
                    senderModulationTemp.IsUseDistributor = false;
                    senderModulationTemp.ModulationModeTypeInfoList.Clear();
                }
                modulationInfo.Add(senderModulationTemp);
            }
            return true;
        }

        // CRC
        private static ushort CaculateCRC(byte[] array, int offset, int count)
        {
            // The value is a plain sum of the bytes in the range, truncated to 16 bits. Bytes
            // 0x80, 0x90 and 0x10 give 0x0120. A range that runs past the end of the array returns
            // 0 instead of throwing.
            ushort crc16 = 0;
            if (offset + count > array.Length)
            {
                return crc16;
            }
            for (int away = 0; away < count; away++)
            {
                // The ushort cast keeps only the low 16 bits, so a running total of 0xFFFF plus 2
                // becomes 0x0001.
                crc16 = (ushort)(crc16 + array[offset + away]);
            }
            return crc16;
        }
        /// <summary>
        /// 转换dvi配置信息结构到数组
        /// </summary>
        /// <param name="byteDviInfo"></param>
        /// <param name="dviInfo"></param>
        public static bool ArrayToDviInfo(byte[] byteDviInfo,ref GraphicsDVIPortInfo dviInfo,out ushort version)
        {
            // Layout: bytes 0 and 1 hold the version, 2 and 3 the check value, 4 the DVI column
            // count, 5 the row count, 6 and 7 the width, 8 and 9 the height, with all two-byte
            // fields low byte first.
            version = 0;
            // Whatever the caller passed is dropped. A block under 4 bytes returns with dviInfo
            // null, and a failed check returns with a new empty object.
            dviInfo = null;
            if (byteDviInfo.Length < 4)
            {
                return false;
            }
            if (dviInfo == null)
            {
                dviInfo = new GraphicsDVIPortInfo();
            }

            // The check value covers bytes 4 to the end, which means the layout fields and
            // anything after them, but not the version or the check value itself.
            ushort crcFile = CaculateCRC(byteDviInfo, 4, byteDviInfo.Length - 4);
            ushort storedCrc = (ushort)((byteDviInfo[3] << 8) + byteDviInfo[2]);
            if (crcFile != storedCrc)
            {
                OutPutDebugInfo("校验码错误");
                return false;
            }
            // A fresh object is created again, so only the four fields below are filled from the
            // block.
            dviInfo = new GraphicsDVIPortInfo();
            dviInfo.DviPortCols = byteDviInfo[4];
            dviInfo.DviPortRows = byteDviInfo[5];
            dviInfo.GraphicsWidth = (ushort)((byteDviInfo[7] << 8) + byteDviInfo[6]);
            dviInfo.GraphicsHeight = (ushort)((byteDviInfo[9] << 8) + byteDviInfo[8]);
            version = (ushort)((byteDviInfo[1] << 8) + byteDviInfo[0]);
            return true;
        }
        /// <summary>
        /// 转换屏幕信息结构到数组
        /// </summary>
        /// <param name="byteScreenInfo"></param>
        /// <param name="screenInfo"></param>
        public static bool ArrayToScreenInfo(byte[] byteScreenInfo,ref List<ILEDDisplayInfo> screenInfo,out ushort version)
        {
            // Field offsets come from ScreenInfoRelativeAddress. The header holds a version and a
            // screen count, then from SCREEN_HEADERINFO_SCREENLENINFOADDR one 4-byte little-endian
            // length per screen, followed by the screen records back to back.
            version = 0;
            // The whole parse runs inside one try block. Any read past the end of a short or
            // inconsistent array becomes a false return instead of an exception reaching the
            // caller.
            try
            {
                //校验
                ushort crc16 = CaculateCRC(byteScreenInfo, ScreenInfoRelativeAddress.SCREEN_HEADERINFO_RESERVED, byteScreenInfo.Length - ScreenInfoRelativeAddress.SCREEN_HEADERINFO_RESERVED);
                // The check value is stored low byte first at SCREEN_HEADERINFO_CRC and covers
                // everything from SCREEN_HEADERINFO_RESERVED to the end of the block.
                ushort storedCrc = (ushort)(byteScreenInfo[ScreenInfoRelativeAddress.SCREEN_HEADERINFO_CRC] + (byteScreenInfo[ScreenInfoRelativeAddress.SCREEN_HEADERINFO_CRC + 1] << 8));
                if (crc16 != storedCrc)
                {
                    OutPutDebugInfo("校验码错误");
                    return false;
                }
                // A null list from the caller is replaced with a new one, and the ref parameter
                // hands that list back.
                if (screenInfo == null)
                {
                    screenInfo = new List<ILEDDisplayInfo>();
                }
                //信息头长度
                if (byteScreenInfo == null || byteScreenInfo.Length < ScreenInfoRelativeAddress.SCREEN_HEADERINFO_SCREENLENINFOADDR)
                {
                    OutPutDebugInfo("信息头不正确");
                    return false;
                }
                // Unlike the other fields in this file format, the version is read with its first
                // byte as the high byte.
                version = (ushort)((byteScreenInfo[ScreenInfoRelativeAddress.SCREEN_HEADERINFO_VERSION] << 8) + (byteScreenInfo[ScreenInfoRelativeAddress.SCREEN_HEADERINFO_VERSION + 1]));
                byte screenCount = byteScreenInfo[ScreenInfoRelativeAddress.SCREEN_HEADERINFO_SCREENCOUNT];
                //屏体数据长度
                int screenListLen = 0;
                // Adds up all per-screen lengths first, so the total size can be checked before
                // any record is parsed.
                for (byte i = 0; i < screenCount; i++)
                {
                    int startPoint = ScreenInfoRelativeAddress.SCREEN_HEADERINFO_SCREENLENINFOADDR + i * 4;
                    screenListLen += byteScreenInfo[startPoint] + (byteScreenInfo[startPoint + 1] << 8) + (byteScreenInfo[startPoint + 2] << 16) + (byteScreenInfo[startPoint + 3] << 24);
                }
                // The expected size is the header plus 4 table bytes per screen plus all records.
                // With the table at offset H and two screens of 100 and 150 bytes, the block must
                // be exactly H + 8 + 250 bytes long.
                if (screenListLen + screenCount * 4 + ScreenInfoRelativeAddress.SCREEN_HEADERINFO_SCREENLENINFOADDR != byteScreenInfo.Length)
                {
                    OutPutDebugInfo("屏体信息数组的长度不正确");
                    return false;
                }
                // The first screen record starts right after the length table.
                int startPointLed = screenCount * 4 + ScreenInfoRelativeAddress.SCREEN_HEADERINFO_SCREENLENINFOADDR;
                if (byteScreenInfo.Length < startPointLed)
                {
                    OutPutDebugInfo("信息长度不正确");
                    return false;
                }
                // Existing entries are removed only after the size checks pass. From this point
                // on, a failure leaves the list partly filled with the screens read so far.
                screenInfo.Clear();
                for (byte j = 0; j < screenCount; j++)
                {
                    int lengthStart = ScreenInfoRelativeAddress.SCREEN_HEADERINFO_SCREENLENINFOADDR + 4 * j;
                    int length = byteScreenInfo[lengthStart] + (byteScreenInfo[lengthStart + 1] << 8) + (byteScreenInfo[lengthStart + 2] << 16) + (byteScreenInfo[lengthStart + 3] << 24);
                    // A type byte that LEDDisplyType does not define ends the parse with false.
                    if (!Enum.IsDefined(typeof(LEDDisplyType), (int)(byteScreenInfo[startPointLed])))
                    {
                        return false;
                    }
                    var displayType = (LEDDisplyType)Enum.Parse(typeof(LEDDisplyType), (byteScreenInfo[startPointLed]).ToString());
                    if (displayType == LEDDisplyType.Simple)
                    {
                        var virtualMode = (VirtualModeType)Enum.Parse(typeof(VirtualModeType), (byteScreenInfo[startPointLed + 1]).ToString());
                        var x = (ushort)((byteScreenInfo[startPointLed + 2]) + (byteScreenInfo[startPointLed + 3] << 8));
                        var y = (ushort)((byteScreenInfo[startPointLed + 4]) + (byteScreenInfo[startPointLed + 5] << 8));

                        var senderIndex = byteScreenInfo[startPointLed + 6];
                        var portCols = byteScreenInfo[startPointLed + 7];
                        var portRows = byteScreenInfo[startPointLed + 8];
                        var scanBdCols = (ushort)((byteScreenInfo[startPointLed + 9]) + (byteScreenInfo[startPointLed + 10] << 8));
                        var scanBdRows = (ushort)((byteScreenInfo[startPointLed + 11]) + (byteScreenInfo[startPointLed + 12] << 8));
                        var pixelCols = (ushort)((byteScreenInfo[startPointLed + 13]) + (byteScreenInfo[startPointLed + 14] << 8));
                        var pixelRows = (ushort)((byteScreenInfo[startPointLed + 15]) + (byteScreenInfo[startPointLed + 16] << 8));
                        List<SimpleLEDDisplayInfo.PortScanBoardInfo> scanboardinfoList = new List<SimpleLEDDisplayInfo.PortScanBoardInfo>();
                        // Simple record: type, virtual mode, X, Y, sender, port columns, port rows,
                        // then four 16-bit counts: scan-board columns and rows, and the pixel
                        // columns and rows of a scan board. Port rows x port columns entries of 10
                        // bytes follow, rows outer. Each entry holds connect type, port, begin
                        // column, begin row, end column and end row.
                        var scanBoardPointStart = startPointLed + 17;
                        // For 2 port rows and 3 port columns this reads six entries, 60 bytes
                        // starting 17 bytes into the record. The order is row 0 columns 0 to 2,
                        // then row 1 columns 0 to 2.
                        for (int firstDirectionIndex = 0; firstDirectionIndex < portRows; firstDirectionIndex++)
                        {
                            for (int secondDirectionIndex = 0; secondDirectionIndex < portCols; secondDirectionIndex++)
                            {
                                var scanBoardinfo = new SimpleLEDDisplayInfo.PortScanBoardInfo();
                                scanBoardinfo.ConnectType = (ScanBoardConnectType)byteScreenInfo[scanBoardPointStart];
                                scanBoardinfo.PortIndex = byteScreenInfo[scanBoardPointStart + 1];
                                scanBoardinfo.ScanBdBegColNo =
                                    (ushort)
                                        ((byteScreenInfo[scanBoardPointStart + 2]) +
                                         (byteScreenInfo[scanBoardPointStart + 3] << 8));
                                scanBoardinfo.ScanBdBegRowNo =
                                    (ushort)
                                        ((byteScreenInfo[scanBoardPointStart + 4]) +
                                         (byteScreenInfo[scanBoardPointStart + 5] << 8));
                                scanBoardinfo.ScanBdEndColNo =
                                    (ushort)
                                        ((byteScreenInfo[scanBoardPointStart + 6]) +
                                         (byteScreenInfo[scanBoardPointStart + 7] << 8));
                                scanBoardinfo.ScanBdEndRowNo =
                                    (ushort)
                                        ((byteScreenInfo[scanBoardPointStart + 8]) +
                                         (byteScreenInfo[scanBoardPointStart + 9] << 8));
                                scanBoardPointStart += 10;
                                scanboardinfoList.Add(scanBoardinfo);
                            }
                        }
                        // The constructor takes the pixel size first, then the scan-board counts,
                        // port counts, sender, position, virtual mode and the entries.
                        // LoadDviScreenInfo later swaps this object for its Standard form.
                        var displayInfo = new SimpleLEDDisplayInfo(pixelCols, pixelRows, scanBdCols, scanBdRows, portCols, portRows, senderIndex, x, y, virtualMode, scanboardinfoList);
                        screenInfo.Add(displayInfo);
                    }
                    else if (displayType == LEDDisplyType.Standard)
                    {
                        // Standard record: type, virtual mode, X and Y, then two 16-bit counts
                        // that size the grid, then 16 bytes per cell.
                        var displayInfo = new StandardLEDDisplayInfo();
                        displayInfo.VirtualMode = (VirtualModeType)(byteScreenInfo[startPointLed + 1]);
                        displayInfo.X = (ushort)((byteScreenInfo[startPointLed + 2]) +
                                                 (byteScreenInfo[startPointLed + 3] << 8));
                        displayInfo.Y = (ushort)((byteScreenInfo[startPointLed + 4]) +
                                                 (byteScreenInfo[startPointLed + 5] << 8));
                        var senderCountInScreen = (ushort)((byteScreenInfo[startPointLed + 6]) +
                                                           (byteScreenInfo[startPointLed + 7] << 8));
                        var scanboardCountInSender =
                            (ushort)((byteScreenInfo[startPointLed + 8]) + (byteScreenInfo[startPointLed + 9] << 8));
                        // The grid must be sized before the indexer below is used, because each
                        // cell is fetched from the display rather than created here.
                        displayInfo.SetScreenSbColsAndRows(senderCountInScreen, scanboardCountInSender);
                        var parsePoint = startPointLed + 10;
                        // The first count drives the outer loop. For counts 2 and 3 the six cells
                        // are read as (0,0), (0,1), (0,2), (1,0), (1,1), (1,2), using 96 bytes.
                        // Each cell holds sender, port, connect index, X, Y, X and Y inside the
                        // port, width and height.
                        for (int i = 0; i < senderCountInScreen; i++)
                        {
                            for (int m = 0; m < scanboardCountInSender; m++)
                            {
                                var eachData = displayInfo[i, m];
                                eachData.SenderIndex = byteScreenInfo[parsePoint];
                                eachData.PortIndex = byteScreenInfo[parsePoint + 1];
                                eachData.ConnectIndex = (ushort)((byteScreenInfo[parsePoint + 2]) +
                                                                 (byteScreenInfo[parsePoint + 3] << 8));
                                eachData.X = (ushort)((byteScreenInfo[parsePoint + 4]) +
                                                      (byteScreenInfo[parsePoint + 5] << 8));
                                eachData.Y = (ushort)((byteScreenInfo[parsePoint + 6]) +
                                                      (byteScreenInfo[parsePoint + 7] << 8));
                                eachData.XInPort = (ushort)((byteScreenInfo[parsePoint + 8]) +
                                                            (byteScreenInfo[parsePoint + 9] << 8));
                                eachData.YInPort = (ushort)((byteScreenInfo[parsePoint + 10]) +
                                                            (byteScreenInfo[parsePoint + 11] << 8));
                                eachData.Width = (ushort)((byteScreenInfo[parsePoint + 12]) +
                                                          (byteScreenInfo[parsePoint + 13] << 8));
                                eachData.Height = (ushort)((byteScreenInfo[parsePoint + 14]) +
                                                           (byteScreenInfo[parsePoint + 15] << 8));
                                // Row and column indexes are the cell's place in the grid.
                                eachData.RowIndexInScreen = m;
                                eachData.ColIndexInScreen = i;
                                parsePoint += 16;
                            }
                        }
                        screenInfo.Add(displayInfo);
                    }
                    else
                    {
                        // Every type other than Simple and Standard is read as a Complex record:
                        // type, virtual mode, a 4-byte scan-board count, then 16 bytes per scan
                        // board in the same field order as a Standard cell.
                        var displayInfo = new ComplexLEDDisplayInfo();
                        displayInfo.VirtualMode = (VirtualModeType)(byteScreenInfo[startPointLed + 1]);
                        int scanboardnum = (byteScreenInfo[startPointLed + 2]) + (byteScreenInfo[startPointLed + 3] << 8) + (byteScreenInfo[startPointLed + 4] << 16) + (byteScreenInfo[startPointLed + 5] << 24);
                        // The region list is emptied before filling, so only the scan boards read
                        // from the file remain in it.
                        displayInfo.ScanBoardRegionInfoList.Clear();
                        var parsePoint = startPointLed + 6;
                        for (int k = 0; k < scanboardnum; k++)
                        {
                            var eachscanboardinfo = new ScanBoardRegionInfo();
                            eachscanboardinfo.SenderIndex = byteScreenInfo[parsePoint];
                            eachscanboardinfo.PortIndex = byteScreenInfo[parsePoint + 1];
                            eachscanboardinfo.ConnectIndex = (ushort)((byteScreenInfo[parsePoint + 2]) + (byteScreenInfo[parsePoint + 3] << 8));
                            eachscanboardinfo.X = (ushort)((byteScreenInfo[parsePoint + 4]) +
                                                  (byteScreenInfo[parsePoint + 5] << 8));
                            eachscanboardinfo.Y = (ushort)((byteScreenInfo[parsePoint + 6]) +
                                                  (byteScreenInfo[parsePoint + 7] << 8));
                            eachscanboardinfo.XInPort = (ushort)((byteScreenInfo[parsePoint + 8]) +
                                                        (byteScreenInfo[parsePoint + 9] << 8));
                            eachscanboardinfo.YInPort = (ushort)((byteScreenInfo[parsePoint + 10]) +
                                                        (byteScreenInfo[parsePoint + 11] << 8));
                            eachscanboardinfo.Width = (ushort)((byteScreenInfo[parsePoint + 12]) +
                                                      (byteScreenInfo[parsePoint + 13] << 8));
                            eachscanboardinfo.Height = (ushort)((byteScreenInfo[parsePoint + 14]) +
                                                       (byteScreenInfo[parsePoint + 15] << 8));
                            parsePoint += 16;
                            displayInfo.ScanBoardRegionInfoList.Add(eachscanboardinfo);
                        }
                        screenInfo.Add(displayInfo);
                    }
                    // The next record is located by the declared length from the table, not by the
                    // bytes just consumed. Any bytes at the end of a record beyond the fields read
                    // are skipped.
                    startPointLed = startPointLed + length;
                }
            }
            catch (Exception ex)
            {
                OutPutDebugInfo(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Has an empty body, so every message passed to it is discarded.
        /// </summary>
        public static void OutPutDebugInfo(string msg)
        {
        }
        #endregion

        #region 下发DVI，屏体信息，保存到网卡参数
        /// <summary>
        /// 发送数据包
        /// </summary>
        /// <param name="writePack">数据包对象</param>
        /// <param name="delayMillisecond">延时时间</param>
        /// <returns></returns>
        private bool SendRequestWritePack(PackageRequestWrite writePack, int delayMillisecond)
        {
            ScanBdRecordAndSendParams para;
            // Nothing is sent to a device here. The packet is turned into a record and appended to
            // ScanBdRdAndSendParamsList, whose order becomes the record order in the saved .bin
            // file. The delay travels with the record, and a failed conversion adds nothing.
            var isGetRecordParaSuc = GetRecordNoSendParamsFromDataPack(writePack, delayMillisecond, out para);
            if (isGetRecordParaSuc)
            {
                ScanBdRdAndSendParamsList.Add(para);
            }
            return isGetRecordParaSuc;
        }
        /// <summary>
        /// 从数据包中得到记录参数结构体
        /// </summary>
        /// <param name="writePack">数据包对象</param>
        /// <param name="delayMillisecond">延时时间</param>
        /// <param name="para">参数结构体</param>
        /// <returns></returns>
        private bool GetRecordNoSendParamsFromDataPack(PackageRequestWrite writePack, int delayMillisecond, out ScanBdRecordAndSendParams para)
        {
            // Each call creates a new record, so a packet built twice yields two records.
            para = new ScanBdRecordAndSendParams();
            //delay time时间
            para.DelayMillisecond = delayMillisecond;

            //4.设备类型
            if (writePack.DeviceType == (byte)DeviceTypes.ScanBoard)
            {
                // The 32-bit device address is built from two 16-bit halves: HighAddr 0x0001 and
                // LowAddr 0x0002 give 0x00010002. Device types other than ScanBoard and Sender
                // leave both address fields and the type at their defaults.
                para.ScanBdAddr = ((uint)writePack.HighAddr << 16) + writePack.LowAddr;
                para.DeviceType = DeviceTypes.ScanBoard;
            }
            else if (writePack.DeviceType == (byte)DeviceTypes.Sender)
            {
                para.SendBdAddr = ((uint)writePack.HighAddr << 16) + writePack.LowAddr;
                para.DeviceType = DeviceTypes.Sender;
            }
            //8.算法地址
            para.Addr = writePack.DesAddr;
            //9.设备端口地址
            para.PortAddr = writePack.PortAddr;
            //10.扫描板地址
            para.ScanBoardAddr = writePack.ScanBoardAddr;
            //3.参数长度,字节数
            if (writePack is PackageRequestWriteData)
            {
                // Data packets contribute exactly their first DataLength bytes as the record's
                // parameter data.
                var dataPack = writePack as PackageRequestWriteData;
                //5.参数长度
                para.ParamsData = new byte[dataPack.DataLength];
                //剩余包内容
                Array.Copy(dataPack.Data, para.ParamsData, dataPack.DataLength);
                return true;
            }
            if (writePack is PackageRequestWriteFile)
            {
                var filePack = writePack as PackageRequestWriteFile;
                try
                {
                    // Waits through CustomTransform.Delay, then reads the whole file named by the
                    // packet as the parameter data. An open or read failure returns false, so
                    // SendRequestWritePack adds no record.
                    CustomTransform.Delay(50, 1);
                    using (FileStream fs = new FileStream(filePack.FileNameWithPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var fileBytes = new byte[fs.Length];
                        fs.Read(fileBytes, 0, fileBytes.Length);
                        para.ParamsData = fileBytes;
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // Any other packet kind still counts as success and carries only the address fields
            // and the delay.
            return true;
        }
        /// <summary>
        /// 设置网卡任意分配 
        /// </summary>
        /// <param name="senderModulationInfoList"></param>
        private bool SetSenderDistributePortSeting(List<SenderModulationInfo> senderModulationInfoList)
        {
            //1.判断是否使用信号分配器
            bool bUsingDistributor = false;
            //2.设置网卡任意分配端口带载扫描板数目
            if (senderModulationInfoList != null)
            {
                // Each sender gets a 2-byte port mode value with two bits per port. Ports 0 to 3
                // fill the first byte from the low bits up and ports 4 to 7 fill the second.
                // Transparent is 1, SixteenBit is 2 and any other mode is 0. For modes SixteenBit,
                // EightBit, Transparent the first byte is 2 or 0 << 2 or 1 << 4, which is 0x12.
                PackageRequestWriteData packageRequestWriteData;
                if (senderModulationInfoList.Count > 0)
                {
                    for (int i = 0; i < senderModulationInfoList.Count; i++)
                    {
                        byte[] sendData = new byte[2];
                        // The return value becomes true once any sender has IsUseDistributor set
                        // and stays true for the rest of the loop.
                        if (!bUsingDistributor)
                        {
                            bUsingDistributor = senderModulationInfoList[i].IsUseDistributor;
                        }
                        SenderModulationInfo senderModulation = senderModulationInfoList[i];
                        for (int j = 0; j < senderModulation.ModulationModeTypeInfoList.Count; j++)
                        {
                            byte portMode = 0;
                            if (j < 4)
                            {
                                if (senderModulation.ModulationModeTypeInfoList[j] == ModulationModeType.Transparent)
                                {
                                    portMode = 1;
                                }
                                else if (senderModulation.ModulationModeTypeInfoList[j] == ModulationModeType.SixteenBit)
                                {
                                    portMode = 2;
                                }
                                sendData[0] |= (byte)(portMode << (2 * j));
                            }
                            else
                            {
                                if (senderModulation.ModulationModeTypeInfoList[j] == ModulationModeType.Transparent)
                                {
                                    portMode = 1;
                                }
                                else if (senderModulation.ModulationModeTypeInfoList[j] == ModulationModeType.SixteenBit)
                                {
                                    portMode = 2;
                                }
                                sendData[1] |= (byte)(portMode << (2 * (j - 4)));
                            }
                        }
                        // One distribute-setting record is added per sender, addressed by that
                        // sender's index.
                        packageRequestWriteData = TGProtocolParser.SetSender_DistributePortSeting(_selectedPortName, senderModulation.SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetSender_DistributePortSeting", false, sendData, null, null);
                        SendRequestWritePack(packageRequestWriteData, 0);                    
                    }
                }
                else
                {
                    // An empty list still records one all-zero setting addressed to sender index
                    // 0xff. A null list records nothing and the method returns false.
                    byte[] sendData = new byte[2];
                    packageRequestWriteData = TGProtocolParser.SetSender_DistributePortSeting(_selectedPortName, 0xff, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetSender_DistributePortSeting", false, sendData, null, null);
                    SendRequestWritePack(packageRequestWriteData, 0);
                }
            }
            return bUsingDistributor;
        }
        /// <summary>
        /// 获取发送卡组态方式帧的屏信息标识
        /// </summary>
        /// <param name="screenInfoList">屏信息列表</param>
        /// <param name="threeD">3D标示true or false 以sender为大组</param>
        private void GetSenderCardThreeD(List<ILEDDisplayInfo> screenInfoList, ref Dictionary<byte, bool> threeD)
        {
            // Collects every sender used by any screen. The value is true when at least one
            // Complex screen uses that sender. A later non-Complex screen on the same sender never
            // resets it to false, because only true is ever assigned after the first insert.
            threeD.Clear();
            List<ScreenSenderAddrInfo> screenSenderAddrInfoList = null;
            foreach (ILEDDisplayInfo screenInfo in screenInfoList)
            { 
                screenInfo.GetScreenSenderAddrInfo(out screenSenderAddrInfoList);
                if (null != screenSenderAddrInfoList)
                {
                    foreach (ScreenSenderAddrInfo screenSenderInfo in screenSenderAddrInfoList)
                    {
                        if (!threeD.ContainsKey(screenSenderInfo.SenderIndex))
                        {
                            threeD.Add(screenSenderInfo.SenderIndex, false);
                        }

                        if (screenInfo is ComplexLEDDisplayInfo)
                        {
                            threeD[screenSenderInfo.SenderIndex] = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 设置异形屏标识
        /// </summary>
        /// <param name="senderIndex">发送卡序号</param>
        /// <param name="IsComplexCfgScreenFlag">当前发送卡是否为异形屏</param>
        private void SetComplexCfgScreenFlag(byte senderIndex,bool IsComplexCfgScreenFlag)
        { 
            // Adds a single record for one sender. Both handlers call it once per dictionary entry
            // from GetSenderCardThreeD.
            PackageRequestWriteData packageRequestWriteData = TGProtocolParser.SetSender_ComplexCfgScreenFlagSpace(_selectedPortName, senderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetSender_ComplexCfgScreenFlagSpace", false, IsComplexCfgScreenFlag, null, null);
            SendRequestWritePack(packageRequestWriteData, 0);
        }

        /// <summary>
        /// 设置硬件虚拟状态
        /// </summary>
        /// <param name="senderIndex">发送卡序号</param>
        /// <param name="virtualMode">虚拟模式状态</param>
        private void SetHWVirtualState(byte senderIndex, VirtualModeType virtualMode)
        {
            // Adds one virtual-enable record for the given sender and mode with no delay.
            PackageRequestWriteData packageRequestWriteData = TGProtocolParser.SetVirtualEnable(_selectedPortName, senderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetVirtualEnable", false, virtualMode, null, null);
            SendRequestWritePack(packageRequestWriteData, 0);
        }

        /// <summary>
        /// 设置硬件虚拟映射分组数据
        /// </summary>
        /// <param name="senderIndex">发送卡序号</param>
        /// <param name="virtualMap">2幅路虚拟模式下两幅路大画面组成叶数</param>
        private void SetHWVirtualMap(byte senderIndex, int virtualMap)
        {
            // Adds one virtual-map record for the given sender. The handlers call it only after
            // that sender's virtual state record.
            PackageRequestWriteData packageRequestWriteData = TGProtocolParser.SetVirtualMap(_selectedPortName, senderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetVirtualMap", false, virtualMap, null, null);
            SendRequestWritePack(packageRequestWriteData, 0);
        }

        /// <summary>
        /// 获取发送卡虚拟信息(以发送卡为大组统计)
        /// </summary>
        /// <param name="screenInfoList">屏信息列表</param>
        /// <param name="screenSenderList">虚拟信息列表</param>
        private static void GetSenderCardVirtualList(List<ILEDDisplayInfo> screenInfoList,ref Dictionary<byte, VirtualModeData> screenSenderList)
        {
            // Skips screens whose virtual mode is Invalid or OneHairMode. For the rest, each
            // sender is tied to the mode and virtual map of the first screen in list order that
            // has a scan board on it, and later screens do not change that entry.
            screenSenderList.Clear();
            VirtualModeData virtualModeData = null;
            for (int screenIndex = 0; screenIndex < screenInfoList.Count; screenIndex++)
            {
                ILEDDisplayInfo screenInfo = screenInfoList[screenIndex];
                 
                VirtualModeType virtualMode = screenInfo.VirtualMode;
                int virtualMap = screenInfo.ScrAdjustParams.VirtualMap;
                switch (virtualMode)
                {
                    case VirtualModeType.Invalid:
                        continue;
                    case VirtualModeType.OneHairMode:
                        continue;
                }
                // Walks every scan board of the screen through the indexer, so a screen spanning
                // several senders adds an entry for each one.
                for (int scanBoardIndex = 0; scanBoardIndex < screenInfo.ScannerCount; scanBoardIndex++)
                {
                    virtualModeData = new VirtualModeData();
                    ScanBoardRegionInfo scanBdRgnInfo = screenInfo[scanBoardIndex];
                    virtualModeData.virtualMap = virtualMap;
                    virtualModeData.virtualModeType = virtualMode;
                    if (!screenSenderList.ContainsKey(scanBdRgnInfo.SenderIndex))
                    {
                        screenSenderList.Add(scanBdRgnInfo.SenderIndex, virtualModeData);
                    }
                }
            }
        }

        /// <summary>
        /// 根据输入的端口号，以及发送卡序号获取对应的实际端口
        /// </summary>
        /// <param name="senderIndex">发送卡序号</param>
        /// <param name="portIndex">发送卡端口号</param>
        /// <param name="newPortIndex">获取实际的端口号</param>
        private static void GetSenderCardPortNumber(List<SenderModulationInfo> senderModulationInfoList, int senderIndex,
            int portIndex, ref int newPortIndex)
        {
            // Maps a logical port to a physical one by walking the sender's port modes and
            // counting logical ports: Transparent adds 8, SixteenBit 4 and other modes 1. The
            // first physical port where the running count passes portIndex wins. With modes
            // Transparent, EightBit, logical port 5 maps to 0 and logical port 8 to 1. If no port
            // is reached or the sender is not listed, newPortIndex keeps its incoming value.
            for (int i = 0; i < senderModulationInfoList.Count; i++)
            {
                var info = senderModulationInfoList[i];
                if (info.SenderIndex == senderIndex)
                {
                    int logicalPortCount = 0;
                    for (int j = 0; j < info.PortIndex; j++)
                    {
                        if (info.ModulationModeTypeInfoList[j] == ModulationModeType.Transparent)
                        {
                            logicalPortCount += 8;
                        }
                        else if (info.ModulationModeTypeInfoList[j] == ModulationModeType.SixteenBit)
                        {
                            logicalPortCount += 4;
                        }
                        else
                        {
                            logicalPortCount += 1;
                        }
                        if (logicalPortCount > portIndex)
                        {
                            newPortIndex = j;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns how many logical ports lie before physical port portIndex on the sender,
        /// counting each lower port with the same weights as GetSenderCardPortNumber. With modes
        /// Transparent, SixteenBit, physical port 1 gives 8. It returns 0 when the sender is
        /// unknown or portIndex is not below its port count.
        /// </summary>
        private static int GetSendDataPort(List<SenderModulationInfo> senderModulationInfoList, int senderIndex,
            int portIndex)
        {
            int logicalPortCount = 0;
            for (int i = 0; i < senderModulationInfoList.Count; i++)
            {
                var info = senderModulationInfoList[i];
                if (info.SenderIndex == senderIndex)
                {
                    if (info.PortIndex > portIndex)
                    {
                        for (int j = 0; j < info.ModulationModeTypeInfoList.Count; j++)
                        {
                            if (j < portIndex)
                            {
                                if (info.ModulationModeTypeInfoList[j] == ModulationModeType.Transparent)
                                {
                                    logicalPortCount += 8;
                                }
                                else if (info.ModulationModeTypeInfoList[j] == ModulationModeType.SixteenBit)
                                {
                                    logicalPortCount += 4;
                                }
                                else
                                {
                                    logicalPortCount += 1;
                                }
                            }
                        }
                    }
                }
            }
            return logicalPortCount;
        }

        /// <summary>
        /// Returns 4 when the region's physical port is in SixteenBit mode on its sender. Otherwise
        /// it returns the portCount passed in, which is 8 at both call sites.
        /// </summary>
        private static int GetPortStateNumber(List<SenderModulationInfo> senderModulationInfoList,
            List<SenderPortRegionInfo> portRegionList, int index, int portCount)
        {
            for (int i = 0; i < senderModulationInfoList.Count; i++)
            {
                var info = senderModulationInfoList[i];
                if (portRegionList[index].SenderIndex == info.SenderIndex)
                {
                    for (int j = 0; j < info.ModulationModeTypeInfoList.Count; j++)
                    {
                        if (portRegionList[index].PortIndex == j)
                        {
                            if (info.ModulationModeTypeInfoList[j] == ModulationModeType.SixteenBit)
                            {
                                portCount = 4;
                                break;
                            }
                        }
                    }
                }
            }
            return portCount;
        }

        #endregion

        private void button2_Click(object sender, EventArgs e)
        {
            // Only .scr files are offered, and cancelling the dialog keeps the previous load as it
            // was.
            var fileDialog = new OpenFileDialog();
            string msg = "Configuration File";
            fileDialog.Filter = msg + "(*.scr)|*.scr";
            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;

            // State is reset before parsing, and the file name box is cleared. A failed load
            // therefore leaves the box empty, and both conversion handlers refuse to run.
            _oldDisplayList = new List<ILEDDisplayInfo>();
            textBox_fileName.Text = "";
            _loadedDviInfo = new GraphicsDVIPortInfo();
            senderModulationInfoList = new List<SenderModulationInfo>();
            var isImportSuccess = LoadDviScreenInfo(fileDialog.FileName, ref _oldDisplayList, ref _loadedDviInfo, ref senderModulationInfoList);
            if (isImportSuccess == false)
            {
                msg = "Load failure！";
                MessageBox.Show(msg);
                return;
            }

            // A file whose modulation block yields any sender entry is reported as a failed load,
            // and its name is not shown.
            if (senderModulationInfoList != null && senderModulationInfoList.Count > 0)
            {
                msg = "Load failure!";
                MessageBox.Show(msg);
                return;            
            }
            // The file name in the text box is what the conversion handlers check to confirm a
            // successful load.
            textBox_fileName.Text = fileDialog.FileName;
            msg = "load Success！";
            MessageBox.Show(msg);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A conversion needs both a shown file name and a non-empty display list from the last
            // load.
            if (textBox_fileName.Text == "" || _oldDisplayList == null || _oldDisplayList.Count == 0)
            {
                MessageBox.Show("Please load the correct .scr file.");
                return;
            }
            // Cancelling the save dialog returns before the batch is cleared, so the records from
            // the previous run stay in the list.
            SaveFileDialog fileDialog = new SaveFileDialog();
            string msg = "Configuration bin File";
            fileDialog.Filter = msg + "(*.bin)|*.bin";
            fileDialog.DefaultExt = ".bin";
            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;
            String fileName = fileDialog.FileName;
            

            // The batch is emptied first so records from an earlier conversion are not written
            // again. Each SendRequestWritePack call below appends in the order it is made.
            ScanBdRdAndSendParamsList.Clear();
            //16路均为带载模式
            for (int i = 0, port = 16; i < port; i++)
            {
                // Sixteen records, one per port index 0 to 15, all addressed to sender index 0xff
                // with the flag argument true and a 10 ms delay each.
                var packageRequestWriteData = TGProtocolParser.SetMasterOrSlave(_selectedPortName, 0xff,
                    CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "WriteMasterFlagComplete", false, i,
                    true, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);
            }

            // The calculator always works against this fixed 1920 by 1080 single-port DVI area,
            // whatever the loaded file contained.
            _graphicsDviInf = new GraphicsDVIPortInfo();
            _graphicsDviInf.GraphicsWidth = 1920;
            _graphicsDviInf.GraphicsHeight = 1080;
            _graphicsDviInf.DviPortCols = 1;
            _graphicsDviInf.DviPortRows = 1;

            //计算DVI、端口、单板
            _ledDisplayCaculator = new HardwareDistributionCaculator(_graphicsDviInf);
            List<SenderDVIRegionInfo> dviRegionList;
            List<SenderDVIRegionInfo> senderDviList;
            List<SenderPortRegionInfo> portRegionList;
            List<ScanBoardRegionInfo> scanBoardRegionInfoList;                        
            // The calculator splits the displays into DVI regions, per-port regions and
            // per-scan-board regions. These lists drive every loop below.
            _ledDisplayCaculator.GetSenderAllRegionInfo(_oldDisplayList, out dviRegionList, out senderDviList, out portRegionList, out scanBoardRegionInfoList);

            //任意分配
            bool bUsingDistributor = SetSenderDistributePortSeting(senderModulationInfoList);
            var physicalPortRegionList = new List<Nova.LCT.GigabitSystem.Common.SenderPortRegionInfo>();
            List<int> senderIndexList = null;
            if (bUsingDistributor)
            {
                // With a distributor, several logical port regions can share one physical port.
                // The code first collects the distinct physical ports and senders, then builds one
                // merged region for each sender and physical port pair.
                List<int> physicalPortList = new List<int>();
                senderIndexList = new List<int>();
                for (int i = 0; i < portRegionList.Count; i++)
                {
                    var portRegionInfo = portRegionList[i];
                    int newPort = 0;
                    GetSenderCardPortNumber(senderModulationInfoList, portRegionInfo.SenderIndex,
                        portRegionInfo.PortIndex, ref newPort);

                    if (!physicalPortList.Contains(newPort))
                    {
                        physicalPortList.Add(newPort);
                    }
                    if (!senderIndexList.Contains(portRegionInfo.SenderIndex))
                    {
                        senderIndexList.Add(portRegionInfo.SenderIndex);
                    }
                }

                // Every sender is paired with every collected physical port, even one that sender
                // never used. Such a pair gets a region with zero position, zero size and no scan
                // boards.
                for (int j = 0; j < senderIndexList.Count; j++)
                {
                    for (int k = 0; k < physicalPortList.Count; k++)
                    {
                        ushort startX = 0;
                        ushort startY = 0;
                        ushort endX = 0;
                        ushort endY = 0;
                        bool isFirst = false;
                        int loadScanBoardCount = 0;
                        for (int i = 0; i < portRegionList.Count; i++)
                        {
                            var portRegionInfo = portRegionList[i];
                            int newPort = 0;
                            GetSenderCardPortNumber(senderModulationInfoList, portRegionInfo.SenderIndex,
                                portRegionInfo.PortIndex, ref newPort);
                            if (newPort == physicalPortList[k] && senderIndexList[j] == portRegionInfo.SenderIndex)
                            {
                                // The merged region is the bounding box of all matching regions:
                                // (0,0) 256 by 128 and (0,128) 256 by 128 merge into (0,0) 256 by
                                // 256. Their scan-board counts are added together.
                                if (!isFirst)
                                {
                                    isFirst = true;
                                    startX = portRegionInfo.X;
                                    startY = portRegionInfo.Y;
                                    endX = Convert.ToUInt16(portRegionInfo.X + portRegionInfo.Width);
                                    endY = Convert.ToUInt16(portRegionInfo.Y + portRegionInfo.Height);
                                }
                                else
                                {
                                    startX = Math.Min(startX, portRegionInfo.X);
                                    startY = Math.Min(startY, portRegionInfo.Y);
                                    endX = Math.Max(endX, Convert.ToUInt16(portRegionInfo.X + portRegionInfo.Width));
                                    endY = Math.Max(endY, Convert.ToUInt16(portRegionInfo.Y + portRegionInfo.Height));
                                }
                                loadScanBoardCount += portRegionInfo.LoadScanBoardCount;
                            }
                        }
                        var mergedPortInfo = new SenderPortRegionInfo();
                        mergedPortInfo.SenderIndex = (byte) (senderIndexList[j]);
                        mergedPortInfo.PortIndex = (byte) (physicalPortList[k]);
                        mergedPortInfo.X = startX;
                        mergedPortInfo.Y = startY;
                        mergedPortInfo.Width = Convert.ToUInt16(endX - startX);
                        mergedPortInfo.Height = Convert.ToUInt16(endY - startY);
                        mergedPortInfo.LoadScanBoardCount = (byte) loadScanBoardCount;
                        physicalPortRegionList.Add(mergedPortInfo);
                    }
                }
            }
            else
            {
                // Without a distributor the calculator's port regions are used unchanged, and only
                // the list of senders is gathered.
                physicalPortRegionList = portRegionList;
                senderIndexList = new List<int>();
                for (int i = 0; i < physicalPortRegionList.Count; i++)
                {
                    var portRegionInfo = physicalPortRegionList[i];
                    if (!senderIndexList.Contains(portRegionInfo.SenderIndex))
                    {
                        senderIndexList.Add(portRegionInfo.SenderIndex);
                    }
                }
            }
            //设置异形屏标识
            Dictionary<byte, bool> IsComplexCfgScreenFlag = new Dictionary<byte, bool>();
            // Adds one flag record per sender used by any screen, true where a Complex screen uses
            // it.
            GetSenderCardThreeD(_oldDisplayList, ref IsComplexCfgScreenFlag);
            foreach (KeyValuePair<byte, bool> value in IsComplexCfgScreenFlag)
            {
                SetComplexCfgScreenFlag(value.Key, value.Value);//发送卡序号
            }
            //设置硬件虚拟状态
            SetHWVirtualState(0xff, VirtualModeType.Invalid);
            {
                // The per-sender virtual records are appended after the single reset record
                // addressed to sender index 0xff.
                Dictionary<byte, VirtualModeData> screenSenderIndexAndVirtualModeTypeList = new Dictionary<byte, VirtualModeData>();
                GetSenderCardVirtualList(_oldDisplayList, ref screenSenderIndexAndVirtualModeTypeList);
                foreach (byte senderIndex in screenSenderIndexAndVirtualModeTypeList.Keys)//发送卡序号
                {
                    SetHWVirtualState(senderIndex, screenSenderIndexAndVirtualModeTypeList[senderIndex].virtualModeType);
                    // Entries here are never Invalid, because GetSenderCardVirtualList skips that
                    // mode. Every listed sender therefore also gets a virtual map record.
                    if (screenSenderIndexAndVirtualModeTypeList[senderIndex].virtualModeType != VirtualModeType.Invalid)
                    {
                        SetHWVirtualMap(senderIndex, screenSenderIndexAndVirtualModeTypeList[senderIndex].virtualMap);
                    }                           
                }                
            }           
            //下发dvi坐标位置
            for (int i = 0; i < dviRegionList.Count; i++)
            {
                // For each DVI region the records are: X offset, Y offset, width rounded up to a
                // multiple of 8, height, and then the unrounded width through SetRealDviWidth.
                var packageRequestWriteData = TGProtocolParser.SetDviOffsetX(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviOffsetX", false, 0, dviRegionList[i].X, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetDviOffsetY(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviOffsetY", false, 0, dviRegionList[i].Y, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                // Rounding example: a width of 1921 becomes (240 + 1) * 8 = 1928, while 1920 stays
                // 1920.
                var destinationDviWidth = dviRegionList[i].Width % 8 == 0
                    ? dviRegionList[i].Width
                    : ((dviRegionList[i].Width / 8 + 1) * 8);

                packageRequestWriteData = TGProtocolParser.SetDviWidth(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviWidth", false, 0, destinationDviWidth, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);


                packageRequestWriteData = TGProtocolParser.SetDviHeight(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviHeight", false, 0, dviRegionList[i].Height, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetRealDviWidth(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetRealDviWidth", false, (int)dviRegionList[i].Width, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

            }
            //创建端口映射关系完成时
            for (int i = 0; i < physicalPortRegionList.Count; i++)
            {
                // For each physical port region the records are: offset, size, the distributor
                // load records when a distributor is used, the total scan-board count, and a port
                // enable value of one zero byte.
                var packageRequestWriteData = TGProtocolParser.SetPortOffsetX(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortOffsetX",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].X, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetPortOffsetY(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortOffsetY",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].Y, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetPortWidth(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortWidth",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].Width, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetPortHeight(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortHeight",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].Height, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);
                //任意分带载设置
                if (bUsingDistributor)
                {
                    // For each logical region on this physical port, a load record is added at a
                    // position inside the port equal to the logical port minus the logical ports
                    // before it, modulo 8, or 4 for a SixteenBit port. With modes Transparent,
                    // SixteenBit, logical port 10 maps to physical port 1, dataPort is 8 and the
                    // position is (10 - 8) % 4 = 2.
                    for (int j = 0; j < portRegionList.Count; j++)
                    {
                        int newPort = 0;
                        GetSenderCardPortNumber(senderModulationInfoList, portRegionList[j].SenderIndex,
                            portRegionList[j].PortIndex, ref newPort);

                        var dataPort = GetSendDataPort(senderModulationInfoList,
                            portRegionList[j].SenderIndex, newPort);

                        if ((newPort == physicalPortRegionList[i].PortIndex) &&
                            (physicalPortRegionList[i].SenderIndex == portRegionList[j].SenderIndex))
                        {
                            int portState = 8;
                            portState = GetPortStateNumber(senderModulationInfoList, physicalPortRegionList, i, portState);
                            packageRequestWriteData = TGProtocolParser.SetDistributeNumberOfCardOrScanBoardInPort(_selectedPortName, physicalPortRegionList[i].SenderIndex, physicalPortRegionList[i].PortIndex, 0x0000,
                                CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetNumberOfCardOrScanBoardInPort",
                                false, (portRegionList[j].PortIndex - dataPort) % portState, CardType.ScanBoard, portRegionList[j].LoadScanBoardCount, null, null);
                            SendRequestWritePack(packageRequestWriteData, 10);  
                        }
                    }
                }

                packageRequestWriteData = TGProtocolParser.SetNumberOfCardOrScanBoardInPort(_selectedPortName, physicalPortRegionList[i].SenderIndex,
                    CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetNumberOfCardOrScanBoardInPort",
                    false, physicalPortRegionList[i].PortIndex, CardType.ScanBoard, physicalPortRegionList[i].LoadScanBoardCount,
                    null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                var portEnable = new byte[1];
                packageRequestWriteData = TGProtocolParser.SetPortEnable(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetMasterOrSlave", false, physicalPortRegionList[i].PortIndex, portEnable, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);
            }
            //设置端口输出模式完成 
            {
                for (int i = 0; i < physicalPortRegionList.Count; i++)
                {
                    //计算出所有的端口的带载范围内的扫描板XY列表
                    var xyList = scanBoardRegionInfoList.FindAll(info =>
                    {
                        // Starting newPort at the board's own port index means a board whose
                        // sender has no modulation entry keeps its logical port as the physical
                        // port.
                        int newPort = info.PortIndex;
                        GetSenderCardPortNumber(senderModulationInfoList, info.SenderIndex,
                            info.PortIndex, ref newPort);
                        return ((info.SenderIndex == physicalPortRegionList[i].SenderIndex) &&
                                (newPort == physicalPortRegionList[i].PortIndex));
                    });
                    //按XY的顺序进行排序
                    xyList.Sort();
                    //发送的长度为
                    var xyShortList = new List<Point>();
                    // The boards on the port are sorted by ScanBoardRegionInfo's own ordering and
                    // repeated cyclically to exactly MAX_PORT_LOADED_COUNT points. With 3 boards
                    // the points run 0, 1, 2, 0, 1, 2 and so on, so the data size never depends on
                    // the board count.
                    var len = xyList.Count;
                    //检查以下该端口的带载数量是否超过了最大带载；
                    for (int j = 0; j < MaxValue.MAX_PORT_LOADED_COUNT; j++)
                    {
                        //防止数据溢出组装数据
                        var boardIndex = j % len;
                        xyShortList.Add(new Point((int)xyList[boardIndex].XInPort, (int)xyList[boardIndex].YInPort));
                    }
                    // Each point takes 4 bytes, X then Y, each low byte first. XInPort 300 and
                    // YInPort 2 give 0x2C 0x01 0x02 0x00.
                    var xyData = new byte[xyShortList.Count * 4];
                    //一个点4个字节
                    for (int j = 0; j < xyShortList.Count; j++)
                    {
                        xyData[j * 4] = (byte)(xyShortList[j].X & 0xff);
                        xyData[j * 4 + 1] = (byte)((xyShortList[j].X >> 8) & 0xff);
                        xyData[j * 4 + 2] = (byte)(xyShortList[j].Y & 0xff);
                        xyData[j * 4 + 3] = (byte)((xyShortList[j].Y >> 8) & 0xff);
                    }
                    var packageRequestWriteData = TGProtocolParser.SetEthernetPortScannerXYData(_selectedPortName, physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT,
                        "", false, physicalPortRegionList[i].PortIndex,
                        xyData, null, null);
                    SendRequestWritePack(packageRequestWriteData, 10);
                }

            }
            //1502屏体坐标调整--illumination  
            {
                //识别算法中数据无更改。数据在识别中更改，这里判断是否进行了illumination 增益
                for (int i = 0; i < _oldDisplayList.Count; i++)
                {
                    // Per display the scale byte gets 16 when X zoom is not Dot and 64 when Y zoom
                    // is not Dot, plus 5 when either is set. A display zoomed on both axes sends
                    // 85, and one with both at Dot sends 0.
                    bool isZoomed = false;
                    byte scaleInfo = 0;
                    var ledDisplayInfo = _oldDisplayList[i];
                    if (ledDisplayInfo.ScrAdjustParams.ScreenXZoomType != ZoomType.Dot)
                    {
                        isZoomed = true;
                        scaleInfo |= 16;
                    }
                    if (ledDisplayInfo.ScrAdjustParams.ScreenYZoomType != ZoomType.Dot)
                    {
                        isZoomed = true;
                        scaleInfo |= 64;
                    }
                    if (isZoomed)
                    {
                        scaleInfo |= 5;
                    }
                    List<ScreenPortAddrInfo> screenPortAddrInfoList;
                    // One scale record per port of the display, addressed to all scan boards on
                    // that port through the scan-board broadcast address.
                    ledDisplayInfo.GetScreenPortAddrInfo(out screenPortAddrInfoList);
                    for (int j = 0; j < screenPortAddrInfoList.Count; j++)
                    {
                        var screenPortAddrInfo = screenPortAddrInfoList[j];
                        var packageRequestWriteData = TGProtocolParser.SetScaleInfo(_selectedPortName,
                            screenPortAddrInfo.SenderIndex, screenPortAddrInfo.PortIndex,
                            SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                            "", false, scaleInfo, null, null);
                        SendRequestWritePack(packageRequestWriteData, 10);
                    }
                }
            }
            //下发宽度、高度
            for (int i = 0; i < scanBoardRegionInfoList.Count; i++)
            {
                // Each scan board gets a width record with a 20 ms delay and a height record with
                // a 100 ms delay, addressed by sender, port and connect index.
                var packageRequestWriteData = TGProtocolParser.SetControlWidth(_selectedPortName,
                    scanBoardRegionInfoList[i].SenderIndex, scanBoardRegionInfoList[i].PortIndex,
                    scanBoardRegionInfoList[i].ConnectIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "", false, scanBoardRegionInfoList[i].Width, null, null);
                SendRequestWritePack(packageRequestWriteData, 20);

                packageRequestWriteData = TGProtocolParser.SetControlHeight(_selectedPortName,
                    scanBoardRegionInfoList[i].SenderIndex, scanBoardRegionInfoList[i].PortIndex,
                    scanBoardRegionInfoList[i].ConnectIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "", false, scanBoardRegionInfoList[i].Height, null, null);
                SendRequestWritePack(packageRequestWriteData, 100);
            }
            //重新计算参数
            var pack = TGProtocolParser.SetRecaculateParameter(_selectedPortName,
                SystemAddress.SENDER_BROADCAST_ADDRESS, SystemAddress.PORT_BROADCAST_ADDRESS,
                SystemAddress.SCANBOARD_BROADCAST_ADDRESS,
                CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "", false, 0, null, null);
            // A single recalculate record addressed to all senders, ports and scan boards closes
            // the OK batch with a 500 ms delay.
            SendRequestWritePack(pack, 500);


            //检查批量数据包是否为空
            if (ScanBdRdAndSendParamsList == null || ScanBdRdAndSendParamsList.Count < 1)
            {
                MessageBox.Show("no data！");
                return;
            }
            //获取扫描板数据的数组
            var scannerBinData = GetScannerBinData();
            //判断写入命令是否成功            
            var isWriteSucc = IsWriteSendCarDataToFile(fileName, scannerBinData);
            // The message reports only whether the file was written. No device is contacted at any
            // point.
            if (isWriteSucc)
            {
                MessageBox.Show("OK！");
                return;
            }
            MessageBox.Show("Fail！");
        }

        private byte[] GetScannerBinData()
        {
            // Output layout: "RCCB" in bytes 0 to 3, total length in 4 to 7, a check value over
            // the records in 8 and 9, version 1001 in 10 and 11, zeros up to offset 64, then the
            // records in batch order.
            ushort fileVer = 1001;
            var memoryStream = new MemoryStream();
            var recordFileStart = Encoding.ASCII.GetBytes("RCCB");
            memoryStream.Write(recordFileStart, 0, recordFileStart.Length);
            // Seeking past the end of a MemoryStream and then writing fills the gap with zeros, so
            // the 64-byte head is zero except for the fields set below.
            memoryStream.Seek(64, SeekOrigin.Begin);
            var recordCount = ScanBdRdAndSendParamsList.Count;
            for (int i = 0; i < recordCount; i++)
            {
                var bytePara = GetOneRecordData(ScanBdRdAndSendParamsList[i]);
                memoryStream.Write(bytePara, 0, bytePara.Length);
            }
            var rcs2FileByte = memoryStream.ToArray();
            var rcs2FileLen = rcs2FileByte.Length;
            // The length covers the whole file, head included, stored low byte first. A 64-byte
            // head plus two 38-byte records gives 140.
            rcs2FileByte[4] = (byte)rcs2FileLen;
            rcs2FileByte[5] = (byte)(rcs2FileLen >> 8);
            rcs2FileByte[6] = (byte)(rcs2FileLen >> 16);
            rcs2FileByte[7] = (byte)(rcs2FileLen >> 24);
            // The check value comes from CustomTransform.CaculateCRC over offset 64 to the end
            // with the last argument 0X5555. It therefore covers only the records, not the head
            // fields.
            ushort crc16 = CustomTransform.CaculateCRC(rcs2FileByte, 0X40, rcs2FileLen - 0X40, 0X5555);
            rcs2FileByte[8] = (byte)(crc16);
            rcs2FileByte[9] = (byte)(crc16 >> 8);
            rcs2FileByte[10] = (byte)(fileVer);
            rcs2FileByte[11] = (byte)(fileVer >> 8);

            return rcs2FileByte;
        }
        /// <summary>
        /// 得到一个数据帧字节数组
        /// </summary>
        /// <param name="record"></param>
        /// <returns></returns>
        private byte[] GetOneRecordData(ScanBdRecordAndSendParams record)
        {
            // Each record is a 32-byte head plus the parameter data. The head holds the total
            // length at 0 to 3, device type at 4 and 5, device address at 6 to 9, data length at
            // 10 to 13, delay at 14 and 15, then Addr, PortAddr and ScanBoardAddr at 16 to 19.
            // Bytes 20 to 31 stay zero. Six data bytes give a 38-byte record.
            int fileLen = record.ParamsData.Length + 32;
            int devType = (int)record.DeviceType;
            int dataLen = record.ParamsData.Length;
            // Only the low 16 bits of the delay are stored, in bytes 14 and 15.
            int delayMilliseconds = record.DelayMillisecond;
            var fileBytes = new byte[fileLen];
            //总长度
            fileBytes[0] = (byte)(fileLen);
            fileBytes[1] = (byte)(fileLen >> 8);
            fileBytes[2] = (byte)(fileLen >> 16);
            fileBytes[3] = (byte)(fileLen >> 24);
            //帧类型        
            fileBytes[4] = (byte)devType;
            fileBytes[5] = (byte)(devType >> 8);
            //设备地址
            if (record.DeviceType == DeviceTypes.ScanBoard)
            {
                // Scan-board records store ScanBdAddr. Every other device type, including the
                // default, stores SendBdAddr.
                fileBytes[6] = (byte)(record.ScanBdAddr);
                fileBytes[7] = (byte)(record.ScanBdAddr >> 8);
                fileBytes[8] = (byte)(record.ScanBdAddr >> 16);
                fileBytes[9] = (byte)(record.ScanBdAddr >> 24);
            }
            else
            {
                fileBytes[6] = (byte)(record.SendBdAddr);
                fileBytes[7] = (byte)(record.SendBdAddr >> 8);
                fileBytes[8] = (byte)(record.SendBdAddr >> 16);
                fileBytes[9] = (byte)(record.SendBdAddr >> 24);
            }
            //参数长度
            fileBytes[10] = (byte)(dataLen);
            fileBytes[11] = (byte)(dataLen >> 8);
            fileBytes[12] = (byte)(dataLen >> 16);
            fileBytes[13] = (byte)(dataLen >> 24);
            //延时时间
            fileBytes[14] = (byte)(delayMilliseconds);
            fileBytes[15] = (byte)(delayMilliseconds >> 8);
            fileBytes[16] = record.Addr;
            fileBytes[17] = record.PortAddr;
            // ScanBoardAddr is stored as two bytes, low byte first.
            fileBytes[18] = (byte)(record.ScanBoardAddr);
            fileBytes[19] = (byte)(record.ScanBoardAddr >> 8);
            Array.Copy(record.ParamsData, 0, fileBytes, 32, dataLen);
            return fileBytes;
        }

        /// <summary>
        /// Writes the array byte by byte through a BinaryWriter over a stream opened with
        /// FileMode.Create, which replaces an existing file. Null inputs return false, while I/O
        /// exceptions are not caught and reach the caller.
        /// </summary>
        private static bool IsWriteSendCarDataToFile(string filePath, byte[] sendCarData)
        {
            if (sendCarData == null || filePath == null)
            {
                return false;
            }

            // Open file for writing 
            using (BinaryWriter writer = new BinaryWriter(new FileStream(filePath, FileMode.Create)))
            {
                for (int i = 0; i < sendCarData.Length; i++)
                {
                    writer.Write(sendCarData[i]);
                }
                return true;
            }
        }
        //转换
        private void button3_Click(object sender, EventArgs e)
        {
            // Builds the same batch as the OK handler, then appends records that write an empty
            // modulation block, set the screen-config flag, write screen data per display and save
            // parameters to the devices, and saves the result as a .bin file.
            if (textBox_fileName.Text == "" || _oldDisplayList == null || _oldDisplayList.Count == 0)
            {
                MessageBox.Show("请载入正确的配置文件");
                return;
            }
            SaveFileDialog fileDialog = new SaveFileDialog();
            string msg = "显示屏配置bin文件";
            fileDialog.Filter = msg + "(*.bin)|*.bin";
            fileDialog.DefaultExt = ".bin";
            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;
            String fileName = fileDialog.FileName;
            // Starting from an empty batch keeps records from an earlier OK or conversion run out
            // of this file.
            ScanBdRdAndSendParamsList.Clear();
            //16路均为带载模式
            for (int i = 0, port = 16; i < port; i++)
            {
                // The same sixteen port records as the OK handler, each with a 10 ms delay.
                var packageRequestWriteData = TGProtocolParser.SetMasterOrSlave(_selectedPortName, 0xff,
                    CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "WriteMasterFlagComplete", false, i,
                    true, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);
            }
            _graphicsDviInf = new GraphicsDVIPortInfo();
            _graphicsDviInf.GraphicsWidth = 1920;
            _graphicsDviInf.GraphicsHeight = 1080;
            _graphicsDviInf.DviPortCols = 1;
            _graphicsDviInf.DviPortRows = 1;
            //计算DVI、端口、单板
            _ledDisplayCaculator = new HardwareDistributionCaculator(_graphicsDviInf);
            List<SenderDVIRegionInfo> dviRegionList;
            List<SenderDVIRegionInfo> senderDviList;
            List<SenderPortRegionInfo> portRegionList;
            List<ScanBoardRegionInfo> scanBoardRegionInfoList;

            _ledDisplayCaculator.GetSenderAllRegionInfo(_oldDisplayList, out dviRegionList, out senderDviList, out portRegionList, out scanBoardRegionInfoList);

            //任意分配
            bool bUsingDistributor = SetSenderDistributePortSeting(senderModulationInfoList);
            var physicalPortRegionList = new List<Nova.LCT.GigabitSystem.Common.SenderPortRegionInfo>();
            List<int> senderIndexList = null;
            // The distributor branch merges logical port regions into physical ones exactly as the
            // OK handler does.
            if (bUsingDistributor)
            {
                List<int> physicalPortList = new List<int>();
                senderIndexList = new List<int>();
                for (int i = 0; i < portRegionList.Count; i++)
                {
                    var portRegionInfo = portRegionList[i];
                    int newPort = 0;
                    GetSenderCardPortNumber(senderModulationInfoList, portRegionInfo.SenderIndex,
                        portRegionInfo.PortIndex, ref newPort);
                    
                    if (!physicalPortList.Contains(newPort))
                    {
                        physicalPortList.Add(newPort);
                    }
                    if (!senderIndexList.Contains(portRegionInfo.SenderIndex))
                    {
                        senderIndexList.Add(portRegionInfo.SenderIndex);
                    }
                }

                for (int j = 0; j < senderIndexList.Count; j++)
                {
                    for (int k = 0; k < physicalPortList.Count; k++)
                    {
                        ushort startX = 0;
                        ushort startY = 0;
                        ushort endX = 0;
                        ushort endY = 0;
                        bool isFirst = false;
                        int loadScanBoardCount = 0;
                        for (int i = 0; i < portRegionList.Count; i++)
                        {
                            var portRegionInfo = portRegionList[i];
                            int newPort = 0;
                            GetSenderCardPortNumber(senderModulationInfoList, portRegionInfo.SenderIndex,
                                portRegionInfo.PortIndex, ref newPort);
                            if (newPort == physicalPortList[k] && senderIndexList[j] == portRegionInfo.SenderIndex)
                            {
                                if (!isFirst)
                                {
                                    isFirst = true;
                                    startX = portRegionInfo.X;
                                    startY = portRegionInfo.Y;
                                    endX = Convert.ToUInt16(portRegionInfo.X + portRegionInfo.Width);
                                    endY = Convert.ToUInt16(portRegionInfo.Y + portRegionInfo.Height);
                                }
                                else
                                {
                                    startX = Math.Min(startX, portRegionInfo.X);
                                    startY = Math.Min(startY, portRegionInfo.Y);
                                    endX = Math.Max(endX, Convert.ToUInt16(portRegionInfo.X + portRegionInfo.Width));
                                    endY = Math.Max(endY, Convert.ToUInt16(portRegionInfo.Y + portRegionInfo.Height));
                                }
                                loadScanBoardCount += portRegionInfo.LoadScanBoardCount;
                            }
                        }
                        var mergedPortInfo = new SenderPortRegionInfo();
                        mergedPortInfo.SenderIndex = (byte) (senderIndexList[j]);
                        mergedPortInfo.PortIndex = (byte) (physicalPortList[k]);
                        mergedPortInfo.X = startX;
                        mergedPortInfo.Y = startY;
                        mergedPortInfo.Width = Convert.ToUInt16(endX - startX);
                        mergedPortInfo.Height = Convert.ToUInt16(endY - startY);
                        mergedPortInfo.LoadScanBoardCount = (byte) loadScanBoardCount;
                        physicalPortRegionList.Add(mergedPortInfo);
                    }
                }
            }
            else
            {
                physicalPortRegionList = portRegionList;
                senderIndexList = new List<int>();
                for (int i = 0; i < physicalPortRegionList.Count; i++)
                {
                    var portRegionInfo = physicalPortRegionList[i];
                    if (!senderIndexList.Contains(portRegionInfo.SenderIndex))
                    {
                        senderIndexList.Add(portRegionInfo.SenderIndex);
                    }
                }
            }

            //设置异形屏标识
            Dictionary<byte, bool> IsComplexCfgScreenFlag = new Dictionary<byte, bool>();
            // One complex-screen flag record per sender, in dictionary order.
            GetSenderCardThreeD(_oldDisplayList, ref IsComplexCfgScreenFlag);
            foreach (KeyValuePair<byte, bool> value in IsComplexCfgScreenFlag)
            {
                SetComplexCfgScreenFlag(value.Key, value.Value);//发送卡序号
            }
            //设置硬件虚拟状态
            SetHWVirtualState(0xff, VirtualModeType.Invalid);
            {
                Dictionary<byte, VirtualModeData> screenSenderIndexAndVirtualModeTypeList = new Dictionary<byte, VirtualModeData>();
                GetSenderCardVirtualList(_oldDisplayList, ref screenSenderIndexAndVirtualModeTypeList);
                foreach (byte senderIndex in screenSenderIndexAndVirtualModeTypeList.Keys)//发送卡序号
                {
                    SetHWVirtualState(senderIndex, screenSenderIndexAndVirtualModeTypeList[senderIndex].virtualModeType);
                    if (screenSenderIndexAndVirtualModeTypeList[senderIndex].virtualModeType != VirtualModeType.Invalid)
                    {
                        SetHWVirtualMap(senderIndex, screenSenderIndexAndVirtualModeTypeList[senderIndex].virtualMap);
                    }
                }
            }          
            //下发dvi坐标位置
            for (int i = 0; i < dviRegionList.Count; i++)
            {
                var packageRequestWriteData = TGProtocolParser.SetDviOffsetX(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviOffsetX", false, 0, dviRegionList[i].X, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetDviOffsetY(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviOffsetY", false, 0, dviRegionList[i].Y, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                // DVI widths are rounded up to a multiple of 8 here too, and the unrounded width
                // is sent separately.
                var destinationDviWidth = dviRegionList[i].Width % 8 == 0
                    ? dviRegionList[i].Width
                    : ((dviRegionList[i].Width / 8 + 1) * 8);

                packageRequestWriteData = TGProtocolParser.SetDviWidth(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviWidth", false, 0, destinationDviWidth, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);


                packageRequestWriteData = TGProtocolParser.SetDviHeight(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetDviHeight", false, 0, dviRegionList[i].Height, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetRealDviWidth(_selectedPortName,
                    dviRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetRealDviWidth", false, (int)dviRegionList[i].Width, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

            }
            //创建端口映射关系完成时
            for (int i = 0; i < physicalPortRegionList.Count; i++)
            {
                var packageRequestWriteData = TGProtocolParser.SetPortOffsetX(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortOffsetX",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].X, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetPortOffsetY(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortOffsetY",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].Y, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetPortWidth(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortWidth",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].Width, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                packageRequestWriteData = TGProtocolParser.SetPortHeight(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetPortHeight",
                    false, physicalPortRegionList[i].PortIndex, physicalPortRegionList[i].Height, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                if (bUsingDistributor)
                {
                    for (int j = 0; j < portRegionList.Count; j++)
                    {
                        int newPort = 0;
                        GetSenderCardPortNumber(senderModulationInfoList, portRegionList[j].SenderIndex,
                            portRegionList[j].PortIndex, ref newPort);

                        var dataPort = GetSendDataPort(senderModulationInfoList,
                            portRegionList[j].SenderIndex, newPort);

                        if ((newPort == physicalPortRegionList[i].PortIndex) &&
                            (physicalPortRegionList[i].SenderIndex == portRegionList[j].SenderIndex))
                        {
                            int portState = 8;
                            // The port position modulo 8, or 4 for a SixteenBit port, follows the
                            // same rule as in the OK handler.
                            portState = GetPortStateNumber(senderModulationInfoList, physicalPortRegionList, i, portState);
                            packageRequestWriteData = TGProtocolParser.SetDistributeNumberOfCardOrScanBoardInPort(_selectedPortName, physicalPortRegionList[i].SenderIndex, physicalPortRegionList[i].PortIndex, 0x0000,
                                CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetNumberOfCardOrScanBoardInPort",
                                false, (portRegionList[j].PortIndex - dataPort) % portState, CardType.ScanBoard, portRegionList[j].LoadScanBoardCount, null, null);
                            SendRequestWritePack(packageRequestWriteData, 10);  
                        }
                    }
                }

                packageRequestWriteData = TGProtocolParser.SetNumberOfCardOrScanBoardInPort(_selectedPortName, physicalPortRegionList[i].SenderIndex,
                    CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "SetNumberOfCardOrScanBoardInPort",
                    false, physicalPortRegionList[i].PortIndex, CardType.ScanBoard, physicalPortRegionList[i].LoadScanBoardCount,
                    null, null);
                SendRequestWritePack(packageRequestWriteData, 10);

                var portEnable = new byte[1];
                packageRequestWriteData = TGProtocolParser.SetPortEnable(_selectedPortName,
                    physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                    "SetMasterOrSlave", false, physicalPortRegionList[i].PortIndex, portEnable, null, null);
                SendRequestWritePack(packageRequestWriteData, 10);
            }
            //设置端口输出模式完成   
            {
                for (int i = 0; i < physicalPortRegionList.Count; i++)
                {
                    //计算出所有的端口的带载范围内的扫描板XY列表
                    var xyList = scanBoardRegionInfoList.FindAll(info =>
                    {
                        // A board on a sender without modulation data keeps its own port as the
                        // physical port.
                        int newPort = info.PortIndex;
                        GetSenderCardPortNumber(senderModulationInfoList, info.SenderIndex,
                            info.PortIndex, ref newPort);
                        return ((info.SenderIndex == physicalPortRegionList[i].SenderIndex) &&
                                (newPort == physicalPortRegionList[i].PortIndex));
                    });
                    //按XY的顺序进行排序
                    xyList.Sort();
                    //发送的长度为
                    var xyShortList = new List<Point>();
                    var len = xyList.Count;
                    //检查以下该端口的带载数量是否超过了最大带载；
                    for (int j = 0; j < MaxValue.MAX_PORT_LOADED_COUNT; j++)
                    {
                        //防止数据溢出组装数据
                        var boardIndex = j % len;
                        // Filling a fixed count of points by cycling through the sorted boards
                        // keeps the XY data the same size on every port.
                        xyShortList.Add(new Point((int)xyList[boardIndex].XInPort, (int)xyList[boardIndex].YInPort));
                    }
                    var xyData = new byte[xyShortList.Count * 4];
                    //一个点4个字节
                    for (int j = 0; j < xyShortList.Count; j++)
                    {
                        xyData[j * 4] = (byte)(xyShortList[j].X & 0xff);
                        xyData[j * 4 + 1] = (byte)((xyShortList[j].X >> 8) & 0xff);
                        xyData[j * 4 + 2] = (byte)(xyShortList[j].Y & 0xff);
                        xyData[j * 4 + 3] = (byte)((xyShortList[j].Y >> 8) & 0xff);
                    }
                    var packageRequestWriteData = TGProtocolParser.SetEthernetPortScannerXYData(_selectedPortName, physicalPortRegionList[i].SenderIndex, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT,
                        "", false, physicalPortRegionList[i].PortIndex,
                        xyData, null, null);
                    SendRequestWritePack(packageRequestWriteData, 10);
                }
            }
            //调整屏体坐标调整--illumination
            {
                //识别算法中数据无更改。数据在识别中更改，这里判断是否进行了illumination 增益
                for (int i = 0; i < _oldDisplayList.Count; i++)
                {
                    bool isZoomed = false;
                    byte scaleInfo = 0;
                    var ledDisplayInfo = _oldDisplayList[i];
                    if (ledDisplayInfo.ScrAdjustParams.ScreenXZoomType != ZoomType.Dot)
                    {
                        isZoomed = true;
                        scaleInfo |= 16;
                    }
                    if (ledDisplayInfo.ScrAdjustParams.ScreenYZoomType != ZoomType.Dot)
                    {
                        isZoomed = true;
                        scaleInfo |= 64;
                    }
                    if (isZoomed)
                    {
                        scaleInfo |= 5;
                    }
                    List<ScreenPortAddrInfo> screenPortAddrInfoList;
                    ledDisplayInfo.GetScreenPortAddrInfo(out screenPortAddrInfoList);
                    for (int j = 0; j < screenPortAddrInfoList.Count; j++)
                    {
                        var screenPortAddrInfo = screenPortAddrInfoList[j];
                        // Scale records use the same bit values as in the OK handler, one per port
                        // of each display.
                        var packageRequestWriteData = TGProtocolParser.SetScaleInfo(_selectedPortName,
                            screenPortAddrInfo.SenderIndex, screenPortAddrInfo.PortIndex,
                            SystemAddress.SCANBOARD_BROADCAST_ADDRESS, CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,
                            "", false, scaleInfo, null, null);
                        SendRequestWritePack(packageRequestWriteData, 10);
                    }
                }
            }
            //重新计算参数
            var pack = TGProtocolParser.SetRecaculateParameter(_selectedPortName,
                SystemAddress.SENDER_BROADCAST_ADDRESS, SystemAddress.PORT_BROADCAST_ADDRESS,
                SystemAddress.SCANBOARD_BROADCAST_ADDRESS,
                CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, "", false, 0, null, null);
            // The recalculate record here carries a 2000 ms delay, longer than the 500 ms used by
            // the OK handler.
            SendRequestWritePack(pack, 2000);

            //重新写入周期模式
            senderModulationInfoList = new List<SenderModulationInfo>();
            // The form's modulation list was just replaced with an empty one. The block written
            // below is therefore a 256-byte header with sender count 0, and the field stays empty
            // until the next load.
            byte[] modulationData;
            SenderModulationInfoToArray(senderModulationInfoList, out modulationData);
            // The modulation block goes to sender index 0 at MODULATION_BASE_ADDRESS with its full
            // length, with no delay.
            var modulationWriteData = TGProtocolParser.SetSender_SoftwareSpace(_selectedPortName, 0, CommandTimeOut.SENDER_SIMPLYFILE_TIMEOUT, "SaveModulationWholeInfo", false, SoftwareSpaceBaseAddress.MODULATION_BASE_ADDRESS, modulationData.Length, modulationData, null, null);
            SendRequestWritePack(modulationWriteData, 0);

            // The screen-config flag is written to sender 0 as the two bytes 0x55 and 0, followed
            // by a 500 ms delay.
            var packageWriteData = TGProtocolParser.SetSender_ScreenConfigFlagSpace(_selectedPortName,0,CommandTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT,"",false,new byte[] { (byte)0x55, 0 }, null, null);
            SendRequestWritePack(packageWriteData,500);
            // One soft-space write record per display, in display order, each with a 10 ms delay.
            var pkgArr = SaveDviScreenInfoToHW(_oldDisplayList);
            for (int i = 0; i < pkgArr.Length; i++)
            {
                
                SendRequestWritePack(pkgArr[i], 10);
            }
            // The save-parameters timeout is reused as the timeout argument of the flash-store
            // record below.
            var delayTime2SaveParams = CommandTimeOut.SENDER_SAVEPARAMS_TIMEOUT;
            packageWriteData = TGProtocolParser.SetSaveSendCardsParameters(_selectedPortName, SystemAddress.SENDER_BROADCAST_ADDRESS,
                                                                                CommandTimeOut.SENDER_SAVEPARAMS_TIMEOUT,
                                                                                "",
                                                                                false, 0, null, null);
            SendRequestWritePack(packageWriteData, 10);

                // Saves the distribution parameters through the broadcast sender, port and
                // scan-board addresses, after the sender save record.
                packageWriteData = TGProtocolParser.SetSaveDistributeParameters(_selectedPortName,
                                                                                    SystemAddress.SENDER_BROADCAST_ADDRESS,
                                                                                    SystemAddress.PORT_BROADCAST_ADDRESS,
                                                                                    SystemAddress.SCANBOARD_BROADCAST_ADDRESS,
                                                                                    CommandTimeOut.SENDER_SAVEPARAMS_TIMEOUT,
                                                                                    "",
                                                                                    false, 0, null, null);
                SendRequestWritePack(packageWriteData, 10);
            
            // The store-to-flash record comes last, after both save records, in broadcast form.
            packageWriteData = TGProtocolParser.SetParameterStore2SpiFlash(_selectedPortName,
                                                                                SystemAddress.SENDER_BROADCAST_ADDRESS,
                                                                                SystemAddress.PORT_BROADCAST_ADDRESS,
                                                                                SystemAddress.SCANBOARD_BROADCAST_ADDRESS,
                                                                                delayTime2SaveParams,
                                                                                "",
                                                                                false, 0, null, null);
            SendRequestWritePack(packageWriteData, 10);


            //检查批量数据包是否为空
            if (ScanBdRdAndSendParamsList == null || ScanBdRdAndSendParamsList.Count < 1)
            {
                MessageBox.Show("块中无数据！");
                return;
            }
            //获取扫描板数据的数组
            var scannerBinData = GetScannerBinData();
            //判断写入命令是否成功
            var isWriteSucc = IsWriteSendCarDataToFile(fileName, scannerBinData);
            if (isWriteSucc)
            {
                MessageBox.Show("转化成功！");
                return;
            }
            MessageBox.Show("转化失败！");
        }
        /// <summary>
        /// Builds a block in the layout ArrayToSenderModulationInfo reads: a 256-byte header, then
        /// for each sender a port-count byte and one mode byte per port, each on a 128-byte step.
        /// Mode bytes are the numeric values of the enum members. One sender with two ports gives
        /// 256 + 384 = 640 bytes.
        /// </summary>
        public static bool SenderModulationInfoToArray(List<SenderModulationInfo> modulationInfo, out byte[] bytemodulationInfo)
        {
            bytemodulationInfo = null;
            // A null list returns false with a null array. An empty list gives a 256-byte header
            // with sender count 0.
            if (modulationInfo == null)
            {
                return false;
            }
            int modulationInfoDataLenght = 0;
            GetBytesDataLenght(modulationInfo, ref modulationInfoDataLenght);
            int modulationInfoLenght = 256 + modulationInfoDataLenght;
            bytemodulationInfo = new byte[modulationInfoLenght];
            #region 序列化帧头
            var fileFlag = Encoding.ASCII.GetBytes(SenderModulationFlag);
            Array.Copy(fileFlag, 0, bytemodulationInfo, 0, fileFlag.Length);
            bytemodulationInfo[4] = (byte)SenderModulationDataVer;
            bytemodulationInfo[5] = (byte)(SenderModulationDataVer >> 8);
            // Bytes 8 and 9 hold the data length without the 256-byte header, low byte first, and
            // byte 10 holds the sender count.
            bytemodulationInfo[8] = (byte)modulationInfoDataLenght;
            bytemodulationInfo[9] = (byte)(modulationInfoDataLenght >> 8);
            bytemodulationInfo[10] = (byte)(modulationInfo.Count);
            int senderStart = 256;
            for (int i = 0; i < modulationInfo.Count; i++)
            {
                bytemodulationInfo[senderStart] = (byte)(modulationInfo[i].PortIndex);
                senderStart += 128;
                for (int j = 0; j < modulationInfo[i].ModulationModeTypeInfoList.Count; j++)
                {
                    bytemodulationInfo[senderStart] = (byte)modulationInfo[i].ModulationModeTypeInfoList[j];
                    senderStart += 128;
                }
            }
            // The check value is the 16-bit byte sum from offset 8 to the end, so it must be
            // computed after all other fields are written. Bytes 6 and 7 themselves lie outside
            // the summed range.
            var crc16 = CaculateCRC(bytemodulationInfo, 8, bytemodulationInfo.Length - 8);
            bytemodulationInfo[6] = (byte)(crc16);
            bytemodulationInfo[7] = (byte)(crc16 >> 8);
            #endregion
            return true;
        }
        /// <summary>
        /// Adds 128 bytes per port plus 128 for each sender's count byte onto the value passed in,
        /// which the caller sets to 0. Senders with 2 and 3 ports give 384 + 512 = 896.
        /// </summary>
        private static void GetBytesDataLenght(List<SenderModulationInfo> modulationInfo, ref int dataLenght)
        {
            SenderModulationInfo senderModulationInfo = null;
            for (int i = 0; i < modulationInfo.Count;i++)
            {
                senderModulationInfo = modulationInfo[i];
                dataLenght = dataLenght + (senderModulationInfo.PortIndex * 128 + 128);
            }
        }
        /// <summary>
        /// Converts the displays into per-sender soft-space data and serializes the list of the
        /// first sender key to JSON. It wraps that JSON in a file object tagged with ScreenFileType
        /// and ScreenFileVersion, then asks one accessor for a write packet per display, addressed
        /// to the sender of that display's first scan board.
        /// </summary>
        public Nova.Message.Common.PackageRequestWriteData[] SaveDviScreenInfoToHW(List<Nova.LCT.GigabitSystem.Common.ILEDDisplayInfo> ledDisplayList)
        {
            //构建屏幕数据集合
            NewScreenDataConvertor converter = new NewScreenDataConvertor();
            converter.GetScreenDataInSoftSpace(ledDisplayList, out _screenDataInSoftSpaceDic);
            // _deviceToWriteList is rebuilt from the dictionary keys and _curSender is reset to 0,
            // so the JSON is built from the data of the first key.
            _deviceToWriteList.Clear();
            foreach (byte senderIndex in _screenDataInSoftSpaceDic.Keys)
            {
                _deviceToWriteList.Add(senderIndex);
            }
            _curSender = 0;

            if ((_deviceToWriteList == null) || (_deviceToWriteList.Count == 0))
            {
                // With no senders the method returns null instead of an empty array.
                return null;
            }

            byte curDeviceSenderIndex = _deviceToWriteList[_curSender];
            List<ScreenDataInSoftSpace> screenDataInSoftSpaceList = _screenDataInSoftSpaceDic[curDeviceSenderIndex];

            JsonScreenDataInSoftSpaceList jsonScreenList = new JsonScreenDataInSoftSpaceList();
            jsonScreenList.ScreenDataInSoftSpace = screenDataInSoftSpaceList;
            string jsonScreenInfo = JsonConvert.SerializeObject(jsonScreenList);

            FileObject fileObj = new FileObject();
            fileObj.FileType = ScreenFileType;
            fileObj.Version = ScreenFileVersion;
            fileObj.Data = Encoding.UTF8.GetBytes(jsonScreenInfo);

            NewSoftSpaceBasicAccessor saver = new NewSoftSpaceBasicAccessor();
            saver.AddNewFileInfo(fileObj);

            // The array has one slot per display, not per sender, so two displays on one sender
            // give two packets for that sender.
            PackageRequestWriteData[] PackageRequestWriteDataArrayToWriteSoftSpace = new PackageRequestWriteData[ledDisplayList.Count];
            Nova.LCT.GigabitSystem.Common.ScanBoardRegionInfo firstSb;

            for (int i = 0; i < ledDisplayList.Count; i++)
            {
                ledDisplayList[i].GetFirstScanBoardInList(out firstSb);
                PackageRequestWriteDataArrayToWriteSoftSpace[i] = saver.BeginWriteSoftSpaceData(firstSb.SenderIndex);
            }
            return PackageRequestWriteDataArrayToWriteSoftSpace;
        }

        /// <summary>
        /// Releases the designer components when disposing, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a read-only text box for the loaded path, with Browse wired to
        /// button2_Click, OK to button1_Click and the conversion button to button3_Click, all
        /// inside one group box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox_fileName = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.Color.AliceBlue;
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.textBox_fileName);
            this.groupBox1.Location = new System.Drawing.Point(21, 20);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(483, 103);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(95, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "Load .scr file:";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(382, 60);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 6;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(287, 60);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 7;
            this.button3.Text = "转换";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(382, 16);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "Browse";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBox_fileName
            // 
            this.textBox_fileName.Location = new System.Drawing.Point(121, 16);
            this.textBox_fileName.Name = "textBox_fileName";
            this.textBox_fileName.ReadOnly = true;
            this.textBox_fileName.Size = new System.Drawing.Size(241, 21);
            this.textBox_fileName.TabIndex = 2;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ClientSize = new System.Drawing.Size(528, 140);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Text = "Contoso Configuration File Conversion Tool";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private Dictionary<string, Dictionary<byte, NewSoftSpaceBasicAccessor>> ComPortDeviceNewSoftSpaceAccessorDic =
    new Dictionary<string, Dictionary<byte, NewSoftSpaceBasicAccessor>>();

        private Dictionary<byte, NewSoftSpaceBasicAccessor> _deviceNewSoftSpaceDic = new Dictionary<byte, NewSoftSpaceBasicAccessor>();
        /// <summary>
        /// Senders whose screen data SaveDviScreenInfoToHW prepares, in dictionary key order. The
        /// list is rebuilt on every call.
        /// </summary>
        private List<byte> _deviceToWriteList = new List<byte>();
        private List<byte> _deviceToReadList = new List<byte>();
        /// <summary>
        /// Index into _deviceToWriteList that selects which sender's data is serialized.
        /// SaveDviScreenInfoToHW resets it to 0.
        /// </summary>
        private int _curSender;
        /// <summary>
        /// Port name passed to every packet builder. The record built from each packet does not
        /// copy it.
        /// </summary>
        private string _selectedPortName = "COM3";
        /// <summary>
        /// Type string attached to the screen-data file object, paired with the version string
        /// below.
        /// </summary>
        public string ScreenFileType = "ScreenDataType";
        public string ScreenFileVersion = "1001";
        /// <summary>
        /// Per-sender screen data filled by NewScreenDataConvertor in SaveDviScreenInfoToHW. Its
        /// keys decide which senders are listed for writing.
        /// </summary>
        private Dictionary<byte, List<ScreenDataInSoftSpace>> _screenDataInSoftSpaceDic;
        /// <summary>
        /// 批量保存的数据包队列
        /// </summary>
        public List<ScanBdRecordAndSendParams> ScanBdRdAndSendParamsList = new List<ScanBdRecordAndSendParams>();
    }
}
