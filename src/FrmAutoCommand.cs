/*
 * Creates an automatic conveyance task from operator choices and writes it to T_Manage_Task.
 * Choosing a task type maps it to a route kind and fills the start and end lists from
 * T_Base_Route. Choosing a start or end device turns on the cell picker (the embedded UCellPanel)
 * for kind 10 devices, which the messages call lanes, or fills the site list from T_Base_AGV_Gate
 * for kind 11 devices. button1_Click checks the inputs, the cell and the route, works out fork
 * use, stores a new task id in AutoManageIdx and inserts the task. button2_Click adds a detail row
 * for the task in AutoManageIdx, so it needs button1_Click to have run first; until then the id is
 * 0.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DBFactory;
using CommonClassLib;
using Model;
using WeifenLuo.WinFormsUI.Docking;

namespace ControlSystem
{
    public partial class FrmAutoCommand : Form
    {
        /// <summary>
        /// Device info reused inside button1_Click, first for the start device and then, if fork
        /// use is still unknown, for the end device.
        /// </summary>
        private MDevice devinfo;
        /// <summary>
        /// Shared database operator taken from CStaticClass; the constructor opens it before any
        /// query runs.
        /// </summary>
        private DBOperator dbo = CStaticClass.dbo;
        private CCommonFunction ccf = new CCommonFunction();
        /// <summary>
        /// Id of the last task inserted by button1_Click; button2_Click attaches its detail rows to
        /// this id. It stays 0 until a task has been inserted.
        /// </summary>
        private int AutoManageIdx = 0;

        private static FrmAutoCommand _formInstance;
        /// <summary>
        /// Creates a form lazily on first read. The constructor also assigns the instance, so the
        /// most recently constructed form is the one returned.
        /// </summary>
        public static FrmAutoCommand FormInstance
        {
            get
            {
                //判断实例是否已经创建 
                if (_formInstance == null)
                {
                    _formInstance = new FrmAutoCommand();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }

        /// <summary>
        /// The database must be open before the task-type query below runs, and InitializeComponent
        /// must run before the combo boxes are bound.
        /// </summary>
        public FrmAutoCommand()
        {
            dbo.Open();
            InitializeComponent();
            _formInstance = this;

            DataSet ds;

            // Loads every task type except the placeholder row whose FCODE is '-'. ValueMember and
            // DisplayMember are set before DataSource, so the bound list shows FNAME and yields
            // FCODE.
            ds = dbo.ExceSQL("select * from T_ITEMTASKTYPE where FCODE !='-'");
            if (ds.Tables[0].DefaultView.Count > 0)
            {
                cbtasktype.ValueMember = "FCODE";
                cbtasktype.DisplayMember = "FNAME";
                cbtasktype.DataSource = ds.Tables[0].DefaultView;
            }

            // Defaults to box type 1 and a quantity of 0, so both checks in button1_Click pass
            // unless the user changes them.
            comboBoxBoxType.Text = "1";
            textBoxNum.Text = "0";
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal; for example
        /// A'B becomes A''B. A null value is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The checks run in order and only the first one that fails shows its warning. The
            // site boxes are required only while enabled, which the position handlers set
            // according to device kind.
            if (cbtasktype.Text.Trim().Length == 0 || cbstartposition.Text.Trim().Length == 0 || cbendposition.Text.Trim().Length == 0)
            {
                MessageBox.Show("搬运任务类型、起点位置、终点位置都不允许保持空值！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (tbstartsite.Enabled && tbstartsite.Text.Trim().Length == 0)
            {
                MessageBox.Show("起点位置是巷道，所以必须指定货架位置！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (tbendsite.Enabled && tbendsite.Text.Trim().Length == 0)
            {
                MessageBox.Show("终点位置是巷道，所以必须指定货架位置！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (cbKind.Text.Trim().Length > 0 && txtparm.Text.Trim().Length == 0)
            {
                MessageBox.Show("特殊命令如果不是空值，必须指定特殊参数！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                int i = 0;
                // The quantity must parse as an int. It is written to BOX_QUANTITY, and negative
                // values pass this check.
                if (!int.TryParse(textBoxNum.Text.Trim(), out i))
                {
                    MessageBox.Show("请输入数字！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Because comboBoxBoxType is a drop-down list, its text is one of the five items,
                // and it is later converted with Convert.ToInt32.
                if (!(comboBoxBoxType.Text.Trim().Length > 0)) 
                {
                    MessageBox.Show("请选择箱型！！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                string sqlText;
                string fStartCell = "-";
                string fEndDevice;
                string fEndCell = "-";
                // These values come from the bound columns FCODE, F_StartDevice and F_EndDevice,
                // not from the displayed names.
                string fControlTaskType = cbtasktype.SelectedValue.ToString();
                string itemstartarea = cbstartposition.SelectedValue.ToString();
                fEndDevice = cbendposition.SelectedValue.ToString();

                DataSet ds;
                int laneway = 0;   //所有操作的货架位都是依存于巷道的，所以这个变量记录该变量
                int stack = 0;     //所有操作的巷道口都是依存于巷道的，所以这个变量记录该变量

                // The start device's kind decides two things: whether the start cell is checked
                // here, and whether column and layer are parsed from it further down.
                int FDeviceKindIndex = ccf.GetDeviceKindIdx(Convert.ToInt32(itemstartarea));
                if (tbstartsite.Enabled && FDeviceKindIndex == 10)
                {
                    fStartCell = tbstartsite.Text;
                    laneway = Convert.ToInt32(itemstartarea);

                    // The cell must exist in ST_CELL for this lane with FCELLSTATUS other than
                    // '-1'.
                    if (!dbo.Exists("SELECT FID FROM ST_CELL where FCELLSTATUS<> '-1' and FLaneWay=" + laneway.ToString() + " and FCELLCODE='" + EscapeSql(fStartCell) + "'"))
                    {
                        MessageBox.Show("起始位置和起始货位编码在数据库中没有记录！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // When both ends are lanes, laneway is overwritten here, so the end lane is the
                // one stored in FLANEWAY and used for the stack lookup.
                if (tbendsite.Enabled && ccf.GetDeviceKindIdx(Convert.ToInt32(fEndDevice)) == 10)
                {
                    fEndCell = tbendsite.Text;
                    laneway = Convert.ToInt32(fEndDevice);

                    if (!dbo.Exists("SELECT FID FROM ST_CELL where FCELLSTATUS<> '-1' and FLaneWay=" + laneway.ToString() + " and FCELLCODE='" + EscapeSql(fEndCell) + "'"))
                    {
                        MessageBox.Show("终点位置和终点货位编码在数据库中没有记录！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }

                // A task is only allowed when T_Base_Route has a row with exactly this start and
                // end device.
                try
                {
                    //看是否为有效路径
                    sqlText = "SELECT F_RouteID FROM T_Base_Route WHERE (F_StartDevice = " + itemstartarea + ") AND (F_EndDevice = " + fEndDevice + ")";
                    ds = dbo.ExceSQL(sqlText);
                    if (!(ds.Tables[0].DefaultView.Count > 0))
                    {
                        MessageBox.Show("起始位置和结束位置不在有效路径的范围内！", "误操作提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // "-" means fork use is not yet known. The start device decides first. Devices
                    // 3801 and 2801 read it from T_Base_AGV_Gate, and other devices map DoubleFork
                    // "1" to "0" and "2" to "1". If the start device has DoubleFork "2", BoxUsing
                    // becomes "1" and the end device is never consulted.
                    string BoxUsing = "-";
                    int iStartDevice = Convert.ToInt32(itemstartarea);
                    int iEndDevice = Convert.ToInt32(fEndDevice);
                    devinfo = CGetInfo.GetDeviceInfo(iStartDevice);
                    if (devinfo!= null)
                    {
                        if (iStartDevice == 3801 || iStartDevice == 2801)  //3801为1巷道轨道摆渡车，2801为3巷道提升机，
                        {
                            BoxUsing = dbo.GetSingle("SELECT F_UseAwayFork FROM T_Base_AGV_Gate WHERE ( F_AGVGateDeviceIndex= " + iStartDevice + ")").ToString();
                        }
                        else
                        {
                            if (devinfo.DoubleFork == "1") //单叉
                            {
                                BoxUsing = "0";
                            }
                            else if (devinfo.DoubleFork == "2") //双叉
                            {
                                BoxUsing = "1";
                            }
                        }

                    }
                    // Falls back to the end device, using the same rules, only when the start
                    // device left fork use undetermined.
                    if (BoxUsing == "-")
                    {
                        devinfo = CGetInfo.GetDeviceInfo(iEndDevice);
                        if (devinfo != null)
                        {
                            if (iEndDevice == 3801 || iEndDevice == 2801)  //3801为1巷道轨道摆渡车，2801为3巷道提升机，
                            {
                                BoxUsing = dbo.GetSingle("SELECT F_UseAwayFork FROM T_Base_AGV_Gate WHERE ( F_AGVGateDeviceIndex= " + iEndDevice + ")").ToString();
                            }
                            else
                            {
                                if (devinfo.DoubleFork == "1") //单叉
                                {
                                    BoxUsing = "0";
                                }
                                else if (devinfo.DoubleFork == "2") //双叉
                                {
                                    BoxUsing = "1";
                                }
                            }

                        }
                    }



                    // Looks up the stack serving the lane recorded above; laneway is still 0 when
                    // neither end is a lane.
                    stack = Convert.ToInt32(dbo.GetSingle("SELECT F_StackIndex FROM T_Base_LaneInfo WHERE (F_LaneDeviceIndex = " + laneway.ToString() + ")"));
                    // The "u" format ends in 'Z'. Cutting the last character leaves year-month-day
                    // hours:minutes:seconds in local time.
                    string fbegTime = System.DateTime.Now.ToString("u");
                    fbegTime = fbegTime.Substring(0, fbegTime.Length - 1);

                    // The new task id is kept in the field so that button2_Click can attach detail
                    // rows to this task.
                    AutoManageIdx = ccf.GetTempManageIdx();

                    // Column and layer are fixed two-character slices of the start cell code. For
                    // example, "01-02-03" gives column "02" from Substring(3,2) and layer "03"
                    // from Substring(6,2). The code therefore needs at least eight characters.
                    int startCol = 0;
                    int startLayer = 0;
                    if (FDeviceKindIndex == 10)
                    {
                        startCol = Convert.ToInt32(fStartCell.Substring(3, 2));
                        startLayer = Convert.ToInt32(fStartCell.Substring(6, 2));
                    }
                    //插入一条新纪录
                    sqlText = "insert into T_Manage_Task(FID,FPALLETBARCODE,FCONTROLTASKTYPE,F_ManageTaskKindIndex,FSTARTWAREHOUSE,FSTARTDEVICE,FSTARTCELL,FENDWAREHOUSE,FENDDEVICE,FENDCELL,FLANEWAY,FSTACK,FUseAwayFork,FBEGTIME,UNPACK_QUANTITY,BOX_QUANTITY,FStartCol,FStartLayer) values(" + AutoManageIdx.ToString() + ",'" + EscapeSql(tbFPALLETBARCODE.Text) + "','" + fControlTaskType + "',2,'" + ccf.GetWarehouseIndex() + "','" + itemstartarea + "','" + EscapeSql(fStartCell) + "','" + ccf.GetWarehouseIndex() + "','" + fEndDevice + "','" + EscapeSql(fEndCell) + "'," + laneway.ToString() + "," + stack.ToString() + ",'" + BoxUsing + "','" + fbegTime + "'," + Convert.ToInt32(comboBoxBoxType.Text.Trim()).ToString() + "," + i.ToString() + "," + startCol.ToString() + "," + startLayer.ToString() + ")";
                    // Inserts the task with F_ManageTaskKindIndex 2 and the same warehouse index
                    // for both ends. The box type goes into UNPACK_QUANTITY and the quantity into
                    // BOX_QUANTITY.
                    ds = dbo.ExceSQL(sqlText);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Any command text other than the two listed maps to "003", the same as 条码比对. The row is
        /// linked to the task in AutoManageIdx, so it belongs to the most recent task from
        /// button1_Click.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                string FKIND = "";
                string FPARM;
                switch (cbKind.Text.Trim())
                {
                    case "条码比对":
                        FKIND = "003";
                        break;
                    case "称重回传":
                        FKIND = "004";
                        break;
                    default:
                        FKIND = "003";
                        break;
                }
                FPARM = txtparm.Text.Trim();

                DataSet ds;
                // Takes the next detail FID within this task kind and task id.
                int FID = GetIOControlDetailFid(2, AutoManageIdx);
                string sqlText = "insert into IO_CONTROLDETAIL(FID,FCONTROLID,F_ManageTaskKindIndex,FKIND,FINDEX,FVALUE) values(" + FID.ToString() + "," + AutoManageIdx.ToString() + ",2,'" + FKIND + "',0,'" + EscapeSql(FPARM) + "')";
                ds = dbo.ExceSQL(sqlText);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// One panel is shared by the start and end pickers. It is created by whichever of Load or
        /// the two position handlers runs first, and ControlCellCode is pointed at the site box of
        /// the last position chosen.
        /// </summary>
        private UCellPanel cellPanel = null;

        /// <summary>
        /// Builds the panel here only if a position handler has not already created it during
        /// construction-time binding.
        /// </summary>
        private void FrmAutoCommand_Load(object sender, EventArgs e)
        {
            if (cellPanel == null)
            {
                cellPanel = new UCellPanel(this, tbstartsite, null, tbFPALLETBARCODE, string.Empty);
                cellPanel.TaskType = "100";
                cellPanel.GoodsName = "";
                cellPanel.Dock = DockStyle.Fill;
                cellPanel.AllowWareHouseChanged = false;
                plCell.Controls.Add(cellPanel);
            }
            cellPanel.Visible = true;
        }

        /// <summary>
        /// Clears the barcode on each task-type change. Rebinding the start and end lists selects
        /// their first rows, which runs the position handlers and resets the site boxes.
        /// </summary>
        private void cbtasktype_SelectedIndexChanged(object sender, EventArgs e)
        {
            //2019-10-13 起点和终点的选择设置为需要输入条码的选项
            tbFPALLETBARCODE.Enabled = true;
            tbFPALLETBARCODE.Text = "";

            CCommonFunction ccf = new CCommonFunction();

            // The task type's IO type is used as the route kind, so only start and end devices of
            // routes of that kind are listed.
            int iotype = Convert.ToInt32(ccf.GetIOType(cbtasktype.SelectedValue.ToString()));

            DataView strSouse = default(DataView);
            strSouse = dbo.ExceSQL("SELECT DISTINCT F_StartDevice,F_DeviceName FROM T_Base_Route,T_Base_Device where F_StartDevice = F_DeviceIndex and T_Base_Route.F_RouteKind = " + iotype.ToString()).Tables[0].DefaultView;
            cbstartposition.ValueMember = "F_StartDevice";
            cbstartposition.DisplayMember = "F_DeviceName";
            cbstartposition.DataSource = strSouse;

            DataView strSouse1 = default(DataView);
            strSouse1 = dbo.ExceSQL("SELECT DISTINCT F_EndDevice,F_DeviceName FROM T_Base_Route,T_Base_Device where F_EndDevice = F_DeviceIndex and T_Base_Route.F_RouteKind = " + iotype.ToString()).Tables[0].DefaultView;
            cbendposition.ValueMember = "F_EndDevice";
            cbendposition.DisplayMember = "F_DeviceName";
            cbendposition.DataSource = strSouse1;
        }

        /// <summary>
        /// Also wired to Click, so re-clicking the list refreshes the site box. A kind 10 device
        /// enables the cell panel and points it at this lane. Any other device disables the panel
        /// and the site box.
        /// </summary>
        private void cbstartposition_SelectedIndexChanged(object sender, EventArgs e)
        {
            tbstartsite.DataSource = null;
            tbstartsite.Text = "";
            DataSet ds1 = dbo.ExceSQL("select F_DeviceIndex,F_DeviceKindIndex from T_Base_Device where F_DeviceKindIndex=" + 10 + " and  F_DeviceIndex=" + Convert.ToInt32(cbstartposition.SelectedValue).ToString());
            if (ds1.Tables[0].DefaultView.Count > 0)
            {
                tbstartsite.Enabled = true;
                plCell.Enabled = true;

                if (cellPanel == null)
                {
                    cellPanel = new UCellPanel(this, tbstartsite, null, tbFPALLETBARCODE, string.Empty);
                    cellPanel.TaskType = "100";
                    cellPanel.GoodsName = "";
                    cellPanel.Dock = DockStyle.Fill;
                    cellPanel.AllowWareHouseChanged = false;
                    plCell.Controls.Add(cellPanel);
                }
                cellPanel.ControlCellCode = tbstartsite;
                cellPanel.Laneway = cbstartposition.SelectedValue.ToString();
                cellPanel.Visible = plCell.Visible;
            }
            else
            {
                plCell.Enabled = false;
                tbstartsite.Enabled = false;
            }

            // A kind 11 device re-enables the site box and lists the gate devices whose
            // F_ChannelsIndex is the selected device. Because this check runs after the kind 10
            // branch, it overrides that branch's disabling.
            DataView strSouse = dbo.ExceSQL("select F_DeviceIndex,F_DeviceKindIndex from T_Base_Device where F_DeviceKindIndex=" + 11 + " and  F_DeviceIndex=" + Convert.ToInt32(cbstartposition.SelectedValue).ToString()).Tables[0].DefaultView;
            if (strSouse.Count > 0)
            {
                tbstartsite.Enabled = true;
                strSouse = dbo.ExceSQL("SELECT T_Base_Device.F_DeviceName, T_Base_Device.F_DeviceIndex FROM T_Base_AGV_Gate,T_Base_Device WHERE T_Base_AGV_Gate.F_AGVGateDeviceIndex = T_Base_Device.F_DeviceIndex and F_ChannelsIndex=" + cbstartposition.SelectedValue?.ToString()).Tables[0].DefaultView;
                tbstartsite.DisplayMember = "F_DeviceName";
                tbstartsite.ValueMember = "F_DeviceIndex";
                tbstartsite.DataSource = strSouse;
            }
        }

        /// <summary>
        /// Mirrors the start handler for the end position, retargeting the shared cell panel to
        /// tbendsite and the selected end lane.
        /// </summary>
        private void cbendposition_SelectedIndexChanged(object sender, EventArgs e)
        {
            tbendsite.DataSource = null;
            tbendsite.Text = "";
            DataSet ds1 = dbo.ExceSQL("select F_DeviceIndex,F_DeviceKindIndex from T_Base_Device where F_DeviceKindIndex=" + 10 + " and  F_DeviceIndex= " + Convert.ToInt32(cbendposition.SelectedValue).ToString());
            if (ds1.Tables[0].DefaultView.Count > 0)
            {
                tbendsite.Enabled = true;
                plCell.Enabled = true;

                if (cellPanel == null)
                {
                    cellPanel = new UCellPanel(this, tbendsite, null, tbFPALLETBARCODE, string.Empty);
                    cellPanel.TaskType = "100";
                    cellPanel.GoodsName = "";
                    cellPanel.Dock = DockStyle.Fill;
                    cellPanel.AllowWareHouseChanged = false;
                    plCell.Controls.Add(cellPanel);
                }
                cellPanel.ControlCellCode = tbendsite;
                cellPanel.Laneway = cbendposition.SelectedValue.ToString();
                cellPanel.Visible = plCell.Visible;
            }
            else
            {
                plCell.Enabled = false;
                tbendsite.Enabled = false;
            }

            DataView strSouse = dbo.ExceSQL("select F_DeviceIndex,F_DeviceKindIndex from T_Base_Device where F_DeviceKindIndex=" + 11 + " and  F_DeviceIndex=" + Convert.ToInt32(cbendposition.SelectedValue).ToString()).Tables[0].DefaultView;
            if ((strSouse.Count > 0))
            {
                tbendsite.Enabled = true;
                strSouse = dbo.ExceSQL("SELECT T_Base_Device.F_DeviceName, T_Base_Device.F_DeviceIndex FROM T_Base_AGV_Gate,T_Base_Device WHERE T_Base_AGV_Gate.F_AGVGateDeviceIndex = T_Base_Device.F_DeviceIndex and F_ChannelsIndex=" + cbendposition.SelectedValue?.ToString()).Tables[0].DefaultView;
                tbendsite.DisplayMember = "F_DeviceName";
                tbendsite.ValueMember = "F_DeviceIndex";
                tbendsite.DataSource = strSouse;
            }
        }

        /// <summary>
        /// Returns one more than the highest FID recorded for this task kind and control id, or 1
        /// when there is none. For example, existing FIDs 1 and 2 give 3.
        /// </summary>
        private int GetIOControlDetailFid(int ManageTaskKindIndex, int FCONTROLID)
        {
            string sqlText = "SELECT MAX(FID) AS MaxFID FROM IO_CONTROLDETAIL GROUP BY F_ManageTaskKindIndex, FCONTROLID HAVING (F_ManageTaskKindIndex = " + ManageTaskKindIndex + ") AND (FCONTROLID = " + FCONTROLID.ToString() + ")";
            DataSet ds = dbo.ExceSQL(sqlText);
            if ((ds.Tables[0].DefaultView.Count > 0))
            {
                return Convert.ToInt32(ds.Tables[0].DefaultView[0]["MaxFID"])+ 1;
            }
            else
            {
                return 1;
            }
        }
    }
}
