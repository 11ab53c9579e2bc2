/*
 * Packs in-memory files into a single software-space image for a device, and builds read and write
 * requests for that image. To write, BeginWriteSoftSpaceData first LZMA-compresses each queued
 * FileObject and records an index entry for it. It then serializes those entries to JSON and
 * compresses them, writes a 512-byte header holding lengths and checksums, and lays out every area
 * at fixed offsets in one buffer. The queued file list is kept across writes because
 * ClearSoftSpaceBuffer leaves it alone; only BeginReadSoftSpaceData empties it. Read and write
 * requests take their port and sender index from DeviceBaseInfo, which must be set before they are
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.DataClass;
using Nova.LCT.GigabitSystem.ProtocolEnum;
using System.Runtime.InteropServices;
using Nova.Equipment.Protocol.TGProtocol.Parse;
using Nova.Message.Common;
using Newtonsoft.Json;

namespace SCRConversionTool
{
    public class NewSoftSpaceBasicAccessor
    {

        #region LZMA算法
        /// <summary>
        /// Native LZMA compressor: the callers here pass the destination capacity in destLen and
        /// read it back as the compressed length. They also pass a five-byte outProps buffer that
        /// receives the properties needed to decompress.
        /// </summary>
        [DllImport("LZMA.dll", EntryPoint = "LzmaCompress",CharSet = CharSet.Ansi)]
        static extern int LzmaCompress(Byte[] dest, ref Int32 destLen, Byte[] src, Int32 srcLen,
                Byte[] outProps, ref int outPropsSize, int level, //level 0~9
                UInt32 dictSize, //dictSize 字典大小
                int lc, //lc 0~8
                int lp, //lp 0~4
                int pb, //pb 0~4
                int fb, //fb 5~273
                int numThreads //numThreads 1~2
                                      );

        /// <summary>
        /// Native counterpart that restores data from compressed bytes plus the property bytes
        /// saved at compression time.
        /// </summary>
        [DllImport("LZMA.dll", EntryPoint = "LzmaUncompress",CharSet=CharSet.Ansi)]
        static extern int LzmaUncompress(byte[] dest,
                ref Int32 destLen, byte[] src, ref Int32 srcLen,
                byte[] props, Int32 propsSize
                );
        #endregion
        //数据结构
        private DeviceBaseInfo _deviceInfo;
        /// <summary>
        /// Fixed 512-byte header, matching HEADER_LENGTH; it is zeroed before every write so that
        /// its unused tail adds nothing to the header checksum.
        /// </summary>
        private byte[] _spaceHeader = new byte[512];
        /// <summary>
        /// After CompressFileInfo this holds a two-byte little-endian props length followed by the
        /// props bytes, 7 bytes in all when props are 5 long.
        /// </summary>
        private List<byte> _nonCompressDataArea = new List<byte>();
        /// <summary>
        /// Compressed UTF-8 JSON of the file index; it is copied to offset 1024 of the image.
        /// </summary>
        private List<byte> _fileInfoCompressDataArea = new List<byte>();
        /// <summary>
        /// Compressed files concatenated in _fileList order; this order is what makes each entry's
        /// Addr line up with its bytes.
        /// </summary>
        private List<byte> _fileCompressDataArea = new List<byte>();
        /// <summary>
        /// Byte length of the JSON before compression, written into header bytes 16–19.
        /// </summary>
        private int _fileInfoOriginalLength;
        private List<FileInfoObject> _fileInfoList = new List<FileInfoObject>();
        /// <summary>
        /// Files queued for writing; BeginWriteSoftSpaceData returns null while this list is empty.
        /// </summary>
        private List<FileObject> _fileList = new List<FileObject>();        
        public DeviceBaseInfo DeviceBaseInfo
        {
            get { return _deviceInfo; }
            set { _deviceInfo = value; }
        }
        /// <summary>
        /// Carried as the UserToken of read requests so the read's position travels with the
        /// request.
        /// </summary>
        private class ReadFileParams
        {
            private int _curReadFileIndex;
            public int CurReadFileIndex
            {
                get { return _curReadFileIndex; }
                set { _curReadFileIndex = value; }
            }
        }
        /// <summary>
        /// Carried as the UserToken of write requests together with the bytes being written.
        /// </summary>
        private class WriteFileParams
        {
            public WriteFileParams(byte[] data)
            {
                _data = data;
            }
            private byte[] _data;
            public byte[] Data
            {
                get { return _data; }
                set { _data = value; }
            }
        }
        private uint _sender_softwareBase = 0x05000000;
        private uint HEADER_LENGTH = 512; //头部大小
        private uint HEADER_START_ADDR = 0x05000000;//头部数据区保存地址为0x05000000
        /// <summary>
        /// Area addresses relative to 0x05000000 are 0x200 (512), 0x400 (1024) and 0x2000 (8192),
        /// which are the literal offsets used by Array.Copy in BeginWriteSoftSpaceData; change the
        /// two together.
        /// </summary>
        private uint NON_COMPRESS_AREA_START_ADDR = 0x05000200;//非压缩数据区地址为0x05000200
        private uint FILEINFO_COMPRESS_AREA_START_ADDR = 0x05000400;//文件描述数据区地址为0x05000400
        private uint FILE_COMPRESS_AREA_START_ADDR = 0x05002000;//文件数据区地址为0x05002000
        /// <summary>
        /// 0x03E9 equals 1001 in decimal and is written low byte first, as E9 03, at header bytes
        /// 6–7.
        /// </summary>
        private ushort _headerVersion = 0x03E9;//当前软件空间版本号为3e9 为TG格式的版本号
        /// <summary>
        /// Passed as the same address byte to every request built in this class.
        /// </summary>
        static byte ComputerAddr = 0xFE;
        public NewSoftSpaceBasicAccessor(DeviceBaseInfo deviceInfo)
        {
            _deviceInfo = deviceInfo;
        }
        /// <summary>
        /// Leaves _deviceInfo null; the property must be set before ReadSpaceHeader,
        /// ReadNoCompressData or WriteSoftSpaceData, which dereference it.
        /// </summary>
        public NewSoftSpaceBasicAccessor()
        {

        }
        private void SetDevice(DeviceBaseInfo device)
        {
            _deviceInfo = device;
        }

        #region 接收数据
        //读取软件空空间数据
        public void BeginReadSoftSpaceData()
        {
            // Empties the buffers and also the file list, then builds the header read request,
            // which starts at read index 0.
            this.ClearSoftSpaceBuffer();
            _fileList.Clear();
            ReadFileParams param = new ReadFileParams();
            this.ReadSpaceHeader(param);
        }
        #endregion 接收数据
        #region 发送数据
        /// <summary>
        /// Builds the whole image and returns a write request for it rather than sending it; the
        /// port name is passed empty and the sender index comes from the argument, not from
        /// DeviceBaseInfo.
        /// </summary>
        public PackageRequestWriteData BeginWriteSoftSpaceData(byte SenderIndex)
        {
            if (_fileList.Count == 0)
                return null;
            this.ClearSoftSpaceBuffer();
            // Order matters: CompressFileInfo serializes the index that CompressFile fills, and
            // ConstructSpaceHeader reads the lengths and checksums of both areas.
            this.CompressFile();
            this.CompressFileInfo();
            this.ConstructSpaceHeader();
            // 0x05002000 − 0x05000000 is 8192, so two files that compress to 300 and 200 bytes
            // give 8192 + 500 = 8692 bytes; the gaps between areas stay zero.
            int sendbufLen = (int)FILE_COMPRESS_AREA_START_ADDR - (int)HEADER_START_ADDR + this._fileCompressDataArea.Count;
            byte[] sendbuf = new byte[sendbufLen];
            Array.Copy(_spaceHeader, sendbuf, _spaceHeader.Length);
            Array.Copy(_nonCompressDataArea.ToArray(), 0, sendbuf, 512, _nonCompressDataArea.Count);
            Array.Copy(_fileInfoCompressDataArea.ToArray(), 0, sendbuf, 1024, _fileInfoCompressDataArea.Count);
            Array.Copy(_fileCompressDataArea.ToArray(), 0, sendbuf, 8192, _fileCompressDataArea.Count);
            {
                // For 0x05000000 this gives addrH 0x0500 and addrL 0x0000.
                ushort addrH = (ushort)(HEADER_START_ADDR >> 16);
                ushort addrL = (ushort)HEADER_START_ADDR;
                    return new PackageRequestWriteData("",ComputerAddr, 
                        SenderIndex, (byte)0x00,(byte)0x00,(ushort)0,addrH, 
                        addrL, 0x00, CommandTimeOut.SENDER_SAVEPARAMS_TIMEOUT, "",
                        false, sendbuf, sendbuf.Length, null, null);
            }            
        }
        #endregion 发送数据

        #region 公共接口函数
        //获取文件类型个数
        public int GetFileCount()
        {
            return _fileList.Count;
        }
        //获取文件信息
        public bool GetFileInfo(int fileIndex, out FileObject fileObject)
        {
            // Out-of-range indexes return false with a null object; on success the caller gets the
            // stored instance itself, not a copy.
            if(fileIndex<0||fileIndex>=_fileList.Count)
            {
                fileObject = null;
                return false;
            }
            fileObject = _fileList[fileIndex];
            return true;
        }
        /// <summary>
        /// Returns the first file whose type and version both match exactly; null and false when
        /// none does.
        /// </summary>
        public bool GetSpecFileInfo(string fileType, string fileVersion, out FileObject fileObject)
        {
            foreach(FileObject file in this._fileList)
            {
                if(file.FileType==fileType&&file.Version==fileVersion)
                {
                    fileObject = file;
                    return true;
                }
            }
            fileObject = null;
            return false;
        }
        /// <summary>
        /// Replaces only the first match on type and version; when nothing matches, false is
        /// returned and the list is left unchanged.
        /// </summary>
        public bool UpdateFileInfo(string fileType, string fileVersion, FileObject fileObject)
        {
            if (fileObject == null)
                return false;
            if (fileObject.Data == null)
                return false;
            for (int i = 0; i < this._fileList.Count; i++)
            {
                if (_fileList[i].FileType == fileType && _fileList[i].Version == fileVersion)
                {
                    _fileList[i] = fileObject;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// No duplicate check: adding the same type and version twice queues both, and both are
        /// compressed and written.
        /// </summary>
        public bool AddNewFileInfo(FileObject fileObject)
        {
            if (fileObject == null)
                return false;
            if (fileObject.Data == null)
                return false;
            _fileList.Add(fileObject);
            return true;
        }
        #endregion
        #region 文件头部信息读写

        //发送命令读取软件空间的头部
        private void ReadSpaceHeader(ReadFileParams param)
        {
            ushort addrH=(ushort)(HEADER_START_ADDR >> 16);
            ushort addrL=(ushort)HEADER_START_ADDR;

            // Reads HEADER_LENGTH (512) bytes from the header address and attaches param so the
            // read index travels with the request.
            PackageRequestReadData Pack = new PackageRequestReadData(_deviceInfo.SelectedPortName, ComputerAddr, 
                _deviceInfo.CurSenderIndex, (byte)0x00, (byte)0x00, (ushort)0, addrH, 
                            addrL, 0x00, CommandTimeOut.SENDER_SAVEPARAMS_TIMEOUT,"", (int)HEADER_LENGTH, null, null);
            Pack.UserToken = param;
        }
        //发送命令读取软件空间的非压缩数据
        private void ReadNoCompressData(ReadFileParams param, int length)
        {
            ushort addrH = (ushort)(NON_COMPRESS_AREA_START_ADDR >> 16);
            ushort addrL = (ushort)NON_COMPRESS_AREA_START_ADDR;

            // The caller supplies the length, which the header's non-compressed length field at
            // bytes 8–9 provides.
            PackageRequestReadData Pack = new PackageRequestReadData(_deviceInfo.SelectedPortName,ComputerAddr, _deviceInfo.CurSenderIndex, (byte)0x00, (byte)0x00, (ushort)0, addrH,
                            addrL, 0x00, CommandTimeOut.SENDER_SAVEPARAMS_TIMEOUT,"", length, null, null);
            Pack.UserToken = param;
            
        }
        //发送命令写入软件空间数据
        private void WriteSoftSpaceData(WriteFileParams param)
        {
            ushort addrH = (ushort)(HEADER_START_ADDR >> 16);
            ushort addrL = (ushort)HEADER_START_ADDR;
            // Writes param.Data as one block starting at the header address, so the image must
            // already contain every area at its offset.
            PackageRequestWriteData Pack = new PackageRequestWriteData(_deviceInfo.SelectedPortName,ComputerAddr,
                _deviceInfo.CurSenderIndex,(byte)0x00,(byte)0x00,(ushort)0,addrH,
                addrL, 0x00, CommandTimeOut.SENDER_SAVEPARAMS_TIMEOUT,"", false, param.Data, param.Data.Length, null, null);
            Pack.UserToken = param;
        }
        #endregion

        #region 辅助函数
        private void ClearSoftSpaceBuffer()
        {
            // _fileList and _fileInfoOriginalLength are kept here; CompressFileInfo overwrites the
            // length on the next write.
            Array.Clear(_spaceHeader, 0, this._spaceHeader.Length);
            this._nonCompressDataArea.Clear();
            this._fileInfoCompressDataArea.Clear();
            this._fileCompressDataArea.Clear();
            this._fileInfoList.Clear();
        }
        //数据校验
        private bool DataCheck(byte[] data, ushort checkSum)
        {
            // Recomputes the checksum with Calc_CheckSum and compares it with the stored value.
            UInt16 calc_u16chksum = Calc_CheckSum(data);
            if (calc_u16chksum == checkSum)
                return true;
            return false;
        }
        private UInt16 Calc_CheckSum(byte[] data)
        {
            // Starts at 0x55AA and adds each byte with 16-bit wraparound: {0x10, 0xFF} gives
            // 0x55BA and then 0x56B9. An empty array returns 0x55AA.
            ushort sum = 0x55AA;
            for (int i = 0; i < data.Length; i++)
            {
                sum += data[i];
            }
            return sum;
        }

        private void FindFileInfo(string filename,out FileInfoObject findFileInfo)
        {
            // Matches on FileType only and ignores version, returning the first hit; it yields
            // null when _fileInfoList is empty, which it is after ClearSoftSpaceBuffer until
            // CompressFile runs.
            foreach(FileInfoObject fileInfo in this._fileInfoList)
            {
                if(fileInfo.FileType==filename)
                {
                    findFileInfo = fileInfo;
                    return;
                }
            }
            findFileInfo = null;
        }
        private void CompressFile()
        {
            int oridataLength;
            foreach(FileObject file in this._fileList)
            {
                oridataLength = file.Data.Length;
                // The destination gets twice the source length as capacity, and the native call
                // shrinks sendLen to the actual compressed size.
                int sendLen = oridataLength * 2;
                byte[] oridata = file.Data;
                Byte[] destBytes = new Byte[oridataLength * 2];//目标数据
                byte[] outProps = new byte[5];
                int outPropsSize = outProps.Length;
                // Level 5, a 1 MiB dictionary (1 << 20), lc 3, lp 0, pb 2, fb 32, one thread;
                // CompressFileInfo uses the same settings.
                LzmaCompress(destBytes, ref sendLen, oridata, oridataLength, outProps, ref outPropsSize, 5, 1 << 20, 3, 0, 2, 32, 1);
                // Trims the oversized buffer down to the reported compressed length, so checksums
                // and addresses count only real bytes.
                byte[] compressedData = new byte[sendLen];
                Array.Copy(destBytes, compressedData, sendLen);
                //文件索引区信息
                FileInfoObject fileInfo = new FileInfoObject();
                fileInfo.FileType = file.FileType;
                if(_fileInfoList.Count==0)
                {
                    //第一个文件地址就为初始值
                    fileInfo.Addr = FILE_COMPRESS_AREA_START_ADDR;
                }
                else
                {
                    // Chains addresses: if the first file compressed to 300 bytes, the second
                    // starts at 0x05002000 + 0x12C = 0x0500212C.
                    fileInfo.Addr = (uint)(this._fileInfoList[_fileInfoList.Count - 1].Addr + this._fileInfoList[_fileInfoList.Count - 1].DestLength);
                }
                fileInfo.SrcLength = oridata.Length;
                fileInfo.DestLength = compressedData.Length;
                fileInfo.CheckSum = Calc_CheckSum(compressedData);
                fileInfo.Version = file.Version;
                char[] props = new char[5];
                // Widens each props byte into one char so the five bytes fit the string-typed
                // DecompressProps field.
                for (int j = 0; j < 5; j++)
                {
                    props[j] = (char)outProps[j];
                }
                fileInfo.DecompressProps = new string(props);
                // Appending here in the same loop order as the index entries keeps Addr −
                // 0x05000000 equal to each file's offset in the image.
                _fileCompressDataArea.AddRange(compressedData);
                this._fileInfoList.Add(fileInfo);
            }
        }
        private void CompressFileInfo()
        {
            JsonFileInfoObjectList obj = new JsonFileInfoObjectList();
            obj.SectionFormat = _fileInfoList;
            // Serializes only the public members of each FileInfoObject, under the SectionFormat
            // key.
            string s = JsonConvert.SerializeObject(obj);
            byte[] jsonbyte = Encoding.UTF8.GetBytes(s);
            int oridataLength = jsonbyte.Length;
            int sendLen = oridataLength * 2;
            Byte[] destBytes = new Byte[oridataLength * 2];//目标数据
            byte[] outProps = new byte[5];
            int outPropsSize = outProps.Length;
            LzmaCompress(destBytes, ref sendLen, jsonbyte, oridataLength, outProps, ref outPropsSize, 5, 1 << 20, 3, 0, 2, 32, 1);
            byte[] compressedData = new byte[sendLen];
            Array.Copy(destBytes, compressedData, sendLen);
            _fileInfoCompressDataArea.AddRange(compressedData);
            // Stores the props length little-endian, so a length of 5 becomes 0x05, 0x00, followed
            // by the five props bytes.
            _nonCompressDataArea.Add((byte)outProps.Length);
            _nonCompressDataArea.Add((byte)(outProps.Length >> 8));
            _nonCompressDataArea.AddRange(outProps);
            // Saves the uncompressed JSON length, which ConstructSpaceHeader copies into header
            // bytes 16–19.
            _fileInfoOriginalLength = oridataLength;
        }

        //生成头部，只对头部信息进行校验和，对非压缩数据区的和文件信息区进行校验和
        private void ConstructSpaceHeader()
        {
            Byte[] Nssd = Encoding.UTF8.GetBytes("NSSD");
            // Header bytes 0–3 hold the ASCII tag "NSSD"; the header checksum does not cover them.
            Array.Copy(Nssd, _spaceHeader, 4);//NSSD
            // Holds the checksum slot at zero while the rest is filled; the checksum computed
            // below covers bytes 6–511 and excludes this slot.
            _spaceHeader[4] = 00;
            _spaceHeader[5] = 00;
            UInt16 u16_Version = _headerVersion;//Version
            _spaceHeader[6] = (byte)u16_Version;
            _spaceHeader[7] = (byte)(u16_Version >> 8);

            UInt16 u16_noCompress = (ushort)_nonCompressDataArea.Count;//Length of space non-compressed content
            _spaceHeader[8] = (byte)u16_noCompress;
            _spaceHeader[9] = (byte)(u16_noCompress >> 8);

            UInt16 u16_noCompressChecksum = Calc_CheckSum(_nonCompressDataArea.ToArray());//Checksum of space non-compressed content
            _spaceHeader[10] = (byte)u16_noCompressChecksum;
            _spaceHeader[11] = (byte)(u16_noCompressChecksum >> 8);

            int u32_infoCompressNum = _fileInfoCompressDataArea.Count;//Length of file compression information 
            // Four-byte lengths are stored little-endian, so a compressed index of 300 bytes
            // becomes 2C 01 00 00 at bytes 12–15.
            _spaceHeader[12] = (byte)u32_infoCompressNum;
            _spaceHeader[13] = (byte)(u32_infoCompressNum >> 8);
            _spaceHeader[14] = (byte)(u32_infoCompressNum >> 16);
            _spaceHeader[15] = (byte)(u32_infoCompressNum >> 24);

            int u32_infoNum = _fileInfoOriginalLength;//Length of file original information
            _spaceHeader[16] = (byte)u32_infoNum;
            _spaceHeader[17] = (byte)(u32_infoNum >> 8);
            _spaceHeader[18] = (byte)(u32_infoNum >> 16);
            _spaceHeader[19] = (byte)(u32_infoNum >> 24);

            UInt16 u16_infoCompressChecksum = Calc_CheckSum(_fileInfoCompressDataArea.ToArray());//Checksum of file compression information
            _spaceHeader[20] = (byte)u16_infoCompressChecksum;
            _spaceHeader[21] = (byte)(u16_infoCompressChecksum >> 8);

            byte[] headerChecksumArea = new byte[506];
            // Checksums bytes 6 through 511 (506 bytes), including the zeroed tail that
            // ClearSoftSpaceBuffer guarantees.
            Array.Copy(_spaceHeader, 6, headerChecksumArea, 0, 506);
            UInt16 u16_headerChecksum = Calc_CheckSum(headerChecksumArea);
            _spaceHeader[4] = (byte)u16_headerChecksum;
            _spaceHeader[5] = (byte)(u16_headerChecksum >> 8);
        }
        #endregion
    }
}
