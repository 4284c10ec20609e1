/*
 * Shows device rows from T_Base_Device joined with T_Base_Device_Kind and lets the user edit one
 * device's state. Every grid query appends a WHERE clause to Commsql and binds the first result
 * table to dataGridView1. A right click selects a row, and the "修改" menu item copies that row into
 * the edit controls. btSave_Click checks and converts those controls, runs an UPDATE, reloads the
 * grid with just that device, and copies the new state into the device model through CGetInfo. All
 * SQL goes through the shared CStaticClass.dbo connection, which the constructor opens, and
 * FormInstance keeps the single live form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DBFactory;
using Model;
using Microsoft.VisualBasic;



namespace ControlSystem
{
    public class FrmDeviceInfoEdit : Form
    {
        /// <summary>
        /// Has no WHERE clause, so every caller appends one that includes the join condition
        /// between the two tables; without it the query returns every device paired with every
        /// kind. tsmEdit_Click reads grid cells by position, so the select order matters: 0 index,
        /// 1 name, 2 kind index, 3 kind name, 4 locked state, 5 error code, 6 reserve lock, 7
        /// have-goods.
        /// </summary>
        private string Commsql = "SELECT  T_Base_Device.F_DeviceIndex AS 设备索引,  T_Base_Device.F_DeviceName AS 设备名称,  T_Base_Device.F_DeviceKindIndex AS 设备类型索引,  T_Base_Device_Kind.F_DeviceKindName AS 设备类型名称,  F_LockedState AS 执行状态,F_errorcode as 设备状态,  F_ManTaskReserve as 调度预约锁,F_HaveGoods as 是否逻辑有物 FROM  T_Base_Device,T_Base_Device_Kind";
        /// <summary>
        /// Backing field for FormInstance; the constructor sets it and Dispose clears it.
        /// </summary>
        static FrmDeviceInfoEdit _formInstance = null;
        bool _laneIndex = false;
        bool _laneGateDeviceIndex = false;
        bool _isSelected = false;
        /// <summary>
        /// Device model loaded and written back at the end of a successful save.
        /// </summary>
        Model.MDevice mdev;
        private System.ComponentModel.IContainer components = null;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem tsmEdit;
        private Button btBack;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Button btSave;
        private TextBox tbDeviceName;
        private Label label3;
        private Label label2;
        private TextBox tbDeviceIndex;
        private Label label1;
        private DataGridView dataGridView1;
        public TextBox tbDeviceKindIndex;
        private Label label15;
        private ComboBox cbLockedState;
        private Label label4;
        private Label label5;
        private ComboBox cbErrorCode;
        private Label label6;
        private ComboBox cbHaveGoods;
        private Label label7;
        private ComboBox cbManTaskReserve;
        private Label label8;
        private GroupBox groupBox1;
        private Label label9;
        private Button button1;
        private Button button2;
        private Button btQuery;
        private ComboBox tbContent;
        private ComboBox cbField;
        private Button button4;
        private Button button3;

        public bool LaneIndex
        {
            get
            {
                return _laneIndex;
            }
            set
            {
                _laneIndex = value;
            }
        }
        public bool LaneGateDeviceIndex
        {
            get
            {
                return _laneGateDeviceIndex;
            }

            set
            {
                _laneGateDeviceIndex = value;
            }
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            set
            {
                _isSelected = value;
            }
        }
        // 定义一个静态变量来保存类的实例
        public static FrmDeviceInfoEdit FormInstance
        {
            get
            {
                // Creates the form on first access; because the constructor also stores itself
                // here, a form created directly with new takes over as the held instance.
                if (_formInstance == null)
                {
                    _formInstance = new FrmDeviceInfoEdit();
                }
                return _formInstance;
            }

            set
            {
                _formInstance = value;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so dbo is set by the time Open is
        /// called.
        /// </summary>
        DBFactory.DBOperator dbo = CStaticClass.dbo;

        public FrmDeviceInfoEdit()
        {
            InitializeComponent();
            _formInstance = this;
            // Opens the shared connection again each time a form is constructed.
            dbo.Open();
        }

        private void btQuery_Click(object sender, EventArgs e)
        {
            // Blank search text runs no query and leaves the grid as it was.
            if (tbContent.Text.Trim() == "")
                    return;
            int did = 0;
            // Parsed once up front; only the numeric fields use the result.
            bool isInteger = int.TryParse(tbContent.Text.Trim(), out did);
            bool IsNumeric = false;
            try
            {
                string f = "";
                // Maps the visible field label to a column name. The kind index is qualified with
                // its table because both joined tables have F_DeviceKindIndex. Any other label
                // returns without querying.
                switch (cbField.Text)
                {
                    case "设备索引":
                        f = "F_DeviceIndex";
                        IsNumeric = true;
                        break;
                    case "设备名称":
                        f = "F_DeviceName";

                        break;
                    case "设备类型索引":
                        f = "T_Base_Device.F_DeviceKindIndex";
                        IsNumeric = true;
                        break;
                    case "设备类型名称":
                        f = "F_DeviceKindName";
                        break;
                    default:
                        return;
                }
                // For a numeric field with non-integer text, for example field 设备索引 and text
                // "abc", the box is cleared, so the query below compares the column with an empty
                // string.
                if (IsNumeric && !isInteger)
                {
                    tbContent.Text = string.Empty; ;
                }
                // Single quotes in the value are doubled, so A'B becomes 'A''B'. The value is
                // always sent as a quoted string literal, even for numeric columns.
                string strquery = this.Commsql + " WHERE  T_Base_Device.F_DeviceKindIndex =  T_Base_Device_Kind.F_DeviceKindIndex  and  " + f + "= '" + tbContent.Text.Replace("'", "''") + "' ";
                DataSet ds = dbo.ExceSQL(strquery);
                // Only the first result table is bound; the grid shows it through its default
                // view.
                dataGridView1.DataSource = ds.Tables[0].DefaultView;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        private void btNullQuery_Click(object sender, EventArgs e)
        {
            // Clearing the content makes the next btQuery_Click return at its blank-text check.
            cbField.Text = "";
            tbContent.Text = "";
        }
        private void btBack_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void tsmEdit_Click(object sender, EventArgs e)
        {
            // An empty grid has no current row, so nothing is loaded.
            if (dataGridView1.RowCount <= 0) { }
            else
            {
                this.tabControl1.SelectTab("tabPage1");
                // The cell positions follow Commsql's select order. The kind name in cell 3 is not
                // copied.
                tbDeviceIndex.Text = dataGridView1.CurrentRow.Cells[0].Value.ToString();
                tbDeviceName.Text = dataGridView1.CurrentRow.Cells[1].Value.ToString();
                tbDeviceKindIndex.Text = dataGridView1.CurrentRow.Cells[2].Value.ToString();
                // The values 0 and -1 are shown as the drop-down labels, because btSave_Click
                // matches those exact strings. Any other value is shown as raw text, such as a
                // locking command index.
                if (dataGridView1.CurrentRow.Cells[4].Value.ToString() == "0")
                {
                    cbLockedState.Text = "0:空闲";
                }
                else if (dataGridView1.CurrentRow.Cells[4].Value.ToString() == "-1")
                {
                    cbLockedState.Text = "-1:停用";
                }
                else
                {
                    cbLockedState.Text = dataGridView1.CurrentRow.Cells[4].Value.ToString();
                }
                // Only 0 becomes the "0:正常" label; any other code is shown as a number.
                if (dataGridView1.CurrentRow.Cells[5].Value.ToString() == "0")
                {
                    cbErrorCode.Text = "0:正常";
                }
                else
                {
                    cbErrorCode.Text = dataGridView1.CurrentRow.Cells[5].Value.ToString();
                }
                if (dataGridView1.CurrentRow.Cells[6].Value.ToString() == "0")
                {
                    cbManTaskReserve.Text = "0:空闲";
                }
                else
                {
                    cbManTaskReserve.Text = dataGridView1.CurrentRow.Cells[6].Value.ToString();
                }
                // Only the text "1" shows 有; any other value, including an empty cell, shows 无.
                if (dataGridView1.CurrentRow.Cells[7].Value.ToString() == "1")
                {
                    cbHaveGoods.Text ="有";
                }
                else
                {
                    cbHaveGoods.Text = "无";
                }
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // Adds only the join condition, so every device is listed.
            string Sql = this.Commsql + " WHERE  T_Base_Device.F_DeviceKindIndex =  T_Base_Device_Kind.F_DeviceKindIndex ";
            DataSet ds = dbo.ExceSQL(Sql);
            dataGridView1.DataSource = ds.Tables[0].DefaultView;
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            // Nothing is saved unless the user confirms with OK.
            if (System.Windows.Forms.MessageBox.Show("您确认要修改设备状态吗？",
                   "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            int CurrState = 0;
            int ErrorCode = 0;
            int HaveGoods = 0;
            int ManTaskReserve = 0;
            string Name = tbDeviceName.Text.Trim();
            // The checks run in order and only the first failure is reported, with focus moved to
            // that control. A trimmed name longer than 30 characters is also rejected.
            if (tbDeviceIndex.Text.Trim().Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("设备索引不允许输入空值！",
                    "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbDeviceIndex.Focus();
            }
            else if (cbLockedState.Text.Trim().Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("执行状态不允许输入空值！",
                  "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbLockedState.Focus();
            }
            else if (cbErrorCode.Text.Trim().Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("设备状态不允许输入空值！",
                  "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbErrorCode.Focus();
            }
            else if (cbHaveGoods.Text.Trim().Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("设备逻辑有物不允许输入空值！",
                  "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbHaveGoods.Focus();
            }
            else if (cbManTaskReserve.Text.Trim().Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("调度预约锁不允许输入空值！",
                  "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                cbManTaskReserve.Focus();
            }
            else if (tbDeviceName.Text.Trim().Length == 0)
            {
                System.Windows.Forms.MessageBox.Show("设备名称不允许输入空值！",
                 "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbDeviceName.Focus();
            }
            else if (tbDeviceName.Text.Trim().Length > 30)
            {
                System.Windows.Forms.MessageBox.Show("设备名称长度过长！",
                  "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbDeviceName.Focus();
            }

            else
            {
                //执行状态转换
                if (cbLockedState.Text == "0:空闲")
                {
                    // "0:空闲" maps to state 0 and "-1:停用" maps to state -1. Any other numeric text
                    // is taken as a command index. The ErrorCode set here is always replaced by
                    // the cbErrorCode block below, which either assigns a value or returns.
                    CurrState = 0;
                    ErrorCode = 0;
                }
                else if (cbLockedState.Text == "-1:停用")
                {
                    CurrState = -1;
                    ErrorCode = 98;
                }
                else
                {
                    // Information.IsNumeric from the Visual Basic library decides whether the
                    // typed text is passed to Convert.ToInt32. Non-numeric text shows a warning
                    // and returns before any SQL runs.
                    if (Information.IsNumeric(cbLockedState.Text))
                    {
                        CurrState = Convert.ToInt32(cbLockedState.Text);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("执行状态只允许输入“0:空闲”，“-1:停用”或者整型设备指令索引！",
                              "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        cbLockedState.Focus();
                        return;
                    }
                    ErrorCode = 0;
                }

                //故障码
                if (cbErrorCode.Text == "0:正常")
                {
                    ErrorCode = 0;
                }
                else
                {
                    // Besides the "0:正常" label, only numeric text is accepted as a fault code.
                    if (Information.IsNumeric(cbErrorCode.Text))
                    {
                        ErrorCode = Convert.ToInt32(cbErrorCode.Text);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("设备状态只允许输入“0:正常”或者整型故障编码！",
                              "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        cbErrorCode.Focus();
                        return;
                    }
                }

                //调度预约
                if (cbManTaskReserve.Text == "0:空闲")
                {
                    ManTaskReserve = 0;
                }
                else
                {
                    // "0:空闲" means no reservation; a number is the index of the reserving
                    // scheduling task.
                    if (Information.IsNumeric(cbManTaskReserve.Text))
                    {
                        ManTaskReserve = Convert.ToInt32(cbManTaskReserve.Text);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("设备状态只允许输入“0:正常”或者整型故障编码！",
                              "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        cbManTaskReserve.Focus();
                        return;
                    }
                }
                //逻辑有物
                if(cbHaveGoods.Text =="有")
                {
                   // cbHaveGoods is a DropDownList holding only 有 and 无, and empty text was
                   // already rejected, so the else branch is reached only if the text is set some
                   // other way.
                   HaveGoods =1;
                }
                else if (cbHaveGoods.Text =="无")
                {
                    HaveGoods = 0;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("只能选择逻辑有物或者无物！",
                              "误操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    cbHaveGoods.Focus();
                    return;
                }
                try
                {
                    // Writes every edited field in one statement, with quotes in the name doubled.
                    // The device index comes from a disabled text box that only tsmEdit_Click
                    // fills from the grid.
                    string update = "UPDATE T_Base_Device SET F_LockedState =" + CurrState.ToString() + ",f_errorcode=" + ErrorCode.ToString() + ",F_ManTaskReserve =" + ManTaskReserve.ToString() + 
                        ",F_HaveGoods=" + HaveGoods.ToString() + " ,F_DeviceName ='" + Name.Replace("'", "''") + "'   where F_DeviceIndex= " + Convert.ToInt32(tbDeviceIndex.Text.Trim()).ToString();
                    dbo.ExceSQL(update);
                    System.Windows.Forms.MessageBox.Show("设备信息修改成功！",
                    "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // Reloads only the edited device, so the grid then shows just the saved row.
                    update = this.Commsql + " WHERE  T_Base_Device.F_DeviceKindIndex =  T_Base_Device_Kind.F_DeviceKindIndex  and F_DeviceIndex= " + Convert.ToInt32(tbDeviceIndex.Text.Trim()).ToString();
                    DataSet ds = dbo.ExceSQL(update);
                    dataGridView1.DataSource = ds.Tables[0].DefaultView;
             
                    // Keeps the in-memory device model in step with the table. A locked state of
                    // -1 becomes RunState 4; other states are copied unchanged. For example, 0
                    // gives 0, -1 gives 4, and 1234 gives 1234.
                    mdev = CGetInfo.GetDeviceInfo(Convert.ToInt32(tbDeviceIndex.Text.Trim()));
                    if (CurrState == -1)
                    {
                        mdev.RunState = 4;
                    }
                    else
                    {
                        mdev.RunState = CurrState;
                    }
                    CGetInfo.SetDeviceInfo(mdev);
                }
                catch (Exception ex1)
                {
                    throw ex1;
                }
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Lists devices whose locked state is -1, the value saved for "-1:停用".
            string Sql = this.Commsql + " WHERE F_LockedState=-1 AND  T_Base_Device.F_DeviceKindIndex =  T_Base_Device_Kind.F_DeviceKindIndex ";
            DataSet ds = dbo.ExceSQL(Sql);
            dataGridView1.DataSource = ds.Tables[0].DefaultView;
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Lists devices with a positive error code.
            string Sql = this.Commsql + " WHERE F_errorcode>0 AND  T_Base_Device.F_DeviceKindIndex =  T_Base_Device_Kind.F_DeviceKindIndex ";
            DataSet ds = dbo.ExceSQL(Sql);
            dataGridView1.DataSource = ds.Tables[0].DefaultView;
        }

        private void button4_Click(object sender, EventArgs e)
        {
            // Lists devices that a scheduling task has reserved.
            string Sql = this.Commsql + " WHERE F_ManTaskReserve>0 AND  T_Base_Device.F_DeviceKindIndex =  T_Base_Device_Kind.F_DeviceKindIndex ";
            DataSet ds = dbo.ExceSQL(Sql);
            dataGridView1.DataSource = ds.Tables[0].DefaultView;
        }

        private void cbLockedState_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Presets the error code to match the choice: 0 gives "0:正常" and -1 gives "98", the
            // same pairs btSave_Click uses. Other selections leave the error code as it is.
            if (cbLockedState.Text == "0:空闲")
            {
                cbErrorCode.Text = "0:正常";
            }
            else if (cbLockedState.Text == "-1:停用")
            {
                cbErrorCode.Text = "98";
            }
        }

        private void cbField_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Fills the content box with the distinct values of the chosen column, read only
                // from T_Base_Device.
                string f = "";
                switch (cbField.Text)
                {
                    case "设备索引":
                        f = "F_DeviceIndex";

                        break;
                    case "设备名称":
                        f = "F_DeviceName";

                        break;
                    case "设备类型索引":
                        f = "F_DeviceKindIndex";
                        break;
                    case "设备类型名称":
                        f = "F_DeviceKindName";
                        break;
                    default:
                        return;
                }
                string strquery = "select distinct " + f + " from T_Base_Device ";
                DataView dv = dbo.ExceSQL(strquery).Tables[0].DefaultView;
                if (dv.Count > 0)
                {
                    // DataSource is cleared before DisplayMember and ValueMember change, so the
                    // combo rebinds cleanly to the new column. If the column has no rows, the
                    // previous list is kept.
                    tbContent.DataSource = null;
                    tbContent.DisplayMember = f;
                    tbContent.ValueMember = f;
                    tbContent.DataSource = dv;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        //实现右键选择

        private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
            //判断鼠标所在单元格不为空
            if (e.RowIndex >= 0)
            {
                // Row index -1 is the header, so only data rows react. A right click selects the
                // row and sets CurrentCell, which makes it the CurrentRow that tsmEdit_Click
                // reads.
                if (e.Button == MouseButtons.Right)
                {

                    //选中鼠标所在单元格的值使其
                    this.dataGridView1.ClearSelection();
                    this.dataGridView1.Rows[e.RowIndex].Selected = true;
                    this.dataGridView1.CurrentCell = this.dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex];


                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                // Clearing the held instance makes the next FormInstance access build a new form
                // instead of returning a disposed one. This happens only when components exist.
                _formInstance = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every event handler used above. The grid is read-only and
        /// uses the "修改" context menu. The index and kind-index boxes are disabled, so their values
        /// come only from the grid.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.tsmEdit = new ToolStripMenuItem();
            this.btBack = new Button();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.groupBox1 = new GroupBox();
            this.button4 = new Button();
            this.button3 = new Button();
            this.button1 = new Button();
            this.button2 = new Button();
            this.btQuery = new Button();
            this.tbContent = new ComboBox();
            this.cbField = new ComboBox();
            this.label9 = new Label();
            this.label8 = new Label();
            this.label4 = new Label();
            this.label7 = new Label();
            this.cbManTaskReserve = new ComboBox();
            this.label6 = new Label();
            this.cbHaveGoods = new ComboBox();
            this.label5 = new Label();
            this.cbErrorCode = new ComboBox();
            this.label15 = new Label();
            this.cbLockedState = new ComboBox();
            this.btSave = new Button();
            this.tbDeviceName = new TextBox();
            this.label3 = new Label();
            this.tbDeviceKindIndex = new TextBox();
            this.label2 = new Label();
            this.tbDeviceIndex = new TextBox();
            this.label1 = new Label();
            this.dataGridView1 = new DataGridView();
            this.contextMenuStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsmEdit});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(95, 26);
            // 
            // tsmEdit
            // 
            this.tsmEdit.Name = "tsmEdit";
            this.tsmEdit.Size = new Size(94, 22);
            this.tsmEdit.Text = "修改";
            this.tsmEdit.Click += new EventHandler(this.tsmEdit_Click);
            // 
            // btBack
            // 
            this.btBack.Location = new Point(691, 130);
            this.btBack.Name = "btBack";
            this.btBack.Size = new Size(54, 21);
            this.btBack.TabIndex = 13;
            this.btBack.Text = "返回";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new EventHandler(this.btBack_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new Point(12, 4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(812, 236);
            this.tabControl1.TabIndex = 16;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox1);
            this.tabPage1.Controls.Add(this.label9);
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Controls.Add(this.cbManTaskReserve);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.cbHaveGoods);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.cbErrorCode);
            this.tabPage1.Controls.Add(this.label15);
            this.tabPage1.Controls.Add(this.cbLockedState);
            this.tabPage1.Controls.Add(this.btSave);
            this.tabPage1.Controls.Add(this.tbDeviceName);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.tbDeviceKindIndex);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.tbDeviceIndex);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(3);
            this.tabPage1.Size = new Size(804, 211);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "设备信息维护";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.button4);
            this.groupBox1.Controls.Add(this.button3);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.button2);
            this.groupBox1.Controls.Add(this.btQuery);
            this.groupBox1.Controls.Add(this.tbContent);
            this.groupBox1.Controls.Add(this.cbField);
            this.groupBox1.Location = new Point(474, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(324, 202);
            this.groupBox1.TabIndex = 42;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "查询";
            // 
            // button4
            // 
            this.button4.Location = new Point(168, 175);
            this.button4.Name = "button4";
            this.button4.Size = new Size(123, 21);
            this.button4.TabIndex = 44;
            this.button4.Text = "显示被调度预约设备";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new EventHandler(this.button4_Click);
            // 
            // button3
            // 
            this.button3.Location = new Point(9, 175);
            this.button3.Name = "button3";
            this.button3.Size = new Size(96, 21);
            this.button3.TabIndex = 44;
            this.button3.Text = "显示故障设备";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // button1
            // 
            this.button1.Location = new Point(168, 128);
            this.button1.Name = "button1";
            this.button1.Size = new Size(123, 21);
            this.button1.TabIndex = 44;
            this.button1.Text = "显示被停用设备";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new Point(9, 128);
            this.button2.Name = "button2";
            this.button2.Size = new Size(96, 21);
            this.button2.TabIndex = 43;
            this.button2.Text = "显示全部设备";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new EventHandler(this.button2_Click);
            // 
            // btQuery
            // 
            this.btQuery.Location = new Point(217, 67);
            this.btQuery.Name = "btQuery";
            this.btQuery.Size = new Size(74, 21);
            this.btQuery.TabIndex = 41;
            this.btQuery.Text = "开始查询";
            this.btQuery.UseVisualStyleBackColor = true;
            this.btQuery.Click += new EventHandler(this.btQuery_Click);
            // 
            // tbContent
            // 
            this.tbContent.FormattingEnabled = true;
            this.tbContent.Items.AddRange(new object[] {
            "设备索引",
            "设备名称",
            "设备类型索引"});
            this.tbContent.Location = new Point(163, 21);
            this.tbContent.Name = "tbContent";
            this.tbContent.Size = new Size(128, 20);
            this.tbContent.TabIndex = 40;
            // 
            // cbField
            // 
            this.cbField.FormattingEnabled = true;
            this.cbField.Items.AddRange(new object[] {
            "设备索引",
            "设备名称",
            "设备类型索引"});
            this.cbField.Location = new Point(9, 21);
            this.cbField.Name = "cbField";
            this.cbField.Size = new Size(128, 20);
            this.cbField.TabIndex = 40;
            this.cbField.SelectedIndexChanged += new EventHandler(this.cbField_SelectedIndexChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.ForeColor = Color.RoyalBlue;
            this.label9.Location = new Point(171, 144);
            this.label9.Name = "label9";
            this.label9.Size = new Size(113, 12);
            this.label9.TabIndex = 41;
            this.label9.Text = "大于30的值是故障码";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.ForeColor = Color.RoyalBlue;
            this.label8.Location = new Point(173, 108);
            this.label8.Name = "label8";
            this.label8.Size = new Size(245, 12);
            this.label8.TabIndex = 41;
            this.label8.Text = "大于零的整数值代表预约设备的调度任务索引";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = Color.RoyalBlue;
            this.label4.Location = new Point(173, 74);
            this.label4.Name = "label4";
            this.label4.Size = new Size(233, 12);
            this.label4.TabIndex = 41;
            this.label4.Text = "大于零的整数值代表锁定该设备的指令索引";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(14, 108);
            this.label7.Name = "label7";
            this.label7.Size = new Size(65, 12);
            this.label7.TabIndex = 40;
            this.label7.Text = "调度预约锁";
            // 
            // cbManTaskReserve
            // 
            this.cbManTaskReserve.DropDownStyle = ComboBoxStyle.DropDown;
            this.cbManTaskReserve.FormattingEnabled = true;
            this.cbManTaskReserve.Items.AddRange(new object[] {
            "0:空闲"});
            this.cbManTaskReserve.Location = new Point(91, 105);
            this.cbManTaskReserve.Name = "cbManTaskReserve";
            this.cbManTaskReserve.Size = new Size(76, 20);
            this.cbManTaskReserve.TabIndex = 39;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(296, 144);
            this.label6.Name = "label6";
            this.label6.Size = new Size(77, 12);
            this.label6.TabIndex = 40;
            this.label6.Text = "是否逻辑有物";
            // 
            // cbHaveGoods
            // 
            this.cbHaveGoods.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbHaveGoods.FormattingEnabled = true;
            this.cbHaveGoods.Items.AddRange(new object[] {
            "有",
            "无"});
            this.cbHaveGoods.Location = new Point(379, 141);
            this.cbHaveGoods.Name = "cbHaveGoods";
            this.cbHaveGoods.Size = new Size(39, 20);
            this.cbHaveGoods.TabIndex = 39;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(14, 144);
            this.label5.Name = "label5";
            this.label5.Size = new Size(53, 12);
            this.label5.TabIndex = 40;
            this.label5.Text = "设备状态";
            // 
            // cbErrorCode
            // 
            this.cbErrorCode.DropDownStyle = ComboBoxStyle.DropDown;
            this.cbErrorCode.FormattingEnabled = true;
            this.cbErrorCode.Items.AddRange(new object[] {
            "0:正常"});
            this.cbErrorCode.Location = new Point(91, 141);
            this.cbErrorCode.Name = "cbErrorCode";
            this.cbErrorCode.Size = new Size(76, 20);
            this.cbErrorCode.TabIndex = 39;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(14, 74);
            this.label15.Name = "label15";
            this.label15.Size = new Size(53, 12);
            this.label15.TabIndex = 40;
            this.label15.Text = "执行状态";
            // 
            // cbLockedState
            // 
            this.cbLockedState.DropDownStyle = ComboBoxStyle.DropDown;
            this.cbLockedState.FormattingEnabled = true;
            this.cbLockedState.Items.AddRange(new object[] {
            "0:空闲",
            "-1:停用"});
            this.cbLockedState.Location = new Point(91, 71);
            this.cbLockedState.Name = "cbLockedState";
            this.cbLockedState.Size = new Size(76, 20);
            this.cbLockedState.TabIndex = 39;
            this.cbLockedState.SelectedIndexChanged += new EventHandler(this.cbLockedState_SelectedIndexChanged);
            // 
            // btSave
            // 
            this.btSave.Location = new Point(364, 178);
            this.btSave.Name = "btSave";
            this.btSave.Size = new Size(54, 21);
            this.btSave.TabIndex = 35;
            this.btSave.Text = "保存";
            this.btSave.UseVisualStyleBackColor = true;
            this.btSave.Click += new EventHandler(this.btSave_Click);
            // 
            // tbDeviceName
            // 
            this.tbDeviceName.Location = new Point(91, 36);
            this.tbDeviceName.Name = "tbDeviceName";
            this.tbDeviceName.Size = new Size(327, 21);
            this.tbDeviceName.TabIndex = 31;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(14, 41);
            this.label3.Name = "label3";
            this.label3.Size = new Size(53, 12);
            this.label3.TabIndex = 30;
            this.label3.Text = "设备名称";
            // 
            // tbDeviceKindIndex
            // 
            this.tbDeviceKindIndex.Enabled = false;
            this.tbDeviceKindIndex.Location = new Point(298, 9);
            this.tbDeviceKindIndex.Name = "tbDeviceKindIndex";
            this.tbDeviceKindIndex.Size = new Size(120, 21);
            this.tbDeviceKindIndex.TabIndex = 28;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(215, 12);
            this.label2.Name = "label2";
            this.label2.Size = new Size(77, 12);
            this.label2.TabIndex = 27;
            this.label2.Text = "设备类型索引";
            // 
            // tbDeviceIndex
            // 
            this.tbDeviceIndex.Enabled = false;
            this.tbDeviceIndex.Location = new Point(91, 9);
            this.tbDeviceIndex.Name = "tbDeviceIndex";
            this.tbDeviceIndex.Size = new Size(115, 21);
            this.tbDeviceIndex.TabIndex = 26;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(14, 12);
            this.label1.Name = "label1";
            this.label1.Size = new Size(53, 12);
            this.label1.TabIndex = 25;
            this.label1.Text = "设备索引";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridView1.Location = new Point(12, 242);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new Size(812, 378);
            this.dataGridView1.TabIndex = 17;
            this.dataGridView1.CellMouseDown += new DataGridViewCellMouseEventHandler(this.dataGridView1_CellMouseDown);
            // 
            // FrmDeviceInfoEdit
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(836, 632);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btBack);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "FrmDeviceInfoEdit";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "设备信息维护";
            this.contextMenuStrip1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
