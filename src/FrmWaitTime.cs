/*
 * Edits the double-fork task wait time, in seconds, stored under the app setting key
 * DoubleForkWaitTime. Load shows the stored value. Saving validates the text, writes it to the
 * settings and mirrors it into CStaticClass.DoubleForkWaitTime, then closes the form. A rejected
 * entry restores the box from CStaticClass.DoubleForkWaitTime rather than from the settings.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;


namespace ControlSystem
{
    /// <summary>
    /// 设置双叉任务等待时间
    /// </summary>
    public class FrmWaitTime : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cached instance returned by FormInstance; each constructor call replaces it.
        /// </summary>
        private static FrmWaitTime _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbWaitTime;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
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
        }
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmWaitTime FormInstance
        {
            get
            {
                // Built lazily; after the setter stores null, the next access creates a new form.
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmWaitTime(); ;
                }
                return _formInstance;
            }

            set//设置器
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmWaitTime()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
       
        /// <summary>
        /// 保存设置
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                
                // The pattern accepts only digits with no leading zero, so "0", "-5", "05" and
                // "1.5" fail here before any parsing.
                string pattern = "^[1-9]\\d*$";
                // These two values only feed the warning text, and minWaitTime is then reused to
                // hold that message.
                string minWaitTime = "1";
                string maxWaitTime = "600";
                if (!Regex.IsMatch(tbWaitTime.Text.Trim(), pattern))
                {
                    minWaitTime = string.Format("双叉任务等待时间输入范围:{0}～{1}之间的整数!", minWaitTime, maxWaitTime);
                    tbWaitTime.Focus();
                    MessageBox.Show(minWaitTime, "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // The box is reset to the value held in memory, so the bad entry is discarded.
                    tbWaitTime.Text = CStaticClass.DoubleForkWaitTime;
                    tbWaitTime.Focus();
                    return;
                }

                // Accepted values are 1..300 seconds; for example, 300 passes and 301 is rejected,
                // and so is a number too large for an int.
                int waitTime;
                if (!int.TryParse(tbWaitTime.Text.Trim(), out waitTime) || waitTime <= 0 || waitTime > 300)
                {
                    minWaitTime = string.Format("双叉任务等待时间输入范围:{0}～{1}之间的整数!", minWaitTime, maxWaitTime);
                    MessageBox.Show(minWaitTime, "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    tbWaitTime.Text = CStaticClass.DoubleForkWaitTime;
                    tbWaitTime.Focus();
                    return;
                }

                //检查完成才允许做修改.

                CommonClassLib.AppSettings.SetValue("DoubleForkWaitTime", tbWaitTime.Text);
                // Settings are written before the in-memory copy, so both hold the same text after
                // a successful save.
                CStaticClass.DoubleForkWaitTime = tbWaitTime.Text;

                MessageBox.Show("保存成功！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
            catch (Exception exc)
            {
                throw exc;
            }
        }
        /// <summary>
        /// 装载窗体
        /// </summary>
        private void FrmWaitTime_Load(object sender, EventArgs e)
        {
            // Reads from the settings store rather than CStaticClass, so the box shows the last
            // saved value.
            tbWaitTime.Text = CommonClassLib.AppSettings.GetValue("DoubleForkWaitTime");
        }

        /// <summary>
        /// Closes without saving anything.
        /// </summary>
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
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbWaitTime = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btClose = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(19, 155);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(67, 28);
            this.button1.TabIndex = 0;
            this.button1.Text = "保　　存";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 78);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(149, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "双叉任务的最大等待时间：";
            // 
            // tbWaitTime
            // 
            this.tbWaitTime.Location = new System.Drawing.Point(199, 74);
            this.tbWaitTime.Name = "tbWaitTime";
            this.tbWaitTime.Size = new System.Drawing.Size(66, 21);
            this.tbWaitTime.TabIndex = 2;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(276, 78);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "秒";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btClose);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.tbWaitTime);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Location = new System.Drawing.Point(10, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(317, 194);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "双叉任务等待时间";
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(216, 155);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(67, 28);
            this.btClose.TabIndex = 7;
            this.btClose.Text = "关闭";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // FrmWaitTime
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(337, 213);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmWaitTime";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "双叉入库任务的最大等待时间";
            this.Load += new System.EventHandler(this.FrmWaitTime_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }


}
