/*
 * Passes numbered messages from any thread to the main form's onMainMsg by posting them with
 * BeginInvoke, so background work never touches controls directly. Messages sent before the form
 * has a window handle are held in s_listWait. sendWaitMsg must be called once the handle exists to
 * post them in the order they were queued.
 */
using System;
using System.Collections.Generic;
using jallaza.project.jyq.JyqControls;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 向主线程（主窗体）投递消息，主窗体在 onMainMsg 里统一处理。
    /// 后台线程只能通过这里访问界面。
    /// </summary>
    public class CWin32Msg
    {
        public const int WM_MAIN_UPDATE_USER_INFO = 0x530;
        public const int WM_SETTING_SYNC = 0x531;
        public const int WM_MAIN_SYNC_USER_WIFI_ALTERED = 0x532;
        public const int WM_MAIN_UPDATE_RIGHT_CONT = 0x533;
        public const int WM_UPDATE_MAIN_DATA = 0x534;
        public const int WM_MAIN_RIGHT_COUNTT = 0x535;
        public const int WM_UPLOAD_RIGHT_COUNTT = 0x536;
        public const int WM_UPDATE_OP_LIST_TIME = 0x537;
        public const int WM_REPLACE_ALARM = 0x538;
        public const int WM_UPDATE_EXPORT_DATA = 0x539;

        // 主窗体句柄创建之前发出的消息，创建后按顺序投递
        private static List<int[]> s_listWait = new List<int[]>();

        public static void sendMsgToMainTread(int msg, int wParam = 0, int lParam = 0)
        {
            MainForm form = FormFactory.getMainForm();
            // With no form, or a disposed one, the message is dropped, not queued.
            if (form == null || form.IsDisposed)
            {
                return;
            }
            // The handle check and the add share a lock with the copy in sendWaitMsg. Because of
            // that, a message cannot be added to the list after the flush has already copied it.
            lock (s_listWait)
            {
                if (!form.IsHandleCreated)
                {
                    s_listWait.Add(new int[] { msg, wParam, lParam });
                    return;
                }
            }
            try
            {
                // BeginInvoke returns at once, so the sending thread does not wait for the main
                // thread to handle the message.
                form.BeginInvoke(new Action<int, int, int>(form.onMainMsg), msg, wParam, lParam);
            }
            catch (InvalidOperationException)
            {
                // 窗体已关闭
            }
        }

        /// <summary>
        /// 主窗体句柄创建后调用
        /// </summary>
        public static void sendWaitMsg()
        {
            List<int[]> list;
            lock (s_listWait)
            {
                // Copying and clearing under the lock lets the messages be posted outside it,
                // through the normal send path.
                list = new List<int[]>(s_listWait);
                s_listWait.Clear();
            }
            foreach (int[] item in list)
            {
                sendMsgToMainTread(item[0], item[1], item[2]);
            }
        }
    }
}
