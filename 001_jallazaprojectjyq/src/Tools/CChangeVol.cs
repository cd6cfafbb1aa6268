/*
 * Sets the wave-out volume from a level kept in a static field, so every instance shares it, on a
 * scale from volumeMinScope to volumeMaxScope. Assigning VolumeSize only stores the number.
 * SetCurrentVolume clamps it and sends it to the device, and SetCurrentVolume(int) does both in
 * that order.
 */
using System;
using System.Runtime.InteropServices;

namespace jallaza.project.jyq.Tools
{
    class CChangeVol
    {
        [DllImport("Winmm.dll")]
        static extern int waveOutSetVolume(int hwo, UInt32 pdwVolume);
        [DllImport("Winmm.dll")]
        static extern UInt32 waveOutGetVolume(int hwo, out UInt32 pdwVolume);

        /// <summary>
        /// 获得系统声音volumeMinScope与volumeMaxScope之间的VolumeSize份
        /// </summary>
        private static int volumeMinScope = 0;
        /// <summary>
        /// 获得系统声音volumeMinScope与volumeMaxScope之间的VolumeSize份
        /// </summary>
        private static int volumeMaxScope = 100;

        /// <summary>
        /// Goes through the VolumeSize setter first so its side effects run, then applies the
        /// stored value.
        /// </summary>
        public void SetCurrentVolume(int VolumeSizeIn)
        {
            VolumeSize = VolumeSizeIn;
            SetCurrentVolume();
        }


        /// <summary>
        /// 当前系统声音，值在volumeMinScope与volumeMaxScope之间
        /// </summary>
        private static int volumeSize = 100;
        /// <summary>
        /// 当前系统声音，值在volumeMinScope与volumeMaxScope之间
        /// </summary>
        public int VolumeSize
        {
            get { return volumeSize; }
            set
            {
                // A rise sends five volume-up key presses through CPlayMusic.VolumeUp before the
                // new value is stored; a drop or an equal value sends none.
                if (volumeSize < value)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        CPlayMusic.VolumeUp();
                    }
                }
                volumeSize = value;
            } 
        }
        /// <summary>
        /// 设置系统声音为VolumeSize
        /// </summary>
        public void SetCurrentVolume()
        {           
            if (volumeSize < volumeMinScope)
                volumeSize = volumeMinScope;

            if (volumeSize > volumeMaxScope)
                volumeSize = volumeMaxScope;

                uint i;
             
                // Scales the level to 0–65535; for example, 50 gives 65535 * 50 / 100 = 32767.5,
                // which is truncated to 32767.
                i = (uint)((65535d * volumeSize / (volumeMaxScope - volumeMinScope)));
                if (i < 0)
                    i = 0;
                if (i > 65535)
                    i = 65535;
                // The same level goes in the low word (left channel) and the high word (right
                // channel), so 32767 becomes 0x7FFF7FFF; 0 is passed as the device.
                waveOutSetVolume(0, ((i << 16) | i));
            
        }
    }
}
