/*
 * These tests check how CSetting.setData applies new settings, which messages it posts, and what
 * the settings and skin panels save. The form's handle is never created, so posted messages wait
 * in CWin32Msg's private static queue. The constructor takes that queue by reflection. setData
 * empties it, applies a copy of the current settings with one change, returns the first number of
 * each message posted, and empties it again. The type argument picks the source of the new
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;
using Newtonsoft.Json;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    public class SettingsTests : IDisposable
    {
        TestApp m_app = new TestApp();
        MainForm m_form;
        List<int[]> m_msgs;

        // 主窗体句柄没有建立时，消息排在 CWin32Msg 的等待队列里
        public SettingsTests()
        {
            ModelData.appConf = new CAppConf() { userKey = "tests-settings" };
            ModelData.setting = new CSetting();
            m_form = new MainForm();
            new FormFactory(m_form);
            m_msgs = (List<int[]>)typeof(CWin32Msg).GetField("s_listWait", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public void Dispose()
        {
            m_app.Dispose();
        }

        static CSetting copy(CSetting setting, Action<CSetting> alter)
        {
            // A JSON round trip gives a separate object, so changing it leaves ModelData.setting
            // untouched until setData applies it.
            CSetting ret = JsonConvert.DeserializeObject<CSetting>(JsonConvert.SerializeObject(setting));
            alter(ret);
            return ret;
        }

        List<int> setData(Action<CSetting> alter, int type = 0)
        {
            m_msgs.Clear();
            CSetting.setData(copy(ModelData.setting, alter), type);
            List<int> ret = m_msgs.Select(m => m[0]).ToList();
            m_msgs.Clear();
            return ret;
        }

        [Fact]
        public void EachChangePostsItsOwnMessage()
        {
            // A volume change posts no message, and each toggle below posts exactly one message
            // with its own number.
            Assert.Empty(setData(s => { s.remindSoundVolume = 10; }));
            Assert.Equal(new[] { 1295 }, setData(s => { s.hyperlinkDistinguish = !s.hyperlinkDistinguish; }));
            Assert.Equal(new[] { 1311 }, setData(s => { s.windowTop = !s.windowTop; }));
            Assert.Equal(new[] { 1315 }, setData(s => { s.desktopKeep = !s.desktopKeep; }));
            Assert.Equal(new[] { 1312 }, setData(s => { s.autoStart = !s.autoStart; }));
            // 皮肤只在皮肤面板建立后才通知
            Assert.Empty(setData(s => { s.skinProperty = "green"; }));
            // Once a skin panel exists, a change of skin type and skin property posts one message.
            FormFactory.s_FormSkin = new FormSkin();
            Assert.Equal(new[] { 1310 }, setData(s => { s.skinType = 1; s.skinProperty = "pinkrose"; }));
        }

        [Fact]
        public void StartUpIsRegisteredOnlyFromThePanelAndNotTakenFromTheServer()
        {
            bool bBefore = ModelData.setting.autoStart;
            // 从文件读取：取文件（注册表）里的值，不再注册
            Assert.Empty(setData(s => { s.autoStart = !bBefore; }, 1));
            Assert.Equal(!bBefore, ModelData.setting.autoStart);
            // 从服务器：保留本机的值
            Assert.Empty(setData(s => { s.autoStart = bBefore; s.remindKeepSecond = 30; }, 2));
            Assert.Equal(!bBefore, ModelData.setting.autoStart);
            Assert.Equal(30, ModelData.setting.remindKeepSecond);
        }

        [Fact]
        public void AnEmptyPushOnceEmailKeepsThePreviousAddress()
        {
            setData(s => { s.pushOnceEmail = "a@example.com"; });
            // An empty address from the server keeps the previous one, and a non-empty address
            // replaces it.
            setData(s => { s.pushOnceEmail = ""; }, 2);
            Assert.Equal("a@example.com", ModelData.setting.pushOnceEmail);
            setData(s => { s.pushOnceEmail = "b@example.com"; }, 2);
            Assert.Equal("b@example.com", ModelData.setting.pushOnceEmail);
        }

        [Fact]
        public void ATickOnTheSettingsPanelAppliesAndSavesAtOnce()
        {
            FormFactory.s_FormSetting = new FormSetting();
            CheckBox windowTop = FormFactory.s_FormSetting.Controls.OfType<CheckBox>().First(m => m.Text == "窗口置顶");
            // Ticking the box runs the panel's handler: the setting changes, one message is
            // posted, and the file is saved with bAlter set.
            windowTop.Checked = !ModelData.setting.windowTop;

            Assert.True(ModelData.setting.windowTop);
            Assert.Equal(new[] { 1311 }, m_msgs.Select(m => m[0]));
            CSaveData<CSetting> saved = CSetting.getSettingFromFile();
            Assert.True(saved.bAlter);
            Assert.True(saved.data.windowTop);
        }

        [Fact]
        public void AColourSkinRecoloursTheWindowAndIsSaved()
        {
            FormFactory.s_FormSkin = new FormSkin();
            CRButtonSolidColor button = FormFactory.s_FormSkin.Controls.OfType<CRButtonSolidColor>().First(m => (string)m.Tag == "red1");
            // OnClick is protected, so it is invoked by reflection on the "red1" button. The
            // colour goes to the setting, to the main form, to the skin panel, and to the saved
            // file.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });

            Assert.Equal("red1", ModelData.setting.skinProperty);
            Assert.Equal(FormSkin.listColorSolid["red1"].colorWinBack, m_form.BackColor);
            Assert.Equal(FormSkin.listColorSolid["red1"].colorWinBack, FormFactory.s_FormSkin.BackColor);
            Assert.Equal("red1", CSetting.getSettingFromFile().data.skinProperty);
        }

        [Fact]
        public void AnImageSkinStaysAnImageSkinAtStart()
        {
            ModelData.setting.skinType = 1;
            ModelData.setting.skinProperty = "pinkrose";
            // initBackColor leaves an image skin's type at 1 instead of turning it into a colour
            // skin.
            ModelData.setting.initBackColor();
            Assert.Equal(1, ModelData.setting.skinType);
        }
    }
}
