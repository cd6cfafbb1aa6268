/*
 * Starts the program: an optional JYQ_SERVER environment variable overrides the server base
 * address, then the main form is created and registered with FormFactory, data is loaded, the form
 * is initialized and its message loop runs.
 */
using System;
using System.Windows.Forms;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq
{
    static class Program
    {
        /// <summary>
        /// 程序入口：环境变量 JYQ_SERVER 设置时用它作为同步服务器地址
        /// </summary>
        [STAThread]
        static void Main()
        {
            string strServer = Environment.GetEnvironmentVariable("JYQ_SERVER");
            if (!string.IsNullOrEmpty(strServer))
            {
                // Adds a trailing slash so relative paths such as user/login can be appended
                // directly.
                CHttp.s_Server = strServer.EndsWith("/") ? strServer : strServer + "/";
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // 主窗体先建立（读取设置时要用到编辑区），读取数据后再建立工具栏和分类栏
            MainForm mainForm = new MainForm();
            new FormFactory(mainForm);
            ModelData.initData();
            mainForm.init();
            Application.Run(mainForm);
        }
    }
}
