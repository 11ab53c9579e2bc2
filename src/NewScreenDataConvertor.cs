/*
 * Converts LED screen layouts in both directions between the edit-zone form (a list of
 * ILEDDisplayInfo objects) and a per-device form, a dictionary keyed by a byte device ID. Going to
 * the device form, each edit-zone screen is copied into a ScreenDataInSoftSpace that gets a new
 * GUID as its UUID. The screens are then split so that each device key holds its own piece of
 * every screen that has cabinets on that device. Going back, the pieces are merged by UUID, device
 * IDs are written back from the dictionary keys, and cabinets are sorted by position before the
 * screens are rebuilt as Simple, Standard or Complex display info objects. The UUID is the only
 * link between the pieces of one screen, so it must stay unchanged while the data is in device
 * form.
 */
using System;
using System.Collections.Generic;
using Nova.LCT.GigabitSystem.Common;

namespace SCRConversionTool
{
    /// <summary>
    /// Each private step handles the three screen types (FourKTimesTwoK, Standard, Irregular) in
    /// separate if blocks; a screen of any other type falls through every block and is left out of
    /// the output.
    /// </summary>
    public class NewScreenDataConvertor
    {
        public bool GetScreenDataInSoftSpace(List<ILEDDisplayInfo> screenDataInEditZoneList, out Dictionary<byte, List<ScreenDataInSoftSpace>> ScreenDataInSoftSpaceDic)
        {
            // A null input gives a null output and false; an empty list runs through both steps
            // and gives an empty dictionary and true.
            if (screenDataInEditZoneList == null)
            {
                ScreenDataInSoftSpaceDic = null;
                return false;
            }

            // Filled by the out call below; it holds one entry per supported edit-zone screen,
            // each with a freshly generated UUID.
            List<ScreenDataInSoftSpace> integratedScreenDataList = null;

            // 转换编辑区屏幕数据为软件数据
            ConvertFromEditZoneToSoftSpace(screenDataInEditZoneList, out integratedScreenDataList);

            // 根据转换后的屏幕数据获取到每张接收卡的显示数据
            GetDeviceScreenData(integratedScreenDataList, out ScreenDataInSoftSpaceDic);

            // GetDeviceScreenData returns null only for a null list, and the conversion above
            // gives null only for a null input, which was already rejected, so here this works as
            // a guard.
            if (ScreenDataInSoftSpaceDic == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reverse of GetScreenDataInSoftSpace: it merges the per-device pieces by UUID, orders the
        /// cabinets and rebuilds the edit-zone objects. It returns false only for a null
        /// dictionary.
        /// </summary>
        public bool GetScreenDataInEditZone(Dictionary<byte, List<ScreenDataInSoftSpace>> screenDataInSoftSpaceDic, out List<ILEDDisplayInfo> screenDataInEditZoneList)
        {
            if (screenDataInSoftSpaceDic == null)
            {
                screenDataInEditZoneList = null;
                return false;
            }

            List<ScreenDataInSoftSpace> integratedScreenDataList = null;

            // 根据各个设备中屏幕数据获取完整的屏幕数据(根据UUID归并各个设备中数据)
            GetIntegratedScreenData(screenDataInSoftSpaceDic, out integratedScreenDataList);

            // Merging appends cabinets device by device in the order the dictionary yields its
            // keys, so this sort puts them back in a position order. For Irregular screens that
            // order carries straight into ScanBoardRegionInfoList.
            foreach (var screenData in integratedScreenDataList)
            {
                // Orders by YPos, then by XPos, so rows come top to bottom and each row left to
                // right. For example (0,128), (128,0), (0,0) become (0,0), (128,0), (0,128).
                // List.Sort is not stable, so cabinets at the same position may end up in any
                // order.
                screenData.CabinetInDevice.Sort(
                    delegate(CabinetInDevice first, CabinetInDevice second)
                    {
                        if (first.YPos < second.YPos)
                        {
                            return -1;
                        }
                        else if (first.YPos == second.YPos)
                        {
                            if (first.XPos < second.XPos)
                            {
                                return -1;
                            }
                            else if (first.XPos == second.XPos)
                            {
                                return 0;
                            }
                            else
                            {
                                return 1;
                            }
                        }
                        else
                        {
                            return 1;
                        }
                    });
            }

            // 转换完整的屏幕数据为编辑区数据
            ConvertFromSoftSpaceToEditZone(integratedScreenDataList, out screenDataInEditZoneList);

            // For a non-null dictionary the merged list is never null here, so this branch is a
            // guard.
            if (screenDataInEditZoneList == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 取得整合后的屏幕显示数据
        /// </summary>
        /// <param name="screenDataInSoftSpaceDic">输入：多个接收卡的屏幕数据</param>
        /// <param name="integratedScreenDataList">输出：整合后的屏幕数据</param>
        private void GetIntegratedScreenData(Dictionary<byte, List<ScreenDataInSoftSpace>> screenDataInSoftSpaceDic, out List<ScreenDataInSoftSpace> integratedScreenDataList)
        {
            // Writes device IDs into the input objects themselves before merging, so the caller's
            // dictionary is changed by this call.
            if (screenDataInSoftSpaceDic == null)
            {
                integratedScreenDataList = null;
                return;
            }

            integratedScreenDataList = new List<ScreenDataInSoftSpace>();

            // Runs in step with integratedScreenDataList: both get an item at the same time, so an
            // index into uuidList is also an index into the merged list.
            List<string> uuidList = new List<string>();
            foreach (byte devID in screenDataInSoftSpaceDic.Keys)
            {
                foreach (ScreenDataInSoftSpace screenData in screenDataInSoftSpaceDic[devID])
                {
                    // A FourKTimesTwoK screen lives whole on one device, so the dictionary key
                    // becomes its DeviceID.
                    if (screenData.ScrType == LEDDisplyType.FourKTimesTwoK)
                    {
                        screenData.DeviceID = devID;
                    } 
                    else if (screenData.ScrType == LEDDisplyType.Standard)
                    {
                        foreach (var outCabinet in screenData.CabinetInDevice)
                        {
                            // 255 is left as it stands. GetDeviceScreenData files such cabinets
                            // under key 0 but keeps their DevID at 255, so this check lets the 255
                            // value survive a round trip instead of becoming 0.
                            if (outCabinet.DevID != 255)
                            {
                                outCabinet.DevID = devID;
                            }
                        }
                    } 
                    else if (screenData.ScrType == LEDDisplyType.Irregular)
                    {
                        // Irregular cabinets take the key with no exception, because
                        // GetDeviceScreenData files them under their own DevID, 255 included.
                        foreach (var outCabinet in screenData.CabinetInDevice)
                        {
                            outCabinet.DevID = devID;
                        }
                    }
                    
                    string uuid = screenData.UUID;
                    // The first piece seen for a UUID becomes the base copy, and later pieces with
                    // the same UUID only add their cabinets to it. For a FourKTimesTwoK screen
                    // found under two keys, this means the DeviceID of the first one is kept.
                    if (!uuidList.Contains(uuid))
                    {
                        // 不包含
                        uuidList.Add(uuid);
                        var data = new ScreenDataInSoftSpace();
                        screenData.CopyTo(data);
                        integratedScreenDataList.Add(data);
                    }
                    else
                    {
                        // 包含
                        int index = FindScreenIndex(uuidList, uuid);
                        var cbArr = screenData.CabinetInDevice.ToArray();
                        integratedScreenDataList[index].CabinetInDevice.AddRange(cbArr);
                    }
                }
            }
        }

        /// <summary>
        /// 获取每个设备上的屏幕显示数据
        /// </summary>
        /// <param name="integratedScreenDataList">输入：整合后的屏幕显示数据</param>
        /// <param name="screenDataInSoftSpaceDic">输出：每个设备上的屏幕显示数据</param>
        private void GetDeviceScreenData(List<ScreenDataInSoftSpace> integratedScreenDataList, out Dictionary<byte, List<ScreenDataInSoftSpace>> screenDataInSoftSpaceDic)
        {
            // The merged list's objects are reused: a FourKTimesTwoK screen goes into the
            // dictionary as the same object, and Standard and Irregular cabinets are added by
            // reference to new per-device screen objects.
            if (integratedScreenDataList == null)
            {
                screenDataInSoftSpaceDic = null;
                return;
            }

            // A Standard or Irregular screen with no cabinets adds no key, so it is absent from
            // the device form.
            screenDataInSoftSpaceDic = new Dictionary<byte, List<ScreenDataInSoftSpace>>();
            foreach(var screen in integratedScreenDataList)
            {
                LEDDisplyType type = screen.ScrType;
                if (type == LEDDisplyType.FourKTimesTwoK)
                {
                    // The whole screen is filed under its single DeviceID. Two such screens with
                    // the same DeviceID share one list.
                    byte devID = screen.DeviceID;
                    if (!screenDataInSoftSpaceDic.ContainsKey(devID))
                    {
                        List<ScreenDataInSoftSpace> screenList = new List<ScreenDataInSoftSpace>();
                        screenDataInSoftSpaceDic.Add(devID, screenList);
                        screenDataInSoftSpaceDic[devID].Add(screen);
                    }
                    else
                    {
                        screenDataInSoftSpaceDic[devID].Add(screen);
                    }
                }

                if (type == LEDDisplyType.Standard)
                {
                    foreach (var cabinetInDevice in screen.CabinetInDevice)
                    {
                        // The cabinet's own DevID stays unchanged. Only the key is changed, so a
                        // cabinet marked 255 is grouped under device 0 while still carrying 255.
                        byte devID = (byte)cabinetInDevice.DevID;
                        if (devID == 255)
                        {
                            devID = 0;
                        }
                        // The first cabinet for a device creates both the device list and a
                        // partial screen. That partial screen copies the screen-level fields, gets
                        // the same UUID, and holds only this cabinet so far.
                        if (!screenDataInSoftSpaceDic.ContainsKey(devID))
                        {
                            // 第一次,创建集合,加入集合
                            List<ScreenDataInSoftSpace> screenList = new List<ScreenDataInSoftSpace>();
                            screenDataInSoftSpaceDic.Add(devID, screenList);
                            var screenData = new ScreenDataInSoftSpace();
                            screenData.UUID = screen.UUID;
                            screenData.ScrType = screen.ScrType;
                            screenData.VirMode = screen.VirMode;
                            screenData.ScrX = screen.ScrX;
                            screenData.ScrY = screen.ScrY;
                            screenData.CabinetCol = screen.CabinetCol;
                            screenData.CabinetRow = screen.CabinetRow;
                            screenData.CabinetInDevice.Add(cabinetInDevice);
                            screenDataInSoftSpaceDic[devID].Add(screenData);
                        }
                        else
                        {
                            string guid = screen.UUID;
                            // Looks for this screen's piece among the screens already on the
                            // device by matching UUID. For example, a 2×1 screen with cabinets on
                            // devices 0 and 1 ends up as two pieces, one under each key, each with
                            // one cabinet.
                            var findScreen = screenDataInSoftSpaceDic[devID].Find((ScreenDataInSoftSpace screenInList) =>
                                 {
                                     if (screenInList.UUID == guid)
                                     {
                                         return true;
                                     }
                                     else
                                     {
                                         return false;
                                     }
                                 });
                            if (findScreen != null)
                            {
                                // 在同一设备内 含有此屏
                                // 加入箱体信息 
                                findScreen.CabinetInDevice.Add(cabinetInDevice);
                            }
                            else
                            {
                                // 在同一设备内 不含此屏
                                // 创建新屏,并添加至集合内
                                var screenData = new ScreenDataInSoftSpace();
                                screenData.UUID = screen.UUID;
                                screenData.ScrType = screen.ScrType;
                                screenData.VirMode = screen.VirMode;
                                screenData.ScrX = screen.ScrX;
                                screenData.ScrY = screen.ScrY;
                                screenData.CabinetCol = screen.CabinetCol;
                                screenData.CabinetRow = screen.CabinetRow;
                                screenData.CabinetInDevice.Add(cabinetInDevice);
                                screenDataInSoftSpaceDic[devID].Add(screenData);
                            }
                        }
                    }
                }

                // Same split as for Standard, but DevID 255 is not remapped, and the pieces copy
                // only UUID, type and virtual mode, because Irregular screens carry no screen
                // position or cabinet grid.
                if (type == LEDDisplyType.Irregular)
                {
                    foreach (var cabinetInDevice in screen.CabinetInDevice)
                    {
                        byte devID = (byte)cabinetInDevice.DevID;
                        if (!screenDataInSoftSpaceDic.ContainsKey(devID))
                        {
                            // 第一次,创建集合,加入集合
                            List<ScreenDataInSoftSpace> screenList = new List<ScreenDataInSoftSpace>();
                            screenDataInSoftSpaceDic.Add(devID, screenList);
                            var screenData = new ScreenDataInSoftSpace();
                            screenData.UUID = screen.UUID;
                            screenData.ScrType = screen.ScrType;
                            screenData.VirMode = screen.VirMode;
                            screenData.CabinetInDevice.Add(cabinetInDevice);
                            screenDataInSoftSpaceDic[devID].Add(screenData);
                        }
                        else
                        {
                            string guid = screen.UUID;
                            var findScreen = screenDataInSoftSpaceDic[devID].Find((ScreenDataInSoftSpace screenInList) =>
                                 {
                                     if (screenInList.UUID == guid)
                                     {
                                         return true;
                                     }
                                     else
                                     {
                                         return false;
                                     }
                                 });
                            if (findScreen != null)
                            {
                                // 在同一设备内 含有此屏
                                // 加入箱体信息 
                                findScreen.CabinetInDevice.Add(cabinetInDevice);
                            }
                            else
                            {
                                // 在同一设备内 不存在此屏
                                // 创建新屏,并添加至集合内
                                var screenData = new ScreenDataInSoftSpace();
                                screenData.UUID = screen.UUID;
                                screenData.ScrType = screen.ScrType;
                                screenData.VirMode = screen.VirMode;
                                screenData.CabinetInDevice.Add(cabinetInDevice);
                                screenDataInSoftSpaceDic[devID].Add(screenData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 转换软件数据屏幕数据为编辑区屏幕数据
        /// </summary>
        /// <param name="integratedScreenDataList">输入：软件数据屏幕数据</param>
        /// <param name="screenDataInEditZoneList">输出：编辑区屏幕数据</param>
        private void ConvertFromSoftSpaceToEditZone(List<ScreenDataInSoftSpace> integratedScreenDataList, out List<ILEDDisplayInfo> screenDataInEditZoneList)
        {
            // Rebuilds one edit-zone object per merged screen, in list order, choosing the
            // concrete class by ScrType.
            if (integratedScreenDataList == null)
            {
                screenDataInEditZoneList = null;
                return;
            }

            screenDataInEditZoneList = new List<ILEDDisplayInfo>();
            foreach (var screen in integratedScreenDataList)
            {
                LEDDisplyType type = screen.ScrType;

                if (type == LEDDisplyType.FourKTimesTwoK)
                {
                    VirtualModeType virMode = screen.VirMode;
                    // ScrX and ScrY are narrowed to ushort for the edit-zone objects.
                    ushort x = (ushort)screen.ScrX;
                    ushort y = (ushort)screen.ScrY;
                    byte devID = screen.DeviceID;
                    byte portCols = screen.PortCols;
                    byte portRows = screen.PortRows;
                    ushort scanBoardCols = screen.CabinetCol;
                    ushort scanBoardRows = screen.CabinetRow;
                    ushort pixelCols = screen.CabinetWidth;
                    ushort pixelRows = screen.CabinetHeight;

                    List<SimpleLEDDisplayInfo.PortScanBoardInfo> portScanBdInfoList = new List<SimpleLEDDisplayInfo.PortScanBoardInfo>();
                    // Each port's load entry maps field by field onto a PortScanBoardInfo, the
                    // reverse of the mapping in ConvertFromEditZoneToSoftSpace.
                    foreach (var portInfo in screen.OnePortLoadInfo)
                    {
                        var scanBoard = new SimpleLEDDisplayInfo.PortScanBoardInfo();
                        scanBoard.ConnectType = portInfo.LineType;
                        scanBoard.PortIndex = portInfo.Port;
                        scanBoard.ScanBdBegColNo = portInfo.StartCabCol;
                        scanBoard.ScanBdBegRowNo = portInfo.StartCabRow;
                        scanBoard.ScanBdEndColNo = portInfo.EndCabCol;
                        scanBoard.ScanBdEndRowNo = portInfo.EndCabRow;
                        portScanBdInfoList.Add(scanBoard);
                    }

                    var simpleInfo = new SimpleLEDDisplayInfo(pixelCols, pixelRows, scanBoardCols, scanBoardRows,
                        portCols, portRows, devID, x, y, virMode, portScanBdInfoList);

                    screenDataInEditZoneList.Add(simpleInfo);
                }

                // A Standard screen is a grid of CabinetCol × CabinetRow slots. Each slot is
                // filled from the cabinet whose row and column indices point at it.
                if (type == LEDDisplyType.Standard)
                {
                    StandardLEDDisplayInfo standard = new StandardLEDDisplayInfo();

                    standard.VirtualMode = screen.VirMode;
                    standard.X = (ushort)screen.ScrX;
                    standard.Y = (ushort)screen.ScrY;
                    ushort cols = screen.CabinetCol;
                    ushort rows = screen.CabinetRow;
                    standard.SetScreenSbColsAndRows(cols, rows);

                    // Clears sender, port, connect index and size in every slot before filling, so
                    // a slot with no matching cabinet stays zero-sized on device 0. For example, 3
                    // columns × 2 rows clears slots 0 to 5.
                    for (int index = cols * rows, i = 0; i < index; i++)
                    {
                        ScanBoardRegionInfo scan = standard[i];
                        scan.SenderIndex = 0;
                        scan.PortIndex = 0;
                        scan.ConnectIndex = 0;
                        scan.Width = 0;
                        scan.Height = 0;
                    }

                    for (int i = 0; i < screen.CabinetInDevice.Count; i++)
                    {
                        CabinetInDevice device = screen.CabinetInDevice[i];
                        int row = device.RowIndexInScreen;
                        int col = device.ColIndexInScreen;

                        // The indexer takes the column first, then the row. A cabinet at row 1,
                        // column 2 lands in standard[2, 1]. If two cabinets share indices, the
                        // later one overwrites the earlier.
                        ScanBoardRegionInfo scan = standard[col, row];
                        scan.SenderIndex = (byte)device.DevID;
                        scan.PortIndex = (byte)device.NetPort;
                        scan.ConnectIndex = (ushort)device.ConnectID;
                        scan.X = (ushort)device.XPos;
                        scan.Y = (ushort)device.YPos;
                        scan.Width = (ushort)device.Width;
                        scan.Height = (ushort)device.Height;
                        scan.RowIndexInScreen = device.RowIndexInScreen;
                        scan.ColIndexInScreen = device.ColIndexInScreen;
                    }

                    screenDataInEditZoneList.Add(standard);
                }

                // Irregular screens have no grid, so each cabinet becomes one region in the sorted
                // cabinet order, and row and column indices are not carried.
                if (type == LEDDisplyType.Irregular)
                {
                    ComplexLEDDisplayInfo complex = new ComplexLEDDisplayInfo();

                    complex.VirtualMode = screen.VirMode;
                    // Cleared first so that the list holds only the cabinets added below.
                    complex.ScanBoardRegionInfoList.Clear();
                    foreach (var device in screen.CabinetInDevice)
                    {
                        var scan = new ScanBoardRegionInfo();
                        scan.SenderIndex = (byte)device.DevID;
                        scan.PortIndex = (byte)device.NetPort;
                        scan.ConnectIndex = (ushort)device.ConnectID;
                        scan.X = (ushort)device.XPos;
                        scan.Y = (ushort)device.YPos;
                        scan.Width = (ushort)device.Width;
                        scan.Height = (ushort)device.Height;
                        complex.ScanBoardRegionInfoList.Add(scan);
                    }

                    screenDataInEditZoneList.Add(complex);
                }
            }
        }

        /// <summary>
        /// 转换编辑区屏幕数据为软件数据屏幕数据
        /// </summary>
        /// <param name="screenDataInEditZoneList">输入：编辑区屏幕数据</param>
        /// <param name="integratedScreenDataList">输出：软件数据屏幕数据</param>
        private void ConvertFromEditZoneToSoftSpace(List<ILEDDisplayInfo> screenDataInEditZoneList, out List<ScreenDataInSoftSpace> integratedScreenDataList)
        {
            // Builds one ScreenDataInSoftSpace per edit-zone screen, ready for GetDeviceScreenData
            // to split by device.
            if (screenDataInEditZoneList == null)
            {
                integratedScreenDataList = null;
                return;
            }

            integratedScreenDataList = new List<ScreenDataInSoftSpace>();

            foreach(var screen in screenDataInEditZoneList)
            {
                ScreenDataInSoftSpace data = new ScreenDataInSoftSpace();
                LEDDisplyType type = screen.Type;
                // A fresh GUID is made on every call, so the same edit-zone screen gets a
                // different UUID each time it is converted. Only the pieces produced by one call
                // share a UUID.
                data.UUID = Guid.NewGuid().ToString();
                if (type == LEDDisplyType.FourKTimesTwoK)
                {
                    // The cast is chosen by the Type property, so the object's actual class must
                    // match its Type, or the cast throws InvalidCastException.
                    SimpleLEDDisplayInfo info = (SimpleLEDDisplayInfo)screen;

                    data.ScrType = type;
                    data.VirMode = info.VirtualMode;
                    data.ScrX = info.X;
                    data.ScrY = info.Y;
                    data.DeviceID = info.SenderIndex;
                    data.PortCols = info.PortCols;
                    data.PortRows = info.PortRows;
                    data.CabinetCol = info.ScanBdCols;
                    data.CabinetRow = info.ScanBdRows;
                    data.CabinetWidth = info.PixelColsInScanBd;
                    data.CabinetHeight = info.PixelRowsInScanBd;
                    // Cleared so that only this screen's port entries are present.
                    data.OnePortLoadInfo.Clear();
                    foreach (var scanBoard in info.PortScanBdInfoList)
                    {
                        OnePortLoadInfo onePort = new OnePortLoadInfo();
                        onePort.LineType = scanBoard.ConnectType;
                        onePort.Port = scanBoard.PortIndex;
                        onePort.StartCabCol = scanBoard.ScanBdBegColNo;
                        onePort.StartCabRow = scanBoard.ScanBdBegRowNo;
                        onePort.EndCabCol = scanBoard.ScanBdEndColNo;
                        onePort.EndCabRow = scanBoard.ScanBdEndRowNo;
                        data.OnePortLoadInfo.Add(onePort);
                    }
                    integratedScreenDataList.Add(data);
                }
                
                if(type == LEDDisplyType.Standard)
                {
                    StandardLEDDisplayInfo info = (StandardLEDDisplayInfo)screen;
                
                    data.ScrType = type;
                    data.VirMode = info.VirtualMode;
                    data.ScrX = info.X;
                    data.ScrY = info.Y;
                    data.CabinetCol = info.ScanBoardCols;
                    data.CabinetRow = info.ScanBoardRows;

                    ushort sbCol = info.ScanBoardCols;
                    ushort sbRow = info.ScanBoardRows;

                    data.CabinetInDevice.Clear();
                    // Copies every grid slot, including empty ones, and expects ScannerRegionList
                    // to hold at least ScanBoardCols × ScanBoardRows entries. For example, 4 × 3
                    // reads entries 0 to 11, and each slot becomes a cabinet that
                    // GetDeviceScreenData later files under that slot's SenderIndex.
                    for (int i = 0; i < sbCol * sbRow; i++)
                    {
                        ScanBoardRegionInfo scan = info.ScannerRegionList[i];
                        CabinetInDevice cabinet = new CabinetInDevice();
                        cabinet.DevID = scan.SenderIndex;
                        cabinet.NetPort = scan.PortIndex;
                        cabinet.ConnectID = scan.ConnectIndex;
                        cabinet.XPos = scan.X;
                        cabinet.YPos = scan.Y;
                        cabinet.Width = scan.Width;
                        cabinet.Height = scan.Height;
                        cabinet.RowIndexInScreen = scan.RowIndexInScreen;
                        cabinet.ColIndexInScreen = scan.ColIndexInScreen;
                        data.CabinetInDevice.Add(cabinet);
                    }
                    integratedScreenDataList.Add(data);
                }
                
                if(type == LEDDisplyType.Irregular)
                {
                    // Only virtual mode and the region list are taken. ScrX, ScrY and the grid
                    // fields stay at their defaults for Irregular screens.
                    ComplexLEDDisplayInfo info = (ComplexLEDDisplayInfo)screen;
                
                    data.ScrType = type;
                    data.VirMode = info.VirtualMode;
                    data.CabinetInDevice.Clear();
                    foreach(var scan in info.ScanBoardRegionInfoList)
                    {
                        CabinetInDevice cabinet = new CabinetInDevice();
                        cabinet.DevID = scan.SenderIndex;
                        cabinet.NetPort = scan.PortIndex;
                        cabinet.ConnectID = scan.ConnectIndex;
                        cabinet.XPos = scan.X;
                        cabinet.YPos = scan.Y;
                        cabinet.Width = scan.Width;
                        cabinet.Height = scan.Height;
                        data.CabinetInDevice.Add(cabinet);
                    }
                    integratedScreenDataList.Add(data);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the index of the last entry equal to guid, or -1 when there
        /// is none. Callers add only unique UUIDs, so at most one entry can match.
        /// </summary>
        private int FindScreenIndex(List<string> guidList, string guid)
        {
            int index = -1;
            for (int i = 0; i < guidList.Count; i++)
            {
                if (guid == guidList[i])
                {
                    index = i;
                }
            }
            return index;
        }
    }
}
