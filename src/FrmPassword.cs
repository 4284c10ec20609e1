/*
 * Lets the logged-in user change their own password. On load the form shows the user id and
 * empties the three boxes. The confirm button runs its checks in order: a user is logged in, the
 * stored password equals the old-password box, the new password is not empty, and it matches the
 * confirmation box. The first failing check shows a warning, focuses the box concerned (except for
 * the login check) and stops without writing. When all checks pass, the new password is stored and
 * the form closes.
 */
using System;
using System.Windows.Forms;
using DBFactory;

namespace ControlSystem
{
    /// <summary>
    /// 当前用户（CStaticClass.UserID）密码修改：先核对原密码，再写入 T_Base_Users.F_Password
    /// </summary>
    public class FrmPassword : System.Windows.Forms.Form
    {
        /// <summary>
        /// Kept in step with the live form: the constructor sets it and Dispose clears it.
        /// </summary>
        private static FrmPassword _formInstance = null;//定义本窗体的实例
        private DBOperator dbo = CStaticClass.dbo;
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private Label lbUser;
        private Label label1;
        private TextBox tbOldPassword;
        private Label label2;
        private TextBox tbNewPassword;
        private Label label3;
        private TextBox tbNewPassword2;
        private Button button1;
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
        public static FrmPassword FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmPassword();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmPassword()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        private void FrmPassword_Load(object sender, EventArgs e)
        {
            lbUser.Text = "当前用户：" + CStaticClass.UserID;
            // The boxes are emptied on Load, so the form opens with blank fields.
            tbOldPassword.Text = "";
            tbNewPassword.Text = "";
            tbNewPassword2.Text = "";
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(CStaticClass.UserID))
            {
                MessageBox.Show("当前没有登录的用户！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // GetSingle gives null when no row has this user id, and that case is reported as a
            // wrong old password. The comparison is an exact, case-sensitive string match.
            object old = dbo.GetSingle("SELECT F_Password FROM T_Base_Users WHERE F_UserID=@p0", CStaticClass.UserID);
            if (old == null || old.ToString() != tbOldPassword.Text)
            {
                MessageBox.Show("原密码错误！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbOldPassword.Focus();
                return;
            }
            if (tbNewPassword.Text.Length == 0)
            {
                MessageBox.Show("新密码不能为空！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbNewPassword.Focus();
                return;
            }
            if (tbNewPassword.Text != tbNewPassword2.Text)
            {
                MessageBox.Show("两次输入的新密码不一致！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbNewPassword2.Focus();
                return;
            }
            // The update is keyed only by F_UserID, so it changes the current user's row and no
            // other.
            dbo.ExecuteSql("UPDATE T_Base_Users SET F_Password=@p0 WHERE F_UserID=@p1", tbNewPassword.Text, CStaticClass.UserID);
            MessageBox.Show("密码修改成功！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.Close();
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lbUser = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbOldPassword = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbNewPassword = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbNewPassword2 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lbUser);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbOldPassword);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbNewPassword);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbNewPassword2);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.btClose);
            this.groupBox1.Location = new System.Drawing.Point(10, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(317, 214);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "密码修改";
            // 
            // lbUser
            // 
            this.lbUser.AutoSize = true;
            this.lbUser.Location = new System.Drawing.Point(16, 28);
            this.lbUser.Name = "lbUser";
            this.lbUser.Size = new System.Drawing.Size(65, 12);
            this.lbUser.TabIndex = 0;
            this.lbUser.Text = "当前用户：";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 62);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "原 密 码：";
            // 
            // tbOldPassword
            // 
            this.tbOldPassword.Location = new System.Drawing.Point(110, 58);
            this.tbOldPassword.MaxLength = 50;
            this.tbOldPassword.Name = "tbOldPassword";
            this.tbOldPassword.PasswordChar = '*';
            this.tbOldPassword.Size = new System.Drawing.Size(180, 21);
            this.tbOldPassword.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 97);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "新 密 码：";
            // 
            // tbNewPassword
            // 
            this.tbNewPassword.Location = new System.Drawing.Point(110, 93);
            this.tbNewPassword.MaxLength = 50;
            this.tbNewPassword.Name = "tbNewPassword";
            this.tbNewPassword.PasswordChar = '*';
            this.tbNewPassword.Size = new System.Drawing.Size(180, 21);
            this.tbNewPassword.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 132);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 12);
            this.label3.TabIndex = 5;
            this.label3.Text = "确认新密码：";
            // 
            // tbNewPassword2
            // 
            this.tbNewPassword2.Location = new System.Drawing.Point(110, 128);
            this.tbNewPassword2.MaxLength = 50;
            this.tbNewPassword2.Name = "tbNewPassword2";
            this.tbNewPassword2.PasswordChar = '*';
            this.tbNewPassword2.Size = new System.Drawing.Size(180, 21);
            this.tbNewPassword2.TabIndex = 6;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(19, 172);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(67, 28);
            this.button1.TabIndex = 7;
            this.button1.Text = "确　　定";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(223, 172);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(67, 28);
            this.btClose.TabIndex = 8;
            this.btClose.Text = "关闭";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // FrmPassword
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(337, 233);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPassword";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "当前用户密码修改";
            this.Load += new System.EventHandler(this.FrmPassword_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
