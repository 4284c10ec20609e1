/*
 * Maintains the login accounts in T_Base_Users. The grid lists account and name. Clicking a row
 * copies those into the edit boxes and clears the password boxes. The add, modify and delete
 * buttons write to the table and then reload the grid. Add and modify validate the boxes through
 * CheckInput, and UserExists decides whether the account must be new (add) or already present
 * (modify, delete). Delete also refuses the account in CStaticClass.UserID and asks for
 * confirmation. A static field holds the single open form and is cleared in Dispose.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 用户管理：登录所用的用户表 T_Base_Users（F_UserID 账号，F_UserName 名称，F_Password 密码）的添加、修改和删除
    /// </summary>
    public class FrmUsers : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cleared in Dispose so FormInstance never returns a disposed form.
        /// </summary>
        private static FrmUsers _formInstance = null;//定义本窗体的实例
        private DBOperator dbo = CStaticClass.dbo;
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private DataGridView dgvUsers;
        private GroupBox groupBox1;
        private Label label1;
        private TextBox tbUserID;
        private Label label2;
        private TextBox tbUserName;
        private Label label3;
        private TextBox tbPassword;
        private Label label4;
        private TextBox tbPassword2;
        private Button btAdd;
        private Button btModify;
        private Button btDelete;
        private Button btClose;

        /// <summary>
        /// 重写 Dispose 以清理组件列表。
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
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmUsers FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmUsers();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmUsers()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        private void FrmUsers_Load(object sender, EventArgs e)
        {
            RefreshUsers();
        }

        /// <summary>
        /// 显示用户列表
        /// </summary>
        private void RefreshUsers()
        {
            // F_Password is not selected, so neither the grid nor the edit boxes ever show a
            // stored password. dgvUsers_CellClick reads the aliases 用户账号 and 用户名称 back.
            dgvUsers.DataSource = dbo.ExceSQL("SELECT F_UserID AS 用户账号, F_UserName AS 用户名称 FROM T_Base_Users ORDER BY F_UserID").Tables[0].DefaultView;
        }

        /// <summary>
        /// 选中的用户显示到编辑框
        /// </summary>
        private void dgvUsers_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for a click on the column header, which has no data row to copy.
            if (e.RowIndex < 0) return;
            tbUserID.Text = dgvUsers.Rows[e.RowIndex].Cells["用户账号"].Value.ToString();
            tbUserName.Text = dgvUsers.Rows[e.RowIndex].Cells["用户名称"].Value.ToString();
            // The password boxes are emptied rather than filled, so a later modify keeps the
            // stored password unless a new one is typed.
            tbPassword.Text = "";
            tbPassword2.Text = "";
        }

        private bool UserExists(string userID)
        {
            // Returns true for one or more matching rows. Callers pass the account already
            // trimmed, matching how btAdd_Click stores it.
            return Convert.ToInt32(dbo.GetSingle("SELECT COUNT(*) FROM T_Base_Users WHERE F_UserID=@p0", userID)) > 0;
        }

        /// <summary>
        /// 检查账号和名称不为空、两次输入的密码一致；needPassword 时密码也不能为空
        /// </summary>
        private bool CheckInput(bool needPassword)
        {
            // Account and name are checked after Trim, so whitespace-only input is rejected. The
            // password is checked untrimmed, so a password made only of spaces counts as entered.
            if (tbUserID.Text.Trim().Length == 0)
            {
                MessageBox.Show("用户账号不能为空！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbUserID.Focus();
                return false;
            }
            if (tbUserName.Text.Trim().Length == 0)
            {
                MessageBox.Show("用户名称不能为空！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbUserName.Focus();
                return false;
            }
            if (needPassword && tbPassword.Text.Length == 0)
            {
                MessageBox.Show("密码不能为空！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbPassword.Focus();
                return false;
            }
            // This check also runs when needPassword is false: leaving both password boxes empty
            // passes, but filling only one fails.
            if (tbPassword.Text != tbPassword2.Text)
            {
                MessageBox.Show("两次输入的密码不一致！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbPassword2.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        private void btAdd_Click(object sender, EventArgs e)
        {
            if (!CheckInput(true)) return;
            // The trimmed account is both checked and stored, so input with and without
            // surrounding spaces refers to the same account.
            if (UserExists(tbUserID.Text.Trim()))
            {
                MessageBox.Show("用户账号已经存在！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbUserID.Focus();
                return;
            }
            // The account and name are trimmed, but the password is stored exactly as typed.
            dbo.ExecuteSql("INSERT INTO T_Base_Users (F_UserID, F_UserName, F_Password) VALUES (@p0, @p1, @p2)",
                tbUserID.Text.Trim(), tbUserName.Text.Trim(), tbPassword.Text);
            RefreshUsers();
        }

        /// <summary>
        /// 修改用户名称；输入了密码时同时修改密码
        /// </summary>
        private void btModify_Click(object sender, EventArgs e)
        {
            // Passing false allows an empty password here; the branch below decides whether the
            // password column is written at all.
            if (!CheckInput(false)) return;
            if (!UserExists(tbUserID.Text.Trim()))
            {
                MessageBox.Show("用户账号不存在！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbUserID.Focus();
                return;
            }
            // An empty password box keeps the stored password. Any non-empty entry, already
            // checked against the confirm box, replaces it.
            if (tbPassword.Text.Length > 0)
            {
                dbo.ExecuteSql("UPDATE T_Base_Users SET F_UserName=@p0, F_Password=@p1 WHERE F_UserID=@p2",
                    tbUserName.Text.Trim(), tbPassword.Text, tbUserID.Text.Trim());
            }
            else
            {
                dbo.ExecuteSql("UPDATE T_Base_Users SET F_UserName=@p0 WHERE F_UserID=@p1",
                    tbUserName.Text.Trim(), tbUserID.Text.Trim());
            }
            RefreshUsers();
        }

        /// <summary>
        /// 删除用户；当前登录的用户不能删除
        /// </summary>
        private void btDelete_Click(object sender, EventArgs e)
        {
            string userID = tbUserID.Text.Trim();
            // This reads the edit box, not the grid selection, so typing an existing account and
            // pressing delete works without clicking a row.
            if (userID.Length == 0 || !UserExists(userID))
            {
                MessageBox.Show("请选择要删除的用户！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Plain string equality with the trimmed box text, so the comparison is
            // case-sensitive.
            if (userID == CStaticClass.UserID)
            {
                MessageBox.Show("不能删除当前登录的用户！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (MessageBox.Show("您确认要删除用户“" + userID + "”吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            dbo.ExecuteSql("DELETE FROM T_Base_Users WHERE F_UserID=@p0", userID);
            // The boxes are cleared so the deleted account is not left ready for a modify, which
            // would now fail the existence check.
            tbUserID.Text = "";
            tbUserName.Text = "";
            tbPassword.Text = "";
            tbPassword2.Text = "";
            RefreshUsers();
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.dgvUsers = new System.Windows.Forms.DataGridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbUserID = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tbPassword2 = new System.Windows.Forms.TextBox();
            this.btAdd = new System.Windows.Forms.Button();
            this.btModify = new System.Windows.Forms.Button();
            this.btDelete = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dgvUsers
            // 
            this.dgvUsers.AllowUserToAddRows = false;
            this.dgvUsers.AllowUserToDeleteRows = false;
            this.dgvUsers.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvUsers.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvUsers.Location = new System.Drawing.Point(12, 12);
            this.dgvUsers.MultiSelect = false;
            this.dgvUsers.Name = "dgvUsers";
            this.dgvUsers.ReadOnly = true;
            this.dgvUsers.RowTemplate.Height = 23;
            this.dgvUsers.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvUsers.Size = new System.Drawing.Size(300, 260);
            this.dgvUsers.TabIndex = 0;
            this.dgvUsers.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvUsers_CellClick);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbUserID);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbUserName);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbPassword);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbPassword2);
            this.groupBox1.Controls.Add(this.btAdd);
            this.groupBox1.Controls.Add(this.btModify);
            this.groupBox1.Controls.Add(this.btDelete);
            this.groupBox1.Controls.Add(this.btClose);
            this.groupBox1.Location = new System.Drawing.Point(324, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 260);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "用户信息";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "用户账号：";
            // 
            // tbUserID
            // 
            this.tbUserID.Location = new System.Drawing.Point(90, 28);
            this.tbUserID.MaxLength = 20;
            this.tbUserID.Name = "tbUserID";
            this.tbUserID.Size = new System.Drawing.Size(150, 21);
            this.tbUserID.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "用户名称：";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(90, 63);
            this.tbUserName.MaxLength = 50;
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(150, 21);
            this.tbUserName.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 102);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "密　　码：";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(90, 98);
            this.tbPassword.MaxLength = 50;
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(150, 21);
            this.tbPassword.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 137);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "确认密码：";
            // 
            // tbPassword2
            // 
            this.tbPassword2.Location = new System.Drawing.Point(90, 133);
            this.tbPassword2.MaxLength = 50;
            this.tbPassword2.Name = "tbPassword2";
            this.tbPassword2.PasswordChar = '*';
            this.tbPassword2.Size = new System.Drawing.Size(150, 21);
            this.tbPassword2.TabIndex = 7;
            // 
            // btAdd
            // 
            this.btAdd.Location = new System.Drawing.Point(16, 177);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(67, 28);
            this.btAdd.TabIndex = 8;
            this.btAdd.Text = "添加";
            this.btAdd.UseVisualStyleBackColor = true;
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btModify
            // 
            this.btModify.Location = new System.Drawing.Point(96, 177);
            this.btModify.Name = "btModify";
            this.btModify.Size = new System.Drawing.Size(67, 28);
            this.btModify.TabIndex = 9;
            this.btModify.Text = "修改";
            this.btModify.UseVisualStyleBackColor = true;
            this.btModify.Click += new System.EventHandler(this.btModify_Click);
            // 
            // btDelete
            // 
            this.btDelete.Location = new System.Drawing.Point(176, 177);
            this.btDelete.Name = "btDelete";
            this.btDelete.Size = new System.Drawing.Size(67, 28);
            this.btDelete.TabIndex = 10;
            this.btDelete.Text = "删除";
            this.btDelete.UseVisualStyleBackColor = true;
            this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(176, 218);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(67, 28);
            this.btClose.TabIndex = 11;
            this.btClose.Text = "关闭";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // FrmUsers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(596, 284);
            this.Controls.Add(this.dgvUsers);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUsers";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "用户管理";
            this.Load += new System.EventHandler(this.FrmUsers_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvUsers)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
