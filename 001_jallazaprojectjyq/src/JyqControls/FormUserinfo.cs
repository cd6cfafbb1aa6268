/*
 * Shows the signed-in account's round avatar, name, user ID and whether a lock-screen password is
 * set, with a button to sign out. The constructor builds the four child controls and hands
 * ctr_Resize to initPanel for layout. ctr_show fills the controls from ModelData.userConf each
 * time the panel is shown, and gets the avatar through getAvatar. Signing out clears the saved
 * credentials in ModelData.appConf, stops the upload and update threads, reloads the app and
 * replaces the login form with a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.JyqControls
{
    /// <summary>
    /// 账户信息：头像、名字和服务器给的其他信息，可退出登录
    /// </summary>
    public class FormUserinfo : CWinBase
    {
        /// <summary>
        /// Static and scaled when the class is first used; it sets both the PictureBox size and the
        /// target size of the circular crop.
        /// </summary>
        private static Size s_sizeAvatar = CWidgetScale.getScaleSize(new Size(80, 80));
        private PictureBox m_pictureAvatar;
        private Label m_labelName;
        private Label m_labelInfo;
        private CLabel m_buttonLogout;

        public FormUserinfo()
        {
            this.Font = new Font("Arial", 12f, FontStyle.Regular, GraphicsUnit.Pixel);
            m_pictureAvatar = new PictureBox();
            m_pictureAvatar.Size = s_sizeAvatar;
            m_pictureAvatar.BackColor = Color.Transparent;

            m_labelName = new Label();
            m_labelName.AutoSize = false;
            m_labelName.BackColor = Color.Transparent;
            m_labelName.Font = new Font("Arial", 16f, FontStyle.Bold, GraphicsUnit.Pixel);
            m_labelName.TextAlign = ContentAlignment.MiddleCenter;
            m_labelName.Size = new Size(260, 30);

            m_labelInfo = new Label();
            m_labelInfo.AutoSize = false;
            m_labelInfo.BackColor = Color.Transparent;
            m_labelInfo.Size = new Size(260, 120);
            m_labelInfo.TextAlign = ContentAlignment.TopCenter;

            m_buttonLogout = new CLabel();
            m_buttonLogout.Text = "退出登录";
            m_buttonLogout.Size = new Size(200, 32);
            m_buttonLogout.setSelected();
            m_buttonLogout.Click += new EventHandler(buttonLogout_Click);

            this.Controls.Add(m_pictureAvatar);
            this.Controls.Add(m_labelName);
            this.Controls.Add(m_labelInfo);
            this.Controls.Add(m_buttonLogout);
            initPanel(ctr_Resize);
        }

        public override void ctr_show()
        {
            fillParent();
            CRetUserInfo info = ModelData.userConf.cRetUserInfo;
            // The server's name is used when present; an empty one falls back to the name last
            // used to sign in.
            m_labelName.Text = string.IsNullOrEmpty(info.userName) ? ModelData.appConf.lastLoginName : info.userName;
            m_labelInfo.Text = "用户ID：" + info.userId + "\n\n锁屏密码：" + (string.IsNullOrEmpty(info.lockScreenPassword) ? "未设置" : "已设置");
            // The new image is set before the old one is disposed, so the PictureBox never holds a
            // disposed image; getAvatar may return null, which just clears the picture.
            Image imgOld = m_pictureAvatar.Image;
            m_pictureAvatar.Image = getAvatar();
            if (imgOld != null)
            {
                imgOld.Dispose();
            }
        }

        private void ctr_Resize(object sender, EventArgs e)
        {
            // Controls are centred horizontally and stacked top to bottom, each placed below the
            // previous one's Bottom with a scaled gap, so this order must be kept.
            int nTop = CWidgetScale.getScale(40);
            m_pictureAvatar.Location = new Point((this.Width - m_pictureAvatar.Width) / 2, nTop);
            m_labelName.Location = new Point((this.Width - m_labelName.Width) / 2, m_pictureAvatar.Bottom + CWidgetScale.getScale(10));
            m_labelInfo.Location = new Point((this.Width - m_labelInfo.Width) / 2, m_labelName.Bottom + CWidgetScale.getScale(10));
            m_buttonLogout.Location = new Point((this.Width - m_buttonLogout.Width) / 2, m_labelInfo.Bottom + CWidgetScale.getScale(20));
        }

        /// <summary>
        /// 同步时保存的头像文件（avatar.*，没有时下载）裁成圆形；账户没有头像时返回 null
        /// </summary>
        private static Image getAvatar()
        {
            string strUrl = ModelData.userConf.cRetUserInfo.avatar;
            if (string.IsNullOrEmpty(strUrl))
            {
                return null;
            }
            try
            {
                string strPath = CSerialize.getPath();
                // Picks the most recently written avatar.* file in the save folder, or null when
                // the folder does not exist; it is called before and after downloading so the
                // downloaded file is found.
                Func<string> getFile = () => Directory.Exists(strPath) ? Directory.GetFiles(strPath, "avatar.*").OrderByDescending(m => File.GetLastWriteTime(m)).FirstOrDefault() : null;
                if (getFile() == null)
                {
                    CHttp.SaveImageFromWeb(strUrl, strPath, "avatar");
                }
                string strFile = getFile();
                if (strFile != null)
                {
                    // The file is read fully into memory first, so the Image is decoded from bytes
                    // rather than from an open file.
                    using (Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(strFile))))
                    {
                        // Crops the centred square: a 300×200 image gives side 200 and rectangle
                        // (50, 0, 200, 200), which CDraw.CutEllipse cuts to a circle of
                        // s_sizeAvatar.
                        int nSide = Math.Min(img.Width, img.Height);
                        Rectangle rect = new Rectangle((img.Width - nSide) / 2, (img.Height - nSide) / 2, nSide, nSide);
                        return CDraw.CutEllipse(img, rect, s_sizeAvatar);
                    }
                }
            }
            catch (Exception e)
            {
                // A failed download, read or decode is logged, and the method falls through to
                // return null.
                Log.Debug("FormUserinfo.getAvatar", e.Message);
            }
            return null;
        }

        /// <summary>
        /// 退出登录：保存的登录凭据作废，回到登录界面
        /// </summary>
        private void buttonLogout_Click(object sender, EventArgs e)
        {
            // Background upload and update work is stopped before the token is cleared.
            CTreadUpLoad.stop();
            CTreadUpdate.stop();
            // Only the saved entry for the last signed-in name is invalidated: its token is
            // emptied, auto sign-in is turned off and it is marked as expired.
            CAppConf.CInfoNoLogin item = ModelData.appConf.listInfoNoLogin.Find(m => m.userName == ModelData.appConf.lastLoginName);
            if (item != null)
            {
                item.accessTokenS = string.Empty;
                item.bAutoLanding = false;
                item.bTokenOutdate = true;
            }
            ModelData.appConf.bLogin = false;
            ModelData.appConf.accessToken = string.Empty;
            ModelData.appConf.bNotLoginClick = false;
            this.Hide();
            ToolsControl.reloadApp();
            FormFactory.s_showLogin = true;
            FormFactory.getMainForm().mainEditor.Enabled = false;
            // 重新建立登录面板，显示保存的账号的当前状态
            if (FormFactory.s_FormLogin != null)
            {
                // The old login form is disposed so showForm, which gets the field by ref, builds
                // the login panel again.
                FormFactory.s_FormLogin.Dispose();
            }
            FormFactory.showForm<FormLogin>(ref FormFactory.s_FormLogin);
        }
    }
}
