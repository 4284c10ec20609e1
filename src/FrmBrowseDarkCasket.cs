/*
 * Lets the user browse log files kept in subfolders of the current directory whose names end in
 * DarkCasket. Loading fills the folder list and selects the first entry, which fires the folder
 * handler to list that folder's .log files, newest first; choosing a file reads it into the
 * read-only text box. Each list entry is a path relative to its folder, and the file handler joins
 * it back onto the base directory and folder.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ControlSystem
{
    /// <summary>
    /// 浏览黑匣子文件：CCarryConvert 在当前目录下的 DarkCasket 和 &lt;名称&gt;DarkCasket 文件夹中写的 *.log 文件
    /// </summary>
    public class FrmBrowseDarkCasket : System.Windows.Forms.Form
    {
        private static FrmBrowseDarkCasket _formInstance = null;//定义本窗体的实例
        #region 窗体结构
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ComboBox cbFolder;
        private Label label2;
        private ListBox lbFiles;
        private TextBox tbContent;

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
        public static FrmBrowseDarkCasket FormInstance
        {
            get
            {
                if (_formInstance == null)//如果没有实例，则初始化一个新的实例
                {
                    _formInstance = new FrmBrowseDarkCasket();
                }
                return _formInstance;
            }
            set
            {
                _formInstance = value;
            }
        }
        #endregion

        public FrmBrowseDarkCasket()
        {
            InitializeComponent();
            _formInstance = this;
        }

        #region 窗体方法
        /// <summary>
        /// 黑匣子文件夹所在的目录：CCarryConvert 取程序集名称的完整路径的目录，即当前目录
        /// </summary>
        private static string BaseDir
        {
            // Read on every use, so a change of the process's current directory changes which
            // folders are listed.
            get { return Environment.CurrentDirectory; }
        }

        /// <summary>
        /// 装载窗体：列出黑匣子文件夹
        /// </summary>
        private void FrmBrowseDarkCasket_Load(object sender, EventArgs e)
        {
            tbContent.Text = "";
            lbFiles.Items.Clear();
            cbFolder.Items.Clear();
            // The pattern matches names ending in DarkCasket, including the plain DarkCasket
            // folder; sorting gives a stable alphabetical order.
            string[] dirs = Directory.GetDirectories(BaseDir, "*DarkCasket");
            Array.Sort(dirs);
            foreach (string dir in dirs)
            {
                cbFolder.Items.Add(Path.GetFileName(dir));
            }
            if (cbFolder.Items.Count > 0)
            {
                // Setting the index raises SelectedIndexChanged, which fills the file list; with
                // no folders both lists stay empty.
                cbFolder.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 列出所选文件夹中的文件，最新的在前
        /// </summary>
        private void cbFolder_SelectedIndexChanged(object sender, EventArgs e)
        {
            tbContent.Text = "";
            lbFiles.Items.Clear();
            if (cbFolder.SelectedItem == null) return;
            string dir = Path.Combine(BaseDir, cbFolder.SelectedItem.ToString());
            if (!Directory.Exists(dir)) return;
            // Subfolders are searched too, so nested logs appear with their subfolder in the
            // entry.
            FileInfo[] files = new DirectoryInfo(dir).GetFiles("*.log", SearchOption.AllDirectories);
            // Comparing b to a reverses the order, putting the most recently written file first.
            Array.Sort(files, delegate (FileInfo a, FileInfo b) { return b.LastWriteTime.CompareTo(a.LastWriteTime); });
            foreach (FileInfo fi in files)
            {
                // Dropping the folder path and its separator leaves a relative entry:
                // <dir>/sub/x.log is listed as sub/x.log.
                lbFiles.Items.Add(fi.FullName.Substring(dir.Length + 1));
            }
        }

        /// <summary>
        /// 显示所选文件的内容
        /// </summary>
        private void lbFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            tbContent.Text = "";
            if (cbFolder.SelectedItem == null || lbFiles.SelectedItem == null) return;
            string file = Path.Combine(Path.Combine(BaseDir, cbFolder.SelectedItem.ToString()), lbFiles.SelectedItem.ToString());
            // The file may have been removed since the list was built; the text box is then left
            // empty.
            if (!File.Exists(file)) return;
            //文件可能正在被写入，所以允许共享读写
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
            {
                tbContent.Text = sr.ReadToEnd();
            }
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
            this.cbFolder = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lbFiles = new System.Windows.Forms.ListBox();
            this.tbContent = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "黑匣子类别：";
            // 
            // cbFolder
            // 
            this.cbFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFolder.FormattingEnabled = true;
            this.cbFolder.Location = new System.Drawing.Point(12, 34);
            this.cbFolder.Name = "cbFolder";
            this.cbFolder.Size = new System.Drawing.Size(200, 20);
            this.cbFolder.TabIndex = 1;
            this.cbFolder.SelectedIndexChanged += new System.EventHandler(this.cbFolder_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 67);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(77, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "黑匣子文件：";
            // 
            // lbFiles
            // 
            this.lbFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.lbFiles.FormattingEnabled = true;
            this.lbFiles.ItemHeight = 12;
            this.lbFiles.Location = new System.Drawing.Point(12, 86);
            this.lbFiles.Name = "lbFiles";
            this.lbFiles.Size = new System.Drawing.Size(200, 508);
            this.lbFiles.TabIndex = 3;
            this.lbFiles.SelectedIndexChanged += new System.EventHandler(this.lbFiles_SelectedIndexChanged);
            // 
            // tbContent
            // 
            this.tbContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbContent.Location = new System.Drawing.Point(224, 12);
            this.tbContent.Multiline = true;
            this.tbContent.Name = "tbContent";
            this.tbContent.ReadOnly = true;
            this.tbContent.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbContent.Size = new System.Drawing.Size(756, 582);
            this.tbContent.TabIndex = 4;
            this.tbContent.WordWrap = false;
            // 
            // FrmBrowseDarkCasket
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 606);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbFolder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbFiles);
            this.Controls.Add(this.tbContent);
            this.Name = "FrmBrowseDarkCasket";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "浏览黑匣子文件";
            this.Load += new System.EventHandler(this.FrmBrowseDarkCasket_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
