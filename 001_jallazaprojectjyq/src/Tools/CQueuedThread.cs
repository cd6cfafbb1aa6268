/*
 * Runs one action on a background thread and merges repeated requests. A start that arrives during
 * a run only sets a flag, so exactly one more run follows, however many starts came in. m_thread
 * and m_bAgain are shared between the callers and the worker, and they are only read or changed
 * under m_lock.
 */
using System;
using System.Threading;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 后台工作线程：start 时没有在运行就开一个线程执行 work；
    /// 运行中再次 start 时，本次完成后再执行一次
    /// </summary>
    class CQueuedThread
    {
        Thread m_thread;
        bool m_bAgain;
        readonly object m_lock = new object();
        readonly Action m_work;

        public CQueuedThread(Action work)
        {
            m_work = work;
        }

        public void start()
        {
            lock (m_lock)
            {
                if (m_thread != null)
                {
                    m_bAgain = true;
                    return;
                }
                m_thread = new Thread(run);
                // Marked as background so a pending run does not keep the process alive after the
                // foreground threads end.
                m_thread.IsBackground = true;
                m_thread.Start();
            }
        }

        /// <summary>
        /// 等正在进行的一次结束，不再执行排队的一次
        /// </summary>
        public void stop()
        {
            Thread thread;
            lock (m_lock)
            {
                m_bAgain = false;
                thread = m_thread;
            }
            // Skipping the join when called from the worker itself avoids a thread waiting on
            // itself forever if stop is called from inside the work.
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        void run()
        {
            while (true)
            {
                m_work();
                lock (m_lock)
                {
                    // The flag check and the clearing of m_thread happen in the same lock. A start
                    // that arrives after this point therefore creates a new thread instead of
                    // setting a flag that nobody reads.
                    if (!m_bAgain)
                    {
                        m_thread = null;
                        return;
                    }
                    m_bAgain = false;
                }
            }
        }
    }
}
