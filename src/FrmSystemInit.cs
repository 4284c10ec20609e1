/*
 * Reloads the cached device data from the database when the operator confirms, but only while the
 * command switch CStaticClass.Order is off. During the reload, CStaticClass.DeviceInit is false.
 * The three CGetInfo loaders run in sequence, and CStaticClass.devinfo28 is then refreshed from
 * the new data. After that DeviceInit is set back to true and the form closes. A static field
 * holds the single open form.
 */
using System;
using System.Windows.Forms;
using Model;

namespace ControlSystem
{
    /// <summary>
    /// 系统初始化：重新装载启动时缓存的设备信息（出入库站台控制指令状态、设备报警信息、设备信息），
    /// 然后置 CStaticClass.DeviceInit。命令开关打开时，调度线程正在使用这些缓存，所以不允许初始化。
    /// </summary>
    public class FrmSystemInit : System.Windows.Forms.Form
    {
        /// <summary>
        /// Cleared in Dispose so FormInstance never returns a disposed form.
        /// </summary>
        private static FrmSystemInit _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private GroupBox groupBox1;
        private Label label1;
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
        public static FrmSystemInit FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmSystemInit();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmSystemInit()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        /// <summary>
        /// 初始化
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (CStaticClass.Order)
            {
                MessageBox.Show("请先关闭命令开关，再进行系统初始化！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (MessageBox.Show("您确认要重新装载设备信息吗？", "操作提示：", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
            {
                return;
            }
            // DeviceInit stays false until all three loaders and the devinfo28 lookup finish, so
            // code that checks it sees the caches as not ready in the meantime. This handler has
            // no catch, so an exception from a loader leaves DeviceInit false.
            CStaticClass.DeviceInit = false;
            CGetInfo.AddIOControlStatus();////缓存出入库站台控制指令状态
            CGetInfo.AddDeviceErrors(); ////缓存设备报警信息
            CGetInfo.AddDeviceInfo();////初始化设备信息
            // Read after AddDeviceInfo, so it comes from the freshly loaded device information
            // rather than the previous cache.
            CStaticClass.devinfo28 = CGetInfo.GetDeviceInfo(65534);
            CStaticClass.DeviceInit = true;
            MessageBox.Show("系统初始化完成！", "操作提示：", MessageBoxButtons.OK, MessageBoxIcon.Information);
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
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.btClose = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.btClose);
            this.groupBox1.Location = new System.Drawing.Point(10, 7);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(317, 154);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "系统初始化";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(285, 70);
            this.label1.TabIndex = 0;
            this.label1.Text = "从数据库重新装载设备信息、设备报警信息和出入库站台控制指令状态。\r\n\r\n初始化前请先关闭命令开关。";
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(19, 112);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(67, 28);
            this.button1.TabIndex = 1;
            this.button1.Text = "初 始 化";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btClose
            // 
            this.btClose.Location = new System.Drawing.Point(234, 112);
            this.btClose.Name = "btClose";
            this.btClose.Size = new System.Drawing.Size(67, 28);
            this.btClose.TabIndex = 2;
            this.btClose.Text = "关闭";
            this.btClose.UseVisualStyleBackColor = true;
            this.btClose.Click += new System.EventHandler(this.btClose_Click);
            // 
            // FrmSystemInit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(337, 173);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSystemInit";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "系统初始化";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
