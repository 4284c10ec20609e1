/*
 * Edits one of two connection-string settings, chosen by ConnectType, in the executable's
 * configuration file. Setting ConnectType retitles the form and loads the current value; Test
 * briefly writes the typed string into that setting so a new DBOperator reads it, opens and closes
 * it, then writes the old value back; Save writes it for good and closes with DialogResult.OK.
 * Existing DBOperator instances keep the connection they already built, which is why the save
 * message asks for a restart.
 */
using System;
using System.Windows.Forms;
using DBFactory;
using CommonClassLib;

namespace ControlSystem
{
    /// <summary>
    /// 数据库连接设置：显示、测试并保存调度数据库（ConnectType "Monitor"，配置项 ConnString）
    /// 或接口数据库（ConnectType "Manage"，配置项 ManConnString）的连接串。
    /// 保存后以 DialogResult.OK 关闭，新的连接串在系统重新启动后生效；关闭按钮返回 DialogResult.Cancel。
    /// </summary>
    public class FrmConnectDB : System.Windows.Forms.Form
    {
        private static FrmConnectDB _formInstance = null;//定义本窗体的实例
        /// <summary>
        /// Any value other than "Manage" is treated as the scheduling database by ConnKey and
        /// FactoryKey.
        /// </summary>
        private string _connectType = "Monitor";
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private Label label1;
        private TextBox tbConnString;
        private Button btTest;
        private Button btSave;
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
        public static FrmConnectDB FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmConnectDB();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }

        /// <summary>
        /// 连接类型："Monitor" 调度数据库，"Manage" 接口数据库。设置时显示该数据库当前的连接串。
        /// </summary>
        public string ConnectType
        {
            get { return _connectType; }
            set
            {
                _connectType = value;
                if (_connectType == "Manage")
                {
                    this.Text = "接口数据库连接";
                }
                else
                {
                    this.Text = "调度数据库连接";
                }
                groupBox1.Text = this.Text;
                // Re-reading the setting here discards whatever was typed for the previous type.
                tbConnString.Text = AppSettings.GetValue(ConnKey);
            }
        }

        /// <summary>
        /// 连接串的配置项
        /// </summary>
        private string ConnKey
        {
            get { return _connectType == "Manage" ? "ManConnString" : "ConnString"; }
        }

        /// <summary>
        /// 数据库提供方的配置项
        /// </summary>
        private string FactoryKey
        {
            get { return _connectType == "Manage" ? "ManDBFactory" : "DBFactory"; }
        }
        #endregion

        public FrmConnectDB()
        {
            InitializeComponent();
            _formInstance = this;
            // Must follow InitializeComponent, because the setter writes groupBox1 and
            // tbConnString.
            ConnectType = "Monitor";
        }

        #region 窗体方法
        /// <summary>
        /// 连接串不能为空
        /// </summary>
        private bool CheckInput()
        {
            // Whitespace-only input counts as empty.
            if (tbConnString.Text.Trim().Length == 0)
            {
                MessageBox.Show("数据库连接串不能为空！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                tbConnString.Focus();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 测试连接：DBOperator 按配置项名称读取连接串，所以先写入配置项，
        /// 打开一个新的 DBOperator，然后恢复原来的连接串。
        /// </summary>
        private void btTest_Click(object sender, EventArgs e)
        {
            if (!CheckInput()) return;
            // The saved value is captured before overwriting so the finally block can put it back.
            string old = AppSettings.GetValue(ConnKey);
            bool ok;
            AppSettings.SetValue(ConnKey, tbConnString.Text.Trim());
            try
            {
                // A fresh instance is needed because DBOperator reads the connection setting only
                // when it first connects.
                DBOperator test = new DBOperator(ConnKey, FactoryKey);
                // Open catches connection errors and returns false, so a bad string reports
                // failure instead of throwing.
                ok = test.Open();
                if (ok) test.Close();
            }
            finally
            {
                // Runs even if creating or opening the DBOperator throws, so the test does not
                // leave the typed string in the file.
                AppSettings.SetValue(ConnKey, old);
            }
            if (ok)
            {
                MessageBox.Show("数据库连接成功！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("数据库连接失败，请检查连接串！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// 保存连接串
        /// </summary>
        private void btSave_Click(object sender, EventArgs e)
        {
            if (!CheckInput()) return;
            // The trimmed text is saved, matching what the test used.
            AppSettings.SetValue(ConnKey, tbConnString.Text.Trim());
            MessageBox.Show("保存成功！重新启动系统后生效。", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Callers using ShowDialog can check for OK to know a new string was saved.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btClose_Click(object sender, EventArgs e)
        {
            // Cancel tells a ShowDialog caller that this button did not save anything.
            this.DialogResult = DialogResult.Cancel;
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
            this.label1 = new System.Windows.Forms.Label();
            this.tbConnString = new System.Windows.Forms.TextBox();
            this.btTest = new System.Windows.Forms.Button();
            this.btSave = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbConnString);
            this.groupBox1.Controls.Add(this.btTest);
            this.groupBox1.Controls.Add(this.btSave);
            this.groupBox1.Controls.Add(this.btClose);
            this.groupBox1.Location = new System.Drawing.Point(10, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(437, 164);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "数据库连接串：";
            // 
            // tbConnString
            // 
            this.tbConnString.Location = new System.Drawing.Point(18, 50);
            this.tbConnString.Multiline = true;
            this.tbConnString.Name = "tbConnString";
            this.tbConnString.Size = new System.Drawing.Size(401, 54);
            this.tbConnString.TabIndex = 1;
            // 
            // btTest
            // 
            this.btTest.Location = new System.Drawing.Point(18, 120);
            this.btTest.Name = "btTest";
            this.btTest.Size = new System.Drawing.Size(75, 28);
            this.btTest.TabIndex = 2;
            this.btTest.Text = "测试连接";
            this.btTest.UseVisualStyleBackColor = true;
            this.btTest.Click += new System.EventHandler(this.btTest_Click);
            // 
            // btSave
            // 
            this.btSave.Location = new System.Drawing.Point(181, 120);
            this.btSave.Name = "btSave";
            this.btSave.Size = new System.Drawing.Size(75, 28);
            this.btSave.TabIndex = 3;
            this.btSave.Text = "保　　存";
            this.btSave.UseVisualStyleBackColor = true;
            this.btSave.Click += new System.EventHandler(this.btSave_Click);
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(344, 120);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(75, 28);
            this.btClose.TabIndex = 4;
            this.btClose.Text = "关闭";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // FrmConnectDB
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(457, 181);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmConnectDB";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
