/*
 * Drives the sync runs. Each start first resets ModelMain's update timer and then asks a
 * background worker that merges requests to run updateSync. A start that comes in during a sync
 * results in one extra sync afterwards. Exceptions from a sync are only logged, so a failed run
 * leaves the worker ready for the next start.
 */
using System;
using System.Collections.Generic;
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

        static CQueuedThread s_thread = new CQueuedThread(run);

        /// <summary>
        /// 在主线程调用
        /// </summary>
        public static void start()
        {
            // The timer is reset before the run is queued, so calling start also restarts the
            // timer's countdown.
            ModelMain.startUpdateTimer();
            s_thread.start();
        }

        /// <summary>
        /// 等正在进行的同步结束，不再继续排队的同步
        /// </summary>
        public static void stop()
        {
            s_thread.stop();
        }

        static void run()
        {
            try
            {
                // modelMain can still be null before the data has loaded, in which case the run
                // does nothing.
                if (ModelData.modelMain != null)
                {
                    ModelData.modelMain.updateSync();
                }
            }
            catch (Exception e)
            {
                Log.Debug("CTreadUpdate", e.Message + "  " + e.StackTrace);
            }
        }
    }
}
