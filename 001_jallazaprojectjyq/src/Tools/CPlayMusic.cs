/*
 * Plays WAV files through one shared SoundPlayer and other files through MCI under the alias
 * "jingyeqian", and changes the system volume by simulating the keyboard's volume keys. play picks
 * the player by file extension. For a positive duration it also starts a WinForms timer whose tick
 * calls stop, which halts both players. A new WAV stops the previous one and a new MP3 closes the
 * alias first, so at most one sound of each kind plays at a time.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace jallaza.project.jyq.Tools
{
    /// <summary>
    /// 播放音乐工具
    /// </summary>
    class CPlayMusic
    {
        /// <summary>
        /// Shared by both playWav overloads, by stop and by the timer callback.
        /// </summary>
        static System.Media.SoundPlayer sp = new System.Media.SoundPlayer();

        #region 时间声音
        public static uint SND_ASYNC = 0x0001;
        public static uint SND_FILENAME = 0x00020000;

        /// <summary>
        /// Takes a text command; every call in this class targets the same alias.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "mciSendString")]
        public static extern uint mciSendString(
            string lpstrCommand,
            string lpstrReturnString,
            uint uReturnLength,
            uint hWndCallback);

        #endregion
        #region 增加或者减少声音
        private const byte VK_VOLUME_MUTE = 0xAD;//声音开关
        private const byte VK_VOLUME_DOWN = 0xAE;//减少音量
        private const byte VK_VOLUME_UP = 0xAF;//增加音量
        private const uint KEYEVENTF_EXTENDEDKEY = 0x1;     //键盘模拟声音的方式
        private const uint KEYEVENTF_KEYUP = 0x2;           //键盘模拟的另外一种方式方式
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);
        [DllImport("user32.dll")]
        private static extern byte MapVirtualKey(uint uCode, uint uMapType);
        #endregion

        /// <summary>
        /// 播放系统声音
        /// </summary>
        public static void playSys()
        {
            System.Media.SystemSounds.Beep.Play();
        }
        /// <summary>
        /// 播放音频wav
        /// </summary>
        /// <param name="strFileName">音频文件的路径，可以使相对路径，运行时需要拷贝到执行文件的目录</param>
        /// <param name="volume">音量0～10</param>
        /// <param name="repeat">是否重复播放</param>
        public static void playWav(string strFileName, int volume, bool repeat = false)
        {
            // Stopping first lets a new sound replace one that is looping.
            sp.Stop();
            sp.SoundLocation = strFileName;
            // A looping sound keeps playing until stop is called or another play call replaces it.
            if (repeat) { sp.PlayLooping(); return; }
            sp.Play();
        }
        public static void playWav(System.IO.Stream stream)
        {
            sp.Stop();
            // Setting Stream replaces any SoundLocation set by an earlier call.
            sp.Stream = stream;
            sp.Play();
        }

        /// <summary>
        /// 播放音频mp3
        /// </summary>
        /// <param name="strFileName">音频文件的路径，可以使相对路径，运行时需要拷贝到执行文件的目录</param>
        /// <param name="volume">音量0～10</param>
        /// <param name="repeat">是否重复播放</param>
        public static void playMp3(string strFileName, int volume, bool repeat = false)
        {
            // Closing the alias first lets the open below reuse it; the quotes around the path
            // keep names with spaces intact.
            mciSendString("close jingyeqian ", null, 0, 0);
            mciSendString("open \"" + strFileName + "\" alias jingyeqian ", null, 0, 0);
            setVolumn(volume);
            mciSendString("play jingyeqian " + (repeat ? "repeat" : string.Empty), null, 0, 0);
        }
        /// <summary>
        /// 为统一接口，辨识文件类型
        /// </summary>
        /// <param name="nDuration">0是一直播放，否则播放指定秒数</param>
        public static void play(string strFileName, int volume , int nDuration)
        {
            try
            {
                // Names of 4 characters or fewer are ignored. The extension check ignores case, so
                // ".WAV" goes to SoundPlayer and everything else goes to MCI.
                if (strFileName.Length > 4)
                {
                    if (strFileName.Substring(strFileName.Length - 4, 4).ToLower() == ".wav")
                    {
                        // Looping is on whenever nDuration >= 0, so 0 loops until stop is called
                        // and a negative value plays once.
                        playWav(strFileName, volume, nDuration >= 0);
                    }
                    else
                    {
                        //默认都是mp3
                        playMp3(strFileName, volume, nDuration >= 0);
                    }
                    // The sound loops; a positive duration stops it after nDuration seconds.
                    if (nDuration > 0)
                    {
                        //按时长关闭
                        initTimer(nDuration);
                    }
                }
            }
            catch { }
        }
        public static void stop()
        {
            sp.Stop();
            // Closing the alias ends MCI playback, and the next playMp3 opens it again.
            mciSendString("close jingyeqian ", null, 0, 0);
        }
        public static void setVolumn(int volume)
        {
            // Volume 0 to 100 maps to the MCI range 0 to 1000. For example, 70 becomes 700.
            mciSendString(String.Format("setaudio jingyeqian  volume to {0}", volume*10), null, 0, 0);
        }

        private static System.Windows.Forms.Timer m_timer;
        private static void initTimer(int nSec)
        {
            // The timer is created once and reused, so the Tick handler is never attached twice.
            if (m_timer == null)
            {
                m_timer = new System.Windows.Forms.Timer();
                m_timer.Tick += new EventHandler(timerCallBack);
            }
            m_timer.Stop();
            // Converts seconds to milliseconds, so 30 gives 30000, and a new call restarts the
            // countdown. A WinForms timer ticks through the message loop of the thread that
            // started it.
            m_timer.Interval = 1000 * nSec;
            m_timer.Start();
        }

        private static void timerCallBack(object sender, EventArgs args)
        {
            stop();
            // Stopping the timer here means it fires only once per initTimer call.
            m_timer.Stop();
        }
        #region 增加或者减少声音
        /// <summary>
        /// 增加音量
        /// </summary>
        public static void VolumeUp()
        {
            // Sends a key-down and then a key-up of the extended volume-up key, using the scan
            // code from MapVirtualKey. This method is static, unlike VolumeDown and Mute, so
            // CChangeVol calls it without an instance.
            keybd_event(VK_VOLUME_UP, MapVirtualKey(VK_VOLUME_UP, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_UP, MapVirtualKey(VK_VOLUME_UP, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        /// <summary>
        /// 减少
        /// </summary>
        public void VolumeDown()
        {
            // Uses the same press-and-release pattern with the volume-down key.
            keybd_event(VK_VOLUME_DOWN, MapVirtualKey(VK_VOLUME_DOWN, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_DOWN, MapVirtualKey(VK_VOLUME_DOWN, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        /// <summary>
        /// 静音
        /// </summary>
        public void Mute()
        {
            // The mute key toggles, so a second call unmutes.
            keybd_event(VK_VOLUME_MUTE, MapVirtualKey(VK_VOLUME_MUTE, 0), KEYEVENTF_EXTENDEDKEY, 0);
            keybd_event(VK_VOLUME_MUTE, MapVirtualKey(VK_VOLUME_MUTE, 0), KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }
        #endregion
    }
}
