/*
 * Breaks manage tasks from T_Manage_Task into device command rows in T_Monitor_Task, hands out
 * rolling index numbers from single-row counter tables, and reads or writes device, route, lane
 * gate, stacking and storage cell records. SettledRouteSearch picks the least locked route in
 * T_Base_Route_Detail and runs CreateMonitorTask on every detail inside one transaction.
 * StepsRouteSearch creates only the next detail's commands, and CreateMonitorTask calls it again
 * whenever a detail lists the order -1. For each row, CreateMonitorTask calls GetMonitorIndex for
 * the key and GetCoordinate, GetAGVCoordinate or GetRGVCoordinate for the pick and place values,
 * all through the shared dbo connection. The devinfo field is overwritten by every device-info
 * lookup, and the text of the latest failure is kept in DisassembleTaskError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using System.Threading;
using DBFactory;


namespace ControlSystem
{
    /// <summary>
    /// 提供CWarehouseMonitoring类中通用的方法
    /// </summary>
    public class CCommonFunction
    {
        /// <summary>
        /// 返回分解调度任务上次失败的原因
        /// </summary>
        public string DisassembleTaskError
        {
            get { return _DisassembleTaskError; }
            set { _DisassembleTaskError = value; }
        }
        /// <summary>
        /// Holds the text of the most recent failure. Many methods below overwrite it, but none of
        /// them resets it to empty, so after a later success it can still show an older message.
        /// </summary>
        private string _DisassembleTaskError = "";

        // 访问数据库模块
        Model.MDevice devinfo;
        /// <summary>
        /// Both operators are copied from the CStaticClass statics when the instance is built. dboM
        /// is used only for the IO_Control status update and the sequence reads in GetApplyID;
        /// every other query goes through dbo.
        /// </summary>
        DBOperator dboM = CStaticClass.dboM;
        DBOperator dbo = CStaticClass.dbo;

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal in the
            // concatenated SQL below; null becomes the empty string. Example: a'b becomes a''b.
            return value == null ? "" : value.Replace("'", "''");
        }

        #region 控制监控任务包括任务的分解及设备指令的执行

        /// <summary>
        /// 给控制监控任务库创建将要发送的设备指令任务
        /// </summary>
        /// <param name="drv">路径明细数据库的一条记录</param>
        /// <param name="managerTaskIndex">产生指令的调度任务的索引</param>
        /// <param name="managerTaskKindIndex">产生指令的调度任务的种类</param>
        /// <returns>成功返回true，失败返回false</returns>
        public bool CreateMonitorTask(DataRowView drv, int managerTaskIndex, int managerTaskKindIndex)
        {
            // One route detail row is turned into T_Monitor_Task rows. First come rows that stand
            // on their own (blocking device, ahead trigger, associate), then one row per command
            // in F_Orders for the detail's own device. Each row takes a fresh key from
            // GetMonitorIndex, priority 1, status 0 and the current time. A false return leaves
            // DisassembleTaskError set and does not undo rows already inserted; SettledRouteSearch
            // rolls its transaction back in that case.
            try
            {

                char[] sep ={ ';' };
                char[] csep ={ '-' };
                // F_Orders lists the command numbers for this detail's device separated by ';'.
                // For example "2;3" yields two commands for the same device. Each element must
                // parse as an integer in the loop below, or Convert throws and the catch rethrows.
                string[] sOrders = drv["F_Orders"].ToString().Split(sep);

                string deviceCommand;


                // Stays 0 until GetMonitorIndex fills it. The > 0 tests below guard each insert.
                int Monitortaskindex = 0;
                


                DataView dTemp;
                // The six-slot layout is pick z, x, y in slots 0 to 2 and place z, x, y in slots 3
                // to 5. The arrays allocated here are replaced by whatever the coordinate helpers
                // return.
                int[] stackerCoords = new int[6], vehicleCoords = new int[6];
                string sOperater;
                string sParm;
                int endDevice, ioType;
                string sCreateMonitorTask;
                string[] deviceCommandParts;
                

                #region 创建调度任务具有独立性的子任务
                //这些任务可以在引起监控任务的设备动作之外的设备响应指令

                //阻塞任务
                deviceCommand = GetBlockDevice(Convert.ToInt32(drv["F_DetailIndex"]));
                // GetBlockDevice returns null when the column is NULL, but it can return "" for an
                // empty value, so both are tested. The text has the form "device-command", for
                // example "12-3", split on '-' below.
                if (deviceCommand != null && deviceCommand != "")
                {
                    //防止在相同条件下，内部搬运任务出现重复的监控任务
                    deviceCommandParts = deviceCommand.Split(csep);
                    // Looks for a row of the same manage task that already has this device and
                    // command. The blocking row is created only when none exists.
                    sCreateMonitorTask = "SELECT F_ManageTaskIndex, F_ManageTaskKindIndex, F_DetailIndex FROM T_Monitor_Task Where F_ManageTaskIndex=" + managerTaskIndex.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + " and F_DeviceIndex=" + Convert.ToInt32(deviceCommandParts[0]).ToString() + " and F_DeviceCommandIndex=" + Convert.ToInt32(deviceCommandParts[1]).ToString();
                    dTemp = dbo.ExceSQL(sCreateMonitorTask).Tables[0].DefaultView;
                    // If this manage task already has a command for the same device and command
                    // number, e.g. from an earlier detail with the same blocking device, no second
                    // one is created; the rest of this detail's commands still are.
                    if (dTemp.Count == 0)
                    {
                        Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                        if (Monitortaskindex > 0)
                        {
                            // The blocking row is stored with F_DetailIndex 0 and no coordinates.
                            // It is therefore not tied to this detail, and the associate lookup
                            // further down does not see it.
                            sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt32(deviceCommandParts[0]).ToString() + "," + Convert.ToInt32(deviceCommandParts[1]).ToString() + ",0,0,0,'" + System.DateTime.Now.ToString() + "')";
                            dbo.ExceSQL(sOperater);
                        }
                        else
                        {
                            // GetMonitorIndex returns at least 1 or throws, so this branch is a
                            // guard only. It returns false, leaving rows from earlier steps in
                            // place for the caller to roll back.
                            _DisassembleTaskError = "分解设备指令时，无法获得设备指令索引！";
                            return false;
                        }
                    }
                }

                //前置触发任务
                deviceCommand = GetAheadTriggerDevice(Convert.ToInt32(drv["F_DetailIndex"]));
                // GetAheadTriggerDevice already filters out empty values in SQL. The "" test is
                // kept for the same shape as the other two blocks.
                if (deviceCommand != null && deviceCommand != "")
                {
                    deviceCommandParts = deviceCommand.Split(csep);
                    sCreateMonitorTask = "SELECT F_ManageTaskIndex, F_ManageTaskKindIndex, F_DetailIndex FROM T_Monitor_Task Where F_ManageTaskIndex=" + managerTaskIndex.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + " and F_DeviceIndex=" + Convert.ToInt32(deviceCommandParts[0]).ToString() + " and F_DeviceCommandIndex=" + Convert.ToInt32(deviceCommandParts[1]).ToString();
                    dTemp = dbo.ExceSQL(sCreateMonitorTask).Tables[0].DefaultView;
                    // Same duplicate rule as the blocking device: a command already present for
                    // this manage task, device and command number is not added again. The rest of
                    // the detail is still processed.
                    if (dTemp.Count == 0)
                    {
                        Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                        if (Monitortaskindex > 0)
                        {
                            sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt32(deviceCommandParts[0]).ToString() + "," + Convert.ToInt32(deviceCommandParts[1]).ToString() + ",0,0,0,'" + System.DateTime.Now.ToString() + "')";
                            dbo.ExceSQL(sOperater);
                        }
                        else
                        {
                            _DisassembleTaskError = "分解设备指令时，无法获得设备指令索引！";
                            return false;
                        }
                    }
                }

                //关联任务
                deviceCommand = GetAssociateDevice(Convert.ToInt32(dbo.GetSingle("SELECT MIN(F_MonitorIndex) FROM T_Monitor_Task WHERE F_ManageTaskIndex=@p0 AND F_ManageTaskKindIndex=@p1 AND F_DetailIndex=@p2", managerTaskIndex, managerTaskKindIndex, Convert.ToInt32(drv["F_DetailIndex"]))));
                if (deviceCommand != null && deviceCommand != "")
                {
                    // GetAssociateDevice is given this manage task's command of this detail (0
                    // when it has none yet), so only its own associate is followed. The result has
                    // the "device-command" form.
                    deviceCommandParts = deviceCommand.Split(csep);
                    sCreateMonitorTask = "SELECT F_ManageTaskIndex, F_ManageTaskKindIndex, F_DetailIndex FROM T_Monitor_Task Where F_ManageTaskIndex=" + managerTaskIndex.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + " and F_DeviceIndex=" + Convert.ToInt32(deviceCommandParts[0]).ToString() + " and F_DeviceCommandIndex=" + Convert.ToInt32(deviceCommandParts[1]).ToString();
                    dTemp = dbo.ExceSQL(sCreateMonitorTask).Tables[0].DefaultView;
                    if (dTemp.Count == 0)
                    {
                        Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                        if (Monitortaskindex > 0)
                        {
                            sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt32(deviceCommandParts[0]).ToString() + "," + Convert.ToInt32(deviceCommandParts[1]).ToString() + ",0,0,0,'" + System.DateTime.Now.ToString() + "')";
                            dbo.ExceSQL(sOperater);
                        }
                        else
                        {
                            _DisassembleTaskError = "分解设备指令时，无法获得设备指令索引！";
                            return false;
                        }
                    }
                }
                #endregion

                #region 创建调度任务具有非独立性的子任务，与发出指令的设备执行动作有关

                // Walks every element of F_Orders in order. Arrays from Split start at 0, so the
                // bounds are 0 through Length - 1.
                for (int i = sOrders.GetLowerBound(0); i <= sOrders.GetUpperBound(0); i++)
                {
                    //条件1 防止在相同条件下，内部搬运任务出现重复的监控任务
                    sCreateMonitorTask = "SELECT F_ManageTaskIndex, F_ManageTaskKindIndex, F_DetailIndex FROM T_Monitor_Task Where F_ManageTaskIndex=" + managerTaskIndex.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + " and F_DeviceIndex=" + Convert.ToInt32(drv["F_DeviceIndex"]).ToString() + " and F_DeviceCommandIndex=" + Convert.ToInt32(sOrders[i]).ToString();
                    dTemp = dbo.ExceSQL(sCreateMonitorTask).Tables[0].DefaultView;

                    // A match ends the whole method with true, so the commands after it in
                    // F_Orders are skipped as well. Example: with orders "2;3" and command 2
                    // already present for this device, command 3 is not created.
                    if (dTemp.Count > 0)
                    {
                        return true;
                    }


                    // Every else-if below calls GetDeviceKindIdx again. Each call reloads the
                    // device info and overwrites the devinfo field.
                    if (GetDeviceKindIdx(Convert.ToInt32(drv["F_DeviceIndex"])) == 1)//设备种类为堆垛机
                    {
                        // GetCoordinate derives pick and place from the task's IO type and the
                        // neighbouring lane gate on the route. A null result means the task row or
                        // a gate row was not found.
                        stackerCoords = GetCoordinate(drv, managerTaskIndex, managerTaskKindIndex); //取出巷道坐标
                        if (stackerCoords == null)
                        {
                            _DisassembleTaskError = "分解堆垛机任务时，无法获得堆垛机设备的取、送地址坐标！";
                            return false;
                        }

                        Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                        if (Monitortaskindex > 0)
                        {
                            // The device index, command and detail index go through
                            // Convert.ToInt16, so a value above 32767 throws OverflowException.
                            // For example, 34002 would throw, and the catch records the message
                            // and rethrows. F_NumParam1 to 6 take the six coordinates in
                            // pick-then-place order.
                            sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt16(drv["F_DeviceIndex"]).ToString() + "," + Convert.ToInt16(sOrders[i]).ToString() + "," + Convert.ToInt16(drv["F_DetailIndex"]).ToString() + ",0,0,'" + System.DateTime.Now.ToString() + "'," + stackerCoords[0].ToString() + "," + stackerCoords[1].ToString() + "," + stackerCoords[2].ToString() + "," + stackerCoords[3].ToString() + "," + stackerCoords[4].ToString() + "," + stackerCoords[5].ToString() + ")";
                            dbo.ExceSQL(sOperater);
                        }
                        else
                        {
                            _DisassembleTaskError = "分解堆垛机任务时，无法获得设备指令索引！";
                            return false;
                        }
                    }
                    else if (GetDeviceKindIdx(Convert.ToInt32(drv["F_DeviceIndex"])) == 6) //设备种类为AGV 
                    {
                        // GetAGVCoordinate fills all six slots from the ';'-separated F_Address of
                        // the AGV gates before and after this detail, or returns null.
                        vehicleCoords = GetAGVCoordinate(drv, managerTaskIndex, managerTaskKindIndex); //取出AGV绝对坐标
                        if (vehicleCoords == null)
                        {
                            _DisassembleTaskError = "分解AGV任务时，无法获得AGV设备的取、送地址坐标！";
                            return false;
                        }

                        Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                        if (Monitortaskindex > 0)
                        {
                            sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt16(drv["F_DeviceIndex"]).ToString() + "," + Convert.ToInt16(sOrders[i]).ToString() + "," + Convert.ToInt16(drv["F_DetailIndex"]).ToString() + ",0,0,'" + System.DateTime.Now.ToString() + "'," + vehicleCoords[0].ToString() + "," + vehicleCoords[1].ToString() + "," + vehicleCoords[2].ToString() + "," + vehicleCoords[3].ToString() + "," + vehicleCoords[4].ToString() + "," + vehicleCoords[5].ToString() + ")";
                            dbo.ExceSQL(sOperater);
                        }
                        else
                        {
                            _DisassembleTaskError = "分解ＡＧＶ任务时，无法获得设备指令索引！";
                            return false;
                        }
                    }
                    else if (GetDeviceKindIdx(Convert.ToInt32(drv["F_DeviceIndex"])) == 4) //设备种类为RGV 
                    {
                        // GetRGVCoordinate fills only slot 1 (pick gate address) and slot 4 (place
                        // gate address). The other four NumParam columns are stored as 0.
                        vehicleCoords = GetRGVCoordinate(drv, managerTaskIndex, managerTaskKindIndex); //取出RGV绝对坐标
                        if (vehicleCoords == null)
                        {
                            _DisassembleTaskError = "分解RGV任务时，无法获得RGV设备的取、送地址坐标！";
                            return false;
                        }

                        Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                        if (Monitortaskindex > 0)
                        {
                            sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt16(drv["F_DeviceIndex"]).ToString() + "," + Convert.ToInt16(sOrders[i]).ToString() + "," + Convert.ToInt16(drv["F_DetailIndex"]).ToString() + ",0,0,'" + System.DateTime.Now.ToString() + "'," + vehicleCoords[0].ToString() + "," + vehicleCoords[1].ToString() + "," + vehicleCoords[2].ToString() + "," + vehicleCoords[3].ToString() + "," + vehicleCoords[4].ToString() + "," + vehicleCoords[5].ToString() + ")";
                            dbo.ExceSQL(sOperater);
                        }
                        else
                        {
                            _DisassembleTaskError = "分解RGV任务时，无法获得设备指令索引！";
                            return false;
                        }
                    }
                    else if (GetDeviceKindIdx(Convert.ToInt32(drv["F_DeviceIndex"])) == 7) //设备种类为条码比对
                    {
                        // 取比对字符串
                        sParm = GetStringParm(managerTaskIndex, managerTaskKindIndex, "003");
                        // The compare text comes from IO_CONTROLDETAIL with FKIND "003" for this
                        // manage task. A missing row and a NULL FVALUE both come back as "" and
                        // stop the breakdown with false.
                        if (sParm == "")
                        {
                            _DisassembleTaskError = "调度任务没有给条码设备下达条码比对信息！";
                            return false;
                        }
                        
                        Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                        if (Monitortaskindex > 0)
                        {
                            // Only this branch fills F_TxtParam. SqlText doubles any quote in the
                            // barcode text so the literal stays intact.
                            sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime,F_TxtParam) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt16(drv["F_DeviceIndex"]).ToString() + "," + Convert.ToInt16(sOrders[i]).ToString() + "," + Convert.ToInt16(drv["F_DetailIndex"]).ToString() + ",0,0,'" + System.DateTime.Now.ToString() + "','" + SqlText(sParm) + "')";
                            dbo.ExceSQL(sOperater);
                        }
                        else
                        {
                            _DisassembleTaskError = "分解条码比对任务时，无法获得设备指令索引！";
                            return false;
                        }
                    }
						else if( GetDeviceKindIdx( Convert.ToInt32( drv["F_DeviceIndex"])) == 17 ) //设备种类为感应电机
						{
							// Kind 17 devices get a plain command row with no coordinates and no
							// text parameter, the same shape as the fallback branch.
							Monitortaskindex = GetMonitorIndex( managerTaskIndex, managerTaskKindIndex );
							if( Monitortaskindex > 0 )
							{
								sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime) VALUES (" + managerTaskIndex.ToString( ) + "," + managerTaskKindIndex.ToString( ) + "," + Monitortaskindex.ToString( ) + ",1," + Convert.ToInt16( drv["F_DeviceIndex"]).ToString( ) + "," + Convert.ToInt16( sOrders[i]).ToString( ) + "," + Convert.ToInt16( drv["F_DetailIndex"]).ToString( ) + ",0,0,'" + System.DateTime.Now.ToString( ) + "')";
								dbo.ExceSQL( sOperater );
							}
							else
							{
								_DisassembleTaskError = "分解设备指令时，无法获得设备指令索引！";
								return false;
							}
						}
                    else
                    {
                        // Only devices not matched above reach this test. A -1 listed for a kind
                        // 1, 6, 4, 7 or 17 device is inserted like any other command number.
                        if (Convert.ToInt16(sOrders[i]) == -1)//-1表示需要在上述分解后继续进一步分解的指令，按照路径逐步检索进行分解
                        {
                            // With any RouteSearchMode other than "1", a -1 creates nothing and
                            // the loop moves on to the next order.
                            if (CStaticClass.RouteSearchMode == "1")//启动路径逐步检索步骤
                            {
                                dTemp = dbo.ExceSQL("SELECT FID, F_ManageTaskKindIndex, FCONTROLTASKTYPE, FENDDEVICE FROM T_Manage_Task where FID=" + managerTaskIndex.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString()).Tables[0].DefaultView;
                                if (dTemp.Count > 0)
                                {
                                    // T_Manage_Task表的完成状态置为'1'
                                    dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + managerTaskIndex.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString());

                                    // FIntoStepOK was set to 1 just above, before StepsRouteSearch
                                    // runs. In mode "1" the coordinate helpers only find the
                                    // manage task when FIntoStepOK=1.
                                    endDevice = Convert.ToInt32(dTemp[0]["FENDDEVICE"]);
                                    // GetIOType returns the FINTERCODE text, or "" when the task
                                    // type is unknown. The empty text does not parse, so Convert
                                    // throws and the outer catch rethrows.
                                    ioType = Convert.ToInt32(GetIOType(dTemp[0]["FCONTROLTASKTYPE"].ToString()));

                                    // IfStartNode is false, so StepsRouteSearch creates the
                                    // commands of the detail that follows this device on its
                                    // chosen route. It skips details whose whole F_Orders text is
                                    // -1. A next detail that lists -1 among other orders brings
                                    // control back here, one step at a time. The returned count is
                                    // not used.
                                    StepsRouteSearch(false, managerTaskIndex, managerTaskKindIndex, ioType, Convert.ToInt32(drv["F_DeviceIndex"]), endDevice);
                                }
                            }
                        }
                        else //正常处理非分解的指令
                        {
                            // Commands for other device kinds carry no parameters.
                            Monitortaskindex = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                            if (Monitortaskindex > 0)
                            {
                                sOperater = "INSERT INTO T_Monitor_Task (F_ManageTaskIndex, F_ManageTaskKindIndex, F_MonitorIndex,  F_MonitorTaskLevel, F_DeviceIndex, F_DeviceCommandIndex,F_DetailIndex,F_Status, F_DeviceStateIndex, F_StartTime) VALUES (" + managerTaskIndex.ToString() + "," + managerTaskKindIndex.ToString() + "," + Monitortaskindex.ToString() + ",1," + Convert.ToInt16(drv["F_DeviceIndex"]).ToString() + "," + Convert.ToInt16(sOrders[i]).ToString() + "," + Convert.ToInt16(drv["F_DetailIndex"]).ToString() + ",0,0,'" + System.DateTime.Now.ToString() + "')";
                                dbo.ExceSQL(sOperater);
                            }
                            else
                            {
                                _DisassembleTaskError = "分解设备指令时，无法获得设备指令索引！";
                                return false;
                            }
                        }
                    }
                }
                #endregion

                // True is returned after every order was either inserted or handed to
                // StepsRouteSearch.
                return true;
            }
            catch (Exception er)
            {
                // The message is stored before rethrowing, so a caller that catches can still read
                // DisassembleTaskError. SettledRouteSearch rolls back its transaction in its own
                // catch.
                _DisassembleTaskError = "创建设备指令失败！" + er.Message;
                throw er;
            }
        }

        /// <summary>
        /// 得到绑定设备的索引
        /// </summary>
        /// <param name="devinx"></param>
        /// <returns></returns>
        public string GetBindingDeviceIndex(int devinx)
        {
            // Loads the device info into the shared devinfo field. A NULL binding list becomes ""
            // so callers can test for an empty string.
            devinfo = Model.CGetInfo.GetDeviceInfo(devinx);
            if (devinfo.BindingDevice == null)
                return "";
            else
                return devinfo.BindingDevice;
        }

        /// <summary>
        /// 得到绑定离去设备的索引
        /// </summary>
        /// <param name="devinx"></param>
        /// <returns></returns>
        public string GetBindingDeviceIndexOut(int devinx)
        {

            // Same pattern for the outgoing binding list.
            devinfo = Model.CGetInfo.GetDeviceInfo(devinx);
            if (devinfo.BindingDeviceOut == null)
                return "";
            else
                return devinfo.BindingDeviceOut;
        }



        /// <summary>
        /// 得到避行检测设备的索引
        /// </summary>
        /// <param name="devinx"></param>
        /// <returns></returns>
        public string GetSendOutDetect(int devinx)
        {
            // Returns the device's send-out detect list, with "" in place of null.
            devinfo = Model.CGetInfo.GetDeviceInfo(devinx);
            if (devinfo.SendOutDetect == null)
                return "";
            else return devinfo.SendOutDetect;
        }

        /// <summary>
        /// 得到被避行设备的索引
        /// </summary>
        /// <param name="devinx"></param>
        /// <returns></returns>
        public string GetBeDetectedDevices(int devinx)
        {
            devinfo = Model.CGetInfo.GetDeviceInfo(devinx);
            // The value is returned as stored, so it can be null, unlike the "" fallbacks of the
            // getters above.
            return devinfo.BeDetected;
        }

        public int GetUpAndDownDevices(int devinx, int DB1Address)
        {
            // Finds another device (any index but devinx) whose F_DBW1Address equals the given
            // one. Example: if devices 5 and 6 both use address 100, GetUpAndDownDevices(5, 100)
            // returns 6. The result is -1 when GetSingle gives null.
            string sql = string.Format("SELECT F_DeviceIndex FROM T_Base_Device WHERE (F_DeviceIndex != {0}) and F_DBW1Address ={1}", devinx, DB1Address);
            object obj = dbo.GetSingle(sql);
            if (obj != null)
            {
                return Convert.ToInt32(obj);
            }
            else
            {
                return -1;
            }
        }

        //得到堆垛机是否配置双货叉参数
        public string GetIfCorrelDoubleFork(int devinx)
        {
            devinfo = Model.CGetInfo.GetDeviceInfo(devinx);

            // An unknown device reports "0", which is treated as no double fork.
            if (devinfo == null)
            {
                return "0";
            }
            else return devinfo.IfCorrelDoubleFork;
        }

        /// <summary>
        /// 返回未被监控任务占用的设备调度任务索引
        /// </summary>
        /// <param name="managerTaskIndex">调度任务的索引</param>
        /// <param name="managerTaskKindIndex">调度任务的种类</param>
        /// <returns>成功返回写入数据库的索引</returns>
        public int GetMonitorIndex(int managerTaskIndex, int managerTaskKindIndex)
        {
            // Allocates the next free T_Monitor_Task key in the range 1 to 31999 and records it as
            // the last issued value. It returns at least 1 or throws.
            DataView dView = default(DataView);

            try
            {
                int i = 0;

                // T_Base_Monitor_Task_Index is a one-row counter holding the last key handed out.
                // Only its first row is read.
                string sAddDevIndex = "SELECT F_MonitorIndex FROM T_Base_Monitor_Task_Index";
                dView = dbo.ExceSQL(sAddDevIndex).Tables[0].DefaultView;
                if (dView.Count > 0 && dView[0]["F_MonitorIndex"] != DBNull.Value) //如果调度任务的取值点不为空
                {
                    // Wraps before 32000. Example: a stored value of 31999 gives 32000, which is
                    // reset to 1. A stored value of 41 gives 42.
                    i = Convert.ToInt32(dView[0]["F_MonitorIndex"]) + 1;
                    if (i >= 32000)
                    {
                        i = 1;
                    }
                }
                else
                {
                    // An empty table or NULL counter starts at 1. UpdateMonitorIndex updates
                    // without inserting, so with an empty table the counter stays absent and every
                    // call starts from 1 again.
                    i = 1;
                }

                // Skips keys still in use. Example: the counter is 10, key 11 is in use and key 12
                // is free. 11 is stored as the last issued value, the recursive call returns 12,
                // and 12 is stored again below. Nothing marks the key as taken until the caller
                // inserts its T_Monitor_Task row.
                if (IFExitMonitorIndex(i))
                {
                    UpdateMonitorIndex(i);
                    i = GetMonitorIndex(managerTaskIndex, managerTaskKindIndex);
                }

                UpdateMonitorIndex(i);
                return i;
            }
            catch (Exception er)
            {
                _DisassembleTaskError = "获得指定调度任务的设备指令索引失败！" + er.Message;
                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 更新监控任务取值点
        /// </summary>
        /// <param name="MonitorIndex"></param>
        public void UpdateMonitorIndex(int MonitorIndex)
        {
            // The update has no WHERE clause, so every row of the counter table gets the value.
            dbo.ExceSQL("update T_Base_Monitor_Task_Index set F_MonitorIndex=" + MonitorIndex.ToString());
        }



        /// <summary>
        /// 从T_Base_Route_Detail中搜索可用的路径
        /// </summary>
        /// <param name="dr">指定的路径明细项</param>
        /// <returns>返回路径</returns>
        public int[] SearchRoute(DataRow dr)
        {
            // Layout of the result: [0] route kind index, [1] the number of locked devices on the
            // route, or -1 when a device on it has F_LockedState -1, [2] always 0.
            int[] i = new int[3];

            #region 检查独占状态设备是存在
            // Any device on the route with F_LockedState = -1 rules the route out. In that case
            // [0] stays 0 and the callers skip the entry by its -1.
            string sql = "SELECT T_Base_Device.F_DeviceIndex  FROM T_Base_Device,T_Base_Route_Detail  where  T_Base_Device.F_DeviceIndex = T_Base_Route_Detail.F_DeviceIndex  and T_Base_Device.F_LockedState =-1  AND  T_Base_Route_Detail.F_RouteKindIndex = " + Convert.ToInt32(dr["F_RouteKindIndex"]).ToString ();
            DataSet dSet = default(DataSet);
            dSet = dbo.ExceSQL(sql);
            DataView dView = default(DataView);

            dView = dSet.Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                i[1] = -1;
                return i;
            }
            #endregion

            #region 在效率最高的路径中获得不忙碌次数最少的路径
            // Counts devices on the route with F_LockedState > 0. SendOrderSuccess stores the
            // running monitor key in F_LockedState, so this counts busy devices. Because of the
            // GROUP BY on F_LockedState, one row comes back per distinct lock value, and only the
            // first row's count is used.
            sql = "SELECT COUNT(T_Base_Device.F_DeviceIndex) AS Expr1 FROM T_Base_Device,T_Base_Route_Detail  where  T_Base_Device.F_DeviceIndex = T_Base_Route_Detail.F_DeviceIndex  and T_Base_Device.F_LockedState > 0  AND  T_Base_Route_Detail.F_RouteKindIndex = " + Convert.ToInt32(dr["F_RouteKindIndex"]).ToString() + " GROUP BY T_Base_Device.F_LockedState,T_Base_Route_Detail.F_RouteKindIndex";
            DataSet dsettmp = default(DataSet);
            dsettmp = dbo.ExceSQL(sql);
            DataView dViewTemp = default(DataView);
            dViewTemp = dsettmp.Tables[0].DefaultView;


            if (dViewTemp.Count > 0)
            {
                // With no locked devices the query returns no rows, and the count is 0.
                i[1] = Convert.ToInt32(dViewTemp[0]["Expr1"]);
            }
            else
            {
                i[1] = 0;
            }

            i[0] = Convert.ToInt32(dr["F_RouteKindIndex"]);
            i[2] = 0;
            return i;
            #endregion

        }

        /// <summary>
        /// 返回巷道口设备
        /// </summary>
        /// <param name="StackDeviceIndex">堆垛机设备Index</param>
        /// <returns></returns>
        public int GetLaneWay(int StackDeviceIndex)
        {
            // Takes the first lane row for the stacker. -1 means no lane is configured.
            DataView dView = dbo.ExceSQL("SELECT F_LaneDeviceIndex FROM T_Base_LaneInfo WHERE (F_StackIndex = " + StackDeviceIndex + ")").Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                return Convert.ToInt32(dView[0][0]);
            }
            else
            {
                return -1; //与T_Manage_Task的FLANEWAY字段默认值相同
            }
        }

        /// <summary>
        /// 根据巷道及巷道口设备号得到货位坐标
        /// </summary>
        /// <param name="Laneway"></param>
        /// <param name="device"></param>
        /// <returns></returns>
        public string GetStackCoordinateFromLaneGate(int Laneway, int device)
        {
            // F_ZXY is the gate's cell text in z-x-y form, the same form GetCoordinate splits on
            // '-'. "-" is returned when no gate matches both the device and the lane.
            DataView dView = dbo.ExceSQL("SELECT F_ZXY FROM T_Base_Lane_Gate WHERE (F_LaneGateDeviceIndex = " + device.ToString () + ") " +
                                         "AND (F_LaneIndex = " + Laneway + ")").Tables[0].DefaultView;

            if (dView.Count > 0)
            {
                return dView[0][0].ToString();
            }
            return "-";
        }

        /// <summary>
        /// 从调度任务中得到分解的源地址及目的的地址
        /// </summary>
        /// <param name="drv"></param>
        /// <param name="managerTaskIndex"></param>
        /// <param name="managerTaskKindIndex"></param>
        /// <returns>返回数值型数组的坐标</returns>
        public int[] GetCoordinate(DataRowView drv, int managerTaskIndex, int managerTaskKindIndex)
        {
            string sOrder;
            // Mode "1" (step-by-step search) finds the manage task only after FIntoStepOK has been
            // set to 1. Every other mode expects 0, which matches SettledRouteSearch setting the
            // flag only after all details are created.
            if (CStaticClass.RouteSearchMode == "0")
            {
                sOrder = "FIntoStepOK=0";
            }
            else if (CStaticClass.RouteSearchMode == "1")
            {
                sOrder = "FIntoStepOK=1";
            }
            else
            {
                sOrder = "FIntoStepOK=0";
            }


            string sTaskfirst = "select * from T_Manage_Task WHERE  (FID=" + managerTaskIndex.ToString() + ") and (" + sOrder + ")  and (F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + ")";

            DataSet uDSet = dbo.ExceSQL(sTaskfirst);
            DataView uView = uDSet.Tables[0].DefaultView;
            // Slots 0 to 2 are the pick z, x, y and slots 3 to 5 the place z, x, y. An IO type
            // other than 1, 2 or 3 leaves all six at 0 and still returns the array.
            int[] wordResult = new int[6];
            DataSet dataSet, dataSet1, dataSet2;

            if (uView.Count > 0)
            {
                int i = 0;
                string[] cellParts;

                // The task type is mapped through T_ITEMTASKTYPE. An unknown type yields "" and
                // fails the breakdown with an explanatory message.
                string KindIndex = GetIOType(uView[0]["FCONTROLTASKTYPE"].ToString());
                if (KindIndex == "")
                {
                    _DisassembleTaskError = "调度任务中的搬运任务类型在监控搬运任务类型表中没有记忆！";
                    return null;
                }

                // A two-character code keeps only its second character. Example: "12" becomes "2",
                // which selects the inbound case. A one-character code is used as it is.
                if (KindIndex.Length == 2)//双数字转单
                {
                    KindIndex = KindIndex.Substring(1);
                }
                i = Convert.ToInt32(KindIndex);

                char[] csep = { '-' };
                switch (i)
                {
                    // Outbound: the pick point is the lane gate of the nearest earlier detail on
                    // this route whose device kind moves goods (F_GoodsMoveKindIndex = 1). The
                    // place point is the task's FENDCELL. If any lookup misses, the result is
                    // null.
                    case 1: //出    
                        //检索本设备之前最近的搬运设备的路径明细表记录
                        dataSet = dbo.ExceSQL("select max(F_RouteDetailIndex) as maxx from t_base_route_detail,T_Base_Device,T_Base_Device_Kind   where T_Base_Route_Detail.F_DeviceIndex = T_Base_Device.F_DeviceIndex and  F_RouteDetailIndex <" + Convert.ToInt32(drv["F_RouteDetailIndex"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString() + " and T_Base_Device.F_DeviceKindIndex = T_Base_Device_Kind.F_DeviceKindIndex and F_GoodsMoveKindIndex = 1");
                        if (dataSet.Tables[0].DefaultView.Count > 0)
                        {
                            ///在获得最大值的基础上检索路径明细表中的设备是什么。
                            dataSet2 = dbo.ExceSQL("select F_DeviceIndex from t_base_route_detail where F_RouteDetailIndex =" + Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["maxx"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString());

                            if (dataSet2.Tables[0].DefaultView.Count > 0)
                            {
                                //判定设备是否处在巷道口表中，从而得到取货地址
                                dataSet1 = dbo.ExceSQL("select * from T_Base_Lane_Gate where F_LaneGateDeviceIndex=" + Convert.ToInt32(dataSet2.Tables[0].DefaultView[0]["F_DeviceIndex"]).ToString());
                                if (dataSet1.Tables[0].DefaultView.Count > 0)
                                {
                                    // F_ZXY splits into z, x, y. Example: "02-15-03" gives 2, 15
                                    // and 3, since "02" parses to 2.
                                    cellParts = dataSet1.Tables[0].DefaultView[0]["F_ZXY"].ToString().Split(csep);
                                    wordResult[0] = Convert.ToInt32(cellParts[0]);
                                    wordResult[1] = Convert.ToInt32(cellParts[1]);
                                    wordResult[2] = Convert.ToInt32(cellParts[2]);



                                }
                                else
                                    return null;
                            }
                            else
                                return null;
                        }
                        else
                            return null;

                        //送货地址送F_EndCell 须送指定巷道的指定放货地址
                        csep[0] = '-';
                        // FENDCELL must have at least three '-'-separated numeric parts. Fewer
                        // parts throw IndexOutOfRangeException and a non-number throws
                        // FormatException.
                        cellParts = uView[0]["FENDCELL"].ToString().Split(csep);
                        for (int j = 0; j <= 2; j++)
                        {
                            wordResult[j + 3] = Convert.ToInt32(cellParts[j]);
                        }


                        break;
                    // Inbound mirrors the outbound case. The place point is the lane gate of the
                    // nearest later goods-moving detail, and the pick point is the task's
                    // FSTARTCELL.
                    case 2: //入
                        //检索本设备之后最近的搬运设备的路径明细表记录
                        dataSet = dbo.ExceSQL("select min(F_RouteDetailIndex) as mmin from t_base_route_detail,T_Base_Device,T_Base_Device_Kind   where T_Base_Route_Detail.F_DeviceIndex = T_Base_Device.F_DeviceIndex and  F_RouteDetailIndex >" + Convert.ToInt32(drv["F_RouteDetailIndex"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString() + " and T_Base_Device.F_DeviceKindIndex = T_Base_Device_Kind.F_DeviceKindIndex and F_GoodsMoveKindIndex = 1");
                        if (dataSet.Tables[0].DefaultView.Count > 0)
                        {
                            dataSet2 = dbo.ExceSQL("select F_DeviceIndex from t_base_route_detail where F_RouteDetailIndex =" + Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["mmin"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString());

                            if (dataSet2.Tables[0].DefaultView.Count > 0)
                            {
                                //判定设备是否处在巷道口表中，从而得到送货地址
                                dataSet1 = dbo.ExceSQL("select * from T_Base_Lane_Gate where F_LaneGateDeviceIndex=" + Convert.ToInt32(dataSet2.Tables[0].DefaultView[0]["F_DeviceIndex"]).ToString());
                                if (dataSet1.Tables[0].DefaultView.Count > 0)
                                {
                                    cellParts = dataSet1.Tables[0].DefaultView[0]["F_ZXY"].ToString().Split(csep);
                                    wordResult[3] = Convert.ToInt32(cellParts[0]);
                                    wordResult[4] = Convert.ToInt32(cellParts[1]);
                                    wordResult[5] = Convert.ToInt32(cellParts[2]);
                                }
                                else
                                    return null;

                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                            return null;



                        //取货地址取F_StartCell
                        csep[0] = '-';
                        cellParts = uView[0]["FSTARTCELL"].ToString().Split(csep);
                        for (int j = 0; j <= 2; j++)
                        {
                            wordResult[j] = Convert.ToInt32(cellParts[j]);
                        }

                        break;
                    // Side pick-and-place (case 3) needs no route lookup. FSTARTCELL gives slots 0
                    // to 2 and FENDCELL gives slots 3 to 5.
                    case 3: //侧取送
                        csep[0] = '-';
                        cellParts = uView[0]["FSTARTCELL"].ToString().Split(csep);
                        for (int j = 0; j <= 2; j++)
                        {
                            wordResult[j] = Convert.ToInt32(cellParts[j]);
                        }


                        csep[0] = '-';
                        cellParts = uView[0]["FENDCELL"].ToString().Split(csep);
                        for (int j = 0; j <= 2; j++)
                        {
                            wordResult[j + 3] = Convert.ToInt32(cellParts[j]);
                        }


                        break;
                }
                return wordResult;

            }
            else
                return null;
        }

        /// <summary>
        /// 返回AGV充电链道
        /// </summary>
        /// <param name="AGVGateDeviceIndex"></param>
        /// <returns></returns>
        public int GetAGVChannelsIndex(int AGVGateDeviceIndex)
        {
            // Returns the channel of an AGV gate, or 0 when the device is not an AGV gate.
            DataView dView = dbo.ExceSQL("SELECT F_ChannelsIndex FROM T_Base_AGV_Gate where F_AGVGateDeviceIndex=" + AGVGateDeviceIndex.ToString()).Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                return Convert.ToInt32(dView[0][0]);
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// 从调度任务中得到ＡＧＶ分解的源地址及目的的地址
        /// </summary>
        /// <param name="drv"></param>
        /// <param name="managerTaskIndex"></param>
        /// <param name="managerTaskKindIndex"></param>
        /// <returns></returns>
        public int[] GetAGVCoordinate(DataRowView drv, int managerTaskIndex, int managerTaskKindIndex)
        {
            try
            {
                string sOrder;
                // Same FIntoStepOK filter as GetCoordinate, so the task is only found in the state
                // that matches the current RouteSearchMode.
                if (CStaticClass.RouteSearchMode == "0")
                {
                    sOrder = "FIntoStepOK=0";
                }
                else if (CStaticClass.RouteSearchMode == "1")
                {
                    sOrder = "FIntoStepOK=1";
                }
                else
                {
                    sOrder = "FIntoStepOK=0";
                }

                string sTaskfirst = "select * from T_Manage_Task WHERE  (FID=" + managerTaskIndex.ToString() + ") and (" + sOrder + ")  and (F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + ")";

                DataSet dSet = dbo.ExceSQL(sTaskfirst);
                DataView dView = dSet.Tables[0].DefaultView;
                DataSet d, dd, oSet;
                // Starts as all ones, but every successful path overwrites all six slots, and
                // every failing path returns null.
                int[] wordResult = { 1, 1, 1, 1, 1, 1 };
                string[] arrAGV = null;
                // F_Address of an AGV gate lists three numbers separated by ';'. Example: "3;12;1"
                // gives 3, 12 and 1.
                char[] s = { ';' };

                if (dView.Count > 0)
                {
                    //检索本设备之前最近的搬运设备的路径明细表记录
                    d = dbo.ExceSQL("select max(F_RouteDetailIndex) as maxx from t_base_route_detail,T_Base_Device,T_Base_Device_Kind   where T_Base_Route_Detail.F_DeviceIndex = T_Base_Device.F_DeviceIndex and  F_RouteDetailIndex <" + Convert.ToInt32(drv["F_RouteDetailIndex"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString() + " and T_Base_Device.F_DeviceKindIndex = T_Base_Device_Kind.F_DeviceKindIndex and F_GoodsMoveKindIndex = 1");
                    // The pick gate is taken from the nearest earlier goods-moving detail on the
                    // route. That detail's device must appear in T_Base_AGV_Gate, or the whole
                    // result is null.
                    if (d.Tables[0].DefaultView.Count > 0)
                    {
                        dd = dbo.ExceSQL("select F_DeviceIndex from t_base_route_detail where F_RouteDetailIndex =" + Convert.ToInt32(d.Tables[0].DefaultView[0]["maxx"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString());
                        if (dd.Tables[0].DefaultView.Count > 0)
                        {
                            //判定设备是否处在AGV_Gate表中，从而判定设备是否是取货设备取地址
                            oSet = dbo.ExceSQL("select * from T_Base_AGV_Gate where F_AGVGateDeviceIndex=" + Convert.ToInt32(dd.Tables[0].DefaultView[0]["F_DeviceIndex"]).ToString());
                            if (oSet.Tables[0].DefaultView.Count > 0)
                            {
                                arrAGV = oSet.Tables[0].DefaultView[0]["F_Address"].ToString().Split(s);
                                wordResult[0] = Convert.ToInt32(arrAGV[0]);
                                wordResult[1] = Convert.ToInt32(arrAGV[1]);
                                wordResult[2] = Convert.ToInt32(arrAGV[2]);
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                    else
                        return null;


                    //检索本设备之后最近的搬运设备，得到送货地址
                    d = dbo.ExceSQL("select min(F_RouteDetailIndex) as mmin from t_base_route_detail,T_Base_Device,T_Base_Device_Kind   where T_Base_Route_Detail.F_DeviceIndex = T_Base_Device.F_DeviceIndex and  F_RouteDetailIndex >" + Convert.ToInt32(drv["F_RouteDetailIndex"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString() + " and T_Base_Device.F_DeviceKindIndex = T_Base_Device_Kind.F_DeviceKindIndex and F_GoodsMoveKindIndex = 1");
                    // The place gate is taken the same way from the nearest later goods-moving
                    // detail.
                    if (d.Tables[0].DefaultView.Count > 0)
                    {
                        dd = dbo.ExceSQL("select F_DeviceIndex from t_base_route_detail where F_RouteDetailIndex =" + Convert.ToInt32(d.Tables[0].DefaultView[0]["mmin"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString());
                        if (dd.Tables[0].DefaultView.Count > 0)
                        {
                            //判定设备是否处在AGV_Gate表中，从而得到送货地址
                            oSet = dbo.ExceSQL("select * from T_Base_AGV_Gate where F_AGVGateDeviceIndex=" + Convert.ToInt32(dd.Tables[0].DefaultView[0]["F_DeviceIndex"]).ToString());
                            if (oSet.Tables[0].DefaultView.Count > 0)
                            {
                                arrAGV = oSet.Tables[0].DefaultView[0]["F_Address"].ToString().Split(s);
                                wordResult[3] = Convert.ToInt32(arrAGV[0]);
                                wordResult[4] = Convert.ToInt32(arrAGV[1]);
                                wordResult[5] = Convert.ToInt32(arrAGV[2]);
                            }
                            else
                                return null;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                        return null;

                    return wordResult;
                }
                // Also null when the manage task is not found with the expected FIntoStepOK value.
                return null;
            }
            catch (Exception er)
            {
                throw er;


            }
        }

        /// <summary>
        /// 根据监控任务主键，得到ＡＧＶ任务类型
        /// </summary>
        /// <param name="monitor"></param>
        /// <returns></returns>
        public int GetAGVTask(int monitor)
        {
            // Returns the AGV task code stored on the monitor row. A missing row or a NULL value
            // both give -1.
            DataView dv = dbo.ExceSQL("SELECT F_AgvNo, F_AgvTask FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitor.ToString() + ")").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                if (dv[0]["F_AgvTask"] == DBNull.Value)
                    return -1;

                return Convert.ToInt32(dv[0]["F_AgvTask"]);
            }

            return -1;
        }



        /// <summary>
        /// 得到RGV分解的源地址及目的的地址
        /// </summary>
        /// <param name="drv"></param>
        /// <param name="managerTaskIndex"></param>
        /// <param name="managerTaskKindIndex"></param>
        /// <returns></returns>
        public int[] GetRGVCoordinate(DataRowView drv, int managerTaskIndex, int managerTaskKindIndex)
        {
            try
            {
                string sOrder;
                if (CStaticClass.RouteSearchMode == "0")
                {
                    sOrder = "FIntoStepOK=0";
                }
                else if (CStaticClass.RouteSearchMode == "1")
                {
                    sOrder = "FIntoStepOK=1";
                }
                else
                {
                    sOrder = "FIntoStepOK=0";
                }

                string sTaskfirst = "select * from T_Manage_Task WHERE  (FID=" + managerTaskIndex.ToString() + ") and (" + sOrder + ")  and (F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + ")";

                DataSet uDSet = dbo.ExceSQL(sTaskfirst);
                DataView uView = uDSet.Tables[0].DefaultView;
                DataSet dataSet, dataSet1, dataSet2;
                // Only slots 1 and 4 are set. Example: a pick gate address of 5 and a place gate
                // address of 9 give {0,5,0,0,9,0}.
                int[] wordResult = new int[6];

                if (uView.Count > 0)
                {

                    //检索本设备之前最近的搬运设备的路径明细表记录
                    dataSet = dbo.ExceSQL("select max(F_RouteDetailIndex) as maxx from t_base_route_detail,T_Base_Device,T_Base_Device_Kind   where T_Base_Route_Detail.F_DeviceIndex = T_Base_Device.F_DeviceIndex and  F_RouteDetailIndex <" + Convert.ToInt32(drv["F_RouteDetailIndex"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString() + " and T_Base_Device.F_DeviceKindIndex = T_Base_Device_Kind.F_DeviceKindIndex and F_GoodsMoveKindIndex = 1");
                    // The pick address is the F_Address of the RGV gate at the nearest earlier
                    // goods-moving detail. A gap anywhere returns null.
                    if (dataSet.Tables[0].DefaultView.Count > 0)
                    {
                        dataSet2 = dbo.ExceSQL("select F_DeviceIndex from t_base_route_detail where F_RouteDetailIndex =" + Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["maxx"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString());
                        if (dataSet2.Tables[0].DefaultView.Count > 0)
                        {
                            //判定设备是否处在RGV_Gate表中，从而判定设备是否是取货设备取地址
                            dataSet1 = dbo.ExceSQL("select * from T_Base_RGV_Gate where F_RGVGateDeviceIndex=" + Convert.ToInt32(dataSet2.Tables[0].DefaultView[0]["F_DeviceIndex"]).ToString());
                            if (dataSet1.Tables[0].DefaultView.Count > 0)
                            {
                                wordResult[1] = Convert.ToInt32(dataSet1.Tables[0].DefaultView[0]["F_Address"]);
                            }
                            else
                                return null;
                        }
                        else
                            return null;
                    }
                    else
                        return null;

                    //检索本设备之后最近的搬运设备，得到送货地址
                    dataSet = dbo.ExceSQL("select min(F_RouteDetailIndex) as mmin from t_base_route_detail,T_Base_Device,T_Base_Device_Kind   where T_Base_Route_Detail.F_DeviceIndex = T_Base_Device.F_DeviceIndex and  F_RouteDetailIndex >" + Convert.ToInt32(drv["F_RouteDetailIndex"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString() + " and T_Base_Device.F_DeviceKindIndex = T_Base_Device_Kind.F_DeviceKindIndex and F_GoodsMoveKindIndex = 1");
                    // The place address comes from the nearest later goods-moving detail, read the
                    // same way.
                    if (dataSet.Tables[0].DefaultView.Count > 0)
                    {
                        dataSet2 = dbo.ExceSQL("select F_DeviceIndex from t_base_route_detail where F_RouteDetailIndex =" + Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["mmin"]).ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(drv["F_RouteKindIndex"]).ToString());
                        if (dataSet2.Tables[0].DefaultView.Count > 0)
                        {
                            //判定设备是否处在RGV_Gate表中，从而得到送货地址
                            dataSet1 = dbo.ExceSQL("select * from T_Base_RGV_Gate where F_RGVGateDeviceIndex=" + Convert.ToInt32(dataSet2.Tables[0].DefaultView[0]["F_DeviceIndex"]).ToString());
                            if (dataSet1.Tables[0].DefaultView.Count > 0)
                            {
                                wordResult[4] = Convert.ToInt32(dataSet1.Tables[0].DefaultView[0]["F_Address"]);
                            }
                            else
                                return null;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                        return null;
                    return wordResult;
                }
                return null;


            }
            catch (Exception er)
            {
                throw er;


            }
        }


        /// <summary>
        /// 根据调度任务取得指定种类的参数值
        /// </summary>
        /// <param name="managerTaskIndex"></param>
        /// <param name="managerTaskKindIndex"></param>
        /// <param name="Order"></param>
        /// <returns></returns>
        public string GetStringParm(int managerTaskIndex, int managerTaskKindIndex, string Order)
        {
            try
            {
                // Reads the first IO_CONTROLDETAIL row of the manage task with the requested
                // FKIND. The kind text is escaped with SqlText.
                DataSet dSet = dbo.ExceSQL("select * from IO_CONTROLDETAIL where F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + " and FCONTROLID=" + managerTaskIndex.ToString() + " and FKIND='" + SqlText(Order) + "'");
                DataView dView = dSet.Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    if (dView[0]["FVALUE"] != DBNull.Value)
                        return dView[0]["FVALUE"].ToString();
                }
                // A missing row and a NULL FVALUE both give "". CreateMonitorTask treats "" as a
                // missing parameter.
                return "";
            }
            catch (Exception er)
            {
                throw er;

            }
        }

        /// <summary>
        /// 由控制任务类型返回搬运类型
        /// </summary>
        /// <param name="FCONTROLTASKTYPE"></param>
        /// <returns></returns>
        public string GetIOType(string FCONTROLTASKTYPE)
        {
            DataSet dSet = null;
            try
            {
                // Maps the control task type code to its internal code FINTERCODE. GetCoordinate
                // and CreateMonitorTask reduce it to the IO type number 1, 2 or 3.
                dSet = dbo.ExceSQL("SELECT FCODE, FINTERCODE FROM T_ITEMTASKTYPE where FCODE='" + SqlText(FCONTROLTASKTYPE) + "'");
                if (dSet.Tables[0].DefaultView.Count > 0)
                {
                    return dSet.Tables[0].DefaultView[0]["FINTERCODE"].ToString();
                }
                return "";
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dSet = null;
            }
        }

        /// <summary>
        /// 按固定路径分解调度任务，返回创建的设备指令数
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="IOtype"></param>
        /// <returns></returns>
        public int SettledRouteSearch(DataRowView dr, int IOtype)
        {
            // Fixed-route breakdown: picks a route that runs from the task's start device to its
            // end device and creates the commands for all of its details in one transaction. It
            // returns the number of details processed, or 0 with DisassembleTaskError set.
            try
            {
                int intack = 0;
                int iManagerTaskFID = Convert.ToInt32(dr["FID"]); //需要分解的调度任务
                int managerTaskKindIndex = Convert.ToInt32(dr["F_ManageTaskKindIndex"]); //需要分解的指令种类

                //首次路径分解                                                  
                /*
                 预先分解
                1、找到前方含有源设备的路径，判定其是否包括终点
                 */
                string sTask = "select * from V_RouteDetail where F_routeKind=" + IOtype.ToString() + " and F_DeviceIndex=" + Convert.ToInt32(dr["FSTARTDEVICE"]).ToString() + " and F_EndNode='1'  order by F_RouteKindIndex asc ";
                // Candidate routes are the V_RouteDetail rows of route kind IOtype that contain
                // the start device with F_EndNode '1', in ascending route order.
                DataSet dSet = dbo.ExceSQL(sTask);
                DataView dView = dSet.Tables[0].DefaultView;
                string sTaskTwo = "";
                DataSet dSetTemp = new DataSet();
                DataView dViewTemp = new DataView();
                int[] iRoutes = new int[3];
                List<int[]> listRoute = new List<int[]>();
                int iRouteKind = 0;

                if (dView.Count > 0)
                {
                    for (int i = 0; i < dView.Count; i++)
                    {
                        // For each candidate, the same route must also hold the end device as an
                        // end node, so only routes joining both ends go on to SearchRoute.
                        sTaskTwo = "select * from V_RouteDetail where F_routeKind=" + IOtype.ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(dView[i]["F_RouteKindIndex"]).ToString() + " and F_DeviceIndex=" + Convert.ToInt32(dr["FENDDEVICE"]).ToString() + " and F_EndNode='1' order by F_RouteKindIndex asc ";
                        dSetTemp = dbo.ExceSQL(sTaskTwo);
                        dViewTemp = dSetTemp.Tables[0].DefaultView;
                        if (dViewTemp.Count > 0)
                        {
                            for (int j = 0; j < dViewTemp.Count; j++)
                            {
                                // SearchRoute returns the route kind index and its busy count. An
                                // entry with -1 has a device locked out and is ignored.
                                iRoutes = SearchRoute(dViewTemp[j].Row);

                                if (iRoutes[1] == -1)//不包括可用的路径
                                {
                                }
                                else if (GetDeviceKindIdx(Convert.ToInt32(dr["FENDDEVICE"])) == 10 && (Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 3 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 4 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 7 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 8))//终点是工作站                                
                                {
                                    // When the end device is kind 10 and the route kind index is
                                    // 3, 4, 7 or 8, the station is looked up from the middle part
                                    // of FENDCELL. The route is kept only if that station device
                                    // is on it.
                                    int stationIdx = GetStationIdx(dr["FENDCELL"].ToString());
                                    if (IFContainStation(stationIdx, iRoutes[0]))
                                    {
                                        listRoute.Add(iRoutes);
                                    }
                                }
                                else
                                {
                                    listRoute.Add(iRoutes);
                                }
                            }
                        }
                    }

                    // No route survived the filters. The error text is set and 0 is returned
                    // without starting a transaction.
                    if (listRoute.Count == 0)
                    {
                        _DisassembleTaskError = "在路径明细表中没有检索到终点记录！";
                        return 0;
                    }

                    // Picks the route with the fewest busy devices. Ties keep the earlier entry
                    // because the test is strict. Example: entries (3,2), (4,0) and (5,0) select
                    // route 4.
                    int Lock = listRoute[0][1];
                    iRouteKind = listRoute[0][0];
                    foreach (int[] i in listRoute.ToArray())
                    {
                        if (i[1] == -1)//不包括可用的路径
                        {
                        }
                        else if (i[1] < Lock)
                        {
                            Lock = i[1];
                            iRouteKind = i[0];
                        }
                    }

                    // All details of the chosen route, in detail order. CreateMonitorTask is
                    // called on each one.
                    dSetTemp = dbo.ExceSQL("select * from T_Base_Route_Detail where F_RouteKindIndex=" + iRouteKind.ToString() + " order by F_RouteDetailIndex asc ");
                    DataView dViewTmp = dSetTemp.Tables[0].DefaultView;
                    if (dViewTmp.Count > 0)
                    {
                        // CreateMonitorTask inserts through the same dbo, so a false or an
                        // exception from any detail can roll back the rows written for the earlier
                        // details.
                        dbo.TransBegin();
                        try
                        {
                            for (int i = 0; i < dViewTmp.Count; i++)
                            {
                                // intack counts details, not rows. One detail can add several
                                // rows: blocking, trigger, associate and one per order.
                                if (CreateMonitorTask(dViewTmp[i], iManagerTaskFID, managerTaskKindIndex) == true)//创建控制监控任务的指令
                                {
                                    intack++;
                                }
                                else
                                {
                                    // The error text set inside CreateMonitorTask is kept. 0 tells
                                    // the caller the breakdown failed.
                                    dbo.TransRollback();
                                    return 0;
                                }
                            }


                            // The flag is set inside the transaction, after every detail. Until
                            // then the coordinate helpers, in the default mode, still find the
                            // task with FIntoStepOK=0.
                            dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + iManagerTaskFID.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString());

                            dbo.TransCommit();

                            // The monitor view is refreshed only after the commit, so it shows the
                            // new rows. The filter text comes from CStaticClass.Monstatus.
                            if (CStaticClass.RealRefresh == true)
                            {
                                FrmControlMonitor.FormInstance.MonitorRefresh(dbo.ExceSQL("select * from V_Monitor_Task where " + CStaticClass.Monstatus).Tables[0].DefaultView);
                            }
                        }
                        catch(Exception er)
                        {
                            // Any exception from the details or the flag update rolls back
                            // everything written since TransBegin before rethrowing.
                            dbo.TransRollback();
                            throw er;
                        }
                    }
                    // A chosen route with no detail rows returns 0 here without an error message.
                    return intack;
                }
                else
                {
                    //异常
                    _DisassembleTaskError = "在路径明细表中没有检索到起点记录！";
                    // No route contains the start device as an end node.
                    return 0;
                }
            }
            catch (Exception er)
            {                
                throw er;
            }

        }

        /// <summary>
        /// 得到优先顺序
        /// </summary>
        /// <returns></returns>
        public int SelectTaskPriPrecept()
        {
            DataView dView = null;

            try
            {
                // Returns the F_PRINo of the first checked row in T_Base_PRI, or 0 when no rule is
                // checked.
                string sPriority = "SELECT F_PRINo , F_PRIName , F_IfChecked FROM T_Base_PRI WHERE (F_IfChecked = '1')";
                dView = dbo.ExceSQL(sPriority).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return Convert.ToInt32(dView[0]["F_PRINo"]);
                }
                return 0;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 从巷道表得到堆垛机所在巷道
        /// </summary>
        /// <param name="stackIndex"></param>
        /// <returns></returns>
        public int GetLaneWayFromLaneInfo(int stackIndex)
        {
            // Same lookup as GetLaneWay: the first lane of the stacker, or -1.
            DataView dView = dbo.ExceSQL("SELECT F_LaneDeviceIndex FROM T_Base_LaneInfo WHERE (F_StackIndex = " + stackIndex + ")").Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                return Convert.ToInt32(dView[0][0]);
            }
            else
            {
                return -1; //与T_Manage_Task的FLANEWAY字段默认值相同
            }
        }

        /// <summary>
        /// 路径逐步检索，创建下一步的设备指令
        /// </summary>
        /// <param name="IfStartNode"></param>
        /// <param name="manageFid"></param>
        /// <param name="manageKindIndex"></param>
        /// <param name="ioType"></param>
        /// <param name="nowDevice"></param>
        /// <param name="endDevice"></param>
        /// <returns></returns>
        public int StepsRouteSearch(bool IfStartNode, int manageFid, int manageKindIndex, int ioType, int nowDevice, int endDevice)
        {
            // Creates the commands for one step of a route instead of the whole route. The result
            // is 0 on failure (no task, no route, CreateMonitorTask false), 1 when a step was
            // created, and 9999 when the created step reached the end device or nothing is left to
            // create. No transaction is opened here.
            int intack = 0;
            int iManagerTaskFID = manageFid; //需要分解的调度任务
            int managerTaskKindIndex = manageKindIndex; //需要分解的指令种类

            //首次路径分解                                                  
            /*
             预先分解
            1、找到前方含有源设备的路径，判定其是否包括终点
             */
            string sTask = "select * from T_Manage_Task WHERE  (FID=" + iManagerTaskFID.ToString() + ")  and (F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString() + ") order by F_ManageTaskKindIndex desc,FID asc";
            // The manage task row supplies FSTARTDEVICE, FENDDEVICE and the cells used by the
            // station checks.
            DataView dViewTask = dbo.ExceSQL(sTask).Tables[0].DefaultView;
            DataRow dr;
            if (dViewTask.Count > 0)
            {
                dr = dViewTask[0].Row;
            }
            else
            {
                return 0;
            }

            // Unlike SettledRouteSearch, candidates are all routes of this IO kind that contain
            // the current device anywhere, end node or not.
            string sTaskOne = "select * from V_RouteDetail where F_routeKind=" + ioType.ToString() + " and F_DeviceIndex=" + nowDevice.ToString() + "  order by F_RouteKindIndex asc ";
            DataSet dSet = dbo.ExceSQL(sTaskOne);
            DataView dView = dSet.Tables[0].DefaultView;
            string sTaskTwo = "";
            DataSet dSetTemp = new DataSet();
            DataView dViewTemp = new DataView();
            int[] iRoutes = new int[3];
            List<int[]> listRoute = new List<int[]>();
            int iRouteKind = 0;

            if (dView.Count > 0)
            {
                for (int i = 0; i < dView.Count; i++)
                {
                    // Each candidate route must also hold the task's end device as an end node.
                    sTaskTwo = "select * from V_RouteDetail where F_routeKind=" + ioType.ToString() + " and F_RouteKindIndex=" + Convert.ToInt32(dView[i]["F_RouteKindIndex"]).ToString() + " and F_DeviceIndex=" + endDevice.ToString() + " and F_EndNode='1' order by F_RouteKindIndex asc";
                    dSetTemp = dbo.ExceSQL(sTaskTwo);
                    dViewTemp = dSetTemp.Tables[0].DefaultView;
                    if (dViewTemp.Count > 0)
                    {
                        for (int j = 0; j < dViewTemp.Count; j++)
                        {
                            iRoutes = SearchRoute(dViewTemp[j].Row);

                            if (iRoutes[1] == -1)//不包括可用的路径
                            {
                            }
                            else if (GetDeviceKindIdx(Convert.ToInt32(dr["FENDDEVICE"])) == 10 && (Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 3 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 4 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 5 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 6 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 7 || Convert.ToInt32(dViewTemp[0]["F_RouteKindIndex"]) == 8))//终点是工作站                                
                            {
                                // When the end device is kind 10 and the route kind index is 3, 4,
                                // 5, 6, 7 or 8, the station comes from FENDCELL and must lie on
                                // the route.
                                int stationIdx = GetStationIdx(dr["FENDCELL"].ToString());
                                if (IFContainStation(stationIdx, iRoutes[0]))
                                {
                                    listRoute.Add(iRoutes);
                                }
                            }//源是工作站终点是出入库一个方向
                            else if (GetDeviceKindIdx(Convert.ToInt32(dr["FSTARTDEVICE"])) == 10 && Convert.ToInt32(dr["FENDDEVICE"]) == 12)
                            {
                                // When the start device is kind 10 and the end device index is 12,
                                // the station is taken from FSTARTCELL instead. The route is kept
                                // only if that station lies on it.
                                int stationIdx = GetStationIdx(dr["FSTARTCELL"].ToString());
                                if (IFContainStation(stationIdx, iRoutes[0]))
                                {
                                    listRoute.Add(iRoutes);
                                }
                            }
                            else
                            {
                                listRoute.Add(iRoutes);
                            }
                        }
                    }
                }

                if (listRoute.Count == 0)
                {
                    _DisassembleTaskError = "在路径明细表中没有检索到终点记录！";
                    return 0;
                }

                // Same least-busy choice as SettledRouteSearch. Ties keep the earlier route.
                int Lock = listRoute[0][1];
                iRouteKind = listRoute[0][0];
                foreach (int[] i in listRoute.ToArray())
                {
                    if (i[1] == -1)//不包括可用的路径
                    {
                    }
                    else if (i[1] < Lock)
                    {
                        Lock = i[1];
                        iRouteKind = i[0];
                    }
                }

                string sNextStep;
                // At the start node, the first detail of the route is the next step.
                if (IfStartNode == true)
                {
                    sNextStep = "select * from T_Base_Route_Detail where F_RouteKindIndex=" + iRouteKind.ToString() + " order by F_RouteDetailIndex asc ";
                }
                else
                {
                    // Otherwise the next step is found after the first detail that holds the
                    // current device.
                    string sNowStep = "select F_RouteKindIndex,F_RouteDetailIndex,F_DeviceIndex from T_Base_Route_Detail where F_RouteKindIndex=" + iRouteKind.ToString() + " and F_DeviceIndex=" + nowDevice.ToString() + " order by F_RouteDetailIndex asc ";
                    DataSet dSetTmp = dbo.ExceSQL(sNowStep);
                    DataView dvTmp = dSetTmp.Tables[0].DefaultView;
                    if (dvTmp.Count > 0)
                    {
                        // Details whose whole F_Orders text is -1 are skipped, so a pure
                        // placeholder detail is never handed to CreateMonitorTask as a next step.
                        sNextStep = "select * from T_Base_Route_Detail where F_Orders<>'-1' and  F_RouteKindIndex=" + iRouteKind.ToString() + " and F_RouteDetailIndex>" + Convert.ToInt32(dvTmp[0]["F_RouteDetailIndex"]).ToString() + " order by F_RouteDetailIndex asc ";
                    }
                    else
                    {
                        // The current device is not on the chosen route, so nothing is created.
                        // 9999 is returned as if the route were finished.
                        return 9999;
                    }
                }
                DataSet dsetTmp = dbo.ExceSQL(sNextStep);
                DataView dvTemp = dsetTmp.Tables[0].DefaultView;
                // Only the first remaining detail is processed, so each call advances by exactly
                // one detail.
                if (dvTemp.Count > 0)
                {
                    try
                    {
                        if (CreateMonitorTask(dvTemp[0], iManagerTaskFID, managerTaskKindIndex) == true)//创建控制监控任务的指令
                        {
                            intack++;
                        }
                        else
                        {
                            return 0;
                        }
                        // The flag is set to 1 again after the step. In mode "1" the coordinate
                        // helpers rely on it for the next step.
                        dbo.ExceSQL("update T_Manage_Task set FIntoStepOK='1' where FID=" + iManagerTaskFID.ToString() + " and F_ManageTaskKindIndex=" + managerTaskKindIndex.ToString());
                        if (CStaticClass.RealRefresh == true)
                        {
                            FrmControlMonitor.FormInstance.MonitorRefresh(dbo.ExceSQL("select * from V_Monitor_Task where " + CStaticClass.Monstatus).Tables[0].DefaultView);
                        }
                    }
                    catch (Exception er)
                    {
                        throw er;
                    }
                    int endDev = Convert.ToInt32(dvTemp[0]["F_DeviceIndex"]);
                    string endDevNode = dvTemp[0]["F_EndNode"].ToString();
                    // If the detail just created is the end device marked as end node, the route
                    // is complete. Example: with end device 5, a created step on device 5 with
                    // F_EndNode "1" returns 9999.
                    if (endDev == endDevice && endDevNode == "1")
                    {
                        return 9999;
                    }
                }
                else
                {
                    // No detail follows the current device, so the route is treated as finished.
                    return 9999;
                }

                return intack;

            }
            else
            {
                //异常
                _DisassembleTaskError = "在路径明细表中没有检索到起点记录！";
                return 0;
            }
        }

        /// <summary>
        /// 返回工作站
        /// </summary>
        /// <param name="site"></param>
        /// <returns></returns>
        public int GetStationIdx(string site)
        {
            // The site number is the middle part of a z-x-y cell code. Example: "01-25-03" gives
            // 25, which matches a T_Base_Station_Site row with F_StartSite 20 and F_EndSite 30,
            // returning that row's station. A code with fewer than two parts throws.
            char[] s = { '-' };
            string[] result = site.Split(s);
            int tmpSite = Convert.ToInt32(result[1]);
            DataView dview = dbo.ExceSQL("SELECT F_StationIndex, F_StartSite, F_EndSite FROM T_Base_Station_Site where F_StartSite<=" + tmpSite.ToString() + " and F_EndSite>=" + tmpSite.ToString()).Tables[0].DefaultView;
            if (dview.Count > 0)
            {
                return Convert.ToInt32(dview[0]["F_StationIndex"]);
            }
            else
            {
                // -1 means no station range covers the site. IFContainStation then finds no device
                // -1 on any route.
                return -1;
            }
        }

        /// <summary>
        /// 返回设备是否在指定路径中
        /// </summary>
        /// <param name="stationDevIdx"></param>
        /// <param name="rkindIdx"></param>
        /// <returns></returns>
        public bool IFContainStation(int stationDevIdx, int rkindIdx)
        {
            // True when the device appears in any detail of the route kind.
            return dbo.Exists("SELECT F_DeviceIndex, F_RouteKindIndex FROM T_Base_Route_Detail where F_DeviceIndex=" + stationDevIdx.ToString() + " and F_RouteKindIndex=" + rkindIdx.ToString());
        }


        /// <summary>
        /// 判定监控任务索引是否已被占用
        /// </summary>
        /// <param name="Monitorindex"></param>
        /// <returns></returns>
        public bool IFExitMonitorIndex(int Monitorindex)
        {
            DataView dView = null;

            try
            {
                // The key counts as taken while any T_Monitor_Task row uses it. GetMonitorIndex
                // uses this test to skip keys.
                string sMonitorIndex = "SELECT F_MonitorIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + Monitorindex.ToString() + ")";
                dView = dbo.ExceSQL(sMonitorIndex).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 得到监控任务中记录的送货设备（F_NumParam4）
        /// </summary>
        /// <param name="deviceindex"></param>
        /// <param name="Monitorindex"></param>
        /// <returns></returns>
        public int GetEndTransDevice(int deviceindex, int Monitorindex)
        {
            // For rows written by CreateMonitorTask, F_NumParam4 holds slot 3 of the coordinates,
            // the first place value. The result is 0 when no row matches both the monitor key and
            // the device.
            object tmp = dbo.GetSingle("SELECT  F_NumParam4  FROM T_Monitor_Task WHERE (F_MonitorIndex = " + Monitorindex.ToString() + ") And (F_DeviceIndex = " + deviceindex.ToString() + ")");
            if (tmp != null)
            {
                return Convert.ToInt32(tmp);
            }
            return 0;

        }

        /// <summary>
        /// 获取指定监控任务中的条形码
        /// </summary>
        /// <param name="Monitorindex"></param>
        /// <returns></returns>
        public string GetBarCodeFromMonitor(int Monitorindex)
        {
            // Returns the row's text parameter, "0" when no row matches.
            object tmp = dbo.GetSingle("SELECT  F_TxtParam  FROM T_Monitor_Task WHERE (F_MonitorIndex = " + Monitorindex.ToString() + ")");
            if (tmp != null)
            {
                return tmp.ToString();
            }
            return "0";

        }

        /// <summary>
        /// 判定临时调度任务是否存在
        /// </summary>
        /// <param name="fid"></param>
        /// <returns></returns>
        public bool IFExitTempManageIndex(int fid)
        {
            DataView dView = null;

            try
            {
                // Only manage tasks of kind 2 are checked. GetTempManageIdx uses this test to skip
                // temporary indexes still in use.
                string sMonitorIndex = "SELECT fid FROM T_Manage_Task WHERE (F_ManageTaskKindIndex=2 and fid = " + fid + ")";
                dView = dbo.ExceSQL(sMonitorIndex).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 得到前台指令的控制任务地址
        /// </summary>
        /// <param name="mankind"></param>
        /// <param name="fid"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public int GetBeRelativeMonitorIndex(int mankind, int fid, int devIdx, int devOrder)
        {
            DataView dView = null;

            try
            {
                // Follows F_RELATIVECONTORLID from the manage task fid to its related task, and
                // returns that task's monitor row for the given device and command, or -1.
                string sMonitorIndex = "SELECT F_MonitorIndex FROM T_Manage_Task,T_Monitor_Task Where (T_Manage_Task.F_RELATIVECONTORLID = T_Monitor_Task.F_ManageTaskIndex  AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( T_Monitor_Task.F_ManageTaskKindIndex = " + mankind.ToString() + ") AND (FID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";
                dView = dbo.ExceSQL(sMonitorIndex).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return Convert.ToInt32(dView[0]["F_MonitorIndex"]);
                }
                return -1;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 得到前台指令的主监控任务地址
        /// </summary>
        /// <param name="mankind"></param>
        /// <param name="fid"></param>
        /// <param name="devIdx"></param>
        /// <param name="devOrder"></param>
        /// <returns></returns>
        public int GetRelativeMainMonitorIndex(int mankind, int fid, int devIdx, int devOrder)
        {
            DataView dView = null;

            try
            {
                // The opposite direction: finds monitor rows of manage tasks whose
                // F_RELATIVECONTORLID equals fid, filtered by device and command. The result is -1
                // when none match.
                string sMonitorIndex = "SELECT F_MonitorIndex FROM T_Manage_Task,T_Monitor_Task Where (T_Manage_Task.FID = T_Monitor_Task.F_ManageTaskIndex  AND T_Manage_Task.F_ManageTaskKindIndex = T_Monitor_Task.F_ManageTASKKINDINDEX) and ( F_ManageTaskKindIndex = " + mankind.ToString() + ") AND (F_RELATIVECONTORLID = " + fid.ToString() + ") and (F_DeviceIndex=" + devIdx.ToString() + " and F_DeviceCommandIndex=" + devOrder.ToString() + ")";
                dView = dbo.ExceSQL(sMonitorIndex).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return Convert.ToInt32(dView[0]["F_MonitorIndex"]);
                }
                return -1;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 返回设备控制轮次索引对应的被锁定设备调度任务索引
        /// </summary>
        /// <param name="MonitorIndex"></param>
        /// <returns></returns>
        public string GetLockedDeviceIndex(int MonitorIndex)
        {
            DataSet dset = null;

            try
            {
                // F_RunningLock holds a ';'-separated list of device indexes that SendOrderSuccess
                // locks. A NULL value reads as "" because DBNull.ToString() is empty, the same as
                // a missing row.
                string sLocked = "select F_RunningLock from T_Monitor_Task where F_MonitorIndex=" + MonitorIndex.ToString();
                dset = dbo.ExceSQL(sLocked);
                if (dset.Tables[0].DefaultView.Count > 0)
                {
                    return dset.Tables[0].DefaultView[0]["F_RunningLock"].ToString();
                }
                return "";
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dset = null;
            }
        }

        /// <summary>
        /// 得到监控任务的关联设备
        /// </summary>
        /// <param name="MonitorIndex"></param>
        /// <returns></returns>
        public string GetAssociateDevice(int MonitorIndex)
        {
            DataView dView = null;
            DataView dView2 = null;

            try
            {
                // Two lookups: F_Associate on this monitor row names another monitor key, whose
                // device and command are returned as "device-command". Example: "12001-5". The
                // result is null when there is no associate or the named row no longer exists.
                string sAssociate = "select F_Associate from T_Monitor_Task where (F_Associate IS NOT NULL) and F_MonitorIndex=" + MonitorIndex.ToString();
                dView = dbo.ExceSQL(sAssociate).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    string sDevAsoicate = "select F_DeviceIndex,F_DeviceCommandIndex from T_Monitor_Task where F_MonitorIndex=" + dView[0]["F_Associate"].ToString();
                    dView2 = dbo.ExceSQL(sDevAsoicate).Tables[0].DefaultView;
                    if (dView2.Count > 0)
                    {
                        return dView2[0]["F_DeviceIndex"].ToString() + "-" + dView2[0]["F_DeviceCommandIndex"].ToString();
                    }
                    return null;
                }
                return null;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dView = null;
                dView2 = null;
            }
        }

        /// <summary>
        /// 得到指定监控任务的关联监控任务
        /// </summary>
        /// <param name="MonitorIndex"></param>
        /// <returns></returns>
        public int GetAssociateMonitor(int MonitorIndex)
        {
            DataView dView = null;
            DataView dView2 = null;

            try
            {
                // Returns the associate's key only while that row still exists, otherwise 0.
                string sAssociate = "select F_Associate from T_Monitor_Task where (F_Associate IS NOT NULL) and F_MonitorIndex=" + MonitorIndex.ToString();
                dView = dbo.ExceSQL(sAssociate).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    string sMonitorAsoicate = "select F_MonitorIndex from T_Monitor_Task where F_MonitorIndex=" + dView[0]["F_Associate"].ToString();
                    dView2 = dbo.ExceSQL(sMonitorAsoicate).Tables[0].DefaultView;
                    if (dView2.Count > 0)
                    {
                        return Convert.ToInt32(dView2[0]["F_MonitorIndex"].ToString());
                    }
                    return 0;
                }
                return 0;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dView = null;
                dView2 = null;
            }
        }

        /// <summary>
        /// 返回关联监控任务的先决监控任务索引
        /// </summary>
        /// <param name="AssociateMonitor"></param>
        /// <returns></returns>
        public int GetMonitorFromAssociate(int AssociateMonitor)
        {
            DataView dView = null;

            try
            {

                // Reverse of GetAssociateMonitor: the first monitor row that names the given key
                // as its associate, or 0.
                string sAssociate = "select F_MonitorIndex from T_Monitor_Task where  F_Associate=" + AssociateMonitor.ToString();
                dView = dbo.ExceSQL(sAssociate).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return Convert.ToInt32(dView[0]["F_MonitorIndex"]);
                }
                return 0;
            }
            catch (Exception er)
            {

                throw er;
            }
            finally
            {
                dView = null;

            }
        }

        /// <summary>
        /// 返回阻塞设备在车控任务中的设备与指令序列号
        /// </summary>
        /// <param name="detailIndex"></param>
        /// <returns></returns>
        public string GetBlockDevice(int detailIndex)
        {
            DataSet dSet = null;

            try
            {
                // Reads the blocking device text of a route detail. Only NULL is filtered, so an
                // empty string can be returned, which CreateMonitorTask also treats as none.
                string sBock = "select F_BlockDevice from T_Base_Route_Detail where (F_BlockDevice IS NOT NULL) and F_DetailIndex=" + detailIndex.ToString();
                dSet = dbo.ExceSQL(sBock);
                if (dSet.Tables[0].DefaultView.Count > 0)
                {
                    return dSet.Tables[0].DefaultView[0]["F_BlockDevice"].ToString();
                }
                return null;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dSet = null;
            }
        }

        /// <summary>
        /// 返回需要触发的前置设备在车控任务中的设备与指令序列号
        /// </summary>
        /// <param name="detailIndex"></param>
        /// <returns></returns>
        public string GetAheadTriggerDevice(int detailIndex)
        {
            DataSet dSet = null;

            try
            {

                // Both NULL and empty triggers are filtered out here, so a non-null result always
                // has text.
                string sTrigger = "select F_AheadTrigger from T_Base_Route_Detail where (F_AheadTrigger IS NOT NULL) and (F_AheadTrigger <> '') and F_DetailIndex=" + detailIndex.ToString();
                dSet = dbo.ExceSQL(sTrigger);
                if (dSet.Tables[0].DefaultView.Count > 0)
                {
                    return dSet.Tables[0].DefaultView[0]["F_AheadTrigger"].ToString();
                }
                return null;
            }
            catch (Exception er)
            {

                throw er;
            }
            finally
            {
                dSet = null;

            }
        }

        /// <summary>
        /// 返回调度监控任务的源坐标、目标坐标
        /// </summary>
        /// <param name="TaskIdx"></param>
        /// <returns></returns>
        public int[] GetCoordinatesFromMonitorTask(int TaskIdx)
        {
            DataView dView = null;
            int[] Coordinates;

            try
            {

                // Reads the six NumParam columns in stored order. Each must be non-NULL, because
                // Convert.ToInt32 throws on DBNull. The result is null when the key has no row.
                dView = dbo.ExceSQL("select * from T_Monitor_Task where F_MonitorIndex=" + TaskIdx.ToString()).Tables[0].DefaultView;
                Coordinates = new int[6];

                if (dView.Count > 0)
                {
                    Coordinates[0] = Convert.ToInt32(dView[0]["F_NumParam1"]);

                    Coordinates[1] = Convert.ToInt32(dView[0]["F_NumParam2"]);

                    Coordinates[2] = Convert.ToInt32(dView[0]["F_NumParam3"]);

                    Coordinates[3] = Convert.ToInt32(dView[0]["F_NumParam4"]);

                    Coordinates[4] = Convert.ToInt32(dView[0]["F_NumParam5"]);

                    Coordinates[5] = Convert.ToInt32(dView[0]["F_NumParam6"]);


                    return Coordinates;

                }

                return null;
            }
            catch (Exception er)
            {


                throw er;
            }
            finally
            {

                dView = null;
                // Clearing the local does not affect the array already returned.
                Coordinates = null;

            }
        }

        /// <summary>
        /// 从设备信息中找到设备种类
        /// </summary>
        /// <param name="devIdx"></param>
        /// <returns></returns>
        public int GetDeviceKindIdx(int devIdx)
        {
            try
            {
                // Besides returning the kind, the call leaves devinfo pointing at this device.
                // SendOrderSuccess relies on that when it later reads devinfo.DeviceIndex.
                devinfo = Model.CGetInfo.GetDeviceInfo(devIdx);
                return devinfo.DeviceKind;
            }
            catch (Exception er)
            {

                throw er;
            }
        }
        /// <summary>
        /// 返回监控任务的设备指令索引
        /// </summary>
        /// <param name="MonitorIndex"></param>
        /// <returns></returns>
        public int GetDeviceOrderFromMonitor(int MonitorIndex)
        {
            DataView dView = null;

            try
            {
                // 获取设备指令索引
                string sDevOrder = "select F_DeviceCommandIndex from T_Monitor_Task where (F_DeviceCommandIndex IS NOT NULL) and F_MonitorIndex=" + MonitorIndex.ToString();
                // -1 when the monitor row is missing or its command is NULL.
                dView = dbo.ExceSQL(sDevOrder).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return Convert.ToInt32(dView[0]["F_DeviceCommandIndex"]);
                }
                return -1;
            }
            catch (Exception er)
            {

                throw er;
            }
            finally
            {
                dView = null;
            }
        }




        /// <summary>
        /// 空托盘申请
        /// </summary>
        /// <param name="DeviceIndex"></param>
        public void AskBlankPallet(int DeviceIndex)
        {
        }

        /// <summary>
        /// 创建设备指令执行后的操作
        /// </summary>
        /// <param name="taskKindIndex"></param>
        /// <param name="Managefid"></param>
        /// <param name="MonirotIdx"></param>
        /// <param name="deviceidx"></param>
        /// <param name="detailidx"></param>
        public void SendOrderSuccess(int taskKindIndex, int Managefid, int MonirotIdx, int deviceidx, int detailidx)
        {
            // Records that a command was sent. The monitor row becomes status 1, the device and
            // any listed devices are locked with the monitor key, stacker and RGV reservations are
            // stored, and the manage task and IO_Control are marked running.
            string associateDevice = "";
            string lockedDevices = "";
            char[] sep = new char[1];
            sep[0] = ';';
            string[] sOrders;
            DataView dView = null;

            try
            {
                // GetDeviceKindIdx also sets devinfo to this device, which the IO_Control check
                // below reads.
                int deviceKind = GetDeviceKindIdx(deviceidx);
                int order = GetDeviceOrderFromMonitor(MonirotIdx);
                // The "u" format ends in 'Z'. Dropping the last character leaves "yyyy-MM-dd
                // HH:mm:ss" in local time, since DateTime.Now is only formatted, not converted.
                string sTime = System.DateTime.Now.ToString("u");
                sTime = sTime.Substring(0, sTime.Length - 1);
                // Only a row still at status 0 is changed. A repeated call for the same key does
                // not bump F_SendCount or the start time again.
                dbo.ExceSQL("update T_Monitor_Task set F_StartTime='" + sTime + "',F_Status=1,F_SendCount=F_SendCount+1 where F_Status=0 and F_MonitorIndex=" + MonirotIdx.ToString());

                #region 设备锁定状态锁定为执行
                // Tasks of kind 4 lock no devices, here or in the reservation block below.
                if (taskKindIndex != 4) // 不是回区域任务时锁定
                {
                    switch (deviceKind)
                    {
                        // Kinds 5, 6 and 2 are never locked when a command is sent.
                        case 5://带立即回复指令的设备
                        case 6://带立即回复指令的设备
                            break;
                        case 2: //轨道车
                            break;
                        default:
                            // All other kinds are locked unless the command number is 6. The lock
                            // value is the monitor key, which SearchRoute counts as busy through
                            // F_LockedState > 0.
                            if (order != 6)
                            {
                                dbo.ExceSQL("update T_Base_device set F_LockedState=" + MonirotIdx.ToString() + " where   F_DeviceIndex=" + deviceidx.ToString());
                            }
                            break;
                    }
                }

                #endregion

                // 如果是堆垛机执行指令
                if (deviceKind == 1)
                {
                    // For a stacker, the lane comes from T_Base_LaneInfo, or 0 when none is
                    // configured. It is stored on the manage task together with the stacker index.
                    dView = dbo.ExceSQL("SELECT F_LaneDeviceIndex,F_StackIndex  FROM T_Base_LaneInfo where F_StackIndex=" + deviceidx.ToString()).Tables[0].DefaultView;//找相应堆垛机的巷道口
                    int lanewayindex = 0;
                    if (dView.Count > 0)
                    {
                        lanewayindex = Convert.ToInt32(dView[0]["F_LaneDeviceIndex"]);
                    }


                    dbo.ExceSQL("update T_Manage_Task set FLANEWAY=" + lanewayindex.ToString() + ",FSTACK=" + deviceidx.ToString() + " where F_ManageTaskKindIndex=" + taskKindIndex.ToString() + " and FID=" + Managefid.ToString());
                }


                if (taskKindIndex != 4) // 不是回区域任务时锁定
                {
                    if (deviceKind == 4 || deviceKind == 1) // 判定是堆垛机或RGV
                    {
                        // The reservation is the kind and fid joined as text, not added. Example:
                        // kind 1 and fid 235 give 1235.
                        dbo.ExceSQL("UPDATE T_Base_Device SET F_ManTaskReserve = " + taskKindIndex.ToString() + Managefid.ToString() + " WHERE (F_DeviceIndex = " + deviceidx.ToString() + ")");
                    }
                }

                //T_Manage_Task表中的状态‘FSTATUS’设置为1    
                dbo.ExceSQL("update T_Manage_Task set FSTATUS='1' where F_ManageTaskKindIndex=" + taskKindIndex.ToString() + " and FID=" + Managefid.ToString());


                if (taskKindIndex == 1)//搬运任务
                {
                    // devinfo here is the device loaded by GetDeviceKindIdx above. For the four
                    // listed indexes, IO_Control is left unchanged.
                    if (devinfo.DeviceIndex != 1605 && devinfo.DeviceIndex != 1606 && devinfo.DeviceIndex != 1607 && devinfo.DeviceIndex != 1608)//整形指令不更新
                    {
                        // IO_Control is updated through dboM. The status is set only when it is
                        // neither TASKRUN nor TASKSINGLEFORKRUN already.
                        dboM.ExceSQL("update IO_Control set Control_STATUS=" + Model.CGeneralFunction.TASKRUN + " where Control_ID=" + Managefid.ToString() + " and Control_STATUS<>" + Model.CGeneralFunction.TASKRUN + " and Control_STATUS<>" + Model.CGeneralFunction.TASKSINGLEFORKRUN + " ");
                    }
                }

                //获得需要联动的设备
                associateDevice = GetAssociateDevice(MonirotIdx);
                // GetAssociateDevice returns null when there is none. The "" test normalises both
                // to null before the split.
                if (associateDevice == "")
                    associateDevice = null;
                // Only the device part of "device-command" is kept. That device is left out of the
                // lock loop below.
                if (associateDevice != null)
                {
                    sep[0] = '-';
                    sOrders = associateDevice.Split(sep);
                    associateDevice = sOrders[0];
                }

                //被锁定设备的状态锁定为执行
                sep[0] = ';';
                // The ';' separator is restored after being switched to '-' for the associate
                // split, because the same array serves both.
                lockedDevices = GetLockedDeviceIndex(MonirotIdx);
                // Each listed device is locked with this monitor key, except the associate device.
                if (lockedDevices != "")
                {
                    sOrders = lockedDevices.Split(sep);
                    for (int i = sOrders.GetLowerBound(0); i <= sOrders.GetUpperBound(0); i++)
                    {
                        // With no associate, associateDevice is null and Convert.ToInt32 gives 0. Every
                        // listed device must convert, or the method throws.
                        dbo.ExceSQL("update T_Base_device set F_LockedState=" + MonirotIdx.ToString() + " where F_DeviceIndex=" + Convert.ToInt32(sOrders[i]).ToString() + "and F_DeviceIndex<>" + Convert.ToInt32(associateDevice).ToString());
                    }
                }


                // For these two device indexes, CListenAGVState.ActionComplete is called with 0
                // right after the send is recorded.
                if (deviceidx == 34002 || deviceidx == 24001)
                {
                    CListenAGVState.ActionComplete(deviceidx, MonirotIdx, 0);
                }

            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                sep = null;
                sOrders = null;
                dView = null;
            }
        }

        /// <summary>
        /// 在监控任务的基础上得到调度任务标记
        /// </summary>
        /// <param name="monitorIdx"></param>
        /// <returns></returns>
        public int GetManageTaskIndexfromMonitor(int monitorIdx)
        {
            DataView dView = null;

            try
            {
                // Returns the owning manage task index of a monitor row, or -1 when the row is
                // missing.
                dView = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx + ")").Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return Convert.ToInt32(dView[0]["F_ManageTaskIndex"]);
                }
                return -1;
            }
            catch (Exception er)
            {
                throw er;

            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 在监控任务的基础上得到调度任务类型标记
        /// </summary>
        /// <param name="monitorIdx"></param>
        /// <returns></returns>
        public int GetManageTaskKindIndexFromMonitor(int monitorIdx)
        {
            DataView dView = null;

            try
            {
                // Returns the manage task kind of a monitor row, or -1 when the row is missing.
                dView = dbo.ExceSQL("SELECT F_ManageTaskKindIndex FROM T_Monitor_Task WHERE (F_MonitorIndex = " + monitorIdx + ")").Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return Convert.ToInt32(dView[0]["F_ManageTaskKindIndex"]);
                }
                return -1;
            }
            catch (Exception er)
            {
                throw er;

            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 在调度任务的基础上得到调度任务类别标记
        /// </summary>
        /// <param name="taskKindIndex"></param>
        /// <param name="Managefid"></param>
        /// <returns></returns>
        public int GetManageIDFromManageTask(int taskKindIndex, int Managefid)
        {
            DataView dView = null;

            try
            {
                dView = dbo.ExceSQL("SELECT FMANAGEID FROM T_Manage_Task WHERE (FID = " + Managefid.ToString() + ") AND (F_ManageTaskKindIndex = " + taskKindIndex.ToString() + ")").Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    // A NULL FMANAGEID and a missing task both give -1.
                    if (dView[0]["FMANAGEID"] == DBNull.Value)
                        return -1;
                    return Convert.ToInt32(dView[0]["FMANAGEID"]);
                }
                return -1;
            }
            catch (Exception er)
            {
                throw er;

            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 在调度任务的基础上得到搬运任务类别标记
        /// </summary>
        /// <param name="taskKindIndex"></param>
        /// <param name="Managefid"></param>
        /// <returns></returns>
        public int GetFCONTROLTASKTYPEFromManageTask(int taskKindIndex, int Managefid)
        {
            DataView dView = null;

            try
            {
                dView = dbo.ExceSQL("SELECT FCONTROLTASKTYPE FROM T_Manage_Task WHERE (FID = " + Managefid.ToString() + ") AND (F_ManageTaskKindIndex = " + taskKindIndex.ToString() + ")").Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    if (dView[0]["FCONTROLTASKTYPE"] == DBNull.Value)
                        return -1;
                    // The type is converted to int, so a non-numeric FCONTROLTASKTYPE throws and
                    // the catch rethrows.
                    return Convert.ToInt32(dView[0]["FCONTROLTASKTYPE"]);
                }
                return -1;
            }
            catch (Exception er)
            {
                throw er;

            }
            finally
            {
                dView = null;
            }

        }

        /// <summary>
        /// 得到调度任务标记对应的允许放货数量
        /// </summary>
        /// <param name="taskKindIndex"></param>
        /// <param name="Managefid"></param>
        /// <param name="ManageID"></param>
        /// <returns></returns>
        public int GetMaxGoodsAmountFromManageTask(int taskKindIndex, int Managefid, int ManageID)
        {
            // FREMARK is read as the allowed goods amount. A NULL or non-numeric remark throws,
            // while a missing task gives 0.
            DataView dView = dbo.ExceSQL("SELECT FREMARK FROM T_Manage_Task WHERE (FID = " + Managefid.ToString() + ") AND (F_ManageTaskKindIndex = " + taskKindIndex.ToString() + ") AND (FMANAGEID = " + ManageID.ToString() + ")").Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                return Convert.ToInt32(dView[0]["FREMARK"]);
            }
            return 0;
        }

        /// <summary>
        /// 判定当指定上一层的调度指令放货完成时，指定是否可以下达指定层的取货任务
        /// </summary>
        /// <param name="ManageID"></param>
        /// <param name="DeviceOrder"></param>
        /// <returns></returns>
        public bool IFCanStackPallet(int ManageID, int DeviceOrder)
        {

            // True when a stacking robot row for the command is free (F_ManageID NULL or 0) or is
            // already owned by this ManageID.
            DataView dView = dbo.ExceSQL("SELECT * FROM T_BASE_STACK_ROBOT WHERE ((F_ManageID IS NULL) or (F_ManageID=" + ManageID.ToString() + ") or (F_ManageID=0)) and F_DeviceOrder=" + DeviceOrder.ToString()).Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判定码垛调度任务是否完成
        /// </summary>
        /// <param name="taskKindIndex"></param>
        /// <param name="Managefid"></param>
        /// <returns></returns>
        public bool IFLastStackPalletTask(int taskKindIndex, int Managefid)
        {
            // True only when the task's FREMARK is the text '1'.
            DataView dView = dbo.ExceSQL("SELECT FREMARK FROM T_Manage_Task WHERE (FID = " + Managefid.ToString() + ") AND (F_ManageTaskKindIndex = " + taskKindIndex.ToString() + ") AND (FREMARK = '1')").Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// 返回设备是否需要优化
        /// </summary>
        /// <param name="DeviceIdx"></param>
        /// <returns></returns>
        public bool NeedOptimize(int DeviceIdx)
        {
            DataView dView = null;

            try
            {
                // True only for a device flagged with F_NeedOptimize '1'.
                dView = dbo.ExceSQL("SELECT F_DeviceIndex, F_NeedOptimize FROM T_Base_Device where F_DeviceIndex=" + DeviceIdx.ToString() + " and  F_NeedOptimize='1'").Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception er)
            {

                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 创建设备优化任务
        /// </summary>
        /// <param name="MonitorIndex"></param>
        public void InsertMonitorOptimizeChildTask(int MonitorIndex)
        {

            try
            {
                string sOperater;
                int[] wMonitorChild = GetMonitorChildIndex(MonitorIndex);
                // Column mapping follows the child array layout. TargetX/Y/Z take NumParam2, 3 and
                // 1, and OriginX/Y/Z take NumParam5, 6 and 4. Example: NumParam {2,15,3,1,4,2}
                // gives target X15 Y3 Z2 and origin X4 Y2 Z1.
                sOperater = "INSERT INTO T_Monitor_Task_Child(F_Child_Index, F_TargetX, F_TargetY, F_TargetZ, F_OriginX, F_OriginY, F_OriginZ, F_Order,F_DeviceKindIndex,F_DummyDeviceIndex,F_MonitorIndex, F_Status)VALUES (" + wMonitorChild[0].ToString() + "," + wMonitorChild[2].ToString() + "," + wMonitorChild[3].ToString() + "," + wMonitorChild[1].ToString() + "," + wMonitorChild[5].ToString() + "," + wMonitorChild[6].ToString() + "," + wMonitorChild[4].ToString() + "," + wMonitorChild[7].ToString() + "," + wMonitorChild[8].ToString() + "," + wMonitorChild[9].ToString() + "," + MonitorIndex.ToString() + ",0)";
                dbo.ExceSQL(sOperater);


            }
            catch (Exception er)
            {

                throw er;
            }

        }

        /// <summary>
        /// 创建设备指令执行子任务索引
        /// </summary>
        /// <param name="monitorTaskIndex"></param>
        /// <returns></returns>
        public int[] GetMonitorChildIndex(int monitorTaskIndex)
        {
            DataView dView = null;
            // Layout: [0] child key, [1..6] NumParam1 to 6, [7] command, [8] device kind, [9]
            // device index. The result is null when the monitor row or its device is missing.
            int[] childInfo = new int[10];
            DataView ChildV = null;

            try
            {
                ChildV = dbo.ExceSQL("SELECT T_Base_Device.F_DeviceIndex,T_Base_Device.F_DeviceKindIndex,T_Monitor_Task.F_DeviceCommandIndex,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6 FROM T_Monitor_Task,T_Base_Device WHERE (T_Monitor_Task.F_MonitorIndex = " + monitorTaskIndex.ToString() + ") and  (T_Monitor_Task.F_DeviceIndex = T_Base_Device.F_DeviceIndex)").Tables[0].DefaultView;

                int deviceKind;
                if (ChildV.Count > 0)
                {
                    deviceKind = Convert.ToInt32(ChildV[0]["F_DeviceKindIndex"]);
                    childInfo[9] = Convert.ToInt32(ChildV[0]["F_DeviceIndex"]);
                    childInfo[8] = deviceKind;
                    childInfo[7] = Convert.ToInt32(ChildV[0]["F_DeviceCommandIndex"]);
                    childInfo[1] = Convert.ToInt32(ChildV[0]["F_NumParam1"]);
                    childInfo[2] = Convert.ToInt32(ChildV[0]["F_NumParam2"]);
                    childInfo[3] = Convert.ToInt32(ChildV[0]["F_NumParam3"]);
                    childInfo[4] = Convert.ToInt32(ChildV[0]["F_NumParam4"]);
                    childInfo[5] = Convert.ToInt32(ChildV[0]["F_NumParam5"]);
                    childInfo[6] = Convert.ToInt32(ChildV[0]["F_NumParam6"]);
                }
                else
                {
                    return null;
                }

                // T_Monitor_Task_Child_Index is a one-row counter of the last child key issued.
                string sAddDevIndex = "SELECT F_Child_Index FROM T_Monitor_Task_Child_Index";
                dView = dbo.ExceSQL(sAddDevIndex).Tables[0].DefaultView;
                if (dView.Count > 0 && dView[0]["F_Child_Index"] != DBNull.Value)
                {
                    int ichild = Convert.ToInt32(dView[0]["F_Child_Index"]) + 1;
                    // At 64000 the counter restarts at the device kind followed by "01". Example:
                    // kind 1 gives 101 and kind 17 gives 1701. Below that, the key is the last
                    // value plus one.
                    if (ichild >= 64000)
                    {
                        UpdateMonitorChildIndex(Convert.ToInt32(deviceKind.ToString() + "01"));
                        childInfo[0] = Convert.ToInt32(deviceKind.ToString() + "01");

                        return childInfo;
                    }
                    UpdateMonitorChildIndex(ichild);
                    childInfo[0] = ichild;
                    return childInfo;
                }

                // An empty or NULL counter uses the same kind-based restart value.
                UpdateMonitorChildIndex(Convert.ToInt32(deviceKind.ToString() + "01"));
                childInfo[0] = Convert.ToInt32(deviceKind.ToString() + "01");
                return childInfo;
            }
            catch (Exception er)
            {
                _DisassembleTaskError = "获得指定调度任务的设备指令索引失败！" + er.Message;
                throw er;
            }
            finally
            {
                ChildV = null;
                dView = null;
                // Setting childInfo to null only clears the local variable. The array already
                // returned is unaffected.
                childInfo = null;

            }
        }

        /// <summary>
        /// 更新子监控任务取值点
        /// </summary>
        /// <param name="MonitorChildIndex"></param>
        public void UpdateMonitorChildIndex(int MonitorChildIndex)
        {
            // Like UpdateMonitorIndex, the update has no WHERE clause and does nothing when the
            // table is empty.
            dbo.ExceSQL("update T_Monitor_Task_Child_Index set F_Child_Index=" + MonitorChildIndex.ToString());
        }

        /// <summary>
        /// 检查前置待优化的监控任务的完成情况
        /// </summary>
        public void OptimizeControlDevice()
        {
        }

        /// <summary>
        /// 根据监控任务主键检索某一确认类型的设备
        /// </summary>
        /// <param name="MonitorTask"></param>
        /// <returns></returns>
        public int GetCorrel_DeviceIndex(int MonitorTask)
        {
            DataView dView = null;

            try
            {
                int[] Coordinates = GetCoordinatesFromMonitorTask(MonitorTask);
                string zxy = "";

                if (Coordinates != null)
                {
                    // Builds the pick cell text from slots 0 to 2, padding one-digit numbers with
                    // a leading zero. Example: {2,15,3} gives "02-15-03", the form stored in
                    // F_ZXY.
                    zxy = (Coordinates[0].ToString().Length == 1 ? "0" + Coordinates[0].ToString() : Coordinates[0].ToString()) + "-" + (Coordinates[1].ToString().Length == 1 ? "0" + Coordinates[1].ToString() : Coordinates[1].ToString()) + "-" + (Coordinates[2].ToString().Length == 1 ? "0" + Coordinates[2].ToString() : Coordinates[2].ToString());

                    dView = dbo.ExceSQL("SELECT F_LaneGateDeviceIndex,F_CorrelDeviceIndex FROM T_Base_Lane_Gate where (T_Base_Lane_Gate.F_ZXY = '" + zxy + "')").Tables[0].DefaultView;
                    if (dView.Count > 0)
                    {
                        // A gate whose confirm device is itself returns 0. Otherwise the confirm
                        // device index is returned. int.Parse throws if that column is empty.
                        if (dView[0]["F_LaneGateDeviceIndex"].ToString() == dView[0]["F_CorrelDeviceIndex"].ToString())
                        {
                            return 0;
                        }

                        return int.Parse(dView[0]["F_CorrelDeviceIndex"].ToString());
                    }


                }

                // -1 covers both a missing monitor row and no gate at the pick cell.
                return -1;
            }
            catch (Exception er)
            {

                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 根据监控任务主键获取确认设备信息：
        /// </summary>
        /// <param name="MonitorTask"></param>
        /// <returns></returns>
        public string[] GetCorrel_DeviceInfo(int MonitorTask)
        {
            DataView dView = null;

            // Result layout: gate device, high, low, having, run, near and far detects, away-fork
            // flag and confirm device. All are text, and NULL becomes "".
            string[] result = new string[9];

            try
            {
                int[] Coordinates = GetCoordinatesFromMonitorTask(MonitorTask);
                string zxy = "";

                if (Coordinates != null)
                {
                    zxy = (Coordinates[0].ToString().Length == 1 ? "0" + Coordinates[0].ToString() : Coordinates[0].ToString()) + "-" + (Coordinates[1].ToString().Length == 1 ? "0" + Coordinates[1].ToString() : Coordinates[1].ToString()) + "-" + (Coordinates[2].ToString().Length == 1 ? "0" + Coordinates[2].ToString() : Coordinates[2].ToString());

                    // The gate is matched by the padded pick cell of the monitor row, built the
                    // same way as in GetCorrel_DeviceIndex.
                    dView = dbo.ExceSQL("SELECT * FROM T_Base_Lane_Gate where (T_Base_Lane_Gate.F_ZXY = '" + zxy + "')").Tables[0].DefaultView;
                    if (dView.Count > 0)
                    {
                        result[0] = dView[0]["F_LaneGateDeviceIndex"].ToString();
                        result[1] = dView[0]["F_HighDetect"].ToString();
                        result[2] = dView[0]["F_LowDetect"].ToString();
                        result[3] = dView[0]["F_HavingDetect"].ToString();
                        result[4] = dView[0]["F_RunDetect"].ToString();
                        result[5] = dView[0]["F_NearDetect"].ToString();
                        result[6] = dView[0]["F_FarDetect"].ToString();
                        result[7] = dView[0]["F_UseAwayFork"].ToString();
                        result[8] = dView[0]["F_CorrelDeviceIndex"].ToString();
                        return result;
                    }
                }

                return null;
            }
            catch (Exception er)
            {

                throw er;
            }
            finally
            {
                dView = null;
            }
        }

        /// <summary>
        /// 获得其他巷道口
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public string[] GetCorrelOther_DeviceInfo(int device)
        {
            DataView dView = null;
            string[] result = new string[9];
            // Same nine-field layout as GetCorrel_DeviceInfo, but the gate is found by device
            // index, and only gates with F_LaneIndex 1801 are considered.
            dView = dbo.ExceSQL("SELECT * FROM T_Base_Lane_Gate where (F_LaneIndex=1801 and T_Base_Lane_Gate.F_LaneGateDeviceIndex = " + device.ToString() + ")").Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                result[0] = dView[0]["F_LaneGateDeviceIndex"].ToString();
                result[1] = dView[0]["F_HighDetect"].ToString();
                result[2] = dView[0]["F_LowDetect"].ToString();
                result[3] = dView[0]["F_HavingDetect"].ToString();
                result[4] = dView[0]["F_RunDetect"].ToString();
                result[5] = dView[0]["F_NearDetect"].ToString();
                result[6] = dView[0]["F_FarDetect"].ToString();
                result[7] = dView[0]["F_UseAwayFork"].ToString();
                result[8] = dView[0]["F_CorrelDeviceIndex"].ToString();
                return result;
            }
            return null;
        }

        /// <summary>
        /// 得到设备的确认设备，目前固定返回-1
        /// </summary>
        /// <param name="DeviceIndex"></param>
        /// <param name="ownCorrel"></param>
        /// <returns></returns>
        public int GetCorrel_DeviceIndex(int DeviceIndex, bool ownCorrel)
        {
            // Returns -1 for every input.
            return -1;
        }

        /// <summary>
        /// 目前不采用此方法
        /// </summary>
        /// <param name="DeviceIndex"></param>
        /// <param name="ownCorrel"></param>
        /// <returns></returns>
        public string[] GetCorrel_DeviceInfo(int DeviceIndex, bool ownCorrel)
        {
            DataView dView = null;
            // Only four fields here: gate device, high and low detect, and confirm device.
            string[] result = new string[4];


            try
            {
                // Finds a gate by its confirm device, taking the first row.
                dView = dbo.ExceSQL("SELECT * FROM T_Base_Lane_Gate  where  F_CorrelDeviceIndex = " + DeviceIndex.ToString()).Tables[0].DefaultView;
                if (dView.Count > 0)
                {
                    result[0] = dView[0]["F_LaneGateDeviceIndex"].ToString();
                    result[1] = dView[0]["F_HighDetect"].ToString();
                    result[2] = dView[0]["F_LowDetect"].ToString();
                    result[3] = dView[0]["F_CorrelDeviceIndex"].ToString();

                    // With ownCorrel, the row counts only if the gate confirms itself, that is,
                    // its gate device equals DeviceIndex. Otherwise null.
                    if (ownCorrel)
                    {
                        if (dView[0]["F_LaneGateDeviceIndex"].ToString() == DeviceIndex.ToString())
                        {
                            return result;
                        }
                        return null;
                    }
                    else
                    {
                        return result;
                    }
                }
                return null;
            }
            catch (Exception er)
            {

                throw er;
            }
            finally
            {
                dView = null;


            }
        }

        /// <summary>
        /// 从调度任务中得到分解的监控任务的源地址及其查重限制 坐标判定
        /// </summary>
        /// <returns></returns>
        public bool IfLimitCellCode(int TaskIdx)
        {
            // Returns false in every case. The coordinate read still runs, so a NULL NumParam on
            // the row makes it throw.
            int[] Coordinates = GetCoordinatesFromMonitorTask(TaskIdx);
            return false;
        }

        /// <summary>
        /// 找到堆垛机或输送机的个性化错误说明
        /// </summary>
        /// <param name="ConveyorNo"></param>
        /// <returns></returns>
        public string ShowConveyorError(int ConveyorNo)
        {
            int devindx;
            // The conveyor number is first mapped to its device through T_Base_ConveyorError. An
            // unknown number returns null before any device is queried.
            DataView dView = dbo.ExceSQL("SELECT * FROM T_Base_ConveyorError where F_ConveyorNo=" + ConveyorNo.ToString()).Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                devindx = Convert.ToInt32(dView[0]["F_DeviceIndex"].ToString());
            }
            else
            {
                return null;
            }

            ICommLayer.IGetDeviceState iGetDeviceState = CommLayerFactory.CommModeCreate.CreateGetDeviceState(devindx);
            // The device is asked for its state with the code 0XFD09. The reply array is then
            // checked and indexed.
            int[] iResult = iGetDeviceState.GetDeviceState(devindx, 0XFD09);
            // The reply is accepted only when slot 2 echoes the code and slot 5 the device index.
            // Otherwise null is returned, as for a null reply.
            if (iResult == null)
            {
                return null;
            }
            else if (iResult[2] != 0XFD09 || iResult[5] != devindx)
            {
                return null;
            }
            else
            {
                // Slot 1 of the reply is the error index looked up in T_Base_ConveyorError for
                // this conveyor. Null when there is no text for it.
                DataView dView2 = dbo.ExceSQL("SELECT * FROM T_Base_ConveyorError where F_ConveyorNo=" + ConveyorNo.ToString() + " and F_ErrorIndex=" + iResult[1].ToString()).Tables[0].DefaultView;
                if (dView2.Count > 0)
                {
                    return dView2[0]["F_ErrorName"].ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 返回码垛任务完成情况
        /// </summary>
        /// <returns></returns>
        public int GetLeftGoodsAmount(int ManageID)
        {
            // Decrements before reading, and never below 0. Example: 3 left returns 2, and a count
            // already at 0 stays 0. Every call consumes one, and all rows with this ManageID are
            // decremented.
            dbo.ExceSQL("update T_BASE_STACK_ROBOT set F_GoodsAmount=F_GoodsAmount-1 where F_GoodsAmount>0 and F_ManageID=" + ManageID.ToString());
            // -1 means no stacking robot row belongs to the ManageID.
            DataView dView = dbo.ExceSQL("SELECT F_GoodsAmount FROM T_BASE_STACK_ROBOT WHERE (F_ManageID = " + ManageID.ToString() + ")").Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                return Convert.ToInt32(dView[0]["F_GoodsAmount"]);
            }
            return -1;

        }

        /// <summary>
        /// 得到码盘机指令执行后复位堆垛机指令
        /// </summary>
        /// <returns></returns>
        public int GetStackPalletOrderOver(int ManageID)
        {
            DataView dView = dbo.ExceSQL("SELECT F_DeviceOrder FROM T_BASE_STACK_ROBOT WHERE (F_ManageID = " + ManageID.ToString() + ")").Tables[0].DefaultView;
            if (dView.Count > 0)
            {
                // The first character of the stored order is kept and "2" appended. Example: 31
                // gives 32 and 5 gives 52. An empty order throws in Substring.
                return Convert.ToInt32(dView[0]["F_DeviceOrder"].ToString().Substring(0, 1) + "2");
            }
            return 0;

        }
        #endregion
        /// <summary>
        /// 调度任务的异常类型
        /// </summary>
        /// <param name="FID"></param>
        /// <param name="ManTaskKind"></param>
        /// <returns></returns>
        public int GetExceptionNOFromManageTask(int FID, int ManTaskKind)
        {
            DataTable dataTable;
            try
            {
                // -1 covers both a missing task and a NULL exception number.
                string sTempTaskTemp = String.Format(
                    @"SELECT FID, F_ManageTaskKindIndex, FExceptionNO FROM T_Manage_Task WHERE (FID = {0}) AND (F_ManageTaskKindIndex = {1}) ", FID, ManTaskKind);
                dataTable = dbo.ExceSQL(sTempTaskTemp).Tables[0];
                if (dataTable.Rows.Count > 0)
                {
                    if (dataTable.Rows[0]["FExceptionNO"] == DBNull.Value)
                    {
                        return -1;
                    }
                    else
                    {
                        return Convert.ToInt32(dataTable.Rows[0]["FExceptionNO"]);
                    }
                }
                return -1;
            }
            catch (Exception er)
            {
                _DisassembleTaskError = "获得指定调度任务的异常代码：" + er.Message;
                throw er;
            }
            finally
            {
                dataTable = null;
            }
        }

        /// <summary>
        /// Hands out the next temporary manage task index in the range 10001 to 19997, skipping
        /// indexes still used by kind 2 tasks, and records it in the counter table.
        /// </summary>
        public int GetTempManageIdx()
        {
            DataSet dataSet = null;
            try
            {
                int ii = 10001;
                dataSet = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Temp_Task");
                if (dataSet.Tables[0].DefaultView.Count > 0)
                {
                    // Example: a stored value of 19997 gives 19998, which wraps to 10001. A stored
                    // value of 10500 gives 10501.
                    if (Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 >= 19998)
                    {
                        ii = 10001;
                    }
                    else
                    {
                        ii = Convert.ToInt32(dataSet.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                    }
                }
                else
                {
                    ii = 10001;
                }

                // A taken index is recorded as the last issued value, and the recursive call tries
                // the next one. Example: 10501 in use and 10502 free return 10502.
                if (IFExitTempManageIndex(ii))
                {
                    RecordMaxTempManageTaskFID(ii);
                    ii = GetTempManageIdx();
                    return ii;
                }
                else
                {
                    RecordMaxTempManageTaskFID(ii);
                    return ii;
                }
            }
            catch (Exception er)
            {
                _DisassembleTaskError = "获得指定调度任务的临时任务索引失败，" + er.Message;
                throw er;
            }
            finally
            {
                dataSet = null;
            }

        }

        public string GetWarehouseIndex()
        {
            DataView dataView = null;
            try
            {
                dataView = dbo.ExceSQL("select F_WarehouseIndex from   T_Warehouse").Tables[0].DefaultView;
                if (dataView.Count > 0)
                {
                    return dataView[0]["F_WarehouseIndex"].ToString();
                }
                // "1" is the fallback when T_Warehouse has no rows.
                return "1";
            }
            catch (Exception err)
            {
                _DisassembleTaskError = "获得指定库房索引失败，" + err.Message;
                throw err;
            }
            finally
            {
                dataView = null;
            }
        }

        public void RecordMaxTempManageTaskFID(int fid)
        {
            DataView dataView = null;
            try
            {
                // Keeps the counter table at one row: update when a row exists, insert otherwise.
                // GetTempManageIdx reads it back.
                dataView = dbo.ExceSQL("select F_ManageTaskIndex from T_Base_Manage_Task_Index_Temp_Task").Tables[0].DefaultView;
                if (dataView.Count > 0)
                {
                    dbo.ExceSQL("UPDATE T_Base_Manage_Task_Index_Temp_Task SET F_ManageTaskIndex =" + fid.ToString());
                }
                else
                {
                    dbo.ExceSQL("INSERT INTO T_Base_Manage_Task_Index_Temp_Task (F_ManageTaskIndex)VALUES (" + fid.ToString() + ")");
                }
            }
            catch (Exception er)
            {
                _DisassembleTaskError = "获得记录调度任务最大任务索引失败，" + er.Message;
                throw er;
            }
            finally
            {
                dataView = null;
            }
        }

        public bool QueryCellIfExit(string FWAREHOUSE, int FLaneWay, string FCELLCODE)
        {

            // The cell code is split on '-' and must have at least three parts. Example:
            // "02-15-03" queries F_Z=2, F_X=15 and F_Y=3. Parts beyond the third are parsed but
            // not used in the query.
            char[] sep = { '-' };
            string[] cellParts = FCELLCODE.Split(sep);

            if (cellParts.GetUpperBound(0) < 2)//说明传进来的货位cellcode不是一个标准完整的货位,
                return false;

            int[] cellCoords = new int[cellParts.GetUpperBound(0) + 1];
            int ii;
            DataView dataView = null;


            try
            {
                for (ii = cellParts.GetLowerBound(0); ii <= cellParts.GetUpperBound(0); ii++)
                {
                    // A non-numeric part throws FormatException, which is recorded and rethrown. A
                    // code with fewer than three parts returns false before this point.
                    cellCoords[ii] = Convert.ToInt32(cellParts[ii]);
                }
                dataView = dbo.ExceSQL("SELECT FWAREHOUSE, FCELLCODE, FCELLSTATUS  FROM ST_CELL Where FWAREHOUSE='" + SqlText(FWAREHOUSE)
                    + "'  and FLaneWay=" + FLaneWay.ToString()
                    + "  and F_Z=" + cellCoords[0].ToString() + " and F_X=" + cellCoords[1].ToString() + " and F_Y=" + cellCoords[2].ToString() + "  ").Tables[0].DefaultView
                    ;
                if (dataView.Count > 0)
                {
                    return true;
                }
                else return false;
            }
            catch (Exception er)
            {
                _DisassembleTaskError = "查询货位是否存在失败，" + er.Message;
                throw er;
            }
            finally
            {
                dataView = null;

            }



        }

        /// <summary>
        /// 查询指定货位的 状态是否符合
        /// </summary>
        /// <param name="FWAREHOUSE"></param>
        /// <param name="FLaneWay"></param>
        /// <param name="FCELLCODE"></param>
        /// <param name="IOType"></param>
        /// <returns></returns>
        public bool QueryCellStatusIfAccord(string FWAREHOUSE, int FLaneWay, string FCELLCODE, string IOType)
        {
            char[] sep = { '-' };
            string[] cellParts = FCELLCODE.Split(sep);

            if (cellParts.GetUpperBound(0) < 2)//说明传进来的货位cellcode不是一个标准完整的货位,
                return false;

            int[] cellCoords = new int[cellParts.GetUpperBound(0) + 1];
            int ii;
            DataView dataView = null;


            try
            {
                for (ii = cellParts.GetLowerBound(0); ii <= cellParts.GetUpperBound(0); ii++)
                {
                    cellCoords[ii] = Convert.ToInt32(cellParts[ii]);
                }

                // IOType "1" asks whether the cell has FCELLSTATUS '0'. Any other IOType asks for
                // FCELLSTATUS '1'. The cell is matched the same way as in QueryCellIfExit.
                if (IOType == "1")
                {
                    dataView = dbo.ExceSQL("SELECT FWAREHOUSE, FCELLCODE, FCELLSTATUS  FROM ST_CELL Where FWAREHOUSE='" + SqlText(FWAREHOUSE)
                                        + "'  and FLaneWay=" + FLaneWay.ToString()
                                        + "  and F_Z=" + cellCoords[0].ToString() + " and F_X=" + cellCoords[1].ToString() + " and F_Y=" + cellCoords[2].ToString() + "  and FCELLSTATUS='0'").Tables[0].DefaultView;

                    if (dataView.Count > 0)
                    {
                        return true;
                    }
                    else return false;
                }
                else
                {
                    dataView = dbo.ExceSQL("SELECT FWAREHOUSE, FCELLCODE, FCELLSTATUS  FROM ST_CELL Where FWAREHOUSE='" + SqlText(FWAREHOUSE)
                        + "'  and FLaneWay=" + FLaneWay.ToString()
                        + "  and F_Z='" + cellCoords[0].ToString() + "' and F_X='" + cellCoords[1].ToString() + "' and F_Y='" + cellCoords[2].ToString() + "'  and FCELLSTATUS='1'").Tables[0].DefaultView;
                    if (dataView.Count > 0)
                    {
                        return true;
                    }
                    else return false;
                }

            }
            catch (Exception er)
            {
                _DisassembleTaskError = "查询货位状态失败，" + er.Message;
                throw er;
            }
            finally
            {
                dataView = null;

            }
        }

        /// <summary>
        /// 设置货位状态值
        /// </summary>
        /// <param name="FWAREHOUSE"></param>
        /// <param name="FLaneWay"></param>
        /// <param name="FCELLCODE"></param>
        /// <param name="FCELLSTATUS"></param>
        public void SetCellStatus(string FWAREHOUSE, int FLaneWay, string FCELLCODE, string FCELLSTATUS)
        {
            char[] sep = { '-' };
            string[] cellParts = FCELLCODE.Split(sep);
            // Unlike the query methods, the part count is not checked here, so a code with fewer
            // than three parts throws IndexOutOfRangeException in the update.
            int[] cellCoords = new int[cellParts.GetUpperBound(0) + 1];
            try
            {
                int ii;
                for (ii = cellParts.GetLowerBound(0); ii <= cellParts.GetUpperBound(0); ii++)
                {
                    cellCoords[ii] = Convert.ToInt32(cellParts[ii]);
                }

                // Sets the status text on every ST_CELL row matching warehouse, lane and z-x-y.
                // Both text values go through SqlText.
                dbo.ExceSQL("UPDATE ST_CELL SET  FCELLSTATUS ='" + SqlText(FCELLSTATUS) + "' where  FWAREHOUSE='" + SqlText(FWAREHOUSE)
                         + "'  and FLaneWay=" + FLaneWay.ToString()
                         + "  and F_Z='" + cellCoords[0].ToString() + "' and F_X='" + cellCoords[1].ToString() + "' and F_Y='" + cellCoords[2].ToString() + "' ");


            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                sep = null;
                cellParts = null;
                cellCoords = null;
            }
        }

        /// <summary>
        /// 确认货位的动作状态
        /// </summary>
        /// <param name="FWAREHOUSE"></param>
        /// <param name="FLaneWay"></param>
        /// <param name="FCELLCODE"></param>
        /// <returns></returns>
        public bool QueryRunStatusIfAccord(string FWAREHOUSE, int FLaneWay, string FCELLCODE)
        {
            char[] sep = { '-' };
            string[] cellParts = FCELLCODE.Split(sep);
            int[] cellCoords = new int[cellParts.GetUpperBound(0) + 1];
            DataView dataView;
            try
            {
                for (int z = cellParts.GetLowerBound(0); z <= cellParts.GetUpperBound(0); z++)
                {
                    cellCoords[z] = Convert.ToInt32(cellParts[z]);
                }

                // True when the cell's FRUNSTATUS is '0'. GetAvailableCellCode sets it to 1 when
                // it reserves a cell.
                dataView = dbo.ExceSQL("SELECT FWAREHOUSE, FCELLCODE, FCELLSTATUS  FROM ST_CELL Where FWAREHOUSE='" + SqlText(FWAREHOUSE) + "'"
                    + " and FLaneWay=" + FLaneWay.ToString()
                    + "  and F_Z='" + cellCoords[0].ToString() + "' and F_X='" + cellCoords[1].ToString() + "' and F_Y='" + cellCoords[2].ToString() + "' and FRUNSTATUS='0'").Tables[0].DefaultView
                    ;
                if (dataView.Count > 0)
                {
                    return true;
                }
                else return false;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                sep = null;
                cellParts = null;
                cellCoords = null;
                dataView = null;
            }
        }

        /// <summary>
        /// 设置货位的动作状态
        /// </summary>
        /// <param name="FWAREHOUSE"></param>
        /// <param name="FLaneWay"></param>
        /// <param name="FCELLCODE"></param>
        /// <param name="FRUNSTATUS"></param>
        public void SetRunStatus(string FWAREHOUSE, int FLaneWay, string FCELLCODE, string FRUNSTATUS)
        {
            char[] sep = { '-' };
            string[] cellParts = FCELLCODE.Split(sep);
            int[] cellCoords = new int[cellParts.GetUpperBound(0) + 1];

            try
            {
                for (int i = cellParts.GetLowerBound(0); i <= cellParts.GetUpperBound(0); i++)
                {
                    cellCoords[i] = Convert.ToInt32(cellParts[i]);
                }


                // Writes FRUNSTATUS for the cell, matched on warehouse, lane and z-x-y as in
                // SetCellStatus.
                dbo.ExceSQL("UPDATE ST_CELL SET  FRUNSTATUS  ='" + SqlText(FRUNSTATUS) + "' where  FWAREHOUSE='" + SqlText(FWAREHOUSE)
                   + "' and FLaneWay=" + FLaneWay.ToString()
                   + " and F_Z='" + cellCoords[0].ToString() + "' and F_X='" + cellCoords[1].ToString() + "' and F_Y='" + cellCoords[2].ToString() + "'");

            }

            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                sep = null;
                cellParts = null;
                cellCoords = null;
            }
        }

        //获取设备/路径表中的设备步骤序号
        public int GetSerialNumberFromRouteDevice(int RouteIDSub, int DeviceIndex)
        {
            DataView dataview = null;
            try
            {
                dataview = dbo.ExceSQL("SELECT F_SerialNumber FROM T_Base_Route_Device WHERE (F_RouteIDSub = " + RouteIDSub.ToString() + ") AND (F_DeviceIndex = " + DeviceIndex.ToString() + ")").Tables[0].DefaultView;
                if (dataview.Count > 0)
                {
                    // The direct (int) cast unboxes, so it works only when the column comes back
                    // as Int32. Any other numeric type throws InvalidCastException.
                    return (int)dataview[0]["F_SerialNumber"];
                }
                return -1;
            }
            catch (Exception er)
            {
                throw er;
            }
            finally
            {
                dataview = null;
            }
        }

        /// <summary>
        /// 从调度控制库检索可以使用的货位
        /// </summary>
        public string GetAvailableCellCode(int StartDeviceIndex)
        {
            // Reserves a free storage cell for goods entering from StartDeviceIndex. Lanes with no
            // or few open manage tasks are tried first, and the chosen cell is marked with
            // FRunStatus 1. The result is "" when nothing is found.
            string result = string.Empty;
            DataView dvTmp = new DataView();
            DataView dvUse = new DataView();

            int j = 0, k = 0;
            // Candidate lanes are the end devices of active routes of kind 1 from this start
            // device whose end device text begins with 1800.
            DataView dvRouteAll = dbo.ExceSQL("SELECT * FROM T_Base_Route WHERE (F_EndDevice LIKE '1800%') AND (F_RouteKind = 1) AND (F_Status = 1) AND (F_StartDevice = " + StartDeviceIndex.ToString() + ")").Tables[0].DefaultView;
            if (dvRouteAll != null && dvRouteAll.Count > 0)
            {
                // Each pass k allows lanes with at most k open manage tasks. Pass 0 tries only
                // idle lanes, pass 1 also lanes with one task, and so on.
                do
                {
                    j = 0;
                    for (int i = 0; i < dvRouteAll.Count; i++)
                    {
                        dvTmp = dbo.ExceSQL("SELECT * FROM T_Manage_Task WHERE (FENDDEVICE = " + Convert.ToInt32(dvRouteAll[i]["F_EndDevice"]).ToString() + ")").Tables[0].DefaultView;
                        // Skips lanes whose end device has more than k tasks. Skipped lanes do not
                        // add to j.
                        if (dvTmp != null && dvTmp.Count > k)
                        {
                            continue;//此堆垛机机上有任务进行，跳至下一巷道
                        }

                        if (StartDeviceIndex == 12100)
                        {

                            // Takes the first free cell (FCELLSTATUS 0, FRunStatus 0) with F_Y = 2
                            // and F_X > 3, ordered by Z then X.
                            dvUse = dbo.ExceSQL("SELECT top 1 * FROM ST_CELL WHERE (FLaneWay = " + Convert.ToInt32(dvRouteAll[i]["F_EndDevice"]).ToString() + ") AND (FCELLSTATUS = 0) AND(FRunStatus = 0) AND(F_Y = 2)AND(F_X > 3) ORDER BY F_Z, F_Y, F_X").Tables[0].DefaultView;
                        }
                        else
                        {

                            dvUse = dbo.ExceSQL("SELECT top 1 * FROM ST_CELL WHERE (FLaneWay = " + Convert.ToInt32(dvRouteAll[i]["F_EndDevice"]).ToString() + ") AND (FCELLSTATUS = 0) AND(FRunStatus = 0) AND(F_Y = 2)AND(F_X > 3) ORDER BY F_Z, F_Y, F_X").Tables[0].DefaultView;
                        }

                        if (dvUse != null && dvUse.Count > 0)
                        {
                            result = dvUse[0]["fcellcode"].ToString().Trim();
                            // Marking FRunStatus 1 reserves the cell, so a later call does not
                            // pick the same one.
                            dbo.ExceSQL("update ST_CELL set FRunStatus = 1 where fcellcode = '" + SqlText(result) + "'");
                            break;
                        }
                        else
                        {
                            j++;//本次递增是次数的统计
                        }
                    }

                    if (result == string.Empty)
                    {
                        // j counts the lanes without a free cell in this pass. Once it reaches
                        // the lane count, the search gives up and returns "".
                        if (j >= dvRouteAll.Count)
                        {
                            break;//所有路径设备都有任务或没货位可用
                        }
                    }

                    // Example with two lanes and no free cells: lane A has 3 tasks and lane B
                    // none. Passes 0 to 2 skip A and count only B, so j is 1. Pass 3 counts both,
                    // j reaches 2, and the loop stops with "".
                    k++;//表示开始指定下一个堆垛机取位定
                } while (result == string.Empty);
            }

            return result;
        }



        /// <summary>
        /// 获取条码，同时将下一个条码写入库中
        /// </summary>
        /// <returns></returns>
        public string GetBarCode(string strHead)
        {
            // Builds head text plus an 8-digit zero-padded counter from T_Base_BarCode, and
            // advances the counter, which runs from 1 to 30000.
            string result = string.Empty;
            int currentCount = -1;

            string orginString = "00000000";
            // Only the first row of the counter table is read.
            DataView dvUse = dbo.ExceSQL("SELECT TOP 1 F_BarCode FROM T_Base_BarCode").Tables[0].DefaultView;
            if (dvUse != null && dvUse.Count > 0)
            {
                currentCount = Convert.ToInt32(dvUse[0]["F_BarCode"]);
                System.Diagnostics.Trace.Assert(currentCount > 0 && currentCount < 30001);
                // Pads to eight digits by trimming the zero string by the counter's length.
                // Example: 123 gives "00000" + "123", so the result is head + "00000123".
                orginString = orginString.Substring(dvUse[0]["F_BarCode"].ToString().Trim().Length);

                result = strHead + orginString + currentCount.ToString().Trim();
            }

            //更新条码计数器
            dbo.ExceSQL("update T_Base_BarCode set F_BarCode =" + ((currentCount % 30000) + 1).ToString());

            // The counter is already advanced before the return: 123 is stored as 124 and 30000
            // wraps to 1. With an empty table the count stays -1, the result is "", and the update
            // writes 0 to no rows.
            return result;
        }

        /// <summary>
        /// 根据货位代码，获取巷道编号
        /// </summary>
        /// <param name="strCellCode">货位代码</param>
        /// <returns>巷道编号</returns>
        public int GetLanewayFromCellCode(string strCellCode)
        {
            int result = -1;

            // Only the empty string skips the query. A null code goes through SqlText as "" and
            // simply matches no cell, so -1 is returned.
            if (strCellCode != string.Empty)
            {
                DataView dvTemp = dbo.ExceSQL("SELECT FLaneWay FROM ST_CELL WHERE (FCELLCODE = '" + SqlText(strCellCode) + "')").Tables[0].DefaultView;
                if (dvTemp != null && dvTemp.Count > 0)
                {
                    result = Convert.ToInt32(dvTemp[0]["FLaneWay"].ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// 写入设备运行状态到数据库
        /// </summary>
        public void ReportDeviceState()
        {
            // Only device kinds 1, 2, 3 and 5 are reported. A state is written only when the
            // mapped value differs from the cached LastRunState.
            int iLastRunState = 0;
            foreach (Model.MDevice mDevice in Model.CGetInfo.DeviceInfo.Values)
            {
                //根据设备运行表要求，只对堆垛机、输送机、码垛机
                if (mDevice.DeviceKind == 1 || mDevice.DeviceKind == 2 || mDevice.DeviceKind == 3 || mDevice.DeviceKind == 5)
                {

                    // Mapping: run states 0 and 5 both report 0, 4 reports 3, and any other value
                    // is reported unchanged. Example: 2 stays 2.
                    if (mDevice.RunState == 0 || mDevice.RunState == 5)
                    {
                        iLastRunState = 0;
                    }
                    else if (mDevice.RunState == 4) //设备停止
                    {
                        iLastRunState = 3;
                    }
                    else
                    {
                        iLastRunState = mDevice.RunState;
                    }

                    if (mDevice.LastRunState != iLastRunState) //如果设备状态通过转换和比较后存在差异，才写入了数据库
                    {
                        try
                        {
                            string sTime = System.DateTime.Now.ToString("u");
                            sTime = sTime.Substring(0, sTime.Length - 1);
                            // The cached value is updated before the write. If
                            // SetDeviceLastRunState throws, the cache already holds the new value
                            // and the same state is not retried on the next call.
                            mDevice.LastRunState = iLastRunState;
                            Model.CGetInfo.SetDeviceLastRunState(mDevice);
                        }
                        catch (Exception er)
                        {
                            // Failures are recorded, not thrown, so one device's error does not
                            // stop the loop over the remaining devices.
                            _DisassembleTaskError = string.Format("上报设备{0}的设备状态时发生错误:{1}", mDevice.DeviceIndex, er.Message);
                        }
                    }
                }

            }
        }



        /// <summary>
        /// 获取设备包含在路径中的序号
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public int GetRouteIDsub(int device)
        {
            // TOP 1 has no ORDER BY, so when a device appears in several routes, the database
            // decides which F_RouteIDSub comes back. The result is -1 when the device is on none.
            DataView dataView = dbo.ExceSQL("SELECT TOP 1 F_RouteIDSub, F_DeviceIndex, F_RouteID FROM T_Base_Route_Device where F_DeviceIndex=" + device.ToString()).Tables[0].DefaultView;
            if (dataView.Count > 0)
            {
                return Convert.ToInt32(dataView[0]["F_RouteIDSub"]);
            }
            return -1;

        }

        /// <summary>
        /// 得到出入申请号和出入控制号
        /// </summary>
        /// <param name="ApplyID"></param>
        /// <param name="ControlID"></param>
        public void GetApplyID( out int ApplyID,out int ControlID)
        {
            ApplyID = 0;
            ControlID = 0;

            // Each call takes the next value of both sequences through dboM, so every call
            // consumes one apply id and one control id.
            DataView dApply = dboM.ExceSQL("select IO_CONTROL_APPLY_SEQ.NEXTVAL as apply_id FROM DUAL").Tables[0].DefaultView;
            DataView dControl = dboM.ExceSQL("select IO_CONTROL_SEQ.NEXTVAL as CONTROL_ID FROM DUAL").Tables[0].DefaultView;

            ApplyID = Convert.ToInt32(dApply[0]["apply_id"]);
            ControlID = Convert.ToInt32(dControl[0]["CONTROL_ID"]);
        }
           

        /// <summary>
        /// 得到指定位置上设备指定的商品数量
        /// </summary>
        /// <param name="Devices"></param>
        /// <returns></returns>
        public int GetTransDeviceGoodsCounts(string Devices)
        {
            // Sums goods over a ';'-separated list of device indexes, counting SplitByte_0 and
            // SplitByte_1 for each device found.
            int res = 0;
            if (Devices == "")
            {
                return res;

            }
            else
            {
                try
                {
                    char[] sep = { ';' };
                    string[] sDev = Devices.Split(sep);
                    int deviceCount = sDev.Length;
                    for (int z = 0; z < deviceCount; z++)
                    {

                        int devicdx = Convert.ToInt32(sDev[z]);
                        devinfo = Model.CGetInfo.GetDeviceInfo(devicdx);
                        if (devinfo != null)
                        {
                            res += devinfo.SplitByte_0;
                            res += devinfo.SplitByte_1;
                            // A device with both split bytes 0 but a non-zero RunState still adds
                            // 1. Example: device A with bytes 1,0 and device B with 0,0 but
                            // RunState 2 give 1 + 1 = 2.
                            if (devinfo.SplitByte_0 == 0 && devinfo.SplitByte_1 == 0)//没有货物，但是设备运行状态不为0
                            {
                                if (devinfo.RunState != 0)
                                {
                                    res++;
                                }

                            }

                        }
                    }
                    return res;
                }

                catch (Exception)
                {
                    // Any exception returns the sum counted so far. A null list throws inside the
                    // try on Split and yields 0, and a non-numeric entry stops the count at that
                    // device.
                    return res;

                }
            }

        }

    }

}
