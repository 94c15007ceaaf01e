using System;
using System.Runtime.InteropServices;

namespace SmartSciCalc
{
	/// <summary>
	/// Plays a sound file through the phone's system library.
	/// </summary>
	public class Sound
	{
		public enum SoundFlags
		{
			SND_SYNC = 0x0000
		}

		[DllImport("coredll.dll")]
		public static extern int PlaySound(string szSound, IntPtr hMod, SoundFlags flags);
	}
}
