/*
 * Draws the monitored devices as image panels on a scrollable canvas, shows status messages, and
 * runs the background loop that starts and stops the scheduling services. The constructor builds
 * one panel per visible device from the database, then starts EngineLoop, which every 500 ms
 * compares the menu flags with what it has started and, while commands are enabled, polls device
 * state and issues commands. Worker threads call the public FlashPanit, refresh and text methods;
 * each updates shared data under a lock or looks up a panel, then hands the control change to the
 * UI thread without waiting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace ControlSystem
{
    /// <summary>
    /// 监控主界面：设备图形与状态栏。
    /// 调度线程也调用本窗体的方法，所以每个方法都转到界面线程上执行。
    /// </summary>
    public class FrmControlMonitor : DockContent
    {
        private static FrmControlMonitor _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel plMonitor;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tsStatus;
        private System.Windows.Forms.Timer timerFlash;
        private System.Windows.Forms.ToolTip toolTip1;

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

        #region 变量
        /// <summary>
        /// 设备图形控件，按控件名（T_Base_Device.F_ControlName）索引；构造后不再改变
        /// </summary>
        private Dictionary<string, Control> devices = new Dictionary<string, Control>();

        /// <summary>
        /// 状态栏信息（工作线程读写，另存一份，加锁）
        /// </summary>
        private string statusText = string.Empty;
        /// <summary>
        /// Guards statusText, which worker threads change and the UI thread reads.
        /// </summary>
        private object statusLock = new object();
        #endregion

        #region 属性
        /// <summary>
        /// 引用本窗体的实例
        /// </summary>
        public static FrmControlMonitor FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmControlMonitor();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmControlMonitor()
        {
            InitializeComponent();
            _formInstance = this;
            // Devices are loaded before the engine starts, so device updates coming from the
            // engine find their panels.
            LoadDevices();
            System.Threading.Thread engine = new System.Threading.Thread(EngineLoop);
            // A background thread does not keep the process alive after the main window closes.
            engine.IsBackground = true;
            engine.Start();
        }

        #region 调度线程
        /// <summary>
        /// 按菜单设置的标志启停调度线程：开始获取任务（ObtainManageTask）时获取任务，同时打开命令开关（Order）时拆分任务；
        /// 命令开关打开时读取PLC数据、监听堆垛机和AGV，并且每轮查询设备状态、下达命令。窗体关闭后结束已启动的线程
        /// </summary>
        private void EngineLoop()
        {
            // Each flag records what the loop has started, so Start and End calls happen only when
            // the wanted state changes, not on every pass.
            bool obtain = false, split = false, order = false;
            CGetState gs = new CGetState();
            CControl cc = new CControl();
            while (true)
            {
                // Read once per pass so all three checks see the same value.
                bool closed = this.IsDisposed;
                if (obtain != (CStaticClass.ObtainManageTask && !closed))
                {
                    obtain = !obtain;
                    if (obtain) CObtainTask.StartListen(); else CObtainTask.EndListen();
                }
                // Splitting follows obtain, not the raw flag: with ObtainManageTask on and Order
                // off only obtaining runs; turning Order on starts splitting and the listeners on
                // the next pass.
                if (split != (obtain && CStaticClass.Order))
                {
                    split = !split;
                    if (split) CDisassembleTask.StartListen(); else CDisassembleTask.EndListen();
                }
                if (order != (CStaticClass.Order && !closed))
                {
                    order = !order;
                    if (order) { CStaticClass.StartListenReturn(); CParseStack.StartListen(); CListenAGVState.StartListen(); }
                    else { CStaticClass.EndListenReturn(); CParseStack.EndListen(); CListenAGVState.EndListen(); }
                }
                // By this point a closed form has forced all three flags off and ended every
                // started service, so the thread can exit.
                if (closed)
                {
                    return;
                }
                if (order)
                {
                    gs.GetDeviceState();
                    cc.StartOrder();
                }
                // Sets the pass interval: flag changes and command cycles happen about every half
                // second plus the time the pass itself takes.
                System.Threading.Thread.Sleep(500);
            }
        }
        #endregion

        #region 窗体方法
        /// <summary>
        /// 为每个可视设备（F_DeviceVisual=1）建一个图形控件，按 F_Left、F_Top 放置，图片取 F_Picture 的文件名
        /// </summary>
        private void LoadDevices()
        {
            ResourceManager rm = new ResourceManager("ControlSystem.Properties.Resources", GetType().Assembly);
            // Only rows with F_DeviceVisual = 1 are loaded; F_Left and F_Top become the panel's
            // pixel position inside plMonitor.
            DataView dv = CStaticClass.dbo.ExceSQL("SELECT F_DeviceIndex, F_DeviceName, F_ControlName, F_Picture, F_Left, F_Top FROM T_Base_Device WHERE F_DeviceVisual=1").Tables[0].DefaultView;
            for (int i = 0; i < dv.Count; i++)
            {
                Panel pb = new Panel();// Mono draws a PictureBox with a stretched background image blank; a Panel shows it
                pb.Name = dv[i]["F_ControlName"].ToString();
                pb.Location = new Point(Convert.ToInt32(dv[i]["F_Left"]), Convert.ToInt32(dv[i]["F_Top"]));
                // The resource name is the file name up to its first dot: "crane.png" looks up
                // "crane"; a missing resource yields null.
                pb.BackgroundImage = (Image)rm.GetObject(dv[i]["F_Picture"].ToString().Split('.')[0]);
                // Panels without an image get a 32×32 placeholder size.
                pb.Size = pb.BackgroundImage != null ? pb.BackgroundImage.Size : new Size(32, 32);
                this.toolTip1.SetToolTip(pb, dv[i]["F_DeviceIndex"].ToString() + " " + dv[i]["F_DeviceName"].ToString());
                this.plMonitor.Controls.Add(pb);
                // Duplicate control names keep both panels on screen, but only the last one is
                // reachable through devices.
                devices[pb.Name] = pb;
            }
        }

        /// <summary>
        /// 在界面线程上执行：工作线程调用时异步转交，不等待
        /// </summary>
        private void OnUI(MethodInvoker work)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke returns at once, so worker threads do not wait for the UI; the
                // queued changes run later in call order.
                this.BeginInvoke(work);
            }
            else
            {
                work();
            }
        }

        /// <summary>
        /// 取得对象（状态栏 tsStatus）的文字
        /// </summary>
        public string GetObjectText(string name)
        {
            // Only the status label is supported; any other name gives an empty string.
            if (name != "tsStatus")
            {
                return string.Empty;
            }
            lock (statusLock)
            {
                return statusText;
            }
        }

        /// <summary>
        /// 状态栏 tsStatus 显示信息：新信息加在最前面，flash 为 true 时闪烁；text 为空时清除信息
        /// </summary>
        public void FlashPanit(string name, string text, bool flash)
        {
            if (name != "tsStatus")
            {
                return;
            }
            lock (statusLock)
            {
                if (text == string.Empty)
                {
                    statusText = string.Empty;
                }
                else
                {
                    // New text is prepended: after "A" then "B" the label reads "B；A"; passing
                    // empty text clears everything.
                    statusText = statusText == string.Empty ? text : text + "；" + statusText;
                }
            }
            OnUI(delegate
            {
                // Reads the text again when it runs, so every queued update shows the latest
                // accumulated message.
                this.tsStatus.Text = GetObjectText("tsStatus");
                this.tsStatus.ToolTipText = this.tsStatus.Text;
                // The flash value of the most recent call decides whether the timer keeps toggling
                // the color.
                this.timerFlash.Enabled = flash;
                this.tsStatus.ForeColor = flash ? Color.Red : SystemColors.ControlText;
            });
        }

        /// <summary>
        /// 设备图形换图片
        /// </summary>
        public void FlashPanit(string name, Image image)
        {
            ChangeDevice(name, delegate(Control c) { c.BackgroundImage = image; });
        }

        /// <summary>
        /// 设备图形移位置
        /// </summary>
        public void FlashPanit(string name, int top, int left)
        {
            ChangeDevice(name, delegate(Control c) { c.Location = new Point(left, top); });
        }

        /// <summary>
        /// 设备图形的图片布局
        /// </summary>
        public void FlashPanit(string name, ImageLayout layout)
        {
            ChangeDevice(name, delegate(Control c) { c.BackgroundImageLayout = layout; });
        }

        /// <summary>
        /// 设备图形显示或隐藏
        /// </summary>
        public void FlashPanit(string name, bool visible)
        {
            ChangeDevice(name, delegate(Control c) { c.Visible = visible; });
        }

        private void ChangeDevice(string name, Action<Control> change)
        {
            Control c;
            // Names with no panel are ignored without error.
            if (devices.TryGetValue(name, out c))
            {
                OnUI(delegate { change(c); });
            }
        }

        /// <summary>
        /// 设备指令队列刷新（转给任务列表）
        /// </summary>
        public void MonitorRefresh(object dataSource)
        {
            // Runs on the UI thread because FrmTaskList.FormInstance may create that form.
            OnUI(delegate { FrmTaskList.FormInstance.MonitorRefresh(dataSource); });
        }

        /// <summary>
        /// 调度任务队列刷新（转给任务列表）
        /// </summary>
        public void ManagerRefresh(object dataSource)
        {
            OnUI(delegate { FrmTaskList.FormInstance.ManagerRefresh(dataSource); });
        }

        /// <summary>
        /// 状态栏闪烁
        /// </summary>
        private void timerFlash_Tick(object sender, EventArgs e)
        {
            // Each 500 ms tick swaps between red and the normal text color, producing the flash.
            this.tsStatus.ForeColor = this.tsStatus.ForeColor == Color.Red ? SystemColors.ControlText : Color.Red;
        }
        #endregion

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.plMonitor = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.timerFlash = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // plMonitor
            // 
            this.plMonitor.AutoScroll = true;
            this.plMonitor.BackColor = System.Drawing.Color.White;
            this.plMonitor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plMonitor.Location = new System.Drawing.Point(0, 0);
            this.plMonitor.Name = "plMonitor";
            this.plMonitor.Size = new System.Drawing.Size(1028, 674);
            this.plMonitor.TabIndex = 0;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 674);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            this.statusStrip1.Size = new System.Drawing.Size(1028, 22);
            this.statusStrip1.TabIndex = 1;
            // 
            // tsStatus
            // 
            this.tsStatus.Name = "tsStatus";
            this.tsStatus.Size = new System.Drawing.Size(1013, 17);
            this.tsStatus.Spring = true;
            this.tsStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timerFlash
            // 
            this.timerFlash.Interval = 500;
            this.timerFlash.Tick += new System.EventHandler(this.timerFlash_Tick);
            // 
            // FrmControlMonitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1028, 696);
            this.CloseButtonVisible = false;
            this.Controls.Add(this.plMonitor);
            this.Controls.Add(this.statusStrip1);
            this.DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "FrmControlMonitor";
            this.Text = "监控界面";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
