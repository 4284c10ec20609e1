/*
 * Creates transport tasks by writing one row to T_Monitor_Task and one to T_Manage_Task.
 * CreateMove writes manual kind-4 tasks, and CreateMoveInv writes kind-1 inventory tasks whose
 * cell arrives as an "a-b-c" string. Both take a task number from GetManageHandIdx before
 * inserting, then pass it to RecordMaxHandTaskFID, which keeps the stored last number used by the
 * fallback path current. Both share the static dbo and link to AutoManageIdx only when it is
 * positive. The file also posts task completion to a web API and maps a DataSet onto typed
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Windows.Forms;
using DBFactory;
using Newtonsoft.Json;

namespace ControlSystem
{
    public class CreateMonitor
    {
        static DBOperator dbo = CStaticClass.dbo;
        static CCommonFunction ccf = new CCommonFunction();
        /// <summary>
        /// Initialized to 0 and not assigned in this file; the relation updates in both create
        /// methods run only when it is positive.
        /// </summary>
        static int AutoManageIdx = 0;

        /// <summary>
        /// 手动输送线任务下达
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="type"></param>
        public static void CreateMove(int startIndex, int endIndex, int type)
        {
            // The "u" format ends in 'Z', so dropping the last character leaves "yyyy-MM-dd
            // HH:mm:ss"; Now stays local time because the format does not convert it.
            string tStr = System.DateTime.Now.ToString("u");
            tStr = tStr.Substring(0, tStr.Length - 1);

            int mIdx = 0;
            // Only c1 (start device) and c4 (end device) carry values, so devices 12001 and 12005
            // are stored as cells "12001-0-0" and "12005-0-0".
            int c1 = startIndex;
            int c2 = 0;
            int c3 = 0;
            int c4 = endIndex;
            int c5 = 0;
            int c6 = 0;
            int deviceKindIdx = ccf.GetDeviceKindIdx(startIndex);

            string useAwayFork = "0";
            // Returns -1 when the start device has no row in T_Base_Route_Device; the monitor row
            // is still written with that route.
            int routeId = GetRouteIDsub(startIndex);
            #region 手动任务 写入调度任务表 监控任务表
            //是手工任务
            mIdx = GetManageHandIdx();
            int monitorIdx = ccf.GetMonitorIndex(mIdx, 4);

            // type becomes F_DeviceCommandIndex here and is also stored as text in FREMARK of the
            // manage row.
            string strSql = "insert into T_Monitor_Task(F_RouteID,F_ManageTaskIndex,F_ManageTaskKindIndex,F_MonitorIndex,F_DeviceIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6,F_UseAwayFork) " +
              "values(" + routeId + "," + mIdx + ",4," + monitorIdx + "," + startIndex + "," + type + "," + c1 + "," + c2 + "," + c3 + "," + c4 + "," + c5 + "," + c6 + ",'" + useAwayFork + "')";
            dbo.ExceSQL(strSql);

          
            // The -1 in F_RELATIVECONTORLID is replaced by the update below only when
            // AutoManageIdx is positive.
            dbo.ExceSQL(
                   "insert into T_Manage_Task(FID,F_ManageTaskKindIndex,F_RELATIVECONTORLID,FIntoStepOK,FSTARTDEVICE,FREMARK,FSTARTCELL,FENDDEVICE,FENDCELL,FBEGTIME) values("
                  + mIdx + ",4" + ",-1,1"
                  + "," + startIndex + ",'" + type + "'"
                   + ",'" + c1 + "-" + c2 + "-" + c3 + "'"
                 + "," + startIndex + ",'" + c4 + "-" + c5 + "-" + c6 + "','" + tStr + "')");
            //戏份调度任务的权限
            if (AutoManageIdx > 0)
            {
                //中断任务在WCS中的配置
                dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + AutoManageIdx + " where F_ManageTaskKindIndex=" + 4 + " and FID=" + mIdx + "");
                dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + mIdx + " where F_ManageTaskKindIndex=" + 4 + " and ID=" + AutoManageIdx + "");
            }
            // Must run after the inserts so the stored number reflects this task for the next
            // fallback lookup.
            RecordMaxHandTaskFID(mIdx);
            #endregion
          
        }
        /// <summary>
        /// 获取手工任务下标
        /// </summary>
        /// <returns></returns>
        private static int GetManageHandIdx()
        {
            // Normal path: highest kind-4 FID plus one, e.g. a maximum of 20350 gives 20351; this
            // path has no upper bound check.
            DataSet ds = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, max(FID) as mFID FROM T_Manage_Task Where F_ManageTaskKindIndex=4 group by F_ManageTaskKindIndex");
            if (ds.Tables[0].DefaultView.Count > 0)
            {
                return Convert.ToInt32(ds.Tables[0].DefaultView[0]["mFID"]) + 1;
            }
            else
            {
                // Used only when no kind-4 row exists; it resumes from the stored last hand
                // number.
                DataSet ss = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Hand_Task");
                if (ss.Tables[0].DefaultView.Count > 0)
                {
                    // A stored 20500 gives 20501, but a stored 29997 would give 29998, which fails
                    // the test and restarts at 20001.
                    if (Convert.ToInt32(ss.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1 < 29998)
                    {
                        return Convert.ToInt32(ss.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                    }
                    else
                    {
                        return 20001;
                    }
                }
                else
                {
                    return 20001;
                }
            }
        }
        /// <summary>
        /// 记录最后一个手工任务号
        /// </summary>
        /// <param name="fid"></param>
        private static void RecordMaxHandTaskFID(int fid)
        {
            DataSet ds = dbo.ExceSQL("select F_ManageTaskIndex from T_Base_Manage_Task_Index_Hand_Task");
            DataView dv = ds.Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                // Reaching 29998 resets the stored number to 20001. Any other value is stored only
                // if larger, so a stored 20010 is kept when fid 20005 arrives.
                if (fid == 29998)
                {
                    dbo.ExceSQL("UPDATE T_Base_Manage_Task_Index_Hand_Task SET F_ManageTaskIndex =20001");
                }
                else
                {
                    if (fid > Convert.ToInt32(dv[0]["F_ManageTaskIndex"]))
                    {
                        dbo.ExceSQL("UPDATE T_Base_Manage_Task_Index_Hand_Task SET F_ManageTaskIndex =" + fid);
                    }
                    else
                    {
                        //不需要更新
                    }
                }
            }
            else
            {
                // On an empty table the first call creates the single row that the other queries
                // read.
                dbo.ExceSQL("INSERT INTO T_Base_Manage_Task_Index_Hand_Task (F_ManageTaskIndex)VALUES (" + fid + ")");
            }
        }

        /// <summary>
        /// 获取关联路线
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private static int GetRouteIDsub(int device)
        {
            DataView dv = dbo.ExceSQL("SELECT F_RouteIDSub, F_DeviceIndex, F_RouteID FROM T_Base_Route_Device where F_DeviceIndex=" + device + "").Tables[0].DefaultView;
            if (dv.Count > 0)
            {
                return Convert.ToInt32(dv[0]["F_RouteIDSub"]);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// WCS库存任务下达
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="type"></param>
        public static void CreateMoveInv(int startIndex, string endIndex, int type, int CONTROL_ID)
        {
            string tStr = System.DateTime.Now.ToString("u");
            tStr = tStr.Substring(0, tStr.Length - 1);

            int mIdx = 0;
            int c1 = 0;
            int c2 = 0;
            int c3 = 0;
            int c4 = 0;
            int c5 = 0;
            int c6 = 0;

            // For types 4 and 5, endIndex needs at least three dash-separated integers, or the
            // indexing or Convert.ToInt32 throws before any row is written; other types ignore it.
            string[] cellParts = endIndex.Split('-');
            // Type 4 fills the start cell and type 5 the end cell, so type 5 with "3-12-4" gives
            // FSTARTCELL "0-0-0" and FENDCELL "3-12-4".
            if (type == 4)
            {
                c1 = Convert.ToInt32(cellParts[0]);
                c2 = Convert.ToInt32(cellParts[1]);
                c3 = Convert.ToInt32(cellParts[2]);
            }
            else if (type == 5)
            {
                c4 = Convert.ToInt32(cellParts[0]);
                c5 = Convert.ToInt32(cellParts[1]);
                c6 = Convert.ToInt32(cellParts[2]);
            }
            // Maps type 5 to 1, type 4 to 2 and anything else to 0; the result is stored as
            // FCONTROLTASKTYPE.
            int taskType = (type == 5) ? 1 : ((type == 4) ? 2 : 0);

            int deviceKindIdx = ccf.GetDeviceKindIdx(startIndex);

            string useAwayFork = "0";
            int routeId = GetRouteIDsub(startIndex);
            #region 手动任务 写入调度任务表 监控任务表
            //是手工任务
            mIdx = GetManageHandIdx();
            // GetManageHandIdx looks only at kind-4 rows, so a number that a kind-1 row written
            // here before (or any other kind-1 task) already holds is passed over.
            while (dbo.GetSingle("SELECT FID FROM T_Manage_Task WHERE F_ManageTaskKindIndex=1 AND FID=@p0", mIdx) != null)
            {
                mIdx++;
            }
            int monitorIdx = ccf.GetMonitorIndex(mIdx, 4);

            string strSql = "insert into T_Monitor_Task(F_RouteID,F_ManageTaskIndex,F_ManageTaskKindIndex,F_MonitorIndex,F_DeviceIndex,F_DeviceCommandIndex,F_NumParam1,F_NumParam2,F_NumParam3,F_NumParam4,F_NumParam5,F_NumParam6,F_UseAwayFork) " +
              "values(" + routeId + "," + mIdx + ",1," + monitorIdx + "," + startIndex + "," + type + "," + c1 + "," + c2 + "," + c3 + "," + c4 + "," + c5 + "," + c6 + ",'" + useAwayFork + "')";
            dbo.ExceSQL(strSql);

            // CONTROL_ID is stored in FMANAGEID, and this row is kind 1, not the kind 4 CreateMove
            // writes.
            dbo.ExceSQL(
                   "insert into T_Manage_Task(FID,F_ManageTaskKindIndex,FMANAGEID,F_RELATIVECONTORLID,FCONTROLTASKTYPE,FIntoStepOK,FSTARTDEVICE,FREMARK,FSTARTCELL,FENDDEVICE,FENDCELL,FBEGTIME) values("
                  + mIdx + ",1," + CONTROL_ID + ",-1," + taskType + ",1"
                  + "," + startIndex + ",'" + type + "'"
                   + ",'" + c1 + "-" + c2 + "-" + c3 + "'"
                 + "," + startIndex + ",'" + c4 + "-" + c5 + "-" + c6 + "','" + tStr + "')");

            //戏份调度任务的权限
            if (AutoManageIdx > 0)
            {
                //中断任务在WCS中的配置
                dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + AutoManageIdx + " where F_ManageTaskKindIndex=" + 4 + " and FID=" + mIdx + "");
                dbo.ExecuteSql("update T_Manage_Task set F_RELATIVECONTORLID=" + mIdx + " where F_ManageTaskKindIndex=" + 4 + " and ID=" + AutoManageIdx + "");
            }
            // The kind-1 number is recorded in the same table, so kind-1 and kind-4 tasks draw
            // from one stored range.
            RecordMaxHandTaskFID(mIdx);
            #endregion
        }

        public class PurchaseOrdersInv
        {
            public string CellNo { get; set; }
        }
        //调用API
        public static async void WcsToManageTaskOver(int CONTROL_ID)
        {
            string apiUrl = "http://localhost:58926/api/ManageTask/WcsToManageTaskOver";//API地址
            // Serializes to {"CONTROL_ID":n,"CONTROL_STATUS":{}}.
            var requestData = new
            {
                CONTROL_ID = CONTROL_ID,
                CONTROL_STATUS = new { }
            };
            // The method is async void, so callers cannot await it or observe its exceptions;
            // failures inside this try only produce a message box.
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    // 设置自定义请求头（例如，认证令牌）
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", "YOUR_API_TOKEN");
                    // 将对象序列化为 JSON
                    string json = JsonConvert.SerializeObject(requestData);
                    StringContent content = new StringContent(json, Encoding.UTF8, "application/json");
                    // 发送 POST 请求
                    HttpResponseMessage response = await client.PostAsync(apiUrl, content);
                    // 读取响应内容（这里假设响应内容是JSON）
                    string result = await response.Content.ReadAsStringAsync();
                    ApiResponse<object> apiResult = JsonConvert.DeserializeObject<ApiResponse<object>>(result);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("请求失败: " + ex.Message);
            }
        }
        /// <summary>
        /// Newtonsoft matches JSON names to these properties case-insensitively by default, so a
        /// "status" field fills Status.
        /// </summary>
        public class ApiResponse<T>
        {
            public int Status { get; set; }
            public string msg { get; set; }
            public T data { get; set; }
            public string code { get; set; }
        }

        /// <summary>
        /// Reads only the first table; a null DataSet or one with no tables gives an empty list.
        /// </summary>
        public static List<T> DataSetToList<T>(DataSet ds) where T : new()
        {
            List<T> resultList = new List<T>();

            if (ds == null || ds.Tables.Count == 0)
                return resultList;

            DataTable dt = ds.Tables[0];

            foreach (DataRow row in dt.Rows)
            {
                T item = new T();

                foreach (DataColumn column in dt.Columns)
                {
                    // 使用反射找到对应的属性
                    var prop = typeof(T).GetProperty(column.ColumnName,
                        System.Reflection.BindingFlags.IgnoreCase |
                        System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.Instance);

                    // A DBNull cell leaves the property at its default value.
                    if (prop != null && row[column] != DBNull.Value)
                    {
                        // 类型匹配处理
                        if (Nullable.GetUnderlyingType(prop.PropertyType) != null)
                        {
                            prop.SetValue(item, Convert.ChangeType(row[column], Nullable.GetUnderlyingType(prop.PropertyType)));
                        }
                        else
                        {
                            prop.SetValue(item, Convert.ChangeType(row[column], prop.PropertyType));
                        }
                    }
                }

                resultList.Add(item);
            }

            return resultList;
        }
    }
}
