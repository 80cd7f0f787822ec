/*
 * Measures the length of a wave audio file through the Windows multimedia command interface and
 * parses the returned status text as an integer; the Future wrapper gets its value synchronously.
 */
using System;
using System.Text;
using Tech.Flow;

namespace Tools.CommonUniversal
{
	public static class AudioHelper
	{
		[System.Runtime.InteropServices.DllImport("winmm.dll")]
		private static extern uint mciSendString(string command, StringBuilder returnValue, int returnLength,
			IntPtr winHandle);

		public static Future<int> GetDurationForAudioClip(string path)
		{
			return new Future<int>("")
			{
				Value = GetDurationForAudioClip_Win32(path)
			};
		}

		public static int GetDurationForAudioClip_Win32(string assetPath)
		{
			return GetDuration_Win32(assetPath);
		}

		public static int GetDuration_Win32(string assetPath)
		{
			int length = 0;
			StringBuilder returnData = new StringBuilder(32);
			// All three commands share the alias "wave", so they must run as open, status, close;
			// if the open fails, returnData stays empty and TryParse leaves length at 0.
			mciSendString(string.Format("open \"{0}\" type waveaudio alias wave", assetPath), null, 0, IntPtr.Zero);
			mciSendString("status wave length", returnData, returnData.Capacity, IntPtr.Zero);
			mciSendString("close wave", null, 0, IntPtr.Zero);
			int.TryParse(returnData.ToString(), out length);
			return length;
		}
	}
}
