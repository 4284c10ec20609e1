/*
 * Login dialog that checks a user ID and password against T_Base_Users. Enter triggers the login
 * button and Esc the cancel button. A successful check sets DialogResult to OK, and CheckUser
 * records the account in CStaticClass.UserID. FormInstance keeps a single instance in the same way
 * as the other forms.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace ControlSystem
{
    /// <summary>
    /// 用户登录
    /// </summary>
    public class FrmLogin : System.Windows.Forms.Form
    {
        private static FrmLogin _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbUserID;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Button btLogin;
        private System.Windows.Forms.Button btCancel;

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
        public static FrmLogin FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmLogin();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmLogin()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        /// <summary>
        /// 核对用户名和密码（T_Base_Users）；通过时记下登录人员账号并返回空串，否则返回提示信息
        /// </summary>
        public static string CheckUser(string userID, string password)
        {
            // Blank or whitespace-only IDs are rejected before any query. The ID is trimmed for
            // lookup, but the password is compared as typed, so surrounding spaces in it matter.
            if (userID.Trim() == string.Empty)
            {
                return "请输入用户名！";
            }
            DataView dv = CStaticClass.dbo.ExceSQL("SELECT F_UserID, F_Password FROM T_Base_Users WHERE F_UserID=@p0", userID.Trim()).Tables[0].DefaultView;
            if (dv.Count == 0)
            {
                return "用户名不存在！";
            }
            // The comparison is ordinal and case-sensitive; ToString turns a null column into an
            // empty string, which matches only an empty password.
            if (dv[0]["F_Password"].ToString() != password)
            {
                return "密码错误！";
            }
            // The ID is taken from the stored row rather than the typed text. This is the only
            // success path, and the empty string it returns is what callers test for.
            CStaticClass.UserID = dv[0]["F_UserID"].ToString();
            return string.Empty;
        }

        private void btLogin_Click(object sender, EventArgs e)
        {
            string msg;
            // Database errors become a message, so a failed query shows in the same warning box
            // instead of escaping the click handler.
            try
            {
                msg = CheckUser(tbUserID.Text, tbPassword.Text);
            }
            catch (Exception ex)
            {
                msg = "登录时：" + ex.Message;
            }
            if (msg != string.Empty)
            {
                MessageBox.Show(msg, "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Focus returns to the password box on every failure, including an unknown user.
                tbPassword.Focus();
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
        #endregion

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbUserID = new System.Windows.Forms.TextBox();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.btLogin = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(40, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "用户名：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(40, 70);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "密　码：";
            // 
            // tbUserID
            // 
            this.tbUserID.Location = new System.Drawing.Point(110, 30);
            this.tbUserID.Name = "tbUserID";
            this.tbUserID.Size = new System.Drawing.Size(150, 21);
            this.tbUserID.TabIndex = 1;
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(110, 66);
            this.tbPassword.Name = "tbPassword";
            this.tbPassword.PasswordChar = '*';
            this.tbPassword.Size = new System.Drawing.Size(150, 21);
            this.tbPassword.TabIndex = 3;
            // 
            // btLogin
            // 
            this.btLogin.Location = new System.Drawing.Point(60, 110);
            this.btLogin.Name = "btLogin";
            this.btLogin.Size = new System.Drawing.Size(75, 28);
            this.btLogin.TabIndex = 4;
            this.btLogin.Text = "登　录";
            this.btLogin.UseVisualStyleBackColor = true;
            this.btLogin.Click += new System.EventHandler(this.btLogin_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(170, 110);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 28);
            this.btCancel.TabIndex = 5;
            this.btCancel.Text = "取　消";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // FrmLogin
            // 
            this.AcceptButton = this.btLogin;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(304, 161);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbUserID);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.btLogin);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户登录－自动化物流监控调度系统";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
