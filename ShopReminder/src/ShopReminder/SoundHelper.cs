using System.IO;
using System.Media;

namespace ShopReminder
{
	/// <summary>
	/// 播放提示声音
	/// </summary>
	public class SoundHelper
	{
		/// <summary>
		/// 播放wav文件
		/// </summary>
		public static void Play(string file)
		{
			// A path that does not exist is skipped without error. SoundPlayer.Play returns
			// without waiting for the sound to finish.
			if (File.Exists(file))
			{
				new SoundPlayer(file).Play();
			}
		}
	}
}
