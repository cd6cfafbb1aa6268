/*
 * Runs ModelMain.Upload on a background worker that merges repeated requests, so start calls made
 * during an upload lead to one more upload afterwards. If the upload throws, the ids of changes
 * not yet uploaded are copied into s_AltItemIds. The main form is then told through a posted
 * message, instead of its controls being touched from the worker thread.
 */
using System;
using System.Collections.Generic;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 后台上传线程：保存到本地文件，登录时再上传到服务器（ModelMain.Upload）。
    /// 上传中再次 start 时，本次完成后再上传一次
    /// </summary>
    public class CTreadUpLoad
    {
        // 还未上传到服务器的行 id（界面上标红）
        public static List<string> s_AltItemIds = new List<string>();

        static CQueuedThread s_thread = new CQueuedThread(run);

        public static void start()
        {
            s_thread.start();
        }

        /// <summary>
        /// 等正在进行的上传结束，不再继续排队的上传
        /// </summary>
        public static void stop()
        {
            s_thread.stop();
        }

        static void run()
        {
            try
            {
                ModelData.modelMain.Upload();
            }
            catch (Exception e)
            {
                // 连不上服务器：未上传的行标红，云图标显示未连接
                Log.Debug("CTreadUpLoad", e.Message + "  " + e.StackTrace);
                // The list is cleared and refilled rather than replaced, so code holding this list
                // reference sees the new ids.
                s_AltItemIds.Clear();
                s_AltItemIds.AddRange(ModelData.modelMain.cIdsUpdate.listAlterIds);
                // Only a message code is posted; the main form reads s_AltItemIds itself when it
                // handles the message.
                CWin32Msg.sendMsgToMainTread(CWin32Msg.WM_UPLOAD_RIGHT_COUNTT);
            }
        }
    }
}
