/*
 * Runs all of its work in the constructor, so creating an instance sends any orders that are due,
 * and CControlError can be read afterwards. It first selects running monitor tasks (status 1)
 * whose route step has an F_AheadTrigger naming a device and a command. For each one it looks up a
 * waiting monitor task (status 0) of the same manage task for that device and command. If the
 * device is not locked and coordinates can be read, it either inserts optimize child tasks or
 * sends the order through the comm layer. A success is recorded through SendOrderSuccess; a send
 * failure is shown in the status bar.
 */
using System;
using System.Data ;
using System.Windows.Forms;
using DBFactory;                //core
using ModuleAPI;                //Location

namespace ControlSystem{
    /// <summary>
    /// AheadTriggerMoveDevice________________CAheadTriggerMoveDevice
    /// 通过提前触发方式执行多个垂直方向动作的移位作业
    /// </summary>
    public class CAheadTriggerMoveDevice{

        #region 属性
        /// <summary>
        /// Uses the same DBOperator instance that CStaticClass holds.
        /// </summary>
        private DBFactory.DBOperator dbo = CStaticClass.dbo;//获取系统DBOperator对象
        /// <summary>
        /// Starts empty, and only the constructor appends to it.
        /// </summary>
        private string _CControlError = "";
        /// <summary>
        /// 获取失败原因(无任何操作)
        /// </summary>
        public string CControlError {
            get {
                return _CControlError;
            }
            set {
                _CControlError = value;
            }
        }
        #endregion 属性

        #region 构造函数
        public CAheadTriggerMoveDevice(){
            int iTaskKindIndex,iTaskIndex ,iDetailIndex,iDevIndex,iCmdIndex;
            string s;
            char[] ArrayA = { '-' };
            string[] ArrayV;
            // Picks the monitor tasks in status 1 whose route step carries a non-empty
            // F_AheadTrigger, together with their manage task keys. When no rows match, the
            // constructor does nothing.
            DataView dv = dbo.ExceSQL("SELECT F_ManageTaskKindIndex,F_ManageTaskIndex,T_Base_Route_Detail.F_DetailIndex, T_Base_Route_Detail.F_AheadTrigger FROM T_Base_Route_Detail,T_Monitor_Task WHERE T_Base_Route_Detail.F_DetailIndex = T_Monitor_Task.F_DetailIndex AND (T_Base_Route_Detail.F_AheadTrigger IS NOT NULL) AND (T_Base_Route_Detail.F_AheadTrigger <> '') AND (T_Monitor_Task.F_Status = 1)").Tables[0].DefaultView;
            if (dv.Count <= 0) return;
            for (int i = 0; i < dv.Count; i++) {
                iTaskKindIndex = Convert.ToInt32(dv[i]["F_ManageTaskKindIndex"]);
                iTaskIndex = Convert.ToInt32(dv[i]["F_ManageTaskIndex"]);
                iDetailIndex = Convert.ToInt32(dv[i]["F_DetailIndex"]);
                s = dv[i]["F_AheadTrigger"].ToString();
                // F_AheadTrigger must hold a device and a command separated by '-': "12-3" gives
                // device 12 and command 3. Text without a '-' makes ArrayV[1] throw, and nothing
                // here catches it.
                ArrayV = s.Split(ArrayA);
                iDevIndex = Convert.ToInt32(ArrayV[0]);
                iCmdIndex = Convert.ToInt32(ArrayV[1]);

                // Finds a monitor task of the same manage task that targets that device and
                // command and still has status 0. Only the first matching row is used below.
                DataView dv2 = dbo.ExceSQL("SELECT F_ManageTaskIndex, F_ManageTaskKindIndex,F_MonitorIndex, F_DeviceIndex, F_DeviceCommandIndex, F_Status FROM T_Monitor_Task WHERE F_ManageTaskKindIndex=" + iTaskKindIndex.ToString() + " AND F_ManageTaskIndex=" + iTaskIndex.ToString() + " AND F_DeviceIndex=" + iDevIndex.ToString() + " AND F_DeviceCommandIndex=" + iCmdIndex.ToString() + " AND F_Status=0").Tables[0].DefaultView;
                //允许发送命令
                if (dv2.Count > 0) {
                    CControl CO = new CControl() ;
                    CCommonFunction CF = new CCommonFunction();
                    //判断设备是否被锁，如果没有被锁则发送命令
                    bool Success = false;
                    // Only an unlocked device gets the order; a locked one is skipped and adds no
                    // error text.
                    if (!CO.GetFirstDeviceIFLocked(Convert.ToInt32(dv2[0]["F_MonitorIndex"]), true)) {
                        int[] a = CF.GetCoordinatesFromMonitorTask(Convert.ToInt32(dv2[0]["F_MonitorIndex"]));
                        if (a != null) {
                            // MessageIndex is set to 1 just before it is read, so messageID is 1
                            // for every order sent here.
                            CStaticClass.MessageIndex = 1;
                            ICommLayer.ISendDeviceOrder iSendOrder;
                            Int32 messageID = CStaticClass.MessageIndex;
                            iSendOrder = CommLayerFactory.CommModeCreate.CreateSendDeviceOrder(iDevIndex);

                            // When the device needs optimizing, child tasks are inserted instead
                            // of an order being sent. That counts as success, so SendOrderSuccess
                            // still runs for it.
                            if (CF.NeedOptimize(iDevIndex)) {                               
                                CF.InsertMonitorOptimizeChildTask(Convert.ToInt32(dv2[0]["F_MonitorIndex"]));
                                Success = true;
                            }
                            else {
                                Success = iSendOrder.SendDeviceOrder(messageID, Convert.ToInt32(dv2[0]["F_MonitorIndex"]), iCmdIndex, iDevIndex, a[0], a[1], a[2], a[3], a[4], a[5]);
                            }

                            if (!Success) {
                                // The error is flashed only when the tsStatus text doesn't already
                                // contain it, which keeps a repeated failure from stacking up. An
                                // empty CommLayerError is found at index 0 and so is never
                                // flashed.
                                if (FrmControlMonitor.FormInstance.GetObjectText("tsStatus").IndexOf(iSendOrder.CommLayerError) < 0) {
                                    FrmControlMonitor.FormInstance.FlashPanit("tsStatus", iSendOrder.CommLayerError, true);
                                }
                            }
                            else {
                                CF.SendOrderSuccess(iTaskKindIndex, iTaskIndex, Convert.ToInt32(dv2[0]["F_MonitorIndex"]), iDevIndex, iDetailIndex);
                            }
                        }
                        else {
                            // Appended with no separator, so several rows without coordinates
                            // leave this message repeated end to end.
                            _CControlError += "发送命令时不能取得设备坐标！";   
                        }
                    }
                }             
            }           
       }
        #endregion 构造函数
    }// end CAheadTriggerMoveDevice
}// end ControlSystem
