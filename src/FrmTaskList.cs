/*
 * Shows two read-only grids side by side: scheduling tasks from V_Manage_Task and device
 * instruction tasks from V_Monitor_Task. Each query takes its WHERE condition from a shared
 * CStaticClass field: Manstatus for the scheduling grid and Monstatus for the instruction grid.
 * The constructor binds both grids once. The status radio buttons rewrite Manstatus and rerun the
 * scheduling query. The search and show-all buttons rewrite Monstatus and rerun the instruction
 * query. A refresh rebinds a grid only when the new result differs cell by cell from what is
 * already shown.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 任务信息TaskForm
    /// </summary>
    public partial class FrmTaskList : DockContent
    {
       
        /// <summary>
        /// The most recently constructed form. Every constructor call overwrites it, and
        /// FormInstance creates one on first access if none exists.
        /// </summary>
        private static FrmTaskList _formInstance = null;
        /// <summary>
        /// Captured from CStaticClass.dbo when the form is created, and used for every query in
        /// this form.
        /// </summary>
        private DBFactory.DBOperator dbo = CStaticClass.dbo;


        /// <summary>
        /// 构造
        /// </summary>
        public FrmTaskList()
        {
           
            InitializeComponent();

            _formInstance = this;
            // Manstatus and Monstatus are appended straight after "where", so both must already
            // hold a valid condition when the form is constructed.
            dgvManager.DataSource = dbo.ExceSQL("select * from V_Manage_Task where " + CStaticClass.Manstatus).Tables[0].DefaultView;
            dgvMonitor.DataSource = dbo.ExceSQL("select * from V_Monitor_Task where " + CStaticClass.Monstatus + " order by 设备指令索引 asc " ).Tables[0].DefaultView;
        }

        /// <summary>
        /// 调度任务队列刷新
        /// </summary>
        public void ManagerRefresh(object dataSource)
        {
            if (this.dgvManager == null)
            {
                return;
            }

            // Until the constructor's first binding exists, refreshes are ignored, and a null new
            // source changes nothing.
            if (this.dgvManager.DataSource == null || dataSource == null)
            {
                return;
            }
            // Both sources are treated as DataViews. The grid is rebound only when the tables
            // differ, for example 5 rows shown against 6 returned.
            if (CompareDataTable((dataSource as DataView).Table, (this.dgvManager.DataSource as DataView).Table) == false)
            {
                if (this.dgvManager == null)
                {
                    return;
                }

                if (this.dgvManager.DataSource == null || dataSource == null)
                {
                    return;
                }
                this.dgvManager.DataSource = dataSource;
            }
            // Clears only the local parameter; the caller's reference is untouched.
            dataSource = null;
        }

        /// <summary>
        /// 设备指令队列刷新
        /// </summary>
        /// <param name="dataSource"></param>
        public void MonitorRefresh(object dataSource)
        {

            if (this.dgvMonitor == null)
            {
                return;
            }

            if (this.dgvMonitor.DataSource == null || dataSource == null)
            {
                return;
            }
            // Same rule as the scheduling grid: the instruction grid is left alone when the
            // content is unchanged.
            if (!CompareDataTable((dataSource as DataView).Table, (this.dgvMonitor.DataSource as DataView).Table))
            {
                if (this.dgvMonitor == null)
                {
                    return;
                }

                if (this.dgvMonitor.DataSource == null || dataSource == null)
                {
                    return;
                }
                this.dgvMonitor.DataSource = dataSource;
            }
            dataSource = null;
        }

      
        /// <summary>
        /// 任务状态选择
        /// </summary>
        private void rbmanAll_CheckedChanged(object sender, EventArgs e)
        {

            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (rb.Checked)
                {
                    // CheckedChanged also fires on the button being unchecked. That event leaves
                    // Manstatus as it is, but the query still runs.
                    CStaticClass.Manstatus = " F_Status<>-1 ";
                }
            }
            ManageTaskFilte();
        }

        /// <summary>
        /// 任务状态选择
        /// </summary>
        private void rbmanRun_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (rb.Checked)
                {
                    // Status 1 or higher counts as running. A task with status 2 is listed; one
                    // with status 0 is not.
                    CStaticClass.Manstatus = " (F_Status>=1) ";
                }
            }
            ManageTaskFilte();
        }

        /// <summary>
        /// 任务状态选择
        /// </summary>
        private void rbmanWait_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null)
            {
                if (rb.Checked)
                {
                    CStaticClass.Manstatus = " F_Status=0 ";
                }
            }
            ManageTaskFilte();
        }

        /// <summary>
        /// 比较两表格内容数据是否有变化
        /// </summary>
        /// <param name="newTable">新表</param>
        /// <param name="oldTable">旧表</param>
        /// <returns></returns>
        private bool CompareDataTable(DataTable newTable, DataTable oldTable)
        {
            if (newTable == null || oldTable == null)
            {
                // A null table on either side counts as "unchanged", so no rebind happens.
                return true;
            }
            #region 比较行数
            if (newTable.Rows.Count != oldTable.Rows.Count)
            {
                return false;
            }
            #endregion

            #region 比较列数
            if (newTable.Columns.Count != oldTable.Columns.Count)
            {
                return false;
            }
            #endregion

            #region 比较内容
            for (int i = 0; i < newTable.Rows.Count; i++)
            {
                for (int j = 0; j < newTable.Columns.Count; j++)
                {
                    // Cells are compared by their string form, in row order. A reordered result
                    // counts as changed, while DBNull and an empty string compare equal.
                    if (newTable.Rows[i][j].ToString().Equals(oldTable.Rows[i][j].ToString()) == false)
                    {
                        return false;
                    }
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// 根据关键字快速查询
        /// </summary>
        private void button_StartSearch_Click(object sender, EventArgs e)
        {

            // A blank or whitespace-only keyword does nothing.
            if (textBox_KeyWord.Text.Trim().Length == 0)
                return;
            int j = 0;
            // Parsed once after trimming, so "12 " yields 12. j is used only by the two index
            // cases.
            bool inttype = int.TryParse(textBox_KeyWord.Text.Trim(), out j);
            // If the typed text matches none of the options, Monstatus is kept and the previous
            // filter is queried again.
            switch (comboBox_Kind.Text)
            {
                case "表箱条码":
                    // Single quotes are doubled so the keyword stays inside the SQL literal. The %
                    // on each side gives a substring match.
                    CStaticClass.Monstatus = " 表箱条码 like'%" + textBox_KeyWord.Text.Trim().Replace("'", "''") + "%' ";
                    break;
                case "调度任务索引" :
                    // For an index search, a non-numeric keyword clears the box and returns
                    // without querying.
                    if (!inttype)
                    {
                        textBox_KeyWord.Text = string.Empty;
                        return;
                    }
                    CStaticClass.Monstatus = " 调度任务索引='" + j.ToString() + "' ";
                     break;
                case "设备指令索引" :
                    if (!inttype)
                    {
                        textBox_KeyWord.Text = string.Empty;
                        return;
                    }
                    CStaticClass.Monstatus = " 设备指令索引='" + j.ToString() + "' ";
                    break;
            }
            MonitorTaskFilte();
        }
        /// <summary>
        /// 设备指令队列刷新
        /// </summary>
        private void MonitorTaskFilte()
        {
            // Sets the shared RealRefresh flag before running the query.
            CStaticClass.RealRefresh = true;
            this.MonitorRefresh(this.dbo.ExceSQL("select * from V_Monitor_Task where " + CStaticClass.Monstatus + " order by 设备指令索引 asc ").Tables[0].DefaultView);
        }

        /// <summary>
        /// 调度任务队列刷新
        /// </summary>
        private void ManageTaskFilte()
        {
            CStaticClass.RealRefresh = true;
            this.ManagerRefresh(this.dbo.ExceSQL("select * from V_Manage_Task where " + CStaticClass.Manstatus).Tables[0].DefaultView);
        }
        /// <summary>
        /// 获取当前窗体实例
        /// </summary>
        public static FrmTaskList FormInstance
        {
            get
            {
                // Created lazily, and the constructor then stores the new form itself.
                if (_formInstance == null)
                {
                    _formInstance = new FrmTaskList();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }

        /// <summary>
        /// 显示所有任务
        /// </summary>
        private void button_DisplayAll_Click(object sender, EventArgs e)
        {
            // Resets the instruction filter to every row whose F_Status is not -1. The keyword box
            // is left as it was.
            CStaticClass.Monstatus = " F_Status<>-1 " ;
            MonitorTaskFilte();
        }
    }
}
