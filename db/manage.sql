-- Management interface database: tables the WCS reads and writes through ManConnString.
-- Plain SQL valid for SQL Server and SQLite. Times are text ('yyyy-MM-dd HH:mm:ss').

CREATE TABLE IO_CONTROL (
  CONTROL_ID int PRIMARY KEY,
  RELATIVE_CONTROL_ID int DEFAULT -1,
  MANAGE_ID int DEFAULT 0,
  STOCK_BARCODE varchar(50),
  MANAGE_TASK_TYPE varchar(10),
  CONTROL_TASK_TYPE varchar(10),
  CONTROL_TASK_LEVEL int DEFAULT 0,
  START_WAREHOUSE_CODE varchar(20),
  START_DEVICE_CODE varchar(20),
  END_WAREHOUSE_CODE varchar(20),
  END_DEVICE_CODE varchar(20),
  CONTROL_BEGIN_TIME varchar(30),
  CONTROL_END_TIME varchar(30),
  CONTROL_STATUS int DEFAULT 0,
  ERROR_TEXT varchar(500),
  CONTORL_BATCH varchar(50),
  LOGIC_AREA varchar(50),
  BOX_QUANTITY int DEFAULT 0,
  UNPACK_QUANTITY int DEFAULT 0
);

CREATE TABLE IO_CONTROL_APPLY (
  CONTROL_ID int,
  CONTROL_APPLY_TYPE int,
  WAREHOUSE_CODE varchar(20),
  STOCK_BARCODE varchar(50),
  DEVICE_CODE varchar(20),
  APPLY_TASK_STATUS int DEFAULT 0,
  CREATE_TIME varchar(30),
  CONTROL_APPLY_REMARK varchar(200)
);

CREATE TABLE IO_CONTROL_ROUTE (
  CONTROL_ROUTE_ID varchar(20) PRIMARY KEY,
  START_DEVICE varchar(20),
  End_Device varchar(20),
  CONTROL_ROUTE_STATUS int DEFAULT 1
);

CREATE TABLE IO_CONTROLDETAIL (
  FID int PRIMARY KEY,
  FCONTROLID int,
  F_ManageTaskKindIndex int,
  FKIND varchar(20),
  FINDEX int,
  FVALUE varchar(200)
);

CREATE TABLE T_ITEMDEVICE (
  devicecode varchar(20) PRIMARY KEY,
  devicestatus varchar(10)
);

CREATE TABLE T_ITEMDEVICESTATION (
  FID int PRIMARY KEY,
  FCODE varchar(20),
  FSTATUS varchar(10)
);

CREATE TABLE TaskDetails (
  PalletNo varchar(50),
  RFID varchar(50),
  TaskType varchar(10),
  SourceLocation varchar(20),
  TargetLocation varchar(20),
  Aisle varchar(20),
  TaskQty int,
  TaskStatus int
);

CREATE TABLE PurchaseOrders_Inv (
  CellNo varchar(20),
  Aisle varchar(20)
);
