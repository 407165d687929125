using System.IO;
using System.Text;

namespace ShopLib.Util
{
	/// <summary>
	/// 文件读写辅助类。
	/// </summary>
	public class FileHelper
	{
		/// <summary>
		/// 确保目录存在，如果不存在则创建新目录
		/// </summary>
		/// <param name="path">目录路径</param>
		public static void EnsurePath(string path)
		{
			// An empty path, as Path.GetDirectoryName gives for a bare file name, needs no
			// directory.
			if (path != "" && !Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}


		/// <summary>
		/// 获取文件内容
		/// </summary>
		/// <param name="datafile">文件名</param>
		/// <returns>文件内容</returns>
		public static string GetFileContent(string datafile)
		{
			// A missing file yields an empty string, not an exception.
			if (File.Exists(datafile))
			{
				StreamReader sr = new StreamReader(datafile, Encoding.UTF8);
				string ret = sr.ReadToEnd();
				sr.Close();
				return ret;
			}

			return string.Empty;
		}

		/// <summary>
		/// 保存文本到文件
		/// </summary>
		/// <param name="text">要写入文件的文本</param>
		/// <param name="datafile">文件名</param>
		public static void SaveContentToFile(string text, string datafile)
		{
			EnsurePath(Path.GetDirectoryName(datafile));

			// Overwrites the whole file, written as UTF-8.
			StreamWriter sw = new StreamWriter(datafile, false, Encoding.UTF8);
			sw.Write(text);
			sw.Close();
		}
	}
}
