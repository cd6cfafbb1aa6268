/*
 * Merges notes written under the local, not-logged-in user into the account that just logged in.
 * It reads the local data by briefly switching appConf.userKey and restoring it. It keeps only
 * tags that have text, then asks whether to upload them. It loads the account's file, first
 * filling it from the server when the file is empty and the server is reachable. If the user
 * agrees, the local tags are appended and marked altered so the next sync uploads them, the
 * account file is saved, and the local file is cleared.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls.window
{
    /// <summary>
    /// 登录后检查免登录时记的笔记（本地用户的数据）。有内容时询问，确认后并入登录账户的本地数据，
    /// 标记为变更，随后的同步把它们上传；本地用户的数据随即清除，不会再次并入。
    /// 本机第一次登录该账户时先取得账户的全部数据，不再另建默认分类
    /// </summary>
    public class FormIsUpDefault
    {
        /// <summary>
        /// 在登录成功后、读入账户数据（ModelData.initData）之前调用
        /// </summary>
        public static void checkIfUpdefault()
        {
            string userKey = ModelData.appConf.userKey;
            // getDataFromFile and clearFile read the current userKey. The key is swapped to the
            // local user only around those calls and then put back.
            ModelData.appConf.userKey = CAppConf.LOCAL_USER_KEY;
            ModelMain local = ModelMain.getDataFromFile(0);
            ModelData.appConf.userKey = userKey;
            // 只带有内容的分类
            local.data.RemoveAll(m => !m.data.listLines.Any(l => !string.IsNullOrEmpty(l.text)));
            // When there is no main form, nothing is asked and non-empty local data is always
            // uploaded.
            bool bUp = local.data.Count() > 0 && (FormFactory.getMainForm() == null || MessageBox.Show(FormFactory.getMainForm(),
                "免登录时记录的内容是否上传到当前账户？", "上传本地数据", MessageBoxButtons.YesNo) == DialogResult.Yes);

            ModelMain user = ModelMain.getDataFromFile(1);
            // The server fetch runs only when the account has no tags on this machine and a server
            // connection is configured. This avoids adding the local tags to an empty account
            // before its real data arrives.
            if (user.data.Count() == 0 && ModelData.appConf.isConnServ())
            {
                try
                {
                    user.combinServ(user.getDataFromServ(1));
                    user.setDataToFile(7);
                }
                catch (Exception e)
                {
                    // On failure the error is only logged, and the merge continues with whatever
                    // the account file held.
                    Log.Debug("checkIfUpdefault", e.Message);
                }
            }
            if (!bUp)
            {
                return;
            }
            bool bHasSel = user.data.Any(m => m.tag.select);
            foreach (ModelTagAndData d in local.data)
            {
                // If the account has no selected tag, only the first merged local tag becomes
                // selected. Every other merged tag is deselected.
                d.tag.select = !bHasSel && d == local.data[0];
                user.data.Add(d);
            }
            local.setAllAltered();
            user.listAlterIds.AddRange(local.listAlterIds);
            user.bTagAlter = true;
            user.setDataToFile(6);

            // The local file is cleared under the local key, so the same notes cannot be merged a
            // second time.
            ModelData.appConf.userKey = CAppConf.LOCAL_USER_KEY;
            local.clearFile();
            ModelData.appConf.userKey = userKey;
        }
    }
}
