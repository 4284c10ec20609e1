-- Monitor database (DRAROVEL): tables and views used by the SQL in src.
-- Plain SQL valid for SQL Server and SQLite. Times are text ('yyyy-MM-dd HH:mm:ss' or DateTime.ToString()).

CREATE TABLE T_Base_Device (
  F_DeviceIndex int PRIMARY KEY,
  F_DeviceName varchar(50),
  F_DeviceKindIndex int NOT NULL,
  F_KeyDevice varchar(1) DEFAULT '0',
  F_UnControl varchar(1) DEFAULT '0',
  F_LockedState int DEFAULT 0,
  F_ManTaskReserve int DEFAULT 0,
  F_HaveGoods int DEFAULT 0,
  F_ErrorCode int DEFAULT 0,
  F_ErrorTaskNo int DEFAULT 0,
  F_CreateLock varchar(1) DEFAULT '0',
  F_NeedOptimize varchar(1) DEFAULT '0',
  F_UsableEndDevice varchar(100),
  F_CommType varchar(20),
  F_S7Connection varchar(20),
  F_DBW1Address int,
  F_DBW2Address int,
  F_DBWGetLength decimal(6,3),
  F_SplitByte int DEFAULT -1,
  F_BindingDevice varchar(20),
  F_BindingDeviceOut varchar(20),
  F_DoubleFork varchar(1) DEFAULT '1',
  F_IfCorrelDoubleFork varchar(1) DEFAULT '0',
  F_UseCommonDB varchar(1) DEFAULT '0',
  F_SendOutDetect varchar(20),
  F_OnlyDetectIO varchar(1) DEFAULT '0',
  F_BeDetected varchar(100) DEFAULT '',
  F_DoubleForkDetect varchar(1) DEFAULT '0',
  F_LocalIP varchar(20),
  F_LocalPort int,
  F_RemoteIP varchar(20),
  F_RemotePort int,
  F_MaxSendCount int,
  F_SendInterval int,
  F_PALLETBARCODE varchar(50),
  F_DeviceVisual int DEFAULT 0,
  F_LastRunState int DEFAULT 0,
  F_ControlName varchar(50),
  F_Picture varchar(50),
  F_Left int,
  F_Top int
);

CREATE TABLE T_Base_Device_Kind (
  F_DeviceKindIndex int PRIMARY KEY,
  F_DeviceKindName varchar(50),
  F_GoodsMoveKindIndex int DEFAULT 0
);

CREATE TABLE T_Base_Device_Command (
  F_DeviceKindIndex int NOT NULL,
  F_DeviceCommandIndex int NOT NULL,
  F_DeviceCommandName varchar(50),
  F_DeviceCommandKind int DEFAULT 1,
  PRIMARY KEY (F_DeviceKindIndex, F_DeviceCommandIndex)
);

CREATE TABLE T_Base_Device_State (
  F_DeviceKindIndex int NOT NULL,
  F_DeviceErrorIndex int NOT NULL,
  F_DeviceErrorName varchar(100),
  F_ErrorLevel int DEFAULT 1,
  PRIMARY KEY (F_DeviceKindIndex, F_DeviceErrorIndex)
);

CREATE TABLE T_Base_Device_Error_Log (
  F_ManageTaskNo int,
  F_DeviceIndex int,
  F_ErrorIndex int,
  F_DateTime varchar(30)
);

CREATE TABLE T_Base_ConveyorError (
  F_ConveyorNo int,
  F_DeviceIndex int,
  F_ErrorIndex int,
  F_ErrorName varchar(100)
);

CREATE TABLE t_base_device_taskcontrol (
  device_id int PRIMARY KEY,
  manage_max int
);

CREATE TABLE T_Base_Route (
  F_RouteID int PRIMARY KEY,
  F_StartDevice int NOT NULL,
  F_EndDevice int NOT NULL,
  F_RouteKind int NOT NULL,
  F_Status int DEFAULT 1,
  F_AutoUpdate int DEFAULT 1
);

CREATE TABLE T_Base_Route_Device (
  F_RouteIDSub int NOT NULL,
  F_RouteID int NOT NULL,
  F_DeviceIndex int NOT NULL,
  F_SerialNumber int NOT NULL,
  F_DeviceOrder int DEFAULT -1,
  F_UseAwayFork varchar(1) DEFAULT '-',
  F_OutsideAltDevice int,
  F_InsideAltDevice int,
  F_CorrelDoubleFork int,
  PRIMARY KEY (F_RouteIDSub, F_SerialNumber)
);

CREATE TABLE T_Base_Route_Detail (
  F_DetailIndex int PRIMARY KEY,
  F_RouteKindIndex int NOT NULL,
  F_RouteDetailIndex int NOT NULL,
  F_DeviceIndex int NOT NULL,
  F_Orders varchar(20),
  F_EndNode varchar(1) DEFAULT '0',
  F_AheadTrigger varchar(50),
  F_BlockDevice varchar(50)
);

CREATE TABLE T_Base_PRI (
  F_PRINo int PRIMARY KEY,
  F_PRIName varchar(50),
  F_IfChecked varchar(1) DEFAULT '0'
);

CREATE TABLE T_Base_LaneInfo (
  F_LaneDeviceIndex int PRIMARY KEY,
  F_StackIndex int NOT NULL,
  F_ForwardLimitX int,
  F_BackLimitX int,
  F_MoveCellCode varchar(20),
  F_LeftX int,
  F_LeftY int,
  F_ShelfWidth int,
  F_StartCol int,
  F_EndCol int
);

CREATE TABLE T_Base_Lane_Gate (
  F_LaneGateDeviceIndex int NOT NULL,
  F_LaneIndex int NOT NULL,
  F_ZXY varchar(20) NOT NULL,
  F_CorrelDeviceIndex int,
  F_RunLock varchar(1) DEFAULT '0',
  F_UseAwayFork varchar(1) DEFAULT '0',
  F_HighDetect varchar(20),
  F_LowDetect varchar(20),
  F_HavingDetect varchar(20),
  F_RunDetect varchar(20),
  F_NearDetect varchar(20),
  F_FarDetect varchar(20),
  PRIMARY KEY (F_LaneGateDeviceIndex, F_LaneIndex)
);

CREATE TABLE T_Base_AGV_Gate (
  F_AGVGateDeviceIndex int PRIMARY KEY,
  F_ChannelsIndex int,
  F_Address int,
  F_Sequence int,
  F_Active int,
  F_UseAwayFork varchar(1) DEFAULT '0',
  F_Left int,
  F_Top int
);

CREATE TABLE T_Base_RGV_Gate (
  F_RGVGateDeviceIndex int PRIMARY KEY,
  F_ChannelsIndex int,
  F_Address int,
  F_IFChannelLeft varchar(1),
  F_EndDevice int,
  F_Left int,
  F_Top int
);

CREATE TABLE T_Base_StackInfo (
  F_StackIndex int PRIMARY KEY,
  F_LaneNo varchar(50)
);

CREATE TABLE T_BASE_STACK_ROBOT (
  F_StackPositionDeviceIndex int,
  F_DeviceOrder int,
  F_ManageID int,
  F_GoodsAmount int DEFAULT 0
);

CREATE TABLE T_Base_Station_Site (
  F_StationIndex int PRIMARY KEY,
  F_StartSite int,
  F_EndSite int
);

CREATE TABLE T_Base_Destination (
  F_TASKKIND int,
  F_DESTINATION int,
  F_AbendStation int DEFAULT 0
);

CREATE TABLE T_Base_PLC_Ask (
  F_DeviceIndex int PRIMARY KEY,
  F_Askkind int,
  F_TaskIndex int DEFAULT 0,
  F_Remark varchar(30) DEFAULT '',
  F_BarCode varchar(500) DEFAULT '',
  F_BindingDevice int
);

CREATE TABLE T_Base_BarCode (
  F_BarCode int
);

CREATE TABLE T_DeadLock (
  f_id int PRIMARY KEY,
  f_SQL varchar(2000),
  f_flag int DEFAULT 0
);

CREATE TABLE T_Warehouse (
  F_WarehouseIndex varchar(20) PRIMARY KEY
);

CREATE TABLE T_Base_Users (
  F_UserID varchar(20) PRIMARY KEY,
  F_UserName varchar(50),
  F_Password varchar(50)
);

CREATE TABLE T_ITEMTASKTYPE (
  FCODE varchar(10) PRIMARY KEY,
  FNAME varchar(50),
  FINTERCODE int,
  FSOFTCONFIRM varchar(1) DEFAULT '0'
);

CREATE TABLE T_Base_Manage_Task_Kind (
  F_TaskKindIndex int PRIMARY KEY,
  F_TaskKindName varchar(50)
);

CREATE TABLE T_Base_Monitor_Task_Index (F_MonitorIndex int);
CREATE TABLE T_Monitor_Task_Child_Index (F_Child_Index int);
CREATE TABLE T_Base_Manage_Task_Index_Auto_Task (F_ManageTaskIndex int);
CREATE TABLE T_Base_Manage_Task_Index_Hand_Task (F_ManageTaskIndex int);
CREATE TABLE T_Base_Manage_Task_Index_Temp_Task (F_ManageTaskIndex int);

CREATE TABLE ST_CELL (
  FID int PRIMARY KEY,
  FWAREHOUSE varchar(20) NOT NULL,
  FCELLCODE varchar(20) NOT NULL,
  FLaneWay int NOT NULL,
  FStack int NOT NULL,
  F_Z int NOT NULL,
  F_X int NOT NULL,
  F_Y int NOT NULL,
  FCELLSTATUS int DEFAULT 0,
  FRUNSTATUS int DEFAULT 0,
  FPALLETBARCODE varchar(50) DEFAULT '-',
  FDoubleFork varchar(1) DEFAULT '0'
);

CREATE TABLE T_Manage_Task (
  FID int NOT NULL,
  F_ManageTaskKindIndex int NOT NULL,
  FMANAGEID int,
  F_RELATIVECONTORLID int DEFAULT -1,
  FPALLETBARCODE varchar(50),
  FMANAGETASKTYPE varchar(10),
  FCONTROLTASKTYPE int,
  FTASKLEVEL int DEFAULT 0,
  FISRETURN varchar(10),
  FSTARTWAREHOUSE varchar(20),
  FSTARTCELL varchar(20) DEFAULT '-',
  FSTARTDEVICE int,
  FENDWAREHOUSE varchar(20),
  FENDCELL varchar(20) DEFAULT '-',
  FENDDEVICE int,
  FSTATUS int DEFAULT 0,
  FBEGTIME varchar(30),
  FENDTIME varchar(30),
  FIntoStepOK varchar(1) DEFAULT '0',
  FREMARK varchar(200),
  FLANEWAY int DEFAULT -1,
  FSTACK int DEFAULT -1,
  FUseAwayFork varchar(1) DEFAULT '-',
  FStartCol int,
  FStartLayer int,
  FEndCol int,
  FEndLayer int,
  BOX_QUANTITY int DEFAULT 0,
  UNPACK_QUANTITY int DEFAULT 0,
  FERRORCODE varchar(200),
  FExceptionNO int,
  FCurrentLocation int,
  FLOGIC_AREA varchar(50),
  FCONTORL_BATCH varchar(50),
  PRIMARY KEY (FID, F_ManageTaskKindIndex)
);

CREATE TABLE T_BAK_Manage_Task (
  FID int NOT NULL,
  F_ManageTaskKindIndex int NOT NULL,
  FMANAGEID int,
  F_RELATIVECONTORLID int,
  FPALLETBARCODE varchar(50),
  FMANAGETASKTYPE varchar(10),
  FCONTROLTASKTYPE int,
  FTASKLEVEL int,
  FISRETURN varchar(10),
  FSTARTWAREHOUSE varchar(20),
  FSTARTCELL varchar(20),
  FSTARTDEVICE int,
  FENDWAREHOUSE varchar(20),
  FENDCELL varchar(20),
  FENDDEVICE int,
  FSTATUS int,
  FBEGTIME varchar(30),
  FENDTIME varchar(30),
  FIntoStepOK varchar(1),
  FREMARK varchar(200),
  FLANEWAY int,
  FSTACK int,
  FUseAwayFork varchar(1),
  FStartCol int,
  FStartLayer int,
  FEndCol int,
  FEndLayer int,
  BOX_QUANTITY int,
  UNPACK_QUANTITY int,
  FERRORCODE varchar(200),
  FExceptionNO int,
  FCurrentLocation int,
  FLOGIC_AREA varchar(50),
  FCONTORL_BATCH varchar(50)
);

CREATE TABLE T_Monitor_Task (
  F_ManageTaskIndex int NOT NULL,
  F_ManageTASKKINDINDEX int NOT NULL,
  F_MonitorIndex int PRIMARY KEY,
  F_MonitorTaskLevel int DEFAULT 0,
  F_DeviceIndex int NOT NULL,
  F_DeviceCommandIndex int,
  F_RouteID int,
  F_Status int DEFAULT 0,
  F_NumParam1 int DEFAULT 0,
  F_NumParam2 int DEFAULT 0,
  F_NumParam3 int DEFAULT 0,
  F_NumParam4 int DEFAULT 0,
  F_NumParam5 int DEFAULT 0,
  F_NumParam6 int DEFAULT 0,
  F_TxtParam varchar(100),
  F_AheadDetect varchar(500),
  F_RunningLock varchar(100),
  F_UseAwayFork varchar(1) DEFAULT '-',
  F_Associate int,
  F_AheadTrigger varchar(50),
  F_DetailIndex int,
  F_DeviceStateIndex int,
  F_StartTime varchar(30),
  F_SendCount int DEFAULT 0,
  F_SendFlag varchar(1) DEFAULT '0',
  F_CurrentLocation int,
  F_AgvNo int,
  F_AgvTask int,
  F_EndTime varchar(30)
);

CREATE TABLE T_BAK_Monitor_Task (
  F_ManageTaskIndex int,
  F_ManageTASKKINDINDEX int,
  F_MonitorIndex int,
  F_MonitorTaskLevel int,
  F_DeviceIndex int,
  F_DeviceCommandIndex int,
  F_RouteID int,
  F_Status int,
  F_NumParam1 int,
  F_NumParam2 int,
  F_NumParam3 int,
  F_NumParam4 int,
  F_NumParam5 int,
  F_NumParam6 int,
  F_TxtParam varchar(100),
  F_AheadDetect varchar(500),
  F_RunningLock varchar(100),
  F_UseAwayFork varchar(1),
  F_Associate int,
  F_AheadTrigger varchar(50),
  F_DetailIndex int,
  F_DeviceStateIndex int,
  F_StartTime varchar(30),
  F_SendCount int,
  F_SendFlag varchar(1),
  F_CurrentLocation int,
  F_AgvNo int,
  F_AgvTask int,
  F_EndTime varchar(30)
);

CREATE TABLE T_Monitor_Task_Child (
  F_Child_Index int PRIMARY KEY,
  F_MonitorIndex int,
  F_DeviceKindIndex int,
  F_DummyDeviceIndex int,
  F_Order int,
  F_OriginX int,
  F_OriginY int,
  F_OriginZ int,
  F_TargetX int,
  F_TargetY int,
  F_TargetZ int,
  F_Status int DEFAULT 0
);

CREATE TABLE t_bak_uploadmsg (
  time varchar(30)
);

CREATE TABLE IO_CONTROLDETAIL (
  FID int PRIMARY KEY,
  FCONTROLID int,
  F_ManageTaskKindIndex int,
  FKIND varchar(20),
  FINDEX int,
  FVALUE varchar(200)
);

CREATE VIEW V_Manage_Task AS
SELECT T_Manage_Task.FID AS 调度任务索引, T_Base_Manage_Task_Kind.F_TaskKindName AS 任务类型,
  T_Manage_Task.FPALLETBARCODE AS 表箱条码, T_ITEMTASKTYPE.FNAME AS 控制类型,
  T_Manage_Task.FSTARTDEVICE AS 起点, T_Manage_Task.FSTARTCELL AS 起点货位,
  T_Manage_Task.FENDDEVICE AS 终点, T_Manage_Task.FENDCELL AS 终点货位,
  T_Manage_Task.FTASKLEVEL AS 优先级, T_Manage_Task.FBEGTIME AS 开始时间,
  T_Manage_Task.FERRORCODE AS 故障信息, T_Manage_Task.FSTATUS AS F_Status
FROM T_Manage_Task
  LEFT JOIN T_Base_Manage_Task_Kind ON T_Base_Manage_Task_Kind.F_TaskKindIndex = T_Manage_Task.F_ManageTaskKindIndex
  LEFT JOIN T_ITEMTASKTYPE ON T_ITEMTASKTYPE.FCODE = T_Manage_Task.FCONTROLTASKTYPE;

CREATE VIEW V_Monitor_Task AS
SELECT T_Monitor_Task.F_MonitorIndex AS 设备指令索引, T_Monitor_Task.F_ManageTaskIndex AS 调度任务索引,
  T_Base_Manage_Task_Kind.F_TaskKindName AS 任务类型, T_Monitor_Task.F_TxtParam AS 表箱条码,
  T_Base_Device.F_DeviceName AS 设备名称, T_Monitor_Task.F_DeviceIndex AS 设备索引,
  T_Base_Device_Command.F_DeviceCommandName AS 设备命令, T_Monitor_Task.F_NumParam1 AS 起点1,
  T_Monitor_Task.F_NumParam2 AS 起点2, T_Monitor_Task.F_NumParam3 AS 起点3,
  T_Monitor_Task.F_NumParam4 AS 终点1, T_Monitor_Task.F_NumParam5 AS 终点2,
  T_Monitor_Task.F_NumParam6 AS 终点3, T_Monitor_Task.F_StartTime AS 开始时间,
  T_Monitor_Task.F_Status AS F_Status
FROM T_Monitor_Task
  LEFT JOIN T_Base_Manage_Task_Kind ON T_Base_Manage_Task_Kind.F_TaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX
  LEFT JOIN T_Base_Device ON T_Base_Device.F_DeviceIndex = T_Monitor_Task.F_DeviceIndex
  LEFT JOIN T_Base_Device_Command ON T_Base_Device_Command.F_DeviceKindIndex = T_Base_Device.F_DeviceKindIndex
    AND T_Base_Device_Command.F_DeviceCommandIndex = T_Monitor_Task.F_DeviceCommandIndex;

CREATE VIEW V_Monitor_Route_Device AS
SELECT T_Monitor_Task.F_MonitorIndex AS F_MonitorIndex, T_Monitor_Task.F_ManageTaskIndex AS F_ManageTaskIndex,
  T_Monitor_Task.F_ManageTASKKINDINDEX AS F_ManageTaskKindIndex, T_Monitor_Task.F_DeviceIndex AS F_DeviceIndex,
  T_Monitor_Task.F_DeviceCommandIndex AS F_DeviceCommandIndex, T_Monitor_Task.F_RouteID AS F_RouteID,
  T_Monitor_Task.F_Status AS F_Status, T_Monitor_Task.F_NumParam1 AS F_NumParam1,
  T_Monitor_Task.F_NumParam2 AS F_NumParam2, T_Monitor_Task.F_NumParam3 AS F_NumParam3,
  T_Monitor_Task.F_NumParam4 AS F_NumParam4, T_Monitor_Task.F_NumParam5 AS F_NumParam5,
  T_Monitor_Task.F_NumParam6 AS F_NumParam6, T_Monitor_Task.F_TxtParam AS F_TxtParam,
  T_Monitor_Task.F_AheadDetect AS F_AheadDetect, T_Monitor_Task.F_Associate AS F_Associate,
  T_Monitor_Task.F_UseAwayFork AS F_UseAwayFork, T_Monitor_Task.F_AgvNo AS F_AgvNo,
  T_Base_Device.F_DeviceKindIndex AS F_DeviceKindIndex, T_Base_Device.F_ManTaskReserve AS F_ManTaskReserve,
  T_Base_Device.F_LockedState AS F_LockedState, T_Base_Route_Device.F_SerialNumber AS F_SerialNumber,
  T_Base_Route_Device.F_OutsideAltDevice AS F_OutsideAltDevice, T_Base_Route_Device.F_InsideAltDevice AS F_InsideAltDevice,
  T_Base_Route_Device.F_CorrelDoubleFork AS F_CorrelDoubleFork, T_Base_Route.F_StartDevice AS F_StartDevice,
  T_Base_Route.F_EndDevice AS F_EndDevice, T_Base_Route.F_RouteKind AS F_RouteKind
FROM T_Monitor_Task
  INNER JOIN T_Base_Device ON T_Base_Device.F_DeviceIndex = T_Monitor_Task.F_DeviceIndex
  INNER JOIN T_Base_Route_Device ON T_Base_Route_Device.F_RouteIDSub = T_Monitor_Task.F_RouteID
    AND T_Base_Route_Device.F_DeviceIndex = T_Monitor_Task.F_DeviceIndex
  INNER JOIN T_Base_Route ON T_Base_Route.F_RouteID = T_Base_Route_Device.F_RouteID;

CREATE VIEW V_RouteDetail AS
SELECT T_Base_Route_Detail.F_DetailIndex AS F_DetailIndex, T_Base_Route_Detail.F_RouteKindIndex AS F_RouteKindIndex,
  T_Base_Route_Detail.F_RouteDetailIndex AS F_RouteDetailIndex, T_Base_Route_Detail.F_DeviceIndex AS F_DeviceIndex,
  T_Base_Route_Detail.F_Orders AS F_Orders, T_Base_Route_Detail.F_EndNode AS F_EndNode,
  T_Base_Route.F_RouteKind AS F_routeKind
FROM T_Base_Route_Detail
  INNER JOIN T_Base_Route ON T_Base_Route.F_RouteID = T_Base_Route_Detail.F_RouteKindIndex;
