-- Monitor database (DRAROVEL): fixed rows and plant data.
-- Plant: one S7 connection PLC1 (block device 65534); stacker 11001 in lane 18001; inbound 12001 -> 12002 -> 11001 -> 18001;
-- outbound 18001 -> 11001 -> 12003 -> 12004; AGV system 1001 between AGV gates 12005 -> 12006.
-- DB2 feedback bytes (F_DBW2Address; block 65534 starts at 0, F_DBWGetLength 54 bytes): 11001 0-11, 12001 12-17, 12002 18-23, 12003 24-29, 12004 30-35, 12005 36-41, 12006 42-47, AGV system 1001 48-53.
-- DB1 order bytes (F_DBW1Address; an order takes 8 bytes, a coordinate order 18): 11001 0-17, 12001 20-27, 12002 28-35, 12003 36-43, 12004 44-51, 12005 52-59, 12006 60-67.

INSERT INTO T_Base_Monitor_Task_Index (F_MonitorIndex) VALUES (0);
INSERT INTO T_Monitor_Task_Child_Index (F_Child_Index) VALUES (0);

INSERT INTO T_Warehouse (F_WarehouseIndex) VALUES ('1');
INSERT INTO T_Base_Users (F_UserID, F_UserName, F_Password) VALUES ('admin', '管理员', 'admin');

INSERT INTO T_Base_Manage_Task_Kind (F_TaskKindIndex, F_TaskKindName) VALUES (1, '调度任务');
INSERT INTO T_Base_Manage_Task_Kind (F_TaskKindIndex, F_TaskKindName) VALUES (2, '自动任务');
INSERT INTO T_Base_Manage_Task_Kind (F_TaskKindIndex, F_TaskKindName) VALUES (3, '临时任务');
INSERT INTO T_Base_Manage_Task_Kind (F_TaskKindIndex, F_TaskKindName) VALUES (4, '手工任务');

INSERT INTO T_ITEMTASKTYPE (FCODE, FNAME, FINTERCODE, FSOFTCONFIRM) VALUES ('1', '入库', 1, '0');
INSERT INTO T_ITEMTASKTYPE (FCODE, FNAME, FINTERCODE, FSOFTCONFIRM) VALUES ('2', '出库', 2, '0');
INSERT INTO T_ITEMTASKTYPE (FCODE, FNAME, FINTERCODE, FSOFTCONFIRM) VALUES ('3', '移库', 3, '0');

INSERT INTO T_Base_PRI (F_PRINo, F_PRIName, F_IfChecked) VALUES (0, '按任务优先级', '1');
INSERT INTO T_Base_PRI (F_PRINo, F_PRIName, F_IfChecked) VALUES (1, '只入库', '0');
INSERT INTO T_Base_PRI (F_PRINo, F_PRIName, F_IfChecked) VALUES (12, '入库附带出库', '0');
INSERT INTO T_Base_PRI (F_PRINo, F_PRIName, F_IfChecked) VALUES (2, '只出库', '0');
INSERT INTO T_Base_PRI (F_PRINo, F_PRIName, F_IfChecked) VALUES (21, '出库附带入库', '0');

-- F_GoodsMoveKindIndex 2 would make the splitter reuse the device in front of the previous key device; none here.
INSERT INTO T_Base_Device_Kind (F_DeviceKindIndex, F_DeviceKindName, F_GoodsMoveKindIndex) VALUES (1, '堆垛机', 1);
INSERT INTO T_Base_Device_Kind (F_DeviceKindIndex, F_DeviceKindName, F_GoodsMoveKindIndex) VALUES (2, '输送机', 1);
INSERT INTO T_Base_Device_Kind (F_DeviceKindIndex, F_DeviceKindName, F_GoodsMoveKindIndex) VALUES (6, 'AGV', 1);
INSERT INTO T_Base_Device_Kind (F_DeviceKindIndex, F_DeviceKindName, F_GoodsMoveKindIndex) VALUES (10, '巷道', 0);
INSERT INTO T_Base_Device_Kind (F_DeviceKindIndex, F_DeviceKindName, F_GoodsMoveKindIndex) VALUES (28, 'PLC数据块', 0);

INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (1, 4, '取货', 1);
INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (1, 5, '送货', 1);
INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (2, 6, '输送', 1);
INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (6, 1, '去取货点', 1);
INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (6, 4, '取货', 1);
INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (6, 2, '送货', 1);
INSERT INTO T_Base_Device_Command (F_DeviceKindIndex, F_DeviceCommandIndex, F_DeviceCommandName, F_DeviceCommandKind) VALUES (10, -1, '无命令', 0);

INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 30, '急停', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 31, '水平运行故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 32, '升降运行故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 33, '货叉运行故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 34, '水平认址故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 35, '升降认址故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 36, '货叉超时', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 37, '载货台超速', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 38, '松绳或过载', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 39, '货物超高超宽', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 40, '坐标超限', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 41, '通讯中断', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 42, '取货无货', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 43, '放货有货', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 46, '远叉取货无货', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 47, '远叉放货有货', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 48, '双叉取货无货', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 49, '双叉放货有货', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 44, '货叉不在中位', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 45, '变频器故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (1, 98, 'PLC通讯中断', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 30, '急停', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 31, '电机过载', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 32, '运行超时', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 33, '货物超限', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 34, '光电故障', 1);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 35, '变频器故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 97, '检测故障', 2);
INSERT INTO T_Base_Device_State (F_DeviceKindIndex, F_DeviceErrorIndex, F_DeviceErrorName, F_ErrorLevel) VALUES (2, 98, 'PLC通讯中断', 2);

INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (65534, 'PLC1数据块', 28, '0', 'OPCClient', 'PLC1', -1, 0, 54, 0, NULL, NULL, NULL, NULL);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (11001, '1号堆垛机', 1, '1', 'OPCClient', 'PLC1', 0, 0, 12, 1, 'pb11001', 'stacker.gif', 400, 60);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (12001, '入库站台', 2, '0', 'OPCClient', 'PLC1', 20, 12, 6, 1, 'pb12001', 'conveyor.gif', 250, 320);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (12002, '入库巷道口', 2, '0', 'OPCClient', 'PLC1', 28, 18, 6, 1, 'pb12002', 'conveyor.gif', 250, 200);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (12003, '出库巷道口', 2, '0', 'OPCClient', 'PLC1', 36, 24, 6, 1, 'pb12003', 'conveyor.gif', 550, 200);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (12004, '出库站台', 2, '1', 'OPCClient', 'PLC1', 44, 30, 6, 1, 'pb12004', 'conveyor.gif', 550, 320);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (12005, 'AGV取货站台', 2, '0', 'OPCClient', 'PLC1', 52, 36, 6, 1, 'pb12005', 'conveyor.gif', 250, 440);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (12006, 'AGV送货站台', 2, '0', 'OPCClient', 'PLC1', 60, 42, 6, 1, 'pb12006', 'conveyor.gif', 550, 440);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top)
  VALUES (18001, '1号巷道', 10, '0', NULL, NULL, -1, -1, 0, 0, NULL, NULL, NULL, NULL);
INSERT INTO T_Base_Device (F_DeviceIndex, F_DeviceName, F_DeviceKindIndex, F_KeyDevice, F_CommType, F_S7Connection, F_DBW1Address, F_DBW2Address, F_DBWGetLength, F_DeviceVisual, F_ControlName, F_Picture, F_Left, F_Top,
  F_LocalIP, F_LocalPort, F_RemoteIP, F_RemotePort)
  VALUES (1001, 'AGV系统', 6, '1', 'SocketsTCPIP', 'PLC1', -1, 48, 6, 1, 'pb1001', 'agv.gif', 400, 440, '127.0.0.1', 6001, '127.0.0.1', 6000);

INSERT INTO T_Base_LaneInfo (F_LaneDeviceIndex, F_StackIndex, F_ForwardLimitX, F_BackLimitX, F_MoveCellCode, F_LeftX, F_LeftY, F_ShelfWidth, F_StartCol, F_EndCol)
  VALUES (18001, 11001, 1, 3, '-', 300, 60, 40, 1, 3);
INSERT INTO T_Base_StackInfo (F_StackIndex, F_LaneNo) VALUES (11001, '18001');
INSERT INTO T_Base_Lane_Gate (F_LaneGateDeviceIndex, F_LaneIndex, F_ZXY, F_RunLock, F_UseAwayFork) VALUES (12002, 18001, '01-01-01', '0', '0');
INSERT INTO T_Base_Lane_Gate (F_LaneGateDeviceIndex, F_LaneIndex, F_ZXY, F_RunLock, F_UseAwayFork) VALUES (12003, 18001, '02-01-01', '0', '0');
INSERT INTO T_Base_AGV_Gate (F_AGVGateDeviceIndex, F_ChannelsIndex, F_Address, F_Sequence, F_Active, F_UseAwayFork, F_Left, F_Top) VALUES (12005, 1, 12005, 1, 1, '0', 250, 440);
INSERT INTO T_Base_AGV_Gate (F_AGVGateDeviceIndex, F_ChannelsIndex, F_Address, F_Sequence, F_Active, F_UseAwayFork, F_Left, F_Top) VALUES (12006, 1, 12006, 2, 2, '0', 550, 440);

INSERT INTO T_Base_Route (F_RouteID, F_StartDevice, F_EndDevice, F_RouteKind, F_Status, F_AutoUpdate) VALUES (1, 12001, 18001, 1, 1, 1);
INSERT INTO T_Base_Route (F_RouteID, F_StartDevice, F_EndDevice, F_RouteKind, F_Status, F_AutoUpdate) VALUES (2, 18001, 12004, 2, 1, 1);
INSERT INTO T_Base_Route (F_RouteID, F_StartDevice, F_EndDevice, F_RouteKind, F_Status, F_AutoUpdate) VALUES (3, 12005, 12006, 3, 1, 1);
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (11, 1, 12001, 1, 6, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (11, 1, 12002, 2, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (11, 1, 11001, 3, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (11, 1, 18001, 4, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (21, 2, 18001, 1, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (21, 2, 11001, 2, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (21, 2, 12003, 3, 6, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (21, 2, 12004, 4, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (31, 3, 12005, 1, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (31, 3, 1001, 2, -1, '-');
INSERT INTO T_Base_Route_Device (F_RouteIDSub, F_RouteID, F_DeviceIndex, F_SerialNumber, F_DeviceOrder, F_UseAwayFork) VALUES (31, 3, 12006, 3, -1, '-');

-- Lane 18001: rows 01/02, columns 02-03, layers 01-02 (column 01 holds the lane gates). Two full cells on row 02.
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (1, '1', '01-02-01', 18001, 11001, 1, 2, 1, 0, 0, '-', '0');
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (2, '1', '01-02-02', 18001, 11001, 1, 2, 2, 0, 0, '-', '0');
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (3, '1', '01-03-01', 18001, 11001, 1, 3, 1, 0, 0, '-', '0');
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (4, '1', '01-03-02', 18001, 11001, 1, 3, 2, 0, 0, '-', '0');
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (5, '1', '02-02-01', 18001, 11001, 2, 2, 1, 0, 0, '-', '0');
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (6, '1', '02-02-02', 18001, 11001, 2, 2, 2, 0, 0, '-', '0');
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (7, '1', '02-03-01', 18001, 11001, 2, 3, 1, 1, 0, 'P0001', '0');
INSERT INTO ST_CELL (FID, FWAREHOUSE, FCELLCODE, FLaneWay, FStack, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE, FDoubleFork) VALUES (8, '1', '02-03-02', 18001, 11001, 2, 3, 2, 1, 0, 'P0002', '0');
