using System;
using System.Collections.Generic;
using System.Threading;
using jallaza.project.jyq.Models;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 后台更新线程：每次 start 立即同步一次（ModelMain.updateSync），并重新开始定时器，
    /// 定时器到时（ModelMain.cbUpdateTimer）再调用 start，形成定时更新
    /// </summary>
    public class CTreadUpdate
    {
        // 合并时被其他终端删除的行 id，主线程取走后清空
        public static List<string> s_delItemIds = new List<string>();

        static Thread s_thread;
        static bool s_bAgain;
        static object s_lock = new object();

        /// <summary>
        /// 在主线程调用
        /// </summary>
        public static void start()
        {
            ModelMain.startUpdateTimer();
            lock (s_lock)
            {
                if (s_thread != null)
                {
                    s_bAgain = true;
                    return;
                }
                s_thread = new Thread(run);
                s_thread.IsBackground = true;
                s_thread.Start();
            }
        }

        /// <summary>
        /// 等正在进行的同步结束，不再继续排队的同步
        /// </summary>
        public static void stop()
        {
            Thread thread;
            lock (s_lock)
            {
                s_bAgain = false;
                thread = s_thread;
            }
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        static void run()
        {
            while (true)
            {
                try
                {
                    if (ModelData.modelMain != null)
                    {
                        ModelData.modelMain.updateSync();
                    }
                }
                catch (Exception e)
                {
                    Log.Debug("CTreadUpdate", e.Message + "  " + e.StackTrace);
                }
                lock (s_lock)
                {
                    if (!s_bAgain)
                    {
                        s_thread = null;
                        return;
                    }
                    s_bAgain = false;
                }
            }
        }
    }
}
