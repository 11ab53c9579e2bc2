// Stand-in for the outside SDK (namespace Nova.Equipment.Protocol.TGProtocol), which is not shipped
// with the project. The devices are not rebuilt: each Set method returns the write packet for one
// setting, addressed to the sender, port and scan board its arguments name, at a register address
// of this stand-in's own (one per setting, and one per port or DVI where those are named), with the
// value it was given as little-endian bytes, or the byte array it was given as it is.
using System.Linq;
using Nova.LCT.GigabitSystem.Common;
using Nova.Message.Common;

namespace Nova.LCT.GigabitSystem.DataClass
{
}

namespace Nova.LCT.GigabitSystem.ProtocolEnum
{
}

namespace Nova.Equipment.Protocol.TGProtocol.Parse
{
}

namespace Nova.Equipment.Protocol.TGProtocol
{
    public static class TGProtocolParser
    {
        private const byte ComputerAddr = 0xFE;
        // The register of port or DVI n lies n * IndexStride above that of port or DVI 0.
        private const uint IndexStride = 0x100;

        private const uint DistributePortSetingAddr = 0x00000100;
        private const uint ComplexCfgScreenFlagAddr = 0x00000102;
        private const uint VirtualEnableAddr = 0x00000104;
        private const uint VirtualMapAddr = 0x00000106;
        private const uint ScreenConfigFlagAddr = 0x00000108;
        private const uint SaveSendCardsParametersAddr = 0x0000010A;
        private const uint RealDviWidthAddr = 0x0000010C;
        private const uint DviOffsetXAddr = 0x00000200;
        private const uint DviOffsetYAddr = 0x00000202;
        private const uint DviWidthAddr = 0x00000204;
        private const uint DviHeightAddr = 0x00000206;
        private const uint MasterOrSlaveAddr = 0x00001000;
        private const uint PortOffsetXAddr = 0x00001002;
        private const uint PortOffsetYAddr = 0x00001004;
        private const uint PortWidthAddr = 0x00001006;
        private const uint PortHeightAddr = 0x00001008;
        private const uint DistributeNumberInPortAddr = 0x0000100A;
        private const uint NumberInPortAddr = 0x0000100C;
        private const uint PortEnableAddr = 0x0000100E;
        private const uint PortScannerXYDataAddr = 0x00100000;
        private const uint ScaleInfoAddr = 0x00000300;
        private const uint ControlWidthAddr = 0x00000302;
        private const uint ControlHeightAddr = 0x00000304;
        private const uint RecaculateParameterAddr = 0x00000306;
        private const uint SaveDistributeParametersAddr = 0x00000308;
        private const uint ParameterStore2SpiFlashAddr = 0x0000030A;

        private static PackageRequestWriteData Write(DeviceTypes deviceType, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, uint address, byte[] data, object userToken)
        {
            return new PackageRequestWriteData("", ComputerAddr, senderIndex, portIndex, (byte)deviceType, scanBoardIndex,
                (ushort)(address >> 16), (ushort)address, 0, 0, "", false, data, data.Length, null, userToken);
        }

        private static PackageRequestWriteData WriteSender(byte senderIndex, uint address, byte[] data, object userToken)
        {
            return Write(DeviceTypes.Sender, senderIndex, 0, 0, address, data, userToken);
        }

        private static PackageRequestWriteData WritePort(byte senderIndex, int portIndex, uint address, byte[] data, object userToken)
        {
            return Write(DeviceTypes.Sender, senderIndex, (byte)portIndex, 0, (uint)(address + portIndex * IndexStride), data, userToken);
        }

        private static byte[] Bytes(long value, int size)
        {
            return Enumerable.Range(0, size).Select(i => (byte)(value >> (8 * i))).ToArray();
        }

        public static PackageRequestWriteData SetSender_DistributePortSeting(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte[] data, object callback, object userToken)
        {
            return WriteSender(senderIndex, DistributePortSetingAddr, data, userToken);
        }

        public static PackageRequestWriteData SetSender_ComplexCfgScreenFlagSpace(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, bool isComplexScreen, object callback, object userToken)
        {
            return WriteSender(senderIndex, ComplexCfgScreenFlagAddr, Bytes(isComplexScreen ? 1 : 0, 1), userToken);
        }

        public static PackageRequestWriteData SetVirtualEnable(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, VirtualModeType virtualMode, object callback, object userToken)
        {
            return WriteSender(senderIndex, VirtualEnableAddr, Bytes((int)virtualMode, 1), userToken);
        }

        public static PackageRequestWriteData SetVirtualMap(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, int virtualMap, object callback, object userToken)
        {
            return WriteSender(senderIndex, VirtualMapAddr, Bytes(virtualMap, 4), userToken);
        }

        public static PackageRequestWriteData SetMasterOrSlave(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, int portIndex, bool isMaster, object callback, object userToken)
        {
            return WritePort(senderIndex, portIndex, MasterOrSlaveAddr, Bytes(isMaster ? 1 : 0, 1), userToken);
        }

        public static PackageRequestWriteData SetDviOffsetX(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, int dviIndex, ushort offsetX, object callback, object userToken)
        {
            return WriteSender(senderIndex, (uint)(DviOffsetXAddr + dviIndex * IndexStride), Bytes(offsetX, 2), userToken);
        }

        public static PackageRequestWriteData SetDviOffsetY(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, int dviIndex, ushort offsetY, object callback, object userToken)
        {
            return WriteSender(senderIndex, (uint)(DviOffsetYAddr + dviIndex * IndexStride), Bytes(offsetY, 2), userToken);
        }

        public static PackageRequestWriteData SetDviWidth(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, int dviIndex, int width, object callback, object userToken)
        {
            return WriteSender(senderIndex, (uint)(DviWidthAddr + dviIndex * IndexStride), Bytes(width, 4), userToken);
        }

        public static PackageRequestWriteData SetDviHeight(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, int dviIndex, ushort height, object callback, object userToken)
        {
            return WriteSender(senderIndex, (uint)(DviHeightAddr + dviIndex * IndexStride), Bytes(height, 2), userToken);
        }

        public static PackageRequestWriteData SetRealDviWidth(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, int width, object callback, object userToken)
        {
            return WriteSender(senderIndex, RealDviWidthAddr, Bytes(width, 4), userToken);
        }

        public static PackageRequestWriteData SetPortOffsetX(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte portIndex, ushort offsetX, object callback, object userToken)
        {
            return WritePort(senderIndex, portIndex, PortOffsetXAddr, Bytes(offsetX, 2), userToken);
        }

        public static PackageRequestWriteData SetPortOffsetY(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte portIndex, ushort offsetY, object callback, object userToken)
        {
            return WritePort(senderIndex, portIndex, PortOffsetYAddr, Bytes(offsetY, 2), userToken);
        }

        public static PackageRequestWriteData SetPortWidth(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte portIndex, ushort width, object callback, object userToken)
        {
            return WritePort(senderIndex, portIndex, PortWidthAddr, Bytes(width, 2), userToken);
        }

        public static PackageRequestWriteData SetPortHeight(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte portIndex, ushort height, object callback, object userToken)
        {
            return WritePort(senderIndex, portIndex, PortHeightAddr, Bytes(height, 2), userToken);
        }

        /// <summary>
        /// The data holds the distributor's sub-port, the card type and the count.
        /// </summary>
        public static PackageRequestWriteData SetDistributeNumberOfCardOrScanBoardInPort(string portName, byte senderIndex,
            byte portIndex, ushort scanBoardIndex, int timeout, string commandName, bool isBroadcast, int subPortIndex,
            CardType cardType, ushort count, object callback, object userToken)
        {
            var data = Bytes(subPortIndex, 1).Concat(Bytes((int)cardType, 1)).Concat(Bytes(count, 2)).ToArray();
            return Write(DeviceTypes.ScanBoard, senderIndex, portIndex, scanBoardIndex,
                (uint)(DistributeNumberInPortAddr + portIndex * IndexStride), data, userToken);
        }

        /// <summary>
        /// The data holds the card type and the count.
        /// </summary>
        public static PackageRequestWriteData SetNumberOfCardOrScanBoardInPort(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte portIndex, CardType cardType, ushort count, object callback,
            object userToken)
        {
            var data = Bytes((int)cardType, 1).Concat(Bytes(count, 2)).ToArray();
            return WritePort(senderIndex, portIndex, NumberInPortAddr, data, userToken);
        }

        public static PackageRequestWriteData SetPortEnable(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte portIndex, byte[] data, object callback, object userToken)
        {
            return WritePort(senderIndex, portIndex, PortEnableAddr, data, userToken);
        }

        public static PackageRequestWriteData SetEthernetPortScannerXYData(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte portIndex, byte[] xyData, object callback, object userToken)
        {
            return Write(DeviceTypes.Sender, senderIndex, portIndex, 0, (uint)(PortScannerXYDataAddr + portIndex * 0x10000),
                xyData, userToken);
        }

        public static PackageRequestWriteData SetScaleInfo(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int timeout, string commandName, bool isBroadcast, byte scaleInfo, object callback,
            object userToken)
        {
            return Write(DeviceTypes.ScanBoard, senderIndex, portIndex, scanBoardIndex, ScaleInfoAddr, Bytes(scaleInfo, 1),
                userToken);
        }

        public static PackageRequestWriteData SetControlWidth(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int timeout, string commandName, bool isBroadcast, ushort width, object callback,
            object userToken)
        {
            return Write(DeviceTypes.ScanBoard, senderIndex, portIndex, scanBoardIndex, ControlWidthAddr, Bytes(width, 2),
                userToken);
        }

        public static PackageRequestWriteData SetControlHeight(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int timeout, string commandName, bool isBroadcast, ushort height, object callback,
            object userToken)
        {
            return Write(DeviceTypes.ScanBoard, senderIndex, portIndex, scanBoardIndex, ControlHeightAddr, Bytes(height, 2),
                userToken);
        }

        public static PackageRequestWriteData SetRecaculateParameter(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int timeout, string commandName, bool isBroadcast, byte value, object callback,
            object userToken)
        {
            return Write(DeviceTypes.ScanBoard, senderIndex, portIndex, scanBoardIndex, RecaculateParameterAddr,
                Bytes(value, 1), userToken);
        }

        public static PackageRequestWriteData SetSender_SoftwareSpace(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, uint address, int length, byte[] data, object callback, object userToken)
        {
            return WriteSender(senderIndex, address, data.Take(length).ToArray(), userToken);
        }

        public static PackageRequestWriteData SetSender_ScreenConfigFlagSpace(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte[] data, object callback, object userToken)
        {
            return WriteSender(senderIndex, ScreenConfigFlagAddr, data, userToken);
        }

        public static PackageRequestWriteData SetSaveSendCardsParameters(string portName, byte senderIndex, int timeout,
            string commandName, bool isBroadcast, byte value, object callback, object userToken)
        {
            return WriteSender(senderIndex, SaveSendCardsParametersAddr, Bytes(value, 1), userToken);
        }

        public static PackageRequestWriteData SetSaveDistributeParameters(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int timeout, string commandName, bool isBroadcast, byte value, object callback,
            object userToken)
        {
            return Write(DeviceTypes.ScanBoard, senderIndex, portIndex, scanBoardIndex, SaveDistributeParametersAddr,
                Bytes(value, 1), userToken);
        }

        public static PackageRequestWriteData SetParameterStore2SpiFlash(string portName, byte senderIndex, byte portIndex,
            ushort scanBoardIndex, int timeout, string commandName, bool isBroadcast, byte value, object callback,
            object userToken)
        {
            return Write(DeviceTypes.ScanBoard, senderIndex, portIndex, scanBoardIndex, ParameterStore2SpiFlashAddr,
                Bytes(value, 1), userToken);
        }
    }
}
