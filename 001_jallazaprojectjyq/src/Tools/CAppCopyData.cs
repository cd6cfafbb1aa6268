/*
 * Records, with one small file per account in the login folder under the shared data directory,
 * which running process has logged in that account. A second instance on the same machine can then
 * detect it. The file is named by hashing the lower-cased user name, and it holds the owner's
 * process id. Occupying a new account deletes the file this process wrote before.
 */
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.Models;
using System;
using System.Diagnostics;
using System.IO;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 同一台电脑上（同一数据目录）运行的多个程序之间，记录哪个账号由哪个进程登录
    /// </summary>
    public class CAppCopyData
    {
        /// <summary>
        /// Path of the file this process last wrote. It is used to release the old account when a
        /// different one is occupied.
        /// </summary>
        private static string s_strFile;

        /// <summary>
        /// 账号已由本机另一个正在运行的程序登录时返回true；bOccupy为true且未被占用时，
        /// 由本程序占用该账号（同时释放本程序之前占用的账号）
        /// </summary>
        public static bool isLoginCurComputer(string userName, bool bOccupy)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return false;
            }
            string dir = Path.Combine(CAppConf.getPath(), "login");
            // Lower-casing first makes user names that differ only in case map to the same file.
            string file = Path.Combine(dir, CEncryptUtil.Md532(userName.ToLower()));
            Process cur = Process.GetCurrentProcess();
            try
            {
                if (File.Exists(file))
                {
                    int pid = int.Parse(File.ReadAllText(file).Trim());
                    // If the file holds this process's own id, the account is not reported as
                    // taken, and the file is rewritten when bOccupy is set.
                    if (pid != cur.Id)
                    {
                        Process other = Process.GetProcessById(pid);
                        // 进程号被重用时，进程启动时间晚于记录时间
                        if (!other.HasExited && other.StartTime <= File.GetLastWriteTime(file))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any failure while checking counts as not taken and falls through to here. This
            // covers unreadable content, a non-numeric id, or GetProcessById throwing because the
            // process is gone.
            if (bOccupy)
            {
                if (s_strFile != null && s_strFile != file)
                {
                    try { File.Delete(s_strFile); } catch (Exception) { }
                }
                Directory.CreateDirectory(dir);
                // The write time of this file is what later instances compare against the owner's
                // start time.
                File.WriteAllText(file, cur.Id.ToString());
                s_strFile = file;
            }
            return false;
        }
    }
}
