/*
 * Carries the settings for one write to a scan board: the sender connection number, the target
 * address, the device type, the bytes to write and a delay, plus byte and ushort address fields.
 * There is no logic; each property reads or writes its own backing field.
 */
using Newtonsoft.Json;
using Nova.LCT.GigabitSystem.Common;

namespace SCRConversionTool
{
    /// <summary>
    /// 存储扫描板参数
    /// </summary>
    public class ScanBdRecordAndSendParams
    {
        private uint _sendBdAddr;//连接序号

        /// <summary>
        /// 连接序号
        /// </summary>
        public uint SendBdAddr
        {
            get { return _sendBdAddr; }
            set { _sendBdAddr = value; }
        }

        private uint _scanBdAddr;//目标地址

        /// <summary>
        /// 目标地址
        /// </summary>
        public uint ScanBdAddr
        {
            get { return _scanBdAddr; }
            set { _scanBdAddr = value; }
        }

        private DeviceTypes _deviceType;  //设备类型

        /// <summary>
        /// 设备类型
        /// </summary>
        public DeviceTypes DeviceType
        {
            get { return _deviceType; }
            set { _deviceType = value; }
        }

        /// <summary>
        /// The setter keeps the caller's array reference, so later changes the caller makes to that
        /// array show through this property.
        /// </summary>
        private byte[] _paramsData;//需要写入的参数数组

        /// <summary>
        /// 需要写入的参数数组
        /// </summary>
        public byte[] ParamsData
        {
            get { return _paramsData; }
            set { _paramsData = value; }
        }

        /// <summary>
        /// Stored without a range check, so negative values are kept as given.
        /// </summary>
        private int _delayMillisecond;

        /// <summary>
        /// 延时
        /// </summary>
        public int DelayMillisecond
        {
            get { return _delayMillisecond; }
            set { _delayMillisecond = value; }
        }

        /// <summary>
        /// Like the other address fields, stored as given with no link to ScanBdAddr or SendBdAddr.
        /// </summary>
        private byte _addr;

        public byte Addr
        {
            get { return _addr; }
            set { _addr = value; }
        }
        private byte _portAddr;

        public byte PortAddr
        {
            get { return _portAddr; }
            set { _portAddr = value; }
        }
        private ushort _scanBoardAddr;

        public ushort ScanBoardAddr
        {
            get { return _scanBoardAddr; }
            set { _scanBoardAddr = value; }
        }

    }
}
