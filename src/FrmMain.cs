/*
 * Main window of a warehouse logistics monitoring and dispatch program. It connects to the two
 * shared databases, loads settings and caches into CStaticClass, purges stale queue rows, and
 * docks the monitor and bottom panels. Its menus flip shared static switches (ObtainManageTask,
 * Order, AutoOrder/HandOrder/TempOrder and the ManZWhere filter), start and stop the background
 * listeners, and open the dialogs. The switches are meant to be turned on by starting task
 * retrieval and then opening the command switch; closing reverses this and ends every listener.
 * The last part backs up data through WinRAR or a database BACKUP statement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using DBFactory;
using CommonClassLib;
using DotNetSpeech;
using Model;
using SocketsTCPIP;
using System.Runtime.InteropServices;
namespace ControlSystem
{
    public class FrmMain : Form
    {
        /// <summary>
        /// Flag bits for the user32 AnimateWindow call declared below; they are combined with
        /// bitwise OR into its dwFlags argument.
        /// </summary>
        private const Int32 AW_HOR_POSITIVE = 0x00000001;
        private const Int32 AW_HOR_NEGATIVE = 0x00000002;
        private const Int32 AW_VER_POSITIVE = 0x00000004;
        private const Int32 AW_VER_NEGATIVE = 0x00000008;
        private const Int32 AW_CENTER = 0x00000010;
        private const Int32 AW_HIDE = 0x00010000;
        private const Int32 AW_ACTIVE = 0x00020000;
        private const Int32 AW_SLIDE = 0x00040000;
        private const Int32 AW_BLEND = 0x00080000;

        /// <summary>
        /// Platform invoke into user32 AnimateWindow, which animates showing or hiding the window
        /// identified by hwnd over dwTime milliseconds.
        /// </summary>
        [DllImport("user32")]
        static extern bool AnimateWindow(IntPtr hwnd, Int32 dwTime, Int32 dwFlags);


        #region 单窗体

        /// <summary>
        /// Shared instance behind FormInstance; the constructor also writes it and Dispose clears
        /// it, so it always points at the most recently built window until that window is disposed.
        /// </summary>
        private static FrmMain _formInstance;

        /// <summary>
        /// 获取当前窗体实例
        /// </summary>
        public static FrmMain FormInstance
        {
            // Lazy creation: the first read builds a window, whose constructor does the full
            // database startup, and later reads return that same object.
            get
            {
                if (_formInstance == null)
                {
                    _formInstance = new FrmMain();
                }
                return _formInstance;
            }
            // Lets other code replace or clear the shared instance directly.
            set { _formInstance = value; }
        }

        #endregion

        #region 变量
        /// <summary>
        /// 数据访问对象
        /// </summary>
        private DBOperator dbo;

        /// <summary>
        /// 数据访问对象
        /// </summary>
        private DBOperator dboM;

        /// <summary>
        /// 语音类型
        /// </summary>
        DotNetSpeech.SpeechVoiceSpeakFlags SpFlags = DotNetSpeech.SpeechVoiceSpeakFlags.SVSFlagsAsync;

        /// <summary>
        /// 语音对像
        /// </summary>
        public SpVoice Voice = new SpVoiceClass();

        /// <summary>
        /// Controls created and wired in InitializeComponent; the handlers below read and flip
        /// their Checked and Enabled flags to show the retrieval and command states.
        /// </summary>
        public MenuStrip menuStrip1;
        private ToolStripMenuItem MMMonitorControl;
        private ToolStripMenuItem MMTaskManage;
        private ToolStripMenuItem MMSystemSet;
        private ToolStripMenuItem MMHelp;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem MITurnOn;
        private ToolStripMenuItem MITurnOff;
        private ToolStripMenuItem MIHandShow;
        private ToolStripMenuItem MIManageShow;
        private ToolStripMenuItem MIHelp;
        private ToolStripMenuItem MIAbout;
        public ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem8;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem toolStripMenuItem9;
        private ToolStripMenuItem toolStripMenuItem10;
        private ToolStripMenuItem toolStripMenuItem13;
        private ToolStripMenuItem toolStripMenuItem14;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem MIManageConnectInfo;
        private ToolStripMenuItem MIMonitorConnectInfo;
        private ToolStripMenuItem MMInit;
        private ToolStripMenuItem MISystemInit;
        private ToolStripMenuItem MIDataClear;
        private ToolStripMenuItem MMRetriveTask;
        private ToolStripMenuItem MIStartRetrieveTask;
        private ToolStripMenuItem MIStopRetrieveTask;
        private ToolStripMenuItem MIAltMonitor;
        private ToolStripMenuItem MIAltManange;
        private ToolStripMenuItem MIDeviceState;
        private ToolStripMenuItem MIRouteInfo;
        private ToolStripMenuItem MMDarketManage;
        private ToolStripMenuItem MMUserManage;
        private ToolStripMenuItem MIUserInfoManage;
        private ToolStripMenuItem MMExitSystem;
        private ToolStripMenuItem MISeeDarket;
        private ToolStripMenuItem MIDarketFileSet;
        private ToolStripMenuItem MIAltPassword;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem MIWaitTime;
        private ToolStripMenuItem MIDoubleForkWaitTime;
        private ToolStripMenuItem MIIOStation;
        private ToolStripMenuItem MIAutoTaskHistory;
        /// <summary>
        /// One dialog serves both backup handlers, so a folder chosen in one can become the
        /// starting folder of the other when the preset drive is missing.
        /// </summary>
        private SaveFileDialog saveFileDialog1;
        private ToolStripMenuItem DeviceStatusSearchMenuItem;
        private ToolStripMenuItem DataBackUpMenuItem;
        private ToolStripMenuItem BakDarketMenuItem;
        private ToolStripMenuItem MonitorDataBackUpMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        /// <summary>
        /// Host for the monitor view and the three bottom auto-hide panels added at the end of the
        /// constructor.
        /// </summary>
        public DockPanel dockPanel1;
        /// <summary>
        /// Base window title; the handlers append bracketed suffixes to it to show whether task
        /// retrieval and automatic, hand or temporary commands are active.
        /// </summary>
        private string systemname="自动化物流监控调度系统";
        /// <summary>
        /// Tray icon whose menu mirrors the command switch, and the only way back to the window,
        /// since the form is kept out of the taskbar.
        /// </summary>
        public NotifyIcon notifyIcon1;
        private System.ComponentModel.IContainer components = null;
        #endregion
        #region 初始化
        /// <summary>
        /// Builds the controls first, because the steps after it disable menu items and dock forms
        /// into dockPanel1. If the monitor database cannot open, the connection dialog is shown and
        /// nothing else loads. Otherwise settings and caches are loaded, old records are purged,
        /// and the panels are docked.
        /// </summary>
        public FrmMain()
        {
            this.InitializeComponent();
            // Registers this object as the shared instance, even when it was created with new
            // instead of through FormInstance.
            _formInstance = this;
         
            // Both access objects are shared with CStaticClass, so opening them here also opens
            // them for every other user of those fields.
            dbo = CStaticClass.dbo;
            dboM = CStaticClass.dboM;

            if (!dbo.Open())////判断调度平台DB是否能打开
            {
                // With no monitor database the command switch menu and device state editor stay
                // disabled until a restart after the connection is set.
                this.MMMonitorControl.Enabled = false;
                this.MIDeviceState.Enabled = false;
                FrmConnectDB.FormInstance.ConnectType="Monitor";
                FrmConnectDB.FormInstance.ShowDialog();
            }
            else
            {
                // The monitor database is open but the management one is not, so automatic task
                // retrieval is disabled before the dialog is shown.
                if (!dboM.Open()) //调度管理平台DB
                {
                    this.MIStartRetrieveTask.Enabled = false;
                    FrmConnectDB.FormInstance.ConnectType="Manage";
                    DialogResult rs = FrmConnectDB.FormInstance.ShowDialog();
                    // Any dialog result other than Cancel ends the constructor here, leaving no
                    // settings loaded and no panels docked; Cancel continues the normal startup
                    // without the management database.
                    if (rs != DialogResult.Cancel)
                    {
                        return;
                    }
                }
                CCarryConvert.NeatenDarkCasket();////清理垃圾
                // The settings below are copied once into static fields; later changes to the
                // configuration take effect only after a restart.
                CStaticClass.RouteSearchMode = AppSettings.GetValue("RouteSearchMode");////指令获取计算是否考虑站台已有货物及托盘是否移动了
                CStaticClass.DoubleForkWaitTime = AppSettings.GetValue("DoubleForkWaitTime");////切换叉车模式等待的时间单位是秒
                CStaticClass.AGVAllowSingleFork = AppSettings.GetValue("AGVAllowSingleFork");////是否处理AGV单伸缩货物任务
                CStaticClass.SaveDays = AppSettings.GetValue("SaveDays");////保存信息的天数
                CStaticClass.ManDBFactory = dboM.GetValue("ManDBFactory"); ////从配置文件内读取调度管理平台数据的提供方
                CStaticClass.MovedDeviceAheadTrigger = AppSettings.GetValue("MovedDeviceAheadTrigger");////判断站台是否为可操作站台时调度设备及站台是否为异常状态由提前触发判断改为模拟操作判断
                CStaticClass.OutDetectArrowIdleGoods = AppSettings.GetValue("OutDetectArrowIdleGoods"); ////是否进行出库时对方向检测
                CStaticClass.DeviceErrorAutoModifyRoutePath= AppSettings.GetValue("DeviceErrorAutoModifyRoutePath");
                CStaticClass.CameraIP=AppSettings.GetValue("CameraIP");
                CStaticClass.CameraUsername= AppSettings.GetValue("CameraUsername");
                CStaticClass.CameraPassword= AppSettings.GetValue("CameraPassword");

                // Device caches are loaded before the monitor view is shown, since the docked
                // forms below may read them.
                CGetInfo.AddIOControlStatus();////缓存出入库站台控制指令状态
                CGetInfo.AddDeviceErrors(); ////缓存设备报警信息
                CGetInfo.AddDeviceInfo();////初始化设员信息
                CStaticClass.devinfo28 = CGetInfo.GetDeviceInfo(65534);
                // Removes error log rows whose age in days, taken as an absolute difference from
                // now, exceeds SaveDays; with SaveDays 30 a row 31 days old is deleted and one 30
                // days old is kept.
                string Delsql = string.Format("Delete  from T_Base_Device_Error_Log where ABS(datediff(day,F_DateTime,getdate()))>{0}", CStaticClass.SaveDays);
                dbo.ExceSQL(Delsql);
                // Each queued device command is checked against its parent task by the pair of
                // task index and task kind; a command whose parent row is gone is deleted. This
                // runs one query per queued row.
                DataView dvt = dbo.ExceSQL("SELECT F_ManageTaskIndex, F_ManageTASKKINDINDEX FROM T_Monitor_Task").Tables[0].DefaultView;////清除调度指令队列已不存在的老数据
                for (int i = 0; i < dvt.Count; i++)
			    {
                    DataView dvl = dbo.ExceSQL("SELECT FID, F_ManageTaskKindIndex FROM T_Manage_Task WHERE (FID = " + dvt[i]["F_ManageTaskIndex"].ToString() + ") AND (F_ManageTaskKindIndex = " + dvt[i]["F_ManageTASKKINDINDEX"].ToString() + ")").Tables[0].DefaultView;
                    if (!(dvl.Count > 0))
                    { dbo.ExceSQL("DELETE FROM T_Monitor_Task WHERE (F_ManageTaskIndex = " + dvt[i]["F_ManageTaskIndex"].ToString() + ") AND (F_ManageTaskKindIndex = " + dvt[i]["F_ManageTASKKINDINDEX"].ToString() + ")"); }
			    }

               //====装载主界面=====
                FrmControlMonitor.FormInstance.Show(this.dockPanel1);
                // The monitor view fills the panel; the three forms below dock to the bottom in
                // auto-hide mode with close buttons off, so they stay as slide-out tabs for the
                // whole session.
                FrmControlMonitor.FormInstance.DockTo(this.dockPanel1, DockStyle.Fill);

                ////加载其他窗体
                FrmTaskList frmTL = new FrmTaskList();
                frmTL.Show(dockPanel1);
                frmTL.DockTo(dockPanel1, DockStyle.Bottom);
                frmTL.DockState = DockState.DockBottomAutoHide; 
                frmTL.CloseButton = false;

                FrmErrorMessage frmEM = new FrmErrorMessage();
                frmEM.Show(dockPanel1);
                frmEM.DockTo(dockPanel1, DockStyle.Bottom);
                frmEM.DockState = DockState.DockBottomAutoHide;
                frmEM.CloseButton = false;

                FrmHelp frmHelp = new FrmHelp();
                frmHelp.Show(dockPanel1);
                frmHelp.DockTo(dockPanel1, DockStyle.Bottom);
                frmHelp.DockState = DockState.DockBottomAutoHide;
                frmHelp.CloseButton = false;
                // Login entry in the dark casket log; FrmMain_FormClosing writes the matching exit
                // entry.
                CCarryConvert.WriteDarkCasket("Login", "UserID：" + CStaticClass.UserID + "的操作日志", "成功登录系统", "", "");
            }
        }
        /// <summary>
        /// Click handler for the lane entries under MIStartRetrieveTask. Each checked lane adds an
        /// OR clause to the shared CStaticClass.ManZWhere filter, and the MCAll entry swaps all of
        /// them for a match-all clause. After any change, retrieval is restarted, and it is stopped
        /// if no entry is left checked.
        /// </summary>
        private void ToolStripMenu_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem mi;
            bool Ischeck = false;
            DataView dv;
            char[] ch = { ':' };
            int FlaneWay = 0;
            StringBuilder minZ = new StringBuilder();
            StringBuilder maxZ = new StringBuilder();
            StringBuilder ZMenGSqlMulti = new StringBuilder();

            ToolStripMenuItem tmi = (ToolStripMenuItem)sender;
            // MCAll toggles between an empty filter and " or (1=1) ", which makes the OR chain
            // match every task, and then copies its new state to every other entry.
            if (tmi.Name == "MCAll")
            {
                if (tmi.Checked)
                {
                    tmi.Checked = false;
                    CStaticClass.ManZWhere.Remove(0, CStaticClass.ManZWhere.Length);
                }
                else
                {
                    tmi.Checked = true;
                    CStaticClass.ManZWhere.Remove(0, CStaticClass.ManZWhere.Length);
                    CStaticClass.ManZWhere.Append(" or (1=1) ");
                }

                for (int i = 0; i < MIStartRetrieveTask.DropDown.Items.Count; i++)
                {
                    mi = (ToolStripMenuItem)MIStartRetrieveTask.DropDown.Items[i];
                    if (mi.Name != "MCAll")
                    {
                        mi.Checked = tmi.Checked;
                    }
                }
            }
            else
            {
                // The lane number is read from the menu text between the first and second colon,
                // so each lane entry must have text of that form or Convert throws.
                FlaneWay = Convert.ToInt32(tmi.Text.Split(ch)[1]);
                // The lowest and highest f_z of the lane become code bounds: a one digit 3 is
                // padded to '03-00-00' and 12 gives '12-99-99', so the range covers every code
                // whose first two characters fall between them.
                dv = dbo.ExceSQL("select min(f_z) as minZ from st_cell where flaneway=" + FlaneWay.ToString()).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    if (dv[0]["minZ"].ToString().Length == 1)
                    {
                        minZ = minZ.Append("'0").Append(dv[0]["minZ"].ToString()).Append("-00-00'");
                    }
                    else
                    {
                        minZ = minZ.Append("'" + dv[0]["minZ"].ToString()).Append("-00-00'");
                    }
                }

                dv = dbo.ExceSQL("select max(f_z) as maxZ from st_cell where flaneway=" + FlaneWay.ToString()).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    if (dv[0]["maxZ"].ToString().Length == 1)
                    {
                        maxZ = maxZ.Append("'0").Append(dv[0]["maxZ"].ToString()).Append("-99-99'");
                    }
                    else
                    {
                        maxZ = maxZ.Append("'" + dv[0]["maxZ"].ToString()).Append("-99-99'");
                    }
                }
                // With bounds 03 and 12 this yields " or ((START_DEVICE_CODE between '03-00-00'
                // and '12-99-99' ) or  (END_DEVICE_CODE between '03-00-00' and '12-99-99'))",
                // matching tasks that start or end in the lane.
                ZMenGSqlMulti.Append(" or ((START_DEVICE_CODE between ").Append(minZ).Append(" and ").Append(maxZ).Append(" ) or  (END_DEVICE_CODE between ").Append(minZ).Append(" and ").Append(maxZ).Append("))");

                // Unchecking removes this lane's clause by exact text match, and also drops the
                // match-all clause and unchecks MCAll, since the choice is no longer every lane.
                if (tmi.Checked)
                {
                    tmi.Checked = false;
                    CStaticClass.ManZWhere.Replace(ZMenGSqlMulti.ToString(), "");

                    ToolStripMenuItem mi1 = new ToolStripMenuItem();
                    ToolStripMenuItem mi2 = (ToolStripMenuItem)MIStartRetrieveTask.DropDown.Items["MCAll"];
                    CStaticClass.ManZWhere.Replace(" or (1=1) ", "");
                    mi2.Checked = false;

                    StringBuilder sb = new StringBuilder();
                    // The clauses for the lanes that are still checked are rebuilt, each from its
                    // own bounds, and appended only if that text is not already in the filter.
                    for (int i = 0; i < MIStartRetrieveTask.DropDown.Items.Count; i++)
                    {
                        mi1 = (ToolStripMenuItem)MIStartRetrieveTask.DropDown.Items[i];
                        if (mi1.Checked && mi1.Name != tmi.Name && mi1.Name != "MCAll")
                        {
                            // The builders are emptied first, because the bounds are appended
                            // rather than assigned and would otherwise run into the previous
                            // lane's text.
                            minZ.Remove(0, minZ.Length);
                            maxZ.Remove(0, maxZ.Length);
                            FlaneWay = Convert.ToInt32(mi1.Text.Split(ch)[1]);
                            dv = dbo.ExceSQL("select min(f_z) as minZ from st_cell where flaneway=" + FlaneWay.ToString()).Tables[0].DefaultView;
                            if (dv.Count > 0)
                            {
                                if (dv[0]["minZ"].ToString().Length == 1)
                                {
                                    minZ = minZ.Append("'0").Append(dv[0]["minZ"].ToString()).Append("-00-00'");
                                }
                                else
                                {
                                    minZ = minZ.Append("'" + dv[0]["minZ"].ToString()).Append("-00-00'");
                                }
                            }
                            dv = dbo.ExceSQL("select max(f_z) as maxZ from st_cell where flaneway=" + FlaneWay.ToString()).Tables[0].DefaultView;
                            if (dv.Count > 0)
                            {
                                if (dv[0]["maxZ"].ToString().Length == 1)
                                {
                                    maxZ = maxZ.Append("'0").Append(dv[0]["maxZ"].ToString()).Append("-99-99'");
                                }
                                else
                                {
                                    maxZ = maxZ.Append("'" + dv[0]["maxZ"].ToString()).Append("-99-99'");
                                }
                            }
                            sb.Append(" or ((START_DEVICE_CODE between ").Append(minZ).Append(" and ").Append(maxZ).Append(" ) or  (END_DEVICE_CODE between ").Append(minZ).Append(" and ").Append(maxZ).Append("))");
                        }
                    }
                    // The rebuilt clauses are appended only when their combined text is not
                    // already present, so lanes whose clauses survived the Replace above are not
                    // doubled.
                    if (CStaticClass.ManZWhere.ToString().IndexOf(sb.ToString()) < 0)
                    {
                        CStaticClass.ManZWhere = CStaticClass.ManZWhere.Append(sb);
                    }
                }
                else
                {
                    tmi.Checked = true;
                    // Checking a lane appends its clause only if that exact text is not already
                    // present, so a repeated click cannot add the same lane twice.
                    if (CStaticClass.ManZWhere.ToString().IndexOf(ZMenGSqlMulti.ToString()) < 0)
                    {
                        CStaticClass.ManZWhere = CStaticClass.ManZWhere.Append(ZMenGSqlMulti);
                    }
                }
            }

            // Every toggle turns retrieval on, which also refreshes the title and status; the loop
            // below turns it off again when no entry is checked, and that also clears the filter.
            this.MIStartRetriveTask_Click(sender, e);

            for (int i = 0; i < MIStartRetrieveTask.DropDown.Items.Count; i++)
            {
                mi = (ToolStripMenuItem)MIStartRetrieveTask.DropDown.Items[i];
                if (mi.Checked)
                {
                    Ischeck = true;
                }
            }
            if (!Ischeck)
            {
                this.MIStopRetriveTask_Click(sender, e);
            }


        }
        /// <summary>
        /// Nothing is running yet at load, so the stop and switch-off items start disabled and only
        /// the start actions can be used.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            this.MIStopRetrieveTask.Enabled = false;
            this.MITurnOff.Enabled = false;
            this.notifyIcon1.Visible= true;

        }
        #endregion
        #region 事件

        /// <summary>
        /// 开始获取任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIStartRetriveTask_Click(object sender, EventArgs e)
        {
            // The title shows both states when the command switch is already on.
            if (this.MITurnOn.Checked)
            { this.Text = this.systemname + "--【开始获取任务！】--【正在执行自动命令！】"; }
            else
            { this.Text = this.systemname + "--【开始获取任务！】"; }

            this.MIStopRetrieveTask.Enabled = true;
            this.MIStartRetrieveTask.Checked = true;
            this.MIStopRetrieveTask.Checked = false;
            FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "", false);
            // Raising this shared flag lets the background task fetching start taking tasks from
            // the management side.
            CStaticClass.ObtainManageTask = true;   //开启调度启动线程
        }

        /// <summary>
        /// 停止获取任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIStopRetriveTask_Click(object sender, EventArgs e)
        {
            if (this.MITurnOn.Checked)
            { this.Text = this.systemname + "--【正在执行自动命令！】"; }
            else
            { this.Text = this.systemname; }

            // Stopping clears the lane filter and unchecks every lane entry, so the next start
            // begins with no lane selection.
            CStaticClass.ManZWhere.Remove(0, CStaticClass.ManZWhere.Length);
            ToolStripMenuItem mi;
            for (int i = 0; i < MIStartRetrieveTask.DropDown.Items.Count; i++)
            {
                mi = (ToolStripMenuItem)MIStartRetrieveTask.DropDown.Items[i];
                mi.Checked = false;
            }
            this.MIStartRetrieveTask.Checked = false;
            CStaticClass.ObtainManageTask = false;   //关闭调度启动线程
            this.MIStopRetrieveTask.Enabled = false;
            this.MIStopRetrieveTask.Checked = true;
        }

        /// <summary>
        /// 打开命令开关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MITurnOn_Click(object sender, EventArgs e)
        {
            // A cancelled confirmation only restores the title to the current retrieval state and
            // changes nothing else.
            if (MessageBox.Show("您确认要“打开命令开关”吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                if (this.MIStartRetrieveTask.Checked)
                { this.Text = this.systemname + "--【开始获取任务！】"; }
                else
                { this.Text = this.systemname; }
                return;
            }
            // Retrieval can be started here at the same time, but declining still goes on to open
            // the command switch.
            if (this.MIStartRetrieveTask.Checked != true)
            {
                if (MessageBox.Show("“开始获取任务”没有选中，\r\n您确认要同时“开始获取任务”吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                {
                    this.MIStartRetriveTask_Click(sender, e);
                }
            }
            // The tray menu items 13 and 14 mirror the main menu pair, so exactly one of open and
            // close is enabled in each place.
            this.toolStripMenuItem13.Checked = true;
            this.toolStripMenuItem14.Checked = false;
            this.toolStripMenuItem14.Enabled = true;
            this.toolStripMenuItem13.Enabled = false;

            this.MMDarketManage.Enabled = true;
            this.MMUserManage.Enabled = true;
            this.MIUserInfoManage.Enabled = true;

            // Order opens the command switch for the whole program; ReConnect right after is
            // called with the switch already on.
            CStaticClass.Order = true;   //打开命令开关
            this.MITurnOff.Enabled = true;
            this.MITurnOn.Enabled = false;
            this.MITurnOff.Checked = false;
            this.MITurnOn.Checked = true;
            CStaticClass.ReConnect();

            ////更改权限开关
            this.MMDarketManage.Checked = true;
            this.MMUserManage.Checked = false;
            this.MIUserInfoManage.Checked = false;
            // Exactly one of AutoOrder, HandOrder and TempOrder is set at a time; this and the two
            // mode handlers below each set one and clear the others.
            CStaticClass.AutoOrder = true;
            CStaticClass.HandOrder = false;
            CStaticClass.TempOrder = false;
            if (this.MIStartRetrieveTask.Checked)
            { this.Text = this.systemname + "--【开始获取任务！】--【正在执行自动命令！】"; }
            else
            { this.Text = this.systemname + "--【正在执行自动命令！】"; }

            FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "", false);
            // The PLC data listener is started last, after the switch and mode flags are set.
            CParsePLCData.StartListen();
            return;
        }

        /// <summary>
        /// 获取界面人工指令唯一ID
        /// </summary>
        /// <returns></returns>
        private int GetManageHandIdx()
        {
            // Next manual task id: the largest FID of kind 4 plus one, so 40007 gives 40008. With
            // no kind 4 tasks it falls back to the stored index plus one, and with neither it
            // starts at 40001.
            DataSet ds = dbo.ExceSQL("SELECT F_ManageTaskKindIndex, max(FID) as mFID FROM T_Manage_Task Where F_ManageTaskKindIndex=4 group by F_ManageTaskKindIndex");
            if (ds.Tables[0].DefaultView.Count > 0)
            {
                return Convert.ToInt32(ds.Tables[0].DefaultView[0]["mFID"]) + 1;
            }
            else
            {
                DataSet dsIndex = dbo.ExceSQL("SELECT F_ManageTaskIndex FROM T_Base_Manage_Task_Index_Hand_Task");
                if (dsIndex.Tables[0].DefaultView.Count > 0)
                {
                    return Convert.ToInt32(dsIndex.Tables[0].DefaultView[0]["F_ManageTaskIndex"]) + 1;
                }
                else
                {
                    return 40001;
                }
            }
           
        }

        /// <summary>
        /// 关闭命令开关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MITurnOff_Click(object sender, EventArgs e)
        {
            // Declining leaves everything running; accepting clears the switch and all three mode
            // flags, then ends the split task, heartbeat and PLC listeners.
            if (MessageBox.Show("您确认要“关闭命令开关”吗？如果“关闭命令开关”将导致调度计算机与所有设备通讯中断！",
                                "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
                return;
            this.toolStripMenuItem14.Checked = true;
            this.toolStripMenuItem13.Checked = false;
            this.toolStripMenuItem14.Enabled = false;
            this.toolStripMenuItem13.Enabled = true;
            CStaticClass.Order = false;   //关闭命令开关
            this.MITurnOff.Enabled = false;
            this.MITurnOn.Enabled = true;
            this.MITurnOn.Checked = false;
            this.MITurnOff.Checked = true;
            ////更改权限开关

            CStaticClass.HandOrder = false;
            CStaticClass.AutoOrder = false;
            CStaticClass.TempOrder = false;
            if (this.MIStartRetrieveTask.Checked)
            { this.Text = this.systemname + "--【开始获取任务！】"; }
            else
            { this.Text = this.systemname; }
            //======优化拆分任务线程关闭
            CDisassembleTask.EndListen();
            //======关闭心跳监听线程
            CClientTCPIP.EndConnect();
            //====优化OPC监听线程
            CParsePLCData.EndListen();
        }



        /// <summary>
        /// 人工命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIHandOrder_Click(object sender, EventArgs e)
        {
            // Switches to hand command mode, reconnecting first just as the automatic mode does.
            CStaticClass.ReConnect();
            this.MMUserManage.Checked = true;
            this.MMDarketManage.Checked = false;
            this.MIUserInfoManage.Checked = false;
            CStaticClass.HandOrder = true;
            CStaticClass.AutoOrder = false;
            CStaticClass.TempOrder = false;
            this.Text = this.systemname + "--【正在执行手工命令！】";
            FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "", false);
        }
        /// <summary>
        /// 管理命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIManageShow_Click(object sender, EventArgs e)
        {
            FrmAutoCommand.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 关闭系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            // Goes through Close so FrmMain_FormClosing runs its confirmation and cleanup; every
            // exit menu entry ends up here.
            this.Close();
        }

        /// <summary>
        /// 浏览黑匣子
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            FrmDarkCasket.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 浏览设备状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripMenuItem7_Click(object sender, EventArgs e)
        {
            FrmDeviceErrorLog.FormInstance.ShowDialog();
        }
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When IfRemind is false the form closes at once, with no confirmation, no thread
            // shutdown and no exit log entry.
            if(!CStaticClass.IfRemind)
                return;
            if (MessageBox.Show("您确认要退出自动化物流监控调度系统吗？", "操作提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                e.Cancel = true;
                return;
            }
            #region 清理线程
            // Every listener is told to end before the window goes away, including the ones
            // started elsewhere, such as the AGV state and task fetching listeners.
            CClientTCPIP.EndConnect();
            CDisassembleTask.EndListen();
            CListenAGVState.EndListen();
            CObtainTask.EndListen();
            CParsePLCData.EndListen();
            CParseStack.EndListen();
            CStaticClass.EndListenReturn();
            #endregion
            CCarryConvert.WriteDarkCasket("Login", "UserID：" + CStaticClass.UserID + "的操作日志", "退出系统", "", "");
        }
        #endregion
        #region 工具栏
        /// <summary>
        /// Briefly setting TopMost and clearing it again brings the restored window in front of
        /// other windows rather than just making it visible.
        /// </summary>
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            //重新显示
            TopMost = true;
            Visible = true;
            TopMost = false;
            //将窗体放到最前，如果不设置，虽然显示了，但不会放到最前
            WindowState = FormWindowState.Maximized;
        }

        private void toolStripMenuItem8_Click(object sender, EventArgs e)
        {
            // Shows and maximizes the window without the TopMost step used on double-click.
            this.Visible = true;
            WindowState = FormWindowState.Maximized;
        }

        private void toolStripMenuItem9_Click(object sender, EventArgs e)
        {
            this.MIExitSystem_Click(sender, e);
        }

        private void toolStripMenuItem10_Click(object sender, EventArgs e)
        {
            // Hides the whole window; the tray icon stays as the way to bring it back.
            this.Visible = false;
        }

        private void toolStripMenuItem11_Click(object sender, EventArgs e)
        {
          this.MIStartRetriveTask_Click(sender, e);
        }

        private void toolStripMenuItem12_Click(object sender, EventArgs e)
        {
            this.MIStopRetriveTask_Click(sender, e);
        }

        private void toolStripMenuItem13_Click(object sender, EventArgs e)
        {
            this.MITurnOn_Click(sender, e);
        }

        private void toolStripMenuItem14_Click(object sender, EventArgs e)
        {
            this.MITurnOff_Click(sender, e);
        }


        private void toolStripMenuItem16_Click(object sender, EventArgs e)
        {
            this.MIHandOrder_Click(sender, e);
        }

        private void MIHelp_Click(object sender, EventArgs e)
        {
            // Opens the help file, looked up by relative name, through the standard Help class.
            Help.ShowHelp(this.Parent, "TorlaVoWCMS.chm");
        }

        private void MIAbout_Click(object sender, EventArgs e)
        {
            FrmAboutBox.FormInstance.ShowDialog();
            
        }

        private void toolStripMenuItem17_Click(object sender, EventArgs e)
        {
            // The same connection dialog is used for both databases; ConnectType must be set
            // before showing it to choose which one it edits.
            FrmConnectDB.FormInstance.ConnectType="Manage";
            FrmConnectDB.FormInstance.ShowDialog();
        }

        private void toolStripMenuItem18_Click(object sender, EventArgs e)
        {
            FrmConnectDB.FormInstance.ConnectType="Monitor";
            FrmConnectDB.FormInstance.ShowDialog();

        }

        /// <summary>
        /// 临时命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MITempOrder_Click(object sender, EventArgs e)
        {
            // Switches to temporary command mode, marking it on MIUserInfoManage.
            CStaticClass.ReConnect();
            this.MMUserManage.Checked = false;
            this.MMDarketManage.Checked = false;
            this.MIUserInfoManage.Checked = true;
            CStaticClass.TempOrder = true;
            CStaticClass.AutoOrder = false;
            CStaticClass.HandOrder = false;
            this.Text = this.systemname + "--【正在执行临时管理命令！】";
            FrmControlMonitor.FormInstance.FlashPanit("tsStatus", "", false);
        }

        private void toolStripMenuItem19_Click(object sender, EventArgs e)
        {
            this.MITempOrder_Click(sender, e);
        }

        private void toolStripMenuItem20_Click(object sender, EventArgs e)
        {
            FrmDeviceInfoEdit.FormInstance.ShowDialog();
        }

        private void toolStripMenuItem22_Click(object sender, EventArgs e)
        {
            FrmModifyMonitor.FormInstance.ShowDialog();
        }

        private void toolStripMenuItem23_Click(object sender, EventArgs e)
        {
            FrmModifyManage.FormInstance.ShowDialog();
        }

        /// <summary>
        /// Empty handler; showing a balloon tip does nothing here.
        /// </summary>
        private void notifyIcon1_BalloonTipShown(object sender, EventArgs e)
        {
             try
            {

            }
            catch
            { }
        }
        #endregion

        /// <summary>
        /// 黑匣子文件设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIDarketFileSet_Click(object sender, EventArgs e)
        {
            FrmDarkCasket.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 设备状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIDeviceState_Click(object sender, EventArgs e)
        {
            FrmDeviceInfoEdit.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 路径信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIRouteInfo_Click(object sender, EventArgs e)
        {
            FrmRouteEdit.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 修改调度监控
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIAltMonitor_Click(object sender, EventArgs e)
        {
            FrmModifyMonitor.FormInstance.ShowDialog();
        }
        /// <summary>
        /// 修改调度管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIAltManange_Click(object sender, EventArgs e)
        {
            FrmModifyManage.FormInstance.ShowDialog();
        }
        /// <summary>
        /// 退出系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIExitSystem_Click(object sender, EventArgs e)
        {
            this.toolStripMenuItem6_Click(sender, e);
        }

        /// <summary>
        /// 用户密码修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIAltPassword_Click(object sender, EventArgs e)
        {
            FrmPassword.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 用户管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIUserInfoManage_Click(object sender, EventArgs e)
        {
            FrmUsers.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 数据清理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MIDataClear_Click(object sender, EventArgs e)
        {
            // Deletes every management task, then completes each queued device command with
            // TASKDELETE through CGetState, so queued commands go through the same completion path
            // rather than being deleted directly.
            CGetState state = new CGetState();
            if (MessageBox.Show("您确认要清空调度任务信息和设备指令队列信息吗？", "操作提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                dbo.ExecuteSql("delete from T_Manage_Task");
                DataView dvl = dbo.ExceSQL("select * from T_Monitor_Task").Tables[0].DefaultView;
                for (int i = 0; i < dvl.Count; i++)
                {
                    state.ActionComplete(Convert.ToInt32(dvl[i]["F_DeviceIndex"]), Convert.ToInt32(dvl[i]["F_MonitorIndex"]), CGeneralFunction.TASKDELETE);
                }
                // The clearing is logged only when the user confirmed; the menu holding this item
                // is hidden in the designer.
                CCarryConvert.WriteDarkCasket("Login", "UserID：" + CStaticClass.UserID + "的操作日志", "进行数据清理操作", "", "");
            }
        }

        /// <summary>
        /// 系统初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MISystemInit_Click(object sender, EventArgs e)
        {
            FrmSystemInit.FormInstance.ShowDialog();
        }

        /// <summary>
        /// 浏览黑匣子
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MISeeDarket_Click(object sender, EventArgs e)
        {
            FrmBrowseDarkCasket.FormInstance.ShowDialog();
        }



        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            FrmHandCommand.FormInstance.ShowDialog();
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            FrmHandAssociateCommand.FormInstance.ShowDialog();
        }

        private void MIWaitTime_Click(object sender, EventArgs e)
        {
            string time;
            DateTime dt = DateTime.Now;
            // Records older than one month from now are removed from the upload message and the
            // two backup task tables.
            dt = dt.AddMonths(-1);  //一个月以前的数据全部清除

            // The "u" pattern gives yyyy-MM-dd HH:mm:ssZ, and dropping the last character removes
            // the Z so the text compares as a plain date-time literal.
            time = dt.ToString("u");
            time = time.Substring(0, time.Length - 1);
            // The three deletes run one after another; a failure reports its message and leaves
            // any tables already cleared that way.
            try
            {
                dbo.ExceSQL("delete from t_bak_uploadmsg where time < '" + time + "'");
                dbo.ExceSQL("delete from T_BAK_Manage_Task where FBEGTIME < '" + time + "'");
                dbo.ExceSQL("delete  from T_BAK_Monitor_Task where F_StartTime < '" + time + "'");
                MessageBox.Show("清除完成!");
            }
            catch (Exception exc)
            {
                 MessageBox.Show("清除失败" + exc.Message);
            }

            
        }

        private void MIDoubleForkWaitTime_Click(object sender, EventArgs e)
        {
            FrmWaitTime.FormInstance.ShowDialog();
        }

        private void MIIOStation_Click(object sender, EventArgs e)
        {
        
        }


        private void MIAutoTaskHistory_Click(object sender, EventArgs e)
        {
            FrmTaskHistory.FormInstance.ShowDialog();
        }

     

        /// <summary>
        /// WinRAR counts as installed when its App Paths registry key exists and the key's default
        /// value is a non-empty path.
        /// </summary>
        public static bool ExistsWinRAR()
        {
            Microsoft.Win32.RegistryKey path =
             Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe");
            if (path == null)
            {
                return false;
            }
            object value = path.GetValue("");
            path.Close();
            return value != null && value.ToString() != "";
        }

        /// <summary>
        /// Runs WinRAR hidden with the add command, recursing into patch and archiving it into
        /// rarName, and blocks until it exits; success means exit code 0. The registry key is read
        /// again here, so calling this without ExistsWinRAR returning true fails when the key is
        /// missing.
        /// </summary>
        public  bool CompressRAR(string patch, string rarPatch,string rarName)
        {
            bool result = false;
            try
            {//新建一个进程，并调用winrar
                string rPath;
                Microsoft.Win32.RegistryKey path =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\WinRAR.exe");
                object o= path.GetValue("");
                rPath = o.ToString();
                path.Close();
                //压缩命令
                string arguments = string.Format("A -r -ep1 \"{0}\" \"{1}\"", rarName, patch); 
                System.Diagnostics.ProcessStartInfo Info = new System.Diagnostics.ProcessStartInfo();
                Info.FileName = rPath;
                Info.Arguments = arguments;
                Info.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                System.Diagnostics.Process Proc = new System.Diagnostics.Process();
                Proc.StartInfo = Info;
                Proc.Start();
                Proc.WaitForExit();
                if (Proc.HasExited)
                {
                    if (Proc.ExitCode == 0)
                    {
                        //通过ErrorCode是否等于0来判断是否成功（winrar的进程直到结束才能取到此值）
                        result = true;
                    }
                }
                Proc.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Archives the DarkCasket folder under the current directory into a .rar chosen by the
        /// user. The suggested name is a fourteen digit timestamp followed by DarkCasket, and F:\
        /// is preset only when it exists.
        /// </summary>
        private void BakDarketMenuItem_Click_1(object sender, EventArgs e)
        {
            try
            {
                if (ExistsWinRAR())
                {
                    string patchname = System.Environment.CurrentDirectory + "\\DarkCasket";
                    string rarname;
                    string sp = @"F:\";
                    saveFileDialog1.Title = "备份黑匣子...";
                    saveFileDialog1.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + "DarkCasket";
                    saveFileDialog1.Filter = "WinRAR文件(*.rar)|*.rar";
                    if (System.IO.Directory.Exists(sp))
                    {
                        saveFileDialog1.InitialDirectory = sp;
                    }
                    saveFileDialog1.RestoreDirectory = true;
                    saveFileDialog1.CheckPathExists = true;
                    saveFileDialog1.OverwritePrompt = true;
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        rarname = saveFileDialog1.FileName.ToString();
                        sp = rarname.Substring(0, rarname.LastIndexOf(@"\") + 1);
                        // Success needs both a zero exit code and the archive file being present
                        // afterwards.
                        if (CompressRAR(patchname, sp, rarname) && System.IO.File.Exists(rarname))
                        {
                        
                            MessageBox.Show("黑匣子文件备份并压缩成功!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show("黑匣子文件备份失败!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    }
                }
                else
                {
                    MessageBox.Show("未安装WinRAR,无法完成备份!请安装WinRAR之后再尝试备用或直接进行手工备份!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Backs up the monitor database to a user-chosen file path, with D:\ preset as the
        /// starting folder only when it exists.
        /// </summary>
        private void MonitorDataBackUpMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                 string bakname;
                    string sp = @"D:\";
                    saveFileDialog1.Title = "备份调度系统数据库...";
                    saveFileDialog1.FileName = DateTime.Now.ToString("yyyyMMddHHmmss") + "DBBak";
                    saveFileDialog1.Filter = "所有文件(*.*)|*.*";
                    if (System.IO.Directory.Exists(sp))
                    {
                        saveFileDialog1.InitialDirectory = sp;
                    }
                    saveFileDialog1.RestoreDirectory = true;
                    saveFileDialog1.CheckPathExists = true;
                    saveFileDialog1.OverwritePrompt = true;
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        bakname = saveFileDialog1.FileName.ToString();
                        // Single quotes in the path are doubled so it stays inside the SQL string
                        // literal.
                        string bsql = string.Format("Backup database DRAROVEL to disk = '{0}'", bakname.Replace("'", "''"));
                        dbo.ExceSQL(bsql);

                        // BACKUP writes to the database server's file system while File.Exists
                        // checks this machine, so success is reported only when both see the same
                        // path.
                        if (System.IO.File.Exists(bakname))
                        {
                        
                            MessageBox.Show("数据库备份成功!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            MessageBox.Show("数据库备份失败!", "警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    }
                
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        private void DeviceStatusSearchMenuItem_Click(object sender, EventArgs e)
        {
            FrmDeviceErrorLog.FormInstance.ShowDialog();
        }

        private void MIHandShow_Click(object sender, EventArgs e)
        {
            FrmHandCommand.FormInstance.ShowDialog();
        }

        /// <summary>
        /// Clearing the shared field after disposal makes the next FormInstance read build a fresh
        /// window, with its full startup, instead of returning a disposed one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            _formInstance = null;
        }

        /// <summary>
        /// Builds the menu bar, tray icon and its menu, save dialog and dock panel, sets their text
        /// and layout, and wires each click handler. It styles the dock panel with system colors
        /// and a 9 point font, and makes the window a maximized MDI container kept out of the
        /// taskbar. It must run before any code that touches these controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            DockPanelSkin dockPanelSkin1 = new DockPanelSkin();
            AutoHideStripSkin autoHideStripSkin1 = new AutoHideStripSkin();
            DockPanelGradient dockPanelGradient1 = new DockPanelGradient();
            TabGradient tabGradient1 = new TabGradient();
            DockPaneStripSkin dockPaneStripSkin1 = new DockPaneStripSkin();
            DockPaneStripGradient dockPaneStripGradient1 = new DockPaneStripGradient();
            TabGradient tabGradient2 = new TabGradient();
            DockPanelGradient dockPanelGradient2 = new DockPanelGradient();
            TabGradient tabGradient3 = new TabGradient();
            DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new DockPaneStripToolWindowGradient();
            TabGradient tabGradient4 = new TabGradient();
            TabGradient tabGradient5 = new TabGradient();
            DockPanelGradient dockPanelGradient3 = new DockPanelGradient();
            TabGradient tabGradient6 = new TabGradient();
            TabGradient tabGradient7 = new TabGradient();
            this.menuStrip1 = new MenuStrip();
            this.MMInit = new ToolStripMenuItem();
            this.MISystemInit = new ToolStripMenuItem();
            this.MIDataClear = new ToolStripMenuItem();
            this.MMRetriveTask = new ToolStripMenuItem();
            this.MIStartRetrieveTask = new ToolStripMenuItem();
            this.MIStopRetrieveTask = new ToolStripMenuItem();
            this.MMTaskManage = new ToolStripMenuItem();
            this.MIAltMonitor = new ToolStripMenuItem();
            this.MIAltManange = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.MIHandShow = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripMenuItem();
            this.MIManageShow = new ToolStripMenuItem();
            this.MMMonitorControl = new ToolStripMenuItem();
            this.MITurnOn = new ToolStripMenuItem();
            this.MITurnOff = new ToolStripMenuItem();
            this.MMSystemSet = new ToolStripMenuItem();
            this.MIDeviceState = new ToolStripMenuItem();
            this.MIRouteInfo = new ToolStripMenuItem();
            this.MIWaitTime = new ToolStripMenuItem();
            this.MIDoubleForkWaitTime = new ToolStripMenuItem();
            this.MIMonitorConnectInfo = new ToolStripMenuItem();
            this.MIManageConnectInfo = new ToolStripMenuItem();
            this.MIIOStation = new ToolStripMenuItem();
            this.DataBackUpMenuItem = new ToolStripMenuItem();
            this.MonitorDataBackUpMenuItem = new ToolStripMenuItem();
            this.BakDarketMenuItem = new ToolStripMenuItem();
            this.MMDarketManage = new ToolStripMenuItem();
            this.MIAutoTaskHistory = new ToolStripMenuItem();
            this.DeviceStatusSearchMenuItem = new ToolStripMenuItem();
            this.MISeeDarket = new ToolStripMenuItem();
            this.MIDarketFileSet = new ToolStripMenuItem();
            this.MMHelp = new ToolStripMenuItem();
            this.MIHelp = new ToolStripMenuItem();
            this.MIAbout = new ToolStripMenuItem();
            this.MMExitSystem = new ToolStripMenuItem();
            this.MMUserManage = new ToolStripMenuItem();
            this.MIUserInfoManage = new ToolStripMenuItem();
            this.MIAltPassword = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.toolStripMenuItem8 = new ToolStripMenuItem();
            this.toolStripMenuItem10 = new ToolStripMenuItem();
            this.toolStripSeparator12 = new ToolStripSeparator();
            this.toolStripMenuItem13 = new ToolStripMenuItem();
            this.toolStripMenuItem14 = new ToolStripMenuItem();
            this.toolStripSeparator9 = new ToolStripSeparator();
            this.toolStripMenuItem9 = new ToolStripMenuItem();
            this.notifyIcon1 = new NotifyIcon(this.components);
            this.dockPanel1 = new DockPanel();
            this.saveFileDialog1 = new SaveFileDialog();
            this.menuStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new Size(24, 24);
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.MMInit,
            this.MMRetriveTask,
            this.MMTaskManage,
            this.MMMonitorControl,
            this.MMSystemSet,
            this.MMDarketManage,
            this.MMHelp,
            this.MMExitSystem,
            this.MMUserManage});
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(1028, 25);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // MMInit
            // 
            this.MMInit.DropDownItems.AddRange(new ToolStripItem[] {
            this.MISystemInit,
            this.MIDataClear});
            this.MMInit.Name = "MMInit";
            this.MMInit.Size = new Size(56, 21);
            this.MMInit.Text = "初始化";
            this.MMInit.Visible = false;
            // 
            // MISystemInit
            // 
            this.MISystemInit.Name = "MISystemInit";
            this.MISystemInit.Size = new Size(136, 22);
            this.MISystemInit.Text = "系统初始化";
            this.MISystemInit.Click += new EventHandler(this.MISystemInit_Click);
            // 
            // MIDataClear
            // 
            this.MIDataClear.Name = "MIDataClear";
            this.MIDataClear.Size = new Size(136, 22);
            this.MIDataClear.Text = "数据清理";
            this.MIDataClear.Click += new EventHandler(this.MIDataClear_Click);
            // 
            // MMRetriveTask
            // 
            this.MMRetriveTask.DropDownItems.AddRange(new ToolStripItem[] {
            this.MIStartRetrieveTask,
            this.MIStopRetrieveTask});
            this.MMRetriveTask.Name = "MMRetriveTask";
            this.MMRetriveTask.Size = new Size(68, 21);
            this.MMRetriveTask.Text = "获取任务";
            // 
            // MIStartRetrieveTask
            // 
            this.MIStartRetrieveTask.Name = "MIStartRetrieveTask";
            this.MIStartRetrieveTask.Size = new Size(148, 22);
            this.MIStartRetrieveTask.Text = "开始获取任务";
            this.MIStartRetrieveTask.Click += new EventHandler(this.MIStartRetriveTask_Click);
            // 
            // MIStopRetrieveTask
            // 
            this.MIStopRetrieveTask.Name = "MIStopRetrieveTask";
            this.MIStopRetrieveTask.Size = new Size(148, 22);
            this.MIStopRetrieveTask.Text = "停止获取任务";
            this.MIStopRetrieveTask.Click += new EventHandler(this.MIStopRetriveTask_Click);
            // 
            // MMTaskManage
            // 
            this.MMTaskManage.DropDownItems.AddRange(new ToolStripItem[] {
            this.MIAltMonitor,
            this.MIAltManange,
            this.toolStripSeparator1,
            this.MIHandShow,
            this.MIManageShow});
            this.MMTaskManage.Name = "MMTaskManage";
            this.MMTaskManage.Size = new Size(68, 21);
            this.MMTaskManage.Text = "任务管理";
            // 
            // MIAltMonitor
            // 
            this.MIAltMonitor.Name = "MIAltMonitor";
            this.MIAltMonitor.Size = new Size(172, 22);
            this.MIAltMonitor.Text = "设备指令队列管理";
            this.MIAltMonitor.Click += new EventHandler(this.MIAltMonitor_Click);
            // 
            // MIAltManange
            // 
            this.MIAltManange.Name = "MIAltManange";
            this.MIAltManange.Size = new Size(172, 22);
            this.MIAltManange.Text = "调度任务管理";
            this.MIAltManange.Click += new EventHandler(this.MIAltManange_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(169, 6);
            // 
            // MIHandShow
            // 
            this.MIHandShow.DropDownItems.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.MIHandShow.Name = "MIHandShow";
            this.MIHandShow.Size = new Size(172, 22);
            this.MIHandShow.Text = "下达手工任务";
            this.MIHandShow.Click += new EventHandler(this.MIHandShow_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(148, 22);
            this.toolStripMenuItem1.Text = "单一设备指令";
            this.toolStripMenuItem1.Visible = false;
            this.toolStripMenuItem1.Click += new EventHandler(this.toolStripMenuItem1_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.ShowShortcutKeys = false;
            this.toolStripMenuItem2.Size = new Size(148, 22);
            this.toolStripMenuItem2.Text = "交接设备指令";
            this.toolStripMenuItem2.Visible = false;
            this.toolStripMenuItem2.Click += new EventHandler(this.toolStripMenuItem2_Click);
            // 
            // MIManageShow
            // 
            this.MIManageShow.Name = "MIManageShow";
            this.MIManageShow.Size = new Size(172, 22);
            this.MIManageShow.Text = "下达自动任务";
            this.MIManageShow.Click += new EventHandler(this.MIManageShow_Click);
            // 
            // MMMonitorControl
            // 
            this.MMMonitorControl.DropDownItems.AddRange(new ToolStripItem[] {
            this.MITurnOn,
            this.MITurnOff});
            this.MMMonitorControl.Name = "MMMonitorControl";
            this.MMMonitorControl.Size = new Size(68, 21);
            this.MMMonitorControl.Text = "调度控制";
            // 
            // MITurnOn
            // 
            this.MITurnOn.Name = "MITurnOn";
            this.MITurnOn.Size = new Size(148, 22);
            this.MITurnOn.Text = "打开命令开关";
            this.MITurnOn.Click += new EventHandler(this.MITurnOn_Click);
            // 
            // MITurnOff
            // 
            this.MITurnOff.Name = "MITurnOff";
            this.MITurnOff.Size = new Size(148, 22);
            this.MITurnOff.Text = "关闭命令开关";
            this.MITurnOff.Click += new EventHandler(this.MITurnOff_Click);
            // 
            // MMSystemSet
            // 
            this.MMSystemSet.DropDownItems.AddRange(new ToolStripItem[] {
            this.MIDeviceState,
            this.MIRouteInfo,
            this.MIWaitTime,
            this.MIDoubleForkWaitTime,
            this.MIMonitorConnectInfo,
            this.MIManageConnectInfo,
            this.MIIOStation,
            this.DataBackUpMenuItem});
            this.MMSystemSet.Name = "MMSystemSet";
            this.MMSystemSet.Size = new Size(68, 21);
            this.MMSystemSet.Text = "系统设置";
            // 
            // MIDeviceState
            // 
            this.MIDeviceState.Name = "MIDeviceState";
            this.MIDeviceState.Size = new Size(184, 22);
            this.MIDeviceState.Text = "设备状态";
            this.MIDeviceState.Click += new EventHandler(this.MIDeviceState_Click);
            // 
            // MIRouteInfo
            // 
            this.MIRouteInfo.Name = "MIRouteInfo";
            this.MIRouteInfo.Size = new Size(184, 22);
            this.MIRouteInfo.Text = "路径信息";
            this.MIRouteInfo.Click += new EventHandler(this.MIRouteInfo_Click);
            // 
            // MIWaitTime
            // 
            this.MIWaitTime.Name = "MIWaitTime";
            this.MIWaitTime.Size = new Size(184, 22);
            this.MIWaitTime.Text = "清除记录信息";
            this.MIWaitTime.Click += new EventHandler(this.MIWaitTime_Click);
            // 
            // MIDoubleForkWaitTime
            // 
            this.MIDoubleForkWaitTime.Name = "MIDoubleForkWaitTime";
            this.MIDoubleForkWaitTime.Size = new Size(184, 22);
            this.MIDoubleForkWaitTime.Text = "双叉任务等待时间";
            this.MIDoubleForkWaitTime.Click += new EventHandler(this.MIDoubleForkWaitTime_Click);
            // 
            // MIMonitorConnectInfo
            // 
            this.MIMonitorConnectInfo.Name = "MIMonitorConnectInfo";
            this.MIMonitorConnectInfo.Size = new Size(184, 22);
            this.MIMonitorConnectInfo.Text = "调度数据库连接";
            this.MIMonitorConnectInfo.Click += new EventHandler(this.toolStripMenuItem18_Click);
            // 
            // MIManageConnectInfo
            // 
            this.MIManageConnectInfo.Name = "MIManageConnectInfo";
            this.MIManageConnectInfo.Size = new Size(184, 22);
            this.MIManageConnectInfo.Text = "接口数据库连接";
            this.MIManageConnectInfo.Click += new EventHandler(this.toolStripMenuItem17_Click);
            // 
            // MIIOStation
            // 
            this.MIIOStation.BackColor = SystemColors.ActiveBorder;
            this.MIIOStation.Name = "MIIOStation";
            this.MIIOStation.Size = new Size(184, 22);
            this.MIIOStation.Text = "出入库站台属性定义";
            this.MIIOStation.Visible = false;
            this.MIIOStation.Click += new EventHandler(this.MIIOStation_Click);
            // 
            // DataBackUpMenuItem
            // 
            this.DataBackUpMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            this.MonitorDataBackUpMenuItem,
            this.BakDarketMenuItem});
            this.DataBackUpMenuItem.Name = "DataBackUpMenuItem";
            this.DataBackUpMenuItem.Size = new Size(184, 22);
            this.DataBackUpMenuItem.Text = "数据备份";
            // 
            // MonitorDataBackUpMenuItem
            // 
            this.MonitorDataBackUpMenuItem.Name = "MonitorDataBackUpMenuItem";
            this.MonitorDataBackUpMenuItem.Size = new Size(184, 22);
            this.MonitorDataBackUpMenuItem.Text = "备份调度系统数据库";
            this.MonitorDataBackUpMenuItem.Click += new EventHandler(this.MonitorDataBackUpMenuItem_Click);
            // 
            // BakDarketMenuItem
            // 
            this.BakDarketMenuItem.Name = "BakDarketMenuItem";
            this.BakDarketMenuItem.Size = new Size(184, 22);
            this.BakDarketMenuItem.Text = "备份黑匣子文件";
            this.BakDarketMenuItem.Click += new EventHandler(this.BakDarketMenuItem_Click_1);
            // 
            // MMDarketManage
            // 
            this.MMDarketManage.DropDownItems.AddRange(new ToolStripItem[] {
            this.MIAutoTaskHistory,
            this.DeviceStatusSearchMenuItem,
            this.MISeeDarket,
            this.MIDarketFileSet});
            this.MMDarketManage.Name = "MMDarketManage";
            this.MMDarketManage.Size = new Size(68, 21);
            this.MMDarketManage.Text = "数据查询";
            // 
            // MIAutoTaskHistory
            // 
            this.MIAutoTaskHistory.Name = "MIAutoTaskHistory";
            this.MIAutoTaskHistory.Size = new Size(172, 22);
            this.MIAutoTaskHistory.Text = "查询任务历史记录";
            this.MIAutoTaskHistory.Click += new EventHandler(this.MIAutoTaskHistory_Click);
            // 
            // DeviceStatusSearchMenuItem
            // 
            this.DeviceStatusSearchMenuItem.Name = "DeviceStatusSearchMenuItem";
            this.DeviceStatusSearchMenuItem.Size = new Size(172, 22);
            this.DeviceStatusSearchMenuItem.Text = "查询设备报警记录";
            this.DeviceStatusSearchMenuItem.Click += new EventHandler(this.DeviceStatusSearchMenuItem_Click);
            // 
            // MISeeDarket
            // 
            this.MISeeDarket.Name = "MISeeDarket";
            this.MISeeDarket.Size = new Size(172, 22);
            this.MISeeDarket.Text = "浏览黑匣子文件";
            this.MISeeDarket.Click += new EventHandler(this.MISeeDarket_Click);
            // 
            // MIDarketFileSet
            // 
            this.MIDarketFileSet.BackColor = SystemColors.ActiveBorder;
            this.MIDarketFileSet.Name = "MIDarketFileSet";
            this.MIDarketFileSet.Size = new Size(172, 22);
            this.MIDarketFileSet.Text = "文件设置";
            this.MIDarketFileSet.Visible = false;
            this.MIDarketFileSet.Click += new EventHandler(this.MIDarketFileSet_Click);
            // 
            // MMHelp
            // 
            this.MMHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.MIHelp,
            this.MIAbout});
            this.MMHelp.Name = "MMHelp";
            this.MMHelp.Size = new Size(44, 21);
            this.MMHelp.Text = "帮助";
            this.MMHelp.Visible = false;
            // 
            // MIHelp
            // 
            this.MIHelp.Name = "MIHelp";
            this.MIHelp.ShortcutKeys = Keys.F1;
            this.MIHelp.ShowShortcutKeys = false;
            this.MIHelp.Size = new Size(180, 22);
            this.MIHelp.Text = "帮助内容";
            this.MIHelp.Click += new EventHandler(this.MIHelp_Click);
            // 
            // MIAbout
            // 
            this.MIAbout.Name = "MIAbout";
            this.MIAbout.ShortcutKeys = Keys.F2;
            this.MIAbout.ShowShortcutKeys = false;
            this.MIAbout.Size = new Size(180, 22);
            this.MIAbout.Text = "关于";
            this.MIAbout.Click += new EventHandler(this.MIAbout_Click);
            // 
            // MMExitSystem
            // 
            this.MMExitSystem.Name = "MMExitSystem";
            this.MMExitSystem.Size = new Size(68, 21);
            this.MMExitSystem.Text = "退出系统";
            this.MMExitSystem.Click += new EventHandler(this.MIExitSystem_Click);
            // 
            // MMUserManage
            // 
            this.MMUserManage.DropDownItems.AddRange(new ToolStripItem[] {
            this.MIUserInfoManage,
            this.MIAltPassword});
            this.MMUserManage.Name = "MMUserManage";
            this.MMUserManage.Size = new Size(68, 21);
            this.MMUserManage.Text = "用户管理";
            // 
            // MIUserInfoManage
            // 
            this.MIUserInfoManage.Name = "MIUserInfoManage";
            this.MIUserInfoManage.Size = new Size(172, 22);
            this.MIUserInfoManage.Text = "用户及权限管理";
            this.MIUserInfoManage.Click += new EventHandler(this.MIUserInfoManage_Click);
            // 
            // MIAltPassword
            // 
            this.MIAltPassword.Name = "MIAltPassword";
            this.MIAltPassword.Size = new Size(172, 22);
            this.MIAltPassword.Text = "当前用户密码修改";
            this.MIAltPassword.Click += new EventHandler(this.MIAltPassword_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(149, 6);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem8,
            this.toolStripMenuItem10,
            this.toolStripSeparator12,
            this.toolStripMenuItem13,
            this.toolStripMenuItem14,
            this.toolStripSeparator9,
            this.toolStripMenuItem9});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(149, 126);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.DoubleClickEnabled = true;
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new Size(148, 22);
            this.toolStripMenuItem8.Text = "显示主界面";
            this.toolStripMenuItem8.Click += new EventHandler(this.toolStripMenuItem8_Click);
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new Size(148, 22);
            this.toolStripMenuItem10.Text = "最小化窗口";
            this.toolStripMenuItem10.Click += new EventHandler(this.toolStripMenuItem10_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new Size(145, 6);
            // 
            // toolStripMenuItem13
            // 
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            this.toolStripMenuItem13.Size = new Size(148, 22);
            this.toolStripMenuItem13.Text = "打开命令开关";
            this.toolStripMenuItem13.Click += new EventHandler(this.toolStripMenuItem13_Click);
            // 
            // toolStripMenuItem14
            // 
            this.toolStripMenuItem14.Name = "toolStripMenuItem14";
            this.toolStripMenuItem14.Size = new Size(148, 22);
            this.toolStripMenuItem14.Text = "关闭命令开关";
            this.toolStripMenuItem14.Click += new EventHandler(this.toolStripMenuItem14_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new Size(145, 6);
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new Size(148, 22);
            this.toolStripMenuItem9.Text = "退出系统";
            this.toolStripMenuItem9.Click += new EventHandler(this.toolStripMenuItem9_Click);
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipTitle = "警告";
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "自动化物流监控调度系统";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.BalloonTipShown += new EventHandler(this.notifyIcon1_BalloonTipShown);
            this.notifyIcon1.MouseDoubleClick += new MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // dockPanel1
            // 
            this.dockPanel1.ActiveAutoHideContent = null;
            this.dockPanel1.AllowEndUserDocking = false;
            this.dockPanel1.AllowEndUserNestedDocking = false;
            this.dockPanel1.Dock = DockStyle.Fill;
            this.dockPanel1.DockBackColor = SystemColors.Control;
            this.dockPanel1.DocumentStyle = DocumentStyle.DockingWindow;
            this.dockPanel1.Location = new Point(0, 25);
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.ShowDocumentIcon = true;
            this.dockPanel1.Size = new Size(1028, 721);
            dockPanelGradient1.EndColor = SystemColors.ControlLight;
            dockPanelGradient1.StartColor = SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = SystemColors.Control;
            tabGradient1.StartColor = SystemColors.Control;
            tabGradient1.TextColor = SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            autoHideStripSkin1.TextFont = new Font("宋体", 9F);
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = SystemColors.ControlLightLight;
            tabGradient2.StartColor = SystemColors.ControlLightLight;
            tabGradient2.TextColor = SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = SystemColors.Control;
            dockPanelGradient2.StartColor = SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = SystemColors.ControlLight;
            tabGradient3.StartColor = SystemColors.ControlLight;
            tabGradient3.TextColor = SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            dockPaneStripSkin1.TextFont = new Font("宋体", 9F);
            tabGradient4.EndColor = SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = SystemColors.Control;
            tabGradient5.StartColor = SystemColors.Control;
            tabGradient5.TextColor = SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = SystemColors.ControlLight;
            dockPanelGradient3.StartColor = SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = SystemColors.InactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = SystemColors.InactiveCaptionText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = Color.Transparent;
            tabGradient7.StartColor = Color.Transparent;
            tabGradient7.TextColor = SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this.dockPanel1.Theme = new DockPanelStandIn.StandInTheme(dockPanelSkin1);
            this.dockPanel1.TabIndex = 5;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1028, 746);
            this.Controls.Add(this.dockPanel1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Name = "FrmMain";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "自动化物流监控调度系统";
            this.WindowState = FormWindowState.Maximized;
            this.FormClosing += new FormClosingEventHandler(this.FrmMain_FormClosing);
            this.Load += new EventHandler(this.FrmMain_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
