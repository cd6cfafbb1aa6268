/*
 * Opens the help page through Process.Start and, if that throws, shows a message with the address
 * on the main form's center panel instead.
 */
using System;
using System.Diagnostics;
using jallaza.project.jyq.JyqControls;

namespace jallaza.project.jyq.Bussiness
{
    public class CUtils
    {
        public static string s_urlHelp = "https://www.memo-app.example/help.html";

        // 打开软件教程页面
        public static void showHelp()
        {
            try
            {
                Process.Start(s_urlHelp);
            }
            catch (Exception)
            {
                FormFactory.showMsg(FormFactory.getMainForm().panelCenter, "无法打开浏览器，教程地址：" + s_urlHelp);
            }
        }
    }
}
