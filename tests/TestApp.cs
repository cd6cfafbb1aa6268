using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jallaza.project.jyq.Bussiness;
using jallaza.project.jyq.JyqControls;
using jallaza.project.jyq.Models;
using jallaza.project.jyq.Tools;

namespace jallaza.project.jyq.Tests
{
    /// <summary>
    /// The program's static state put back to that of a fresh process, with its data in an empty
    /// folder (XDG_CONFIG_HOME); start() starts the program as Program.Main does, without the
    /// message loop. Each test class makes one in its constructor and disposes it.
    /// </summary>
    public class TestApp : IDisposable
    {
        const BindingFlags All = BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        public string dir = Path.Combine(Path.GetTempPath(), "jyq-test-" + Guid.NewGuid().ToString("N"));
        public MainForm form;
        string m_configOld = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public TestApp()
        {
            reset();
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
            // the start-up key that any Windows has and that the settings read
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").Close();
        }

        static object get(Type type, string name, object target = null)
        {
            return type.GetField(name, All).GetValue(target);
        }

        // the fields of the type that the program sets while it runs
        static void clear(Type type)
        {
            foreach (FieldInfo f in type.GetFields(All & ~BindingFlags.Instance).Where(m => !m.IsLiteral && !m.IsInitOnly))
            {
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }

        /// <summary>
        /// Waits for the upload and sync threads, stops the timers of the last start, closes its
        /// windows and forgets them and its data.
        /// </summary>
        public static void reset()
        {
            CTreadUpLoad.stop();
            CTreadUpdate.stop();
            MainForm old = FormFactory.getMainForm();
            if (FormFactory.s_CMsg != null && FormFactory.s_CMsg.m_alarm != null)
            {
                FormFactory.s_CMsg.m_alarm.clear();
            }
            CAlarmWifi.clear();
            CCtrCommon.stopIconAni();
            ((Timer)get(typeof(ModelMain), "m_updateTimer") ?? new Timer()).Stop();
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(m => m != old).ToList())
            {
                f.Close();
            }
            if (old != null)
            {
                ((Timer)get(typeof(MainForm), "m_timer", old)).Stop();
                Application.RemoveMessageFilter(old);
                old.notifyIcon.Visible = false;
                old.Close();
            }
            clear(typeof(FormFactory));
            clear(typeof(ModelData));
            ModelData.wifiData = new CWifiData();
            typeof(CAlarmWifi).GetField("eventAlarm", All).SetValue(null, null);
            CAlarmWifi.dicTmpWifiIds.Clear();
            CTreadUpLoad.s_AltItemIds.Clear();
            CTreadUpdate.s_delItemIds.Clear();
            ((System.Collections.IList)get(typeof(CWin32Msg), "s_listWait")).Clear();
        }

        /// <summary>
        /// Program.Main without Application.Run; conf is the application setting it finds (null: read
        /// from the folder), data changes the data read before the window shows it.
        /// </summary>
        public MainForm start(CAppConf conf = null, Action data = null)
        {
            reset();
            ModelData.appConf = conf;
            form = new MainForm();
            new FormFactory(form);
            ModelData.initData();
            // no sound: on a machine without a sound device Mono's player spins, and a ring that a
            // test stops a few milliseconds after it starts goes on looping in a pool thread
            ModelData.setting.remindTypes = "1";
            if (data != null)
            {
                data();
            }
            form.init();
            return form;
        }

        public void Dispose()
        {
            reset();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_configOld);
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }
    }
}
