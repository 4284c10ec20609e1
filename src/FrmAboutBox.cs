/*
 * Shows an About dialog with the application title and the version of the executing assembly. A
 * single instance is kept in a static field and handed out through FormInstance; disposing the
 * form clears it so the next access builds a new one.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ControlSystem
{
    /// <summary>
    /// 关于：程序名称和版本
    /// </summary>
    public class FrmAboutBox : System.Windows.Forms.Form
    {
        private static FrmAboutBox _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private Label lbName;
        private Label lbVersion;
        private Button btOK;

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
            // Clearing the shared instance after disposal stops FormInstance from returning a
            // disposed form.
            _formInstance = null;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmAboutBox FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmAboutBox();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmAboutBox()
        {
            InitializeComponent();
            _formInstance = this;
            // Appended to the label's prefix, so the label reads the prefix followed by the
            // four-part assembly version.
            lbVersion.Text = "版本：" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // btOK is also the AcceptButton with DialogResult OK, so pressing Enter closes the
            // dialog the same way.
            this.Close();
        }

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lbName = new System.Windows.Forms.Label();
            this.lbVersion = new System.Windows.Forms.Label();
            this.btOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbName
            // 
            this.lbName.AutoSize = true;
            this.lbName.Font = new System.Drawing.Font(this.Font.FontFamily, 12F, System.Drawing.FontStyle.Bold);
            this.lbName.Location = new System.Drawing.Point(24, 28);
            this.lbName.Name = "lbName";
            this.lbName.TabIndex = 0;
            this.lbName.Text = "自动化物流监控调度系统";
            // 
            // lbVersion
            // 
            this.lbVersion.AutoSize = true;
            this.lbVersion.Location = new System.Drawing.Point(26, 70);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.TabIndex = 1;
            this.lbVersion.Text = "版本：";
            // 
            // btOK
            // 
            this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btOK.Location = new System.Drawing.Point(216, 110);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 28);
            this.btOK.TabIndex = 2;
            this.btOK.Text = "确定";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // FrmAboutBox
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(317, 153);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.lbVersion);
            this.Controls.Add(this.btOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "关于";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
