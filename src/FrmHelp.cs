/*
 * A dockable panel that shows fixed help text describing each main-window menu, in a read-only
 * multiline text box that fills the panel. Its close button is hidden, and it may dock on any of
 * the four sides. A single instance is kept in a static field: FormInstance creates one on demand,
 * the constructor registers itself, and Dispose clears the field so a later request builds a new
 * panel.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace ControlSystem
{
    /// <summary>
    /// 帮助：主界面各菜单的说明
    /// </summary>
    public class FrmHelp : DockContent
    {
        private static FrmHelp _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox tbHelp;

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
        public static FrmHelp FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmHelp();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmHelp()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.tbHelp = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tbHelp
            // 
            this.tbHelp.BackColor = System.Drawing.SystemColors.Window;
            this.tbHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbHelp.Location = new System.Drawing.Point(0, 0);
            this.tbHelp.Multiline = true;
            this.tbHelp.Name = "tbHelp";
            this.tbHelp.ReadOnly = true;
            this.tbHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbHelp.Size = new System.Drawing.Size(1284, 244);
            this.tbHelp.TabIndex = 0;
            this.tbHelp.Text = "自动化物流监控调度系统　菜单说明\r\n" +
                "\r\n" +
                "【获取任务】\r\n" +
                "　开始获取任务：从管理系统接口数据库读取出入库任务，并拆分成设备指令。\r\n" +
                "　停止获取任务：不再读取新任务，已有的任务继续执行。\r\n" +
                "【任务管理】\r\n" +
                "　设备指令队列管理：查看设备指令队列；在指令上点右键，可手工完成、删除或异常完成指令。\r\n" +
                "　调度任务管理：查看调度任务；在任务上点右键，可手工完成、删除或异常完成任务。\r\n" +
                "　下达手工任务：向单个设备下达指令。\r\n" +
                "　下达自动任务：选择任务类型、起点和终点（巷道时再选货位），生成自动任务。\r\n" +
                "【调度控制】\r\n" +
                "　打开命令开关：连接设备，开始向设备发送指令、读取设备状态。\r\n" +
                "　关闭命令开关：停止向设备发送指令。\r\n" +
                "【系统设置】\r\n" +
                "　设备状态：查看设备，修改设备的执行状态、故障状态、调度预约锁、逻辑有物和名称。\r\n" +
                "　路径信息：查看路径及其包含的设备，启用或禁用路径。\r\n" +
                "　清除记录信息：删除一个月以前的任务备份记录。\r\n" +
                "　调度数据库连接、接口数据库连接：设置两个数据库的连接。\r\n" +
                "　数据备份：备份调度系统数据库，备份黑匣子文件。\r\n" +
                "【数据查询】\r\n" +
                "　查询任务历史记录：按日期查询已完成的设备指令及其开始、结束时间。\r\n" +
                "　查询设备报警记录：按设备和日期查询设备的报警记录。\r\n" +
                "　浏览黑匣子文件：查看通讯和操作日志。\r\n" +
                "【用户管理】\r\n" +
                "　用户及权限管理：增加、修改、删除用户。\r\n" +
                "　当前用户密码修改：修改登录用户的密码。\r\n" +
                "\r\n" +
                "主界面显示可视设备的图形：正常、有货、故障各用一种颜色。底部状态栏显示运行中的提示和错误，有新错误时闪烁；鼠标停在状态栏上可看全部信息。\r\n" +
                "窗口下方的标签（任务列表、报警信息、帮助）：点击或鼠标停留即展开，点击标题栏右侧的按钮可固定或重新隐藏。\r\n" +
                "托盘图标的右键菜单：显示主界面、最小化窗口、打开或关闭命令开关。关闭主窗口即退出系统。";
            // 
            // FrmHelp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1284, 244);
            this.CloseButtonVisible = false;
            this.Controls.Add(this.tbHelp);
            this.DockAreas = ((WeifenLuo.WinFormsUI.Docking.DockAreas)((((WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop) 
            | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom)));
            this.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "FrmHelp";
            this.Text = "帮助";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
