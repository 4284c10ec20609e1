/*
 * Starts the WinForms program: it opens the scheduling database, runs the login dialog, and only
 * after a successful login runs the main form.
 */
using System;
using System.Windows.Forms;

namespace ControlSystem
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：先登录，登录成功后打开主界面
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (!CStaticClass.dbo.Open())//调度数据库打不开时先设置连接（登录也要读它）
            {
                FrmConnectDB.FormInstance.ConnectType = "Monitor";
                FrmConnectDB.FormInstance.ShowDialog();
                // The program ends once the connection dialog closes, whatever its result, so
                // login is not reached on this start.
                return;
            }
            if (FrmLogin.FormInstance.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            CStaticClass.IfRemind = true;//退出时确认并结束各线程
            Application.Run(FrmMain.FormInstance);
        }
    }
}
