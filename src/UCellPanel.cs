/*
 * Shows the cells of one laneway as a grid and copies a clicked cell's code, and its pallet
 * barcode if any, into controls the caller owns. Setting Laneway runs ShowCells. ShowCells builds
 * one column for each X in the laneway's range and one row for each distinct Z/Y pair. It keeps
 * each cell's ST_CELL row in the grid cell's Tag, and the click handler reads that row back.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 货位选择面板：按排显示巷道 Laneway 在 ST_CELL 中的货位（行为层，列为列），
    /// 单击一个货位把货位编码写入 ControlCellCode，货位上有托盘条码时同时写入条码框。
    /// 颜色：白色空货位，绿色有货，黄色正在使用，灰色不可用（FCELLSTATUS=-1，不能选择）。
    /// </summary>
    public class UCellPanel : UserControl
    {
        private DBOperator dbo = CStaticClass.dbo;
        private string _laneway;
        private TextBox _barcodeBox;
        private Label lbLaneway;
        private DataGridView dgvCell;

        /// <summary>
        /// 货位编码写入的下拉框
        /// </summary>
        public ComboBox ControlCellCode { get; set; }

        /// <summary>
        /// 任务类型（由调用者设置，面板本身不使用）
        /// </summary>
        public string TaskType { get; set; }

        /// <summary>
        /// 货物名称（由调用者设置，面板本身不使用）
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 是否允许切换库区（由调用者设置，面板本身不使用）
        /// </summary>
        public bool AllowWareHouseChanged { get; set; }

        /// <summary>
        /// 巷道设备索引；设置时显示该巷道的货位
        /// </summary>
        public string Laneway
        {
            get { return _laneway; }
            set
            {
                // Every assignment reloads from the database, even when the same value is set
                // again.
                _laneway = value;
                ShowCells();
            }
        }

        /// <summary>
        /// owner、第三个参数和最后的字符串参数面板不使用（FrmAutoCommand 传入本窗体、null 和 string.Empty）
        /// </summary>
        public UCellPanel(Form owner, ComboBox cellCodeBox, object extra, TextBox barcodeBox, string extraText)
        {
            // Either box may be null; the click handler then skips it.
            InitializeComponent();
            ControlCellCode = cellCodeBox;
            _barcodeBox = barcodeBox;
        }

        /// <summary>
        /// 显示巷道的货位：每排若干行（层，高层在上），列号为列
        /// </summary>
        private void ShowCells()
        {
            // The grid is cleared before the parse, so a laneway that is not a number, or null,
            // leaves it empty.
            dgvCell.Rows.Clear();
            dgvCell.Columns.Clear();
            int lane;
            if (!int.TryParse(_laneway, out lane))
            {
                lbLaneway.Text = "巷道：";
                return;
            }
            lbLaneway.Text = "巷道：" + lane.ToString();
            // The sort drives the one-pass row building below. A new grid row starts whenever Z or
            // Y changes. Ordering by F_Z, then F_Y descending, keeps each row's cells together and
            // puts higher layers first within a row.
            DataTable dt = dbo.ExceSQL("SELECT FCELLCODE, F_Z, F_X, F_Y, FCELLSTATUS, FRUNSTATUS, FPALLETBARCODE FROM ST_CELL WHERE FLaneWay=@p0 ORDER BY F_Z, F_Y DESC, F_X", lane).Tables[0];
            if (dt.Rows.Count == 0) return;
            // Columns cover every X from the lowest to the highest, so missing X values become
            // empty columns. Example: X values 2, 3 and 5 give columns 2列 to 5列, with 4列 left
            // empty.
            int minX = int.MaxValue, maxX = int.MinValue;
            foreach (DataRow dr in dt.Rows)
            {
                minX = Math.Min(minX, Convert.ToInt32(dr["F_X"]));
                maxX = Math.Max(maxX, Convert.ToInt32(dr["F_X"]));
            }
            for (int x = minX; x <= maxX; x++)
            {
                dgvCell.Columns.Add("X" + x.ToString(), x.ToString() + "列");
            }
            int z = -1, y = -1, row = -1;
            foreach (DataRow dr in dt.Rows)
            {
                int cz = Convert.ToInt32(dr["F_Z"]);
                int cy = Convert.ToInt32(dr["F_Y"]);
                if (cz != z || cy != y)
                {
                    z = cz;
                    y = cy;
                    row = dgvCell.Rows.Add();
                    dgvCell.Rows[row].HeaderCell.Value = z.ToString() + "排" + y.ToString() + "层";
                }
                // The column index is X minus the lowest X. Two records with the same Z, Y and X
                // land in one cell, and the later one wins.
                DataGridViewCell cell = dgvCell.Rows[row].Cells[Convert.ToInt32(dr["F_X"]) - minX];
                cell.Value = dr["FCELLCODE"].ToString();
                cell.Tag = dr;
                // The order of the checks sets precedence: unusable beats in use, which beats
                // occupied. Any other cell keeps the grid's default colour.
                if (dr["FCELLSTATUS"].ToString() == "-1")
                {
                    cell.Style.BackColor = Color.Gray;
                }
                else if (dr["FRUNSTATUS"].ToString() == "1")
                {
                    cell.Style.BackColor = Color.Yellow;
                }
                else if (dr["FCELLSTATUS"].ToString() == "1")
                {
                    cell.Style.BackColor = Color.LightGreen;
                }
            }
        }

        /// <summary>
        /// 选择货位
        /// </summary>
        private void dgvCell_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on row or column headers give index -1 and are ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            // Cells with no Tag are the gaps in the X range, so clicking them does nothing.
            // Unusable cells are ignored too.
            DataRow dr = dgvCell.Rows[e.RowIndex].Cells[e.ColumnIndex].Tag as DataRow;
            if (dr == null || dr["FCELLSTATUS"].ToString() == "-1") return;
            if (ControlCellCode != null)
            {
                ControlCellCode.Text = dr["FCELLCODE"].ToString();
            }
            string barcode = dr["FPALLETBARCODE"].ToString();
            // An empty barcode (also a database null) or "-" counts as no pallet, and the barcode
            // box keeps its text.
            if (_barcodeBox != null && barcode.Length > 0 && barcode != "-")
            {
                _barcodeBox.Text = barcode;
            }
        }

        private void InitializeComponent()
        {
            this.lbLaneway = new System.Windows.Forms.Label();
            this.dgvCell = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvCell)).BeginInit();
            this.SuspendLayout();
            // 
            // lbLaneway
            // 
            this.lbLaneway.Dock = System.Windows.Forms.DockStyle.Top;
            this.lbLaneway.Name = "lbLaneway";
            this.lbLaneway.Size = new System.Drawing.Size(600, 20);
            this.lbLaneway.TabIndex = 0;
            this.lbLaneway.Text = "巷道：";
            this.lbLaneway.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dgvCell
            // 
            this.dgvCell.AllowUserToAddRows = false;
            this.dgvCell.AllowUserToDeleteRows = false;
            this.dgvCell.AllowUserToResizeRows = false;
            this.dgvCell.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgvCell.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dgvCell.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvCell.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvCell.MultiSelect = false;
            this.dgvCell.Name = "dgvCell";
            this.dgvCell.ReadOnly = true;
            this.dgvCell.RowHeadersDefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.dgvCell.RowHeadersWidth = 90;
            this.dgvCell.RowTemplate.Height = 23;
            this.dgvCell.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvCell.TabIndex = 1;
            this.dgvCell.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvCell_CellClick);
            // 
            // UCellPanel
            // 
            this.Controls.Add(this.dgvCell);
            this.Controls.Add(this.lbLaneway);
            this.Name = "UCellPanel";
            this.Size = new System.Drawing.Size(600, 400);
            ((System.ComponentModel.ISupportInitialize)(this.dgvCell)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
