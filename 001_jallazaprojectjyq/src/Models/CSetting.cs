/*
 * Holds the user settings and moves them between the shared ModelData.setting, a local "setting"
 * file, the server and the settings form. updateSetting picks the source by type, and setData
 * installs the chosen object. setData compares it with the previous one, posting main-thread
 * messages or resizing the editor font only for fields that changed. Local saves carry a bAlter
 * flag: true after a local change, reset to false once the server accepts the upload, so unsent
 * edits are pushed on the next local load. The class also applies skin colours or images to open
 * forms and reads the autostart state from the registry.
 */
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace jallaza.project.jyq.Models
{
    public class CSetting
    {
        /// <summary>
        /// setSettingToServ overwrites this with ModelData.modelMain.version before every upload.
        /// </summary>
        public string version;        //设置版本号
        public bool windowTop;            //窗口置顶
        public bool autoStart;            //开机启动
        public bool hyperlinkDistinguish; //识别网址
        public int shortcutOperation; //搜索快捷操作
        public int contentFontSize;   //主编辑框字体大小
        public string remindTypes = "1,2"; // 显示的提醒（1.指定时间提醒 2。重要提醒）
        public int remindKeepSecond; //提醒自动关闭间隔，为0则不自动关闭
        public string remindTextColor = "#000000";  //提醒文字颜色
        public int remindSoundKeepSecond = 15; //提醒声音持续时间
        public int remindSoundVolume = 70;     //提醒声音大小

        public string remindSoundName = "标准铃声1"; //提醒声音文件名
        public string remindSoundPath = "";      //提醒声音文件路径

        /// <summary>
        /// Only SKIN_TYPE.SKIN_COLOR selects the colour table; any other value is handled as an
        /// image skin by getTitleBackCol and setBackColor.
        /// </summary>
        public int skinType;          //皮肤，图片为(1)或颜色（0）
        /// <summary>
        /// Key into FormSkin.listColorSolid or FormSkin.dicSkinImag, depending on skinType; the
        /// skin methods ignore values shorter than two characters.
        /// </summary>
        public string skinProperty = "dark";  //皮肤属性，

        public string pushOnceEmail;      //推送一次地址
        public string timerPushCTypes = "1";  //推送的类型（1。邮件，2.微信...）
        public string timerPushEmail = string.Empty;      //定时发送邮箱
        public int timerPushCycle = 1;        //发送周期（小时--》毫秒）
        public string timerPushCycleTime = "";//定

        public int importantRemindInterval = 5;  //重要事项提示间隔(分钟)
        public int wifiSilenceRemindInterval;  //wifi静音提醒(分钟)
        public bool remindTop;   //窗口置顶（提醒）
        public bool desktopKeep; //窗口贴图（前端显示）
        

        /// <summary>
        /// Static, so it is shared by every instance: it holds the last server message from
        /// getSettingFromServ or setSettingToServ, or the success text preset by updateSetting case
        /// 3.
        /// </summary>
        public static string s_msgServ = string.Empty;
     
        /// <summary>
        /// Repeats the field initializers and also sets pushOnceEmail to empty; version stays null,
        /// and wifiSilenceRemindInterval, remindTop and desktopKeep keep their zero and false
        /// defaults.
        /// </summary>
        public CSetting()
        {
            windowTop = false;
            autoStart = false;
            hyperlinkDistinguish = true;
            shortcutOperation = 1;
            contentFontSize = 14;
            remindTypes = "1,2";
            remindKeepSecond = 0;
            remindTextColor = "#000000";
            remindSoundKeepSecond = 15;
            remindSoundVolume = 70;
            remindSoundName = "标准铃声1";
            remindSoundPath = "";
            skinType = SKIN_TYPE.SKIN_COLOR;
            skinProperty = "dark";
            this.timerPushCTypes = "1";
            this.timerPushEmail = string.Empty;
            timerPushCycle = 1;//发送周期（小时--》毫秒）
            timerPushCycleTime = "";//定
            this.pushOnceEmail = string.Empty;
            this.importantRemindInterval = 5;
        }

        /// <summary>
        /// nAutoStartType 0 (from the form) posts the autostart message when autoStart changed, 2
        /// (from the server) keeps the previous autoStart, and 1 (from the file) does neither. When
        /// there was no previous setting, every check below fires except the two autostart ones.
        /// </summary>
        public static void setData(CSetting settingIn, int nAutoStartType = 0)
        {
            // The old object is kept before the swap, because each check below compares it with
            // the new one.
            CSetting settingTmp = ModelData.setting;
            ModelData.setting = settingIn;

            if (settingTmp == null || settingTmp.skinType != ModelData.setting.skinType
                    || settingTmp.skinProperty != ModelData.setting.skinProperty)
            {
                // The skin message is only posted while the skin form exists.
                if (FormFactory.s_FormSkin != null)
                {
                    CWin32Msg.sendMsgToMainTread(1310, 0, 0);
                }
            }
            if (settingTmp == null || settingTmp.hyperlinkDistinguish != ModelData.setting.hyperlinkDistinguish)
            {
                CWin32Msg.sendMsgToMainTread(1295, 0, 0);
            }

            if (nAutoStartType == 0 && settingTmp != null && settingTmp.autoStart != ModelData.setting.autoStart)
            {
                CWin32Msg.sendMsgToMainTread(1312, 0, 0);
            }
            if (nAutoStartType == 2 && settingTmp != null)
            {
                // The incoming autoStart is discarded, so a server value can never change it.
                ModelData.setting.autoStart = settingTmp.autoStart;
            }
            if (settingTmp == null || settingTmp.windowTop != ModelData.setting.windowTop)
            {
                CWin32Msg.sendMsgToMainTread(1311, 0, 0);
            }
            if (settingTmp == null || ModelData.setting.contentFontSize != settingTmp.contentFontSize)
            {
                // Font size is applied directly instead of by message, so the main form and its
                // editor must already exist.
                FormFactory.getMainForm().mainEditor.setContentFontSize();
            }
            // A blank incoming pushOnceEmail keeps the old address, so once set it is never
            // cleared through this path.
            if (settingTmp != null && string.IsNullOrEmpty(ModelData.setting.pushOnceEmail))
            {
                ModelData.setting.pushOnceEmail = settingTmp.pushOnceEmail;
            }

            if (settingTmp == null || settingTmp.desktopKeep != ModelData.setting.desktopKeep)
            {
                CWin32Msg.sendMsgToMainTread(1315, 0, 0);
            }
        }


        //从本地取得系统设置信息
        public static CSaveData<CSetting> getSettingFromFile()
        {
            // CSaveData wraps the setting together with its bAlter flag; the result of getData is
            // used without a null check.
            CSaveData<CSetting> dataRet = null;
            string strContent = CSerialize.readContent("setting");
            dataRet = CSaveData<CSetting>.getData(strContent);
            // Missing or unreadable content falls back to default settings.
            if (dataRet.data == null)
            {
                dataRet.data = new CSetting();
            }
            // The stored autoStart is always replaced by the actual registry state.
            dataRet.data.autoStart = isSysAutoStart();
            string strTmp = CSaveData<CSetting>.stringify(dataRet.data, true);
            Log.Debug("getSettingFromFile 从文件 取得:", strTmp);
            return dataRet;
        }

        //将设置保存到本地
        public static void setSettingToFile(CSetting settingIn, bool bAlter)
        {
            // bAlter is saved with the data; true marks local changes that the server has not yet
            // taken.
            string strContent = CSaveData<CSetting>.stringify(settingIn, bAlter);
            CSerialize.WriteContent("setting", strContent);
            Log.Debug("getSettingFromFile 保存到文件:", strContent);
        }

        //从服务器端，取得系统设置信息
        public static CSetting getSettingFromServ()
        {
            // Returns null on any non-success code, but s_msgServ is updated either way; the
            // request body is empty.
            CSetting dataRet = null;
            string strJsonPara = string.Empty;
            List<string> listRet = CHttp.HttpPostToServer("/user/sysSet", strJsonPara, 0);
            CRetData<CSetting> crdRet = CRetData<CSetting>.getData(listRet);
            if (crdRet.code == CRetData<CSetting>.SUCCESS_CODE)
            {
                dataRet = crdRet.data;
            }
            s_msgServ = crdRet.msg;
            string strTmp = CSaveData<CSetting>.stringify(ModelData.setting, true);
            Log.Debug("getSettingFromServ 从服务器 取得:", strTmp);
            return dataRet;
        }

        //将设置保存到服务器上
        public static bool setSettingToServ(CSetting settingIn)
        {
            // Returns true only when modelMain exists, the server reports success and result is
            // true.
            bool bRet = false;
            string strContent = CSaveData<CSetting>.stringify(settingIn, true);
            Log.Debug("setSettingToServ 保存到服务器", strContent);
            if (ModelData.modelMain != null)
            {
                settingIn.version = ModelData.modelMain.version;
                string strParam = CSerialize.connFields<CSetting>(settingIn); //序列化存储字段
                List<string> listRet = CHttp.HttpPostToServer("/user/sysSet/modify", strParam, 0);
                CRetData<CRetRetVer> data = CRetData<CRetRetVer>.getData(listRet);
                if (data.code == CRetData<CRetRetVer>.SUCCESS_CODE && data.data.result)
                {
                    try
                    {
                        // The server version is adopted only when it is exactly one higher: local
                        // "7" and server "8" gives 8, while server "9" leaves 7. A parse failure
                        // is swallowed and the method still returns true.
                        if (int.Parse(data.data.version) - int.Parse(ModelData.modelMain.version) == 1)
                        {
                            ModelData.modelMain.version = data.data.version;
                        }
                    }
                    catch { }
                    bRet = true;
                }
                s_msgServ = data.msg;
            }
            return bRet;
        }
      
        //根据操作类型更新设置，0表示从服务，1表示优先从本地，2表示从界面
        public static void updateSetting(int type)
        {
            // type 0 loads from the server, 1 loads from the file and pushes unsent edits, 2 takes
            // the form's values, and 3 uploads the current ModelData.setting; other values do
            // nothing.
            string strTmp = string.Empty;
            switch (type)
            {
                case 0:  //从服务器取得，若有更新则更新
                    if (ModelData.appConf.isConnServ())
                    {
                        CSetting settingTmp = getSettingFromServ();
                        if (settingTmp != null)
                        {//这个时候应该存储到文件中
                            // Applied with nAutoStartType 2, then written with bAlter false,
                            // because it already matches the server.
                            setData(settingTmp, 2);

                            if (FormFactory.s_FormSetting != null)
                            {
                                FormFactory.s_FormSetting.update(ModelData.setting);
                            }
                            setSettingToFile(ModelData.setting, false);
                          
                            strTmp = CSaveData<CSetting>.stringify(ModelData.setting, true);
                        }
                    }
                    break;
                case 1:  //1优先本地
                    CSaveData<CSetting> dataGet = getSettingFromFile();
                    if (dataGet != null)
                    {
                        // Type 1 sends no autostart message and keeps the autoStart that
                        // getSettingFromFile read from the registry.
                        setData(dataGet.data, 1);
                        if (FormFactory.s_FormSetting != null)
                        {
                            FormFactory.s_FormSetting.update(ModelData.setting);
                        }
                        // Only a file marked as altered is uploaded; a failed upload leaves the
                        // flag set, so the next load retries.
                        if (dataGet.bAlter && ModelData.appConf.isConnServ())
                        {
                            bool bRetSetServer = setSettingToServ(ModelData.setting);
                            if (bRetSetServer)
                            {//成功则设置返回bAlter=false
                                setSettingToFile(ModelData.setting, false);
                            }
                        }

                        strTmp = CSaveData<CSetting>.stringify(ModelData.setting, true);
                    }
                    break;
                case 2:  //从界面设置
                    if (FormFactory.s_FormSetting != null)
                    {
                        CSetting settingTmp = FormFactory.s_FormSetting.getData();
                        // The skin fields come from the current setting rather than the form.
                        settingTmp.skinProperty = ModelData.setting.skinProperty;
                        settingTmp.skinType = ModelData.setting.skinType;
                        setData(settingTmp);
                        // Saved as altered but not uploaded here; the upload happens through case
                        // 1 or case 3.
                        setSettingToFile(ModelData.setting, true);
                    }

                    strTmp = CSaveData<CSetting>.stringify(ModelData.setting, true);
                    Log.Debug("updateSetting 从界面", strTmp);
                    break;
                case 3://接口使用传过来的数据更行设置
                    // If the server is not reachable this text stays; otherwise setSettingToServ
                    // replaces it with the server's message whenever modelMain exists.
                    s_msgServ = "保存成功！";
                    if (ModelData.appConf.isConnServ())
                    {
                        bool bRetSetServer = setSettingToServ(ModelData.setting);
                        if (bRetSetServer)
                        {//成功则设置返回bAlter=false
                            setSettingToFile(ModelData.setting, false);
                        }
                    }
                    break;
            }
        }
       
        //修改设置
        private void save()
        {
            //先设置数据并存到本地，bAlter=true
            setSettingToFile(ModelData.setting, true);
            // The setting was first written with bAlter true, so if the upload fails the file
            // stays marked and updateSetting(1) retries it.
            if (ModelData.appConf.isConnServ())
            {
                bool bRetSetServer = setSettingToServ(ModelData.setting);
                if (bRetSetServer)
                {//成功则设置返回bAlter=false
                    setSettingToFile(ModelData.setting, false);
                }
            }
        }

        //修改开机启动
        public bool alterautoStart()
        {
            // Runs the helper exe in the Tools folder with "autoStart True" or "autoStart False"
            // (bool.ToString) and hides its window.
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.UseShellExecute = true;
            string path = Application.StartupPath;
            psi.WorkingDirectory = path;
            psi.FileName = path + "\\Tools\\jallaza.project.jyq.operation.exe";  // 要运行的exe文件
            psi.Arguments = "autoStart " + autoStart.ToString();  // 传入的参数
            //管理员权限
            Version vs = Environment.OSVersion.Version;
            // On OS major versions above 5, the runas verb requests elevation.
            if (vs.Major > 5)
            {
                psi.Verb = "runas";
            }
            try
            {
                // The call waits for the helper to exit, so the registry check below sees its
                // result.
                Process process = Process.Start(psi);
                process.WaitForExit();
                process.Dispose();
            }
            catch (Exception ee)
            {
                // Failures are only logged; the return value still comes from the registry
                // comparison.
                Log.Error("alterautoStart", ee.Message + "          " + ee.StackTrace);
            }
            // True when the registry state now matches the requested autoStart.
            return (isSysAutoStart() == autoStart) ? true : false;
        }

        //判断是否开机启动
        static bool isSysAutoStart()
        {
            // Autostart counts as on only if the HKLM Run value "JingYeQian" equals this
            // executable's path, compared case-insensitively.
            bool bRet = false;
            var path = Application.ExecutablePath;
            var rk = Microsoft.Win32.Registry.LocalMachine;
            var runKey = rk.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
            var value = runKey.GetValue("JingYeQian");
            runKey.Close();
            if (value != null && string.Equals(path, value.ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                bRet = true;
            }
            return bRet;
        }

        public Color getTitleBackCol()
        {
            // Green is returned when skinProperty is too short or not found in the matching table.
            Color col = Color.Green;
            if (!string.IsNullOrEmpty(skinProperty) && skinProperty.Length > 1)
            {
                if (skinType == SKIN_TYPE.SKIN_COLOR)
                {//从内存里找
                    if (FormSkin.listColorSolid.ContainsKey(skinProperty))
                    {
                        col = FormSkin.listColorSolid[skinProperty].colorTitleBack;
                    }
                }
                else
                {//从内存里找
                    if (FormSkin.dicSkinImag.ContainsKey(skinProperty))
                    {
                        col = FormSkin.dicSkinImag[skinProperty].colorTitleBack;
                    }
                }
            }

            return col;
        }

        //设置背景色
        public void setBackColor(Control form)
        {
            // Controls that implement IChangeSkin (looked up by interface name) apply the skin
            // themselves; any other control gets its background set directly.
            if (!string.IsNullOrEmpty(skinProperty) && skinProperty.Length > 1)
            {
                if (skinType == SKIN_TYPE.SKIN_COLOR)
                {//从内存里找
                    if (FormSkin.listColorSolid.ContainsKey(skinProperty))
                    {
                        if (form.GetType().GetInterface("IChangeSkin") != null)
                        {
                            if (FormSkin.listColorSolid.ContainsKey(skinProperty))
                            {
                                IChangeSkin frm = (IChangeSkin)form;
                                frm.setBColor(FormSkin.listColorSolid[skinProperty]);
                            }
                        }
                        else
                        {
                            // The background image is cleared so the solid colour shows, and the
                            // text is set to black.
                            form.BackgroundImage = null;
                            form.BackColor = FormSkin.listColorSolid[skinProperty].colorWinBack;
                            form.ForeColor = Color.Black;
                        }
                    }
                }
                else
                {//从内存里找
                    if (FormSkin.dicSkinImag.ContainsKey(skinProperty))
                    {
                        if (form.GetType().GetInterface("IChangeSkin") != null)
                        {
                            if (FormSkin.dicSkinImag.ContainsKey(skinProperty))
                            {
                                IChangeSkin frm = (IChangeSkin)form;
                                frm.setBImg(FormSkin.dicSkinImag[skinProperty]);
                            }
                        }
                        else
                        {
                            form.BackgroundImage = FormSkin.dicSkinImag[skinProperty].img;
                            // Under an image skin the text turns white, except on the search form
                            // and the main editor.
                            if (form != FormFactory.s_FormSearch && form != FormFactory.getMainForm().mainEditor)
                            {
                                form.ForeColor = Color.White;
                            }
                        }
                    }
                }
            }
        }

        public void setBackColorIn(Control form)
        {
        }

        /// <summary>
        /// Stores the new skin, saves it locally and to the server through save, then repaints the
        /// open forms.
        /// </summary>
        public void alterBackColor(string colorOrImage, int typeSkin = SKIN_TYPE.SKIN_COLOR)
        {
            skinProperty = colorOrImage;
            skinType = typeSkin;
            save();
            alterBackColor();
        }

        /// <summary>
        /// Uses reflection over FormFactory's public fields and repaints only those whose names are
        /// in s_listFormSkin and that are not null; each one is cast to UserControl.
        /// </summary>
        public void alterBackColor()
        {
            Type type = typeof(FormFactory);
            FieldInfo[] fieldInfos = type.GetFields();
            foreach (FieldInfo field in fieldInfos)
            {

                if (s_listFormSkin.Contains(field.Name)) //主界面的“工具栏，编辑框由专门的机制处理”
                {
                    if (field.GetValue(FormFactory.getFormFactory()) != null)
                    {
                        UserControl form = (UserControl)field.GetValue(FormFactory.getFormFactory());
                        setBackColor(form);
                    }
                }
            }

          
            // The main form is always repainted, using ModelData.setting rather than this
            // instance.
            ModelData.setting.setBackColor(FormFactory.getMainForm());
        }


        public void alterBackColor(Color color)
        {
            // The colour is turned into a string by CSerialize and applied as a colour skin.
            string strColor = CSerialize.colorToString(color);
            alterBackColor(strColor);
        }

        public void initBackColor()
        {
            alterBackColor();
        }

        //求提醒声音的路径
        public string getRemindMusicPath()
        {
            // "自定义" uses remindSoundPath as it is. Any other name builds a relative built-in path:
            // "标准铃声1" gives sound/sys/标准铃声1.mp3. If that file is missing it falls back to the .wav
            // name without checking that the .wav exists.
            string strPath = remindSoundPath;
            if (remindSoundName != "自定义")
            {
                //内置的提醒的声音
                strPath = string.Format("sound/sys/{0}.mp3", remindSoundName);
                if (!File.Exists(strPath))
                {
                    strPath = string.Format("sound/sys/{0}.wav", remindSoundName);
                }
            }
            return strPath;
        }
        /// <summary>
        /// The FormFactory field names that alterBackColor repaints by reflection.
        /// </summary>
        private static List<string> s_listFormSkin = new List<string> { "s_FormSkin", "s_FormLock", "s_FormTagColors" };
    }
}
