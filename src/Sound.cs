/*
 * Plays a sound file without waiting. The constructor keeps the path as given, and each Play call
 * hands it to the native PlaySound with flags that treat it as a file name and return before
 * playback ends.
 */
using System;
using System.Runtime.InteropServices;

namespace DaltaRia
{
    /// <summary>
    /// Plays a .wav file through the device's PlaySound (coredll.dll).
    /// </summary>
    internal class Sound
    {
        private const int SND_ASYNC = 0x0001;
        private const int SND_FILENAME = 0x00020000;
        private string fileName;

        [DllImport("coredll.dll", EntryPoint = "PlaySound", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int PlaySound(string szSound, IntPtr hMod, int fdwSound);

        public Sound(string fileName)
        {
            this.fileName = fileName;
        }

        public void Play()
        {
            PlaySound(this.fileName, IntPtr.Zero, SND_ASYNC | SND_FILENAME);
        }
    }
}
