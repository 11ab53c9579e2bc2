// Stand-in for the outside SDK (namespace Nova.Message.Common), which is not shipped with the
// project: the request packets for the sender cards, with only the members that the project's
// files call. Nothing sends them here; the program turns each write into a record of its .bin file.

namespace Nova.Message.Common
{
    /// <summary>
    /// A write to one device: DesAddr is the sender, PortAddr the port and ScanBoardAddr the scan
    /// board, and HighAddr and LowAddr are the halves of the 32-bit register address.
    /// </summary>
    public class PackageRequestWrite
    {
        public byte DeviceType { get; set; }
        public ushort HighAddr { get; set; }
        public ushort LowAddr { get; set; }
        public byte DesAddr { get; set; }
        public byte PortAddr { get; set; }
        public ushort ScanBoardAddr { get; set; }
        public object UserToken { get; set; }
    }

    public class PackageRequestWriteData : PackageRequestWrite
    {
        public PackageRequestWriteData(string portName, byte srcAddr, byte desAddr, byte portAddr, byte deviceType,
            ushort scanBoardAddr, ushort highAddr, ushort lowAddr, byte reserved, int timeout, string commandName,
            bool isBroadcast, byte[] data, int dataLength, object callback, object userToken)
        {
            DesAddr = desAddr;
            PortAddr = portAddr;
            DeviceType = deviceType;
            ScanBoardAddr = scanBoardAddr;
            HighAddr = highAddr;
            LowAddr = lowAddr;
            Data = data;
            DataLength = dataLength;
            UserToken = userToken;
        }

        public byte[] Data { get; set; }
        public int DataLength { get; set; }
    }

    /// <summary>
    /// A write whose data is the whole of a file.
    /// </summary>
    public class PackageRequestWriteFile : PackageRequestWrite
    {
        public string FileNameWithPath { get; set; }
    }

    public class PackageRequestReadData
    {
        public PackageRequestReadData(string portName, byte srcAddr, byte desAddr, byte portAddr, byte deviceType,
            ushort scanBoardAddr, ushort highAddr, ushort lowAddr, byte reserved, int timeout, string commandName,
            int readLength, object callback, object userToken)
        {
            UserToken = userToken;
        }

        public object UserToken { get; set; }
    }
}
