/*
 * Turns a chassis's LED screen layouts into region data for sender cards: scan board rectangles,
 * the DVI rectangle each sender covers, and the port rectangles inside it. The list overloads of
 * GetSenderAllRegionInfo first collect the scan boards of every screen, zooming clones of them,
 * then group the boards by SenderIndex, then take bounding boxes per sender and, in the fuller
 * overload, per port within each sender. Simple screens are first expanded into boards by the
 * single-screen overload, which splits the graphics output into an equal DVI grid taken from the
 * constructor. Each list overload clears and refills the shared per-screen board dictionary.
 */
using Newtonsoft.Json;
using Nova.LCT.GigabitSystem.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SCRConversionTool
{
    /// <summary>
    /// 机箱级别的硬件分布信息计算器：计算发送卡的扫描板分布信息和发送卡的屏体及硬件信息， 如扫描板、端口、DVI 的区域信息。
    /// </summary>
    public class HardwareDistributionCaculator
    {
        /// <summary>
        /// Supplies the graphics size and the DVI port grid used to split the output into equal DVI
        /// cells; when it is null the simple-screen overload fails at once.
        /// </summary>
        private GraphicsDVIPortInfo _graphicsDviInf;                                             //点亮DVI信息
        //每个屏所有扫描板
        private Dictionary<int, List<ScanBoardRegionInfo>> _lastScreenScanBdRegion = new Dictionary<int, List<ScanBoardRegionInfo>>();
        /// <summary>
        /// 每个屏所有扫描板
        /// </summary>
        public Dictionary<int, List<ScanBoardRegionInfo>> LastScreenScanBdRegion
        {
            // Hands out the live dictionary, so callers see it cleared and refilled by each list
            // overload; keys are positions in the ledDisplayList of the last call.
            get { return _lastScreenScanBdRegion; }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="graphicsDviInf">点亮DVI信息</param>
        public HardwareDistributionCaculator(GraphicsDVIPortInfo graphicsDviInf)
        {
            // A null value is accepted here; the simple-screen overload then returns false instead
            // of computing regions.
            _graphicsDviInf = graphicsDviInf;
        }

        /// <summary>
        /// 获取发送卡里第一个DVI的屏体信息
        /// </summary>
        /// <param name="simplyLedInf">屏体信息</param>
        /// <param name="scanBdRegionList">获取到的屏体信息</param>
        /// <returns>成功、失败</returns>
        public bool GetSenderAllRegionInfo(SimpleLEDDisplayInfo simplyLedInf, out List<ScanBoardRegionInfo> scanBdRegionList)
        {
            List<SenderDVIRegionInfo> dviRegionList = null;
            List<SenderPortRegionInfo> portRegionList = null;
            scanBdRegionList = null;
            // Without a DVI layout no split can be made, so the method returns false with
            // scanBdRegionList still null.
            if (_graphicsDviInf == null)
            {
                return false;
            }
            // The screen's rectangle in graphics coordinates: origin from the screen position,
            // size from board count times pixels per board, so 4 board columns of 128 pixels give
            // a width of 512.
            Rectangle screenRegion = new Rectangle();
            screenRegion.X = (int)simplyLedInf.X;
            screenRegion.Y = (int)simplyLedInf.Y;
            screenRegion.Width = simplyLedInf.ScanBdCols * simplyLedInf.PixelColsInScanBd;
            screenRegion.Height = simplyLedInf.ScanBdRows * simplyLedInf.PixelRowsInScanBd;
            dviRegionList = new List<SenderDVIRegionInfo>();
            // The graphics area is cut into equal cells, one per DVI port in the grid; a 1920-wide
            // output over 2 DVI columns gives cells 960 wide.
            UInt16 dviWidth = Convert.ToUInt16(_graphicsDviInf.GraphicsWidth / _graphicsDviInf.DviPortCols);
            UInt16 dviHeight = Convert.ToUInt16(_graphicsDviInf.GraphicsHeight / _graphicsDviInf.DviPortRows);
            Rectangle dviRegion = new Rectangle();
            Rectangle intersectRegion = new Rectangle();
            dviRegion.Width = dviWidth;
            dviRegion.Height = dviHeight;
            //按DVI分配，计算每个DVI区域内的屏区
            for (int rowCounter = 0; rowCounter < _graphicsDviInf.DviPortRows; rowCounter++)
            {
                // Visits every DVI cell row by row and keeps only the part of the screen that
                // falls inside it.
                for (int colCounter = 0; colCounter < _graphicsDviInf.DviPortCols; colCounter++)
                {
                    // The cell origin comes from its grid position, so column 1 of 960-wide cells
                    // starts at X = 960.
                    dviRegion.X = colCounter * dviWidth;
                    dviRegion.Y = rowCounter * dviHeight;
                    //如果DVI区域跟屏体区域有相交
                    if (dviRegion.IntersectsWith(screenRegion))
                    {
                        // Offsets below are taken from the cell origin, so a screen starting at X
                        // = 1000 inside the cell at 960 gets X = 40; the intersection lies inside
                        // the cell, so the differences are never negative.
                        intersectRegion = Rectangle.Intersect(dviRegion, screenRegion);
                        SenderDVIRegionInfo sendDviInf = new SenderDVIRegionInfo();
                        sendDviInf.SenderIndex = simplyLedInf.SenderIndex;
                        sendDviInf.X = Convert.ToUInt16(intersectRegion.X - dviRegion.X);
                        sendDviInf.Y = Convert.ToUInt16(intersectRegion.Y - dviRegion.Y);
                        sendDviInf.Width = Convert.ToUInt16(intersectRegion.Width);
                        sendDviInf.Height = Convert.ToUInt16(intersectRegion.Height);
                        dviRegionList.Add(sendDviInf);
                    }
                }
            }
            //属于这个DVI端口的RecvBox信息
            scanBdRegionList = new List<ScanBoardRegionInfo>();
            portRegionList = new List<SenderPortRegionInfo>();
            // Every port of the screen is visited by a flat index from 0 to PortCols × PortRows −
            // 1, and each index is resolved to its board range by GetPortScanBoardInfo.
            int totalPortCount = simplyLedInf.PortCols * simplyLedInf.PortRows;
            SimpleLEDDisplayInfo.PortScanBoardInfo portScanBdInfo;
            for (int portCounter = 0; portCounter < totalPortCount; portCounter++)
            {
                SenderPortRegionInfo sendPortInf = new SenderPortRegionInfo();
                sendPortInf.SenderIndex = simplyLedInf.SenderIndex;
                portScanBdInfo = simplyLedInf.GetPortScanBoardInfo(portCounter);
                sendPortInf.PortIndex = portScanBdInfo.PortIndex;
                // The port rectangle is in pixels relative to the screen; the end column is
                // exclusive, so begin 2 and end 5 with 128-pixel boards give X = 256 and width
                // 384.
                sendPortInf.X = Convert.ToUInt16(portScanBdInfo.ScanBdBegColNo * simplyLedInf.PixelColsInScanBd);
                sendPortInf.Y = Convert.ToUInt16(portScanBdInfo.ScanBdBegRowNo * simplyLedInf.PixelRowsInScanBd);
                sendPortInf.Width = Convert.ToUInt16((portScanBdInfo.ScanBdEndColNo - portScanBdInfo.ScanBdBegColNo) * simplyLedInf.PixelColsInScanBd);
                sendPortInf.Height = Convert.ToUInt16((portScanBdInfo.ScanBdEndRowNo - portScanBdInfo.ScanBdBegRowNo) * simplyLedInf.PixelRowsInScanBd);
                // Board counts of the port, using the same exclusive end as the rectangle; they
                // size the loops and the chain index arithmetic below.
                int colsCounter = portScanBdInfo.ScanBdEndColNo - portScanBdInfo.ScanBdBegColNo;
                int rowsCounter = portScanBdInfo.ScanBdEndRowNo - portScanBdInfo.ScanBdBegRowNo;
                // i is the board row inside the port and j the board column, so every board of the
                // port is created once.
                for (int i = 0; i < rowsCounter; i++)
                {
                    for (int j = 0; j < colsCounter; j++)
                    {
                        ScanBoardRegionInfo scanBdInf = new ScanBoardRegionInfo();
                        scanBdInf.SenderIndex = simplyLedInf.SenderIndex;
                        scanBdInf.PortIndex = portScanBdInfo.PortIndex;
                        scanBdInf.XInPort = Convert.ToUInt16(j * simplyLedInf.PixelColsInScanBd);
                        scanBdInf.YInPort = Convert.ToUInt16(i * simplyLedInf.PixelRowsInScanBd);
                        scanBdInf.Width = simplyLedInf.PixelColsInScanBd;
                        scanBdInf.Height = simplyLedInf.PixelRowsInScanBd;
                        // The absolute position adds the board offset inside the port, the port
                        // offset inside the screen and the screen position.
                        scanBdInf.X = Convert.ToUInt16(scanBdInf.XInPort + sendPortInf.X + simplyLedInf.X);
                        scanBdInf.Y = Convert.ToUInt16(scanBdInf.YInPort + sendPortInf.Y + simplyLedInf.Y);
                        // ConnectIndex is the board's place on the port's serpentine cable run;
                        // each case picks where the run starts and whether it snakes along rows or
                        // columns.
                        switch (portScanBdInfo.ConnectType)
                        {
                            //横坐标正顺，纵坐标正顺
                            case ScanBoardConnectType.HorizAndVertNormal:
                                // Run starts top-left along rows: even rows go left to right, odd
                                // rows come back; with 3 columns, row 1 column 0 gets 1 × 3 + 3 −
                                // 0 − 1 = 5.
                                if (i % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(i * colsCounter + j);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(i * colsCounter + colsCounter - j - 1);
                                }
                                break;
                            //横坐标正顺，纵坐标逆顺
                            case ScanBoardConnectType.HorizAndVertReverse:
                                // Same row snake but counted from the bottom row: with 2 rows, the
                                // bottom row i = 1 becomes chain row 0 and is numbered 0, 1, 2
                                // left to right.
                                if ((rowsCounter - i - 1) % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((rowsCounter - i - 1) * colsCounter + j);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((rowsCounter - i - 1) * colsCounter + colsCounter - j - 1);
                                }
                                break;
                            //横坐标正顺，纵坐标正顺：水平换行摆放接线方式
                            case ScanBoardConnectType.HorizNormalVertBottom:
                                // Run snakes along columns: even columns go top to bottom, odd
                                // columns go back up; with 4 rows, column 1 row 0 gets 1 × 4 + 4 −
                                // 0 − 1 = 7.
                                if (j % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(j * rowsCounter + i);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(j * rowsCounter + rowsCounter - i - 1);
                                }
                                break;
                            //横坐标正顺，纵坐标逆顺：水平换行摆放接线方式
                            case ScanBoardConnectType.HorizNormalVertTop:
                                // Column snake starting at the bottom: even columns run bottom to
                                // top, so with 4 rows column 0 row 3 gets 0.
                                if (j % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(j * rowsCounter + rowsCounter - i - 1);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(j * rowsCounter + i);
                                }
                                break;
                            //横坐标逆顺，纵坐标正顺
                            case ScanBoardConnectType.HorizAndVertReverseNormal:
                                // Row snake from the top that starts right to left: with 3
                                // columns, row 0 column 2 gets 0 and row 1 column 0 gets 3.
                                if (i % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(i * colsCounter + colsCounter - j - 1);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16(i * colsCounter + j);
                                }
                                break;
                            //横坐标逆顺，纵坐标逆顺
                            case ScanBoardConnectType.HorizAndVertReverseReverse:
                                // Row snake from the bottom row that starts right to left, so the
                                // bottom-right board gets 0.
                                if ((rowsCounter - i - 1) % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((rowsCounter - i - 1) * colsCounter + colsCounter - j - 1);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((rowsCounter - i - 1) * colsCounter + j);
                                }
                                break;
                            //横坐标逆顺，纵坐标正顺：水平换行摆放接线方式
                            case ScanBoardConnectType.HorizReverseVertBottom:
                                // Column snake counted from the rightmost column, which runs top
                                // to bottom; with 4 rows, the top-right board gets 0.
                                if ((colsCounter - j - 1) % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((colsCounter - j - 1) * rowsCounter + i);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((colsCounter - j - 1) * rowsCounter + rowsCounter - i - 1);
                                }
                                break;
                            //横坐标逆顺，纵坐标逆顺：水平换行摆放接线方式
                            case ScanBoardConnectType.HorizReverseVertTop:
                                // Column snake from the rightmost column that runs bottom to top,
                                // so the bottom-right board gets 0.
                                if ((colsCounter - j - 1) % 2 == 0)
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((colsCounter - j - 1) * rowsCounter + rowsCounter - i - 1);
                                }
                                else
                                {
                                    scanBdInf.ConnectIndex = Convert.ToUInt16((colsCounter - j - 1) * rowsCounter + i);
                                }
                                break;
                        }
                        // A connect type outside these eight cases leaves ConnectIndex untouched
                        // by the switch.
                        scanBdRegionList.Add(scanBdInf);
                    }
                }
                portRegionList.Add(sendPortInf);
            }
            return true;
        }

        /// <summary>
        /// 获取发送卡里所有的DVI的所有屏体信息,当标准显示屏
        /// </summary>
        /// <param name="standardLedInfo">标准显示屏</param>
        /// <param name="dviRegionList">dvi扫描板分布信息集合</param>
        /// <param name="portRegionList">dvi的端口信息集合</param>
        /// <param name="scanBdRegionList">dvi的所有扫描板集合</param>
        /// <returns>成功、失败</returns>
        public bool GetSenderAllRegionInfo(List<StandardLEDDisplayInfo> standardLedInfo,
            out List<SenderDVIRegionInfo> dviRegionList,
            out List<SenderPortRegionInfo> portRegionList,
            out List<ScanBoardRegionInfo> scanBdRegionList)
        {
            dviRegionList = null;
            portRegionList = null;
            scanBdRegionList = null;
            return true;
        }

        /// <summary>
        /// 获取发送卡里所有的DVI的所有屏体信息,当异形显示屏
        /// </summary>
        /// <param name="standardLedInfo">异形显示屏</param>
        /// <param name="dviRegionList">dvi扫描板分布信息集合</param>
        /// <param name="portRegionList">dvi的端口信息集合</param>
        /// <param name="scanBdRegionList">dvi的所有扫描板集合</param>
        /// <returns>成功、失败</returns>
        public bool GetSenderAllRegionInfo(List<ComplexLEDDisplayInfo> standardLedInfo,
            out List<SenderDVIRegionInfo> dviRegionList,
            out List<SenderPortRegionInfo> portRegionList,
            out List<ScanBoardRegionInfo> scanBdRegionList)
        {
            dviRegionList = null;
            portRegionList = null;
            scanBdRegionList = null;
            return true;
        }

        /// <summary>
        /// 获取发送卡里所有的DVI的所有屏体信息,当标准显示屏、异形显示屏并存
        /// </summary>
        /// <param name="ledDisplayList">多个屏类型的集合</param>
        /// <param name="dviRegionList">dvi扫描板分布信息集合</param>
        /// <param name="portRegionList">dvi的端口信息集合</param>
        /// <param name="scanBdRegionList">dvi的所有扫描板集合</param>
        /// <returns>成功、失败</returns>
        public bool GetSenderAllRegionInfo(List<ILEDDisplayInfo> ledDisplayList,
            out List<SenderDVIRegionInfo> dviRegionList, out List<SenderDVIRegionInfo> realDviRegionList,
            out List<SenderPortRegionInfo> portRegionList,
            out List<ScanBoardRegionInfo> scanBdRegionList)
        {
            //初始化
            dviRegionList = new List<SenderDVIRegionInfo>();
            portRegionList = new List<SenderPortRegionInfo>();
            scanBdRegionList = new List<ScanBoardRegionInfo>();
            realDviRegionList = new List<SenderDVIRegionInfo>();
            // Clearing is required because screens are added with Dictionary.Add; a second call
            // without it would throw on the first repeated screen index.
            _lastScreenScanBdRegion.Clear();
            //1.循环所有屏，将所有的扫描板采用逻辑坐标分配好，不考虑发送卡
            bool result = GetAllScanBoardAndGroupByScreen(ledDisplayList, ref scanBdRegionList, ref _lastScreenScanBdRegion);
            // Failure only comes from a simple screen with no DVI layout; the dictionary may then
            // already hold the screens handled before it.
            if (!result)
            {
                return false;
            }
            //2.将扫描板集合按照发送卡分类
            Dictionary<byte, List<ScanBoardRegionInfo>> allSenderScanBdGroup;
            // Boards of every screen are pooled per sender card, so one sender can span several
            // screens.
            GroupBySenderIndex(scanBdRegionList, out allSenderScanBdGroup);
            //3.根据分好类的扫描板计算端口和DVI
            GetSenderAndPortRectRegion(allSenderScanBdGroup, out dviRegionList, out realDviRegionList, out portRegionList);

            // Success does not mean any regions exist; an empty screen list yields empty output
            // lists.
            return true;
        }

        /// <summary>
        /// Lighter variant of the overload above: same collection, grouping and sender bounding
        /// boxes, but no port rectangles, no board list handed out and no XInPort/YInPort rewrite.
        /// </summary>
        public bool GetSenderAllRegionInfo(List<ILEDDisplayInfo> ledDisplayList,
          out List<SenderDVIRegionInfo> dviRegionList,
          out List<SenderDVIRegionInfo> realDviRegionList)
        {
            //初始化
            dviRegionList = new List<SenderDVIRegionInfo>();
            realDviRegionList = new List<SenderDVIRegionInfo>();
            List<ScanBoardRegionInfo> scanBdRegionList = new List<ScanBoardRegionInfo>();
            // Cleared for the same reason as in the fuller overload: screens are added with
            // Dictionary.Add.
            _lastScreenScanBdRegion.Clear();
            //1.循环所有屏，将所有的扫描板采用逻辑坐标分配好，不考虑发送卡
            bool result = GetAllScanBoardAndGroupByScreen(ledDisplayList, ref scanBdRegionList, ref _lastScreenScanBdRegion);
            // On failure realDviRegionList and dviRegionList stay empty.
            if (!result)
            {
                return false;
            }
            //2.将扫描板集合按照发送卡分类
            Dictionary<byte, List<ScanBoardRegionInfo>> allSenderScanBdGroup;
            // Grouping per sender is what lets step 3 build one DVI rectangle per sender.
            GroupBySenderIndex(scanBdRegionList, out allSenderScanBdGroup);
            //3.根据分好类的扫描板计算DVI
            GetSenderAndPortRectRegion(allSenderScanBdGroup, out dviRegionList, out realDviRegionList);

            return true;
        }

        /// <summary>
        /// 循环所有的屏，获取整个机箱的扫描板总集合。
        /// </summary>
        /// <param name="ledDisplayList">屏类型集合：标准屏/异形屏</param>
        /// <param name="scanBdRegionList">机箱中整个扫描板集合</param>
        /// <param name="groupScreenSbRegionDict">每个屏的扫描板信息集合</param>
        /// <returns>成功、失败</returns>
        private bool GetAllScanBoardAndGroupByScreen(List<ILEDDisplayInfo> ledDisplayList, ref List<ScanBoardRegionInfo> scanBdRegionList,
            ref Dictionary<int, List<ScanBoardRegionInfo>> groupScreenSbRegionDict)
        {
            // The flat list receives zoomed clones for the sender pass, while the dictionary keeps
            // each screen's unzoomed boards under the screen's position in the list; an entry of
            // none of the three types adds nothing.
            for (int screenCounter = 0; screenCounter < ledDisplayList.Count; screenCounter++)
            {
                // Type tests run in this order, so an object matching more than one type takes the
                // first matching branch.
                if (ledDisplayList[screenCounter] is SimpleLEDDisplayInfo)
                {
                    //简单屏只有一个屏
                    SimpleLEDDisplayInfo simpleLed = (SimpleLEDDisplayInfo)ledDisplayList[screenCounter];
                    List<ScanBoardRegionInfo> firstscanBdRegionList = new List<ScanBoardRegionInfo>();
                    // Reuses the single-screen overload to expand the simple screen into boards
                    // with absolute positions and chain indices.
                    bool result = GetSenderAllRegionInfo(simpleLed, out firstscanBdRegionList);
                    if (!result)
                    {
                        return false;
                    }
                    //将所有扫描板放到集合里 ,并考虑屏级别的缩放 
                    for (int i = 0; i < firstscanBdRegionList.Count; i++)
                    {
                        //中间变量 主要是深拷贝
                        ScanBoardRegionInfo zoomedScanRegion = ((ScanBoardRegionInfo)firstscanBdRegionList[i].Clone());
                        // Zoom is taken about the screen's own position, so boards move toward or
                        // away from it.
                        Point scanPoint = simpleLed.GetScreenPosition();  //缩放中心点
                        ZoomScanBoard(scanPoint, simpleLed.ScrAdjustParams.ScreenXZoomType, simpleLed.ScrAdjustParams.ScreenYZoomType,
                            simpleLed.ScrAdjustParams.ScreenXScale, simpleLed.ScrAdjustParams.ScreenYScale, ref zoomedScanRegion);
                        scanBdRegionList.Add(zoomedScanRegion);
                    }
                    // The dictionary keeps the unzoomed boards, and the clones in the flat list
                    // are what later passes adjust.
                    groupScreenSbRegionDict.Add(screenCounter, firstscanBdRegionList);
                }
                else if (ledDisplayList[screenCounter] is StandardLEDDisplayInfo)
                {
                    //标准屏
                    StandardLEDDisplayInfo standardLed = (StandardLEDDisplayInfo)ledDisplayList[screenCounter];
                    // Holds the screen's own board objects, not the clones, so it matches the
                    // filtering below but not the zoomed positions.
                    List<ScanBoardRegionInfo> firstscanBdRegionList = new List<ScanBoardRegionInfo>();
                    //标准显示屏是一个标准矩形，考虑屏级别的缩放
                    for (int colsCounter = 0; colsCounter < standardLed.ScanBoardCols; colsCounter++)
                    {
                        // Boards are read column by column through the screen indexer at [column,
                        // row].
                        for (int rowsCounter = 0; rowsCounter < standardLed.ScanBoardRows; rowsCounter++)
                        {
                            //中间变量 主要是深拷贝
                            ScanBoardRegionInfo zoomedScanRegion = ((ScanBoardRegionInfo)standardLed[colsCounter, rowsCounter].Clone());
                            Point scanPoint = standardLed.GetScreenPosition();  //缩放中心点
                            ZoomScanBoard(scanPoint, standardLed.ScrAdjustParams.ScreenXZoomType, standardLed.ScrAdjustParams.ScreenYZoomType,
                                standardLed.ScrAdjustParams.ScreenXScale, standardLed.ScrAdjustParams.ScreenYScale, ref zoomedScanRegion);
                            ScanBoardRegionInfo scanRegion = standardLed[colsCounter, rowsCounter];
                            // Boards with SenderIndex byte.MaxValue, or that
                            // CustomTransform.IsDefaultScanRegion reports as default, are left out
                            // of both lists; the test runs on the zoomed clone.
                            if (zoomedScanRegion.SenderIndex == byte.MaxValue || CustomTransform.IsDefaultScanRegion(zoomedScanRegion))
                            {
                                continue;
                            }
                            scanBdRegionList.Add(zoomedScanRegion);
                            // The uncloned board goes to the dictionary, so XInPort/YInPort
                            // rewritten later by the port pass land only on the clone in the flat
                            // list.
                            firstscanBdRegionList.Add(scanRegion);
                        }
                    }
                    groupScreenSbRegionDict.Add(screenCounter, firstscanBdRegionList);
                }
                else if (ledDisplayList[screenCounter] is ComplexLEDDisplayInfo)
                {
                    ComplexLEDDisplayInfo complexLed = (ComplexLEDDisplayInfo)ledDisplayList[screenCounter];

                    // Every board of the complex screen is taken without the sender or
                    // default-region filter used for standard screens.
                    for (int i = 0; i < complexLed.ScanBoardRegionInfoList.Count; i++)
                    {
                        //中间变量 主要是深拷贝
                        ScanBoardRegionInfo zoomedScanRegion = ((ScanBoardRegionInfo)complexLed.ScanBoardRegionInfoList[i].Clone());
                        Point scanPoint = complexLed.GetScreenPosition();  //缩放中心点
                        ZoomScanBoard(scanPoint, complexLed.ScrAdjustParams.ScreenXZoomType, complexLed.ScrAdjustParams.ScreenYZoomType,
                            complexLed.ScrAdjustParams.ScreenXScale, complexLed.ScrAdjustParams.ScreenYScale, ref zoomedScanRegion);
                        scanBdRegionList.Add(zoomedScanRegion);
                    }
                    // The dictionary holds the screen's own list object rather than a copy, so it
                    // changes if that list changes.
                    groupScreenSbRegionDict.Add(screenCounter, complexLed.ScanBoardRegionInfoList);
                }
            }
            return true;
        }

        /// <summary>
        /// 把扫描板信息集合按照发送卡分类
        /// </summary>
        /// <param name="scanBoardInfoList">扫描板信息集合</param>
        /// <param name="scanBdGroup">按发送卡分类的集合</param>
        private void GroupBySenderIndex(List<ScanBoardRegionInfo> scanBoardInfoList, out Dictionary<byte, List<ScanBoardRegionInfo>> scanBdGroup)
        {
            // Builds one bucket per distinct SenderIndex; boards keep their input order inside
            // each bucket.
            scanBdGroup = new Dictionary<byte, List<ScanBoardRegionInfo>>();
            for (int blockCounter = 0; blockCounter < scanBoardInfoList.Count; blockCounter++)
            {
                Byte key = scanBoardInfoList[blockCounter].SenderIndex;
                ScanBoardRegionInfo value = scanBoardInfoList[blockCounter];
                if (scanBdGroup.ContainsKey(key))
                {
                    List<ScanBoardRegionInfo> boardList = scanBdGroup[key];
                    boardList.Add(value);
                }
                else
                {
                    List<ScanBoardRegionInfo> boardList = new List<ScanBoardRegionInfo>();
                    boardList.Add(value);
                    scanBdGroup.Add(key, boardList);
                }
            }
        }

        /// <summary>
        /// 把扫描板信息集合里按照端口分类
        /// </summary>
        /// <param name="scanBoardInfoList">发送卡里的扫描板信息集合</param>
        /// <param name="scanBdGroup">按端口分类的集合</param>
        private void GroupBySenderPortIndex(List<ScanBoardRegionInfo> scanBoardInfoList, out Dictionary<byte, List<ScanBoardRegionInfo>> scanBdGroup)
        {
            // Runs on one sender's boards, so equal port numbers on different senders never share
            // a bucket.
            scanBdGroup = new Dictionary<byte, List<ScanBoardRegionInfo>>();
            for (int blockCounter = 0; blockCounter < scanBoardInfoList.Count; blockCounter++)
            {
                Byte key = scanBoardInfoList[blockCounter].PortIndex;
                ScanBoardRegionInfo value = scanBoardInfoList[blockCounter];
                if (scanBdGroup.ContainsKey(key))
                {
                    List<ScanBoardRegionInfo> boardList = scanBdGroup[key];
                    boardList.Add(value);
                }
                else
                {
                    List<ScanBoardRegionInfo> boardList = new List<ScanBoardRegionInfo>();
                    boardList.Add(value);
                    scanBdGroup.Add(key, boardList);
                }
            }
        }

        /// <summary>
        /// 根据按发送卡分类的扫描板，计算DVI的矩形区域
        /// </summary>
        /// <param name="scanBdGroup">按发送卡分类的扫描板集合</param>
        /// <param name="dviRegionList">发送卡里DVI扫描板矩形区域的集合</param>
        /// <param name="realDviRegionList">实际发送卡里DVI扫描板矩形区域的信息集合</param>
        private void GetSenderAndPortRectRegion(Dictionary<byte, List<ScanBoardRegionInfo>> scanBdGroup,
            out List<SenderDVIRegionInfo> dviRegionList,
            out List<SenderDVIRegionInfo> realDviRegionList)
        {
            // Each sender yields one rectangle: the bounding box of all its boards in absolute
            // coordinates.
            dviRegionList = new List<SenderDVIRegionInfo>();
            realDviRegionList = new List<SenderDVIRegionInfo>();
            //计算DVI矩形区域
            foreach (List<ScanBoardRegionInfo> list in scanBdGroup.Values)
            {
                byte senderIndex = 0;
                ushort dviXMin = 0;
                ushort dviYmin = 0;
                ushort dviXMax = 0;
                ushort dviYMax = 0;
                // Boards at X = 0 and X = 256, each 256 wide, give a minimum of 0, a maximum of
                // 512 and a width of 512.
                for (int i = 0; i < list.Count; i++)
                {
                    // Every board in a bucket has the same SenderIndex, so the last one read names
                    // the sender.
                    senderIndex = list[i].SenderIndex;  //该发送卡属于哪个连接序号
                    if (i == 0)
                    {
                        // The first board seeds the bounds; taking the minimum against the initial
                        // zeros would pin the origin at 0.
                        dviXMin = list[i].X;
                        dviYmin = list[i].Y;
                        // Convert.ToUInt16 throws OverflowException if a right or bottom edge
                        // passes 65535.
                        dviXMax = Convert.ToUInt16(list[i].X + list[i].Width);
                        dviYMax = Convert.ToUInt16(list[i].Y + list[i].Height);
                    }
                    else
                    {
                        dviXMin = Math.Min(dviXMin, list[i].X);
                        dviYmin = Math.Min(dviYmin, list[i].Y);
                        dviXMax = Math.Max(dviXMax, Convert.ToUInt16(list[i].X + list[i].Width));
                        dviYMax = Math.Max(dviYMax, Convert.ToUInt16(list[i].Y + list[i].Height));
                    }
                }
                int graphicsWidth = _graphicsDviInf.GraphicsWidth;
                int graphicsHeight = _graphicsDviInf.GraphicsHeight;
                // Width and height come from the max edges minus the min edges, so gaps between
                // boards are included.
                Rectangle trueDviRect = new Rectangle(dviXMin, dviYmin, dviXMax - dviXMin, dviYMax - dviYmin);
                realDviRegionList.Add(new SenderDVIRegionInfo
                {
                    SenderIndex = senderIndex,
                    X = (ushort)trueDviRect.X,
                    Y = (ushort)trueDviRect.Y,
                    Width = (ushort)trueDviRect.Width,
                    Height = (ushort)trueDviRect.Height
                });
            }
            // Both outputs end up as the same list object, so a change through one is seen through
            // the other.
            dviRegionList = realDviRegionList;
        }

        /// <summary>
        /// 根据发送卡里按照端口分类的扫描板，计算端口和DVI的矩形区域
        /// </summary>
        /// <param name="scanBdGroup">按发送卡分类的扫描板集合</param>
        /// <param name="dviRegionList">发送卡里DVI扫描板矩形区域的集合</param>
        /// <param name="realDviRegionList">实际发送卡里DVI扫描板矩形区域的信息集合</param>
        /// <param name="portRegionList">发送卡里端口区域信息矩形集合</param>
        private void GetSenderAndPortRectRegion(Dictionary<byte, List<ScanBoardRegionInfo>> scanBdGroup,
            out List<SenderDVIRegionInfo> dviRegionList,
            out List<SenderDVIRegionInfo> realDviRegionList,
            out List<SenderPortRegionInfo> portRegionList)
        {
            // Does the sender bounding boxes as the other overload does, then splits each sender's
            // boards by port for port rectangles and board offsets inside each port.
            dviRegionList = new List<SenderDVIRegionInfo>();
            portRegionList = new List<SenderPortRegionInfo>();
            realDviRegionList = new List<SenderDVIRegionInfo>();
            //计算DVI矩形区域
            foreach (List<ScanBoardRegionInfo> list in scanBdGroup.Values)
            {
                byte senderIndex = 0;
                ushort dviXMin = 0;
                ushort dviYmin = 0;
                ushort dviXMax = 0;
                ushort dviYMax = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    senderIndex = list[i].SenderIndex;  //该发送卡属于哪个连接序号
                    if (i == 0)
                    {
                        dviXMin = list[i].X;
                        dviYmin = list[i].Y;
                        // Here the sum is cast, so an edge past 65535 wraps modulo 65536 instead
                        // of throwing.
                        dviXMax = (ushort)(list[i].X + list[i].Width);
                        dviYMax = (ushort)(list[i].Y + list[i].Height);
                    }
                    else
                    {
                        dviXMin = Math.Min(dviXMin, list[i].X);
                        dviYmin = Math.Min(dviYmin, list[i].Y);
                        dviXMax = Math.Max(dviXMax, (ushort)(list[i].X + list[i].Width));
                        dviYMax = Math.Max(dviYMax, (ushort)(list[i].Y + list[i].Height));
                    }
                }
                int graphicsWidth = _graphicsDviInf.GraphicsWidth;
                int graphicsHeight = _graphicsDviInf.GraphicsHeight;
                Rectangle trueDviRect = new Rectangle(dviXMin, dviYmin, dviXMax - dviXMin, dviYMax - dviYmin);
                realDviRegionList.Add(new SenderDVIRegionInfo
                {
                    SenderIndex = senderIndex,
                    X = (ushort)trueDviRect.X,
                    Y = (ushort)trueDviRect.Y,
                    Width = (ushort)trueDviRect.Width,
                    Height = (ushort)trueDviRect.Height
                });
                // Reassigned on each sender, but always to the same list object, so both outputs
                // share it.
                dviRegionList = realDviRegionList;
                //计算端口矩形区域
                Dictionary<byte, List<ScanBoardRegionInfo>> portScanBdGroup;
                // The sender's DVI bounds must be known before this, since port offsets below are
                // taken from them.
                GroupBySenderPortIndex(list, out portScanBdGroup);
                // Declared once per sender but reseeded by the first board of each port, so bounds
                // never leak between ports.
                ushort xMin = 0; //这里针对的是扫描板的x
                ushort yMin = 0;
                ushort xMax = 0;
                ushort yMax = 0;
                foreach (List<ScanBoardRegionInfo> portBoardList in portScanBdGroup.Values)
                {
                    byte portIndex = 0;
                    for (int i = 0; i < portBoardList.Count; i++)
                    {
                        portIndex = portBoardList[i].PortIndex;
                        if (i == 0)
                        {
                            // Port bounds are found the same way as the DVI bounds, over this
                            // port's boards only.
                            xMin = portBoardList[i].X;
                            yMin = portBoardList[i].Y;
                            xMax = (ushort)(portBoardList[i].X + portBoardList[i].Width);
                            yMax = (ushort)(portBoardList[i].Y + portBoardList[i].Height);
                        }
                        else
                        {
                            xMin = Math.Min(xMin, portBoardList[i].X);
                            yMin = Math.Min(yMin, portBoardList[i].Y);
                            xMax = Math.Max(xMax, (ushort)(portBoardList[i].X + portBoardList[i].Width));
                            yMax = Math.Max(yMax, (ushort)(portBoardList[i].Y + portBoardList[i].Height));
                        }

                    }
                    //知道portinx、inx、iny 
                    for (int i = 0; i < portBoardList.Count; i++)
                    {
                        // Written onto the zoomed board objects themselves, replacing any in-port
                        // offset set earlier; a board at X = 640 in a port starting at 512 gets
                        // XInPort = 128.
                        portBoardList[i].XInPort = Convert.ToUInt16(portBoardList[i].X - xMin);//从端口位置开始的坐标
                        portBoardList[i].YInPort = Convert.ToUInt16(portBoardList[i].Y - yMin);
                    }
                    SenderPortRegionInfo portRegion = new SenderPortRegionInfo();
                    // Port position is relative to its sender's DVI rectangle: a port starting at
                    // 512 in a DVI starting at 256 gets X = 256.
                    portRegion.X = Convert.ToUInt16(xMin - dviXMin);//端口左边坐标距离Dvi左边的左边
                    portRegion.Y = Convert.ToUInt16(yMin - dviYmin);//'端口左边坐标距离Dvi左边的上边
                    portRegion.Width = Convert.ToUInt16(xMax - xMin);// '宽度
                    portRegion.Height = Convert.ToUInt16(yMax - yMin); //'高度
                    portRegion.SenderIndex = senderIndex;   //'发送卡标记
                    portRegion.PortIndex = portIndex; // '端口标记
                    // The board count of the port; the cast to ushort wraps above 65535.
                    portRegion.LoadScanBoardCount = (ushort)portBoardList.Count;  // '端口下的箱体数量
                    portRegionList.Add(portRegion); //将符合规格的端口用端口宽度和端口左牙牙端点集合好
                }
            }
        }

        /// <summary>
        /// 屏级别的缩放算法
        /// </summary>
        /// <param name="scrPos">异形屏整体起始点偏移位置</param>
        /// <param name="x_ZoomType">x 缩放是否开启</param>
        /// <param name="y_ZoomType">y 缩放是否开启</param>
        /// <param name="scaleX">比例因子</param>
        /// <param name="scaleY">比例因子</param>
        /// <param name="scanBdRegionInfo">扫描板信息</param>
        private void ZoomScanBoard(Point scrPos, ZoomType x_ZoomType, ZoomType y_ZoomType, int scaleX, int scaleY, ref ScanBoardRegionInfo scanBdRegionInfo)
        {
            // Only the position moves; width and height stay. The offset from the centre is
            // divided by the scale: X = 300, centre 100, scale 2 gives 200 / 2 + 100 = 200.
            // Integer division truncates, and scale 0 with zoom open throws DivideByZeroException.
            if (x_ZoomType == ZoomType.Open && scaleX != 1)
            {
                scanBdRegionInfo.X = (ushort)((scanBdRegionInfo.X - scrPos.X) / scaleX + scrPos.X);
            }
            // Each axis is handled on its own, so one axis can be zoomed while the other stays
            // unchanged.
            if (y_ZoomType == ZoomType.Open && scaleY != 1)
            {
                scanBdRegionInfo.Y = (ushort)((scanBdRegionInfo.Y - scrPos.Y) / scaleY + scrPos.Y);
            }
        }

        /// <summary>
        /// 计算整屏区域内列序号和行序号状态的DVI端口序号
        /// </summary>
        /// <param name="colIndex">整屏屏体列序号</param>
        /// <param name="rowIndex">整屏屏体行序号</param>
        /// <param name="colsCount">整屏屏体列数量</param>
        /// <param name="rowsCount">整屏屏体行数量</param>
        /// <returns>端口序号</returns>
        public static byte GetDVIPortIndex(byte colIndex, byte rowIndex, byte colsCount, byte rowsCount)
        {
            // Ports are numbered column by column: with 2 rows, column 1 row 0 gives 2 × 1 + 0 =
            // 2. The int result is cast to byte, so values above 255 wrap.
            return (byte)(rowsCount * colIndex + rowIndex);
        }
    }
}
