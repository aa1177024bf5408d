/*
 * Wraps SharpZipLib's FastZip to pack a folder recursively into a zip file and to extract a zip
 * into an existing folder. Missing source or target paths make either method do nothing rather
 * than throw.
 */
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Zip
{
    /// <summary>
    /// 压缩和解压文件类
    /// </summary>
    public class ZipClass
    {
        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="strSoures">需要压缩的文件夹 </param>
        /// <param name="dirFilter">过滤文件夹 如:.svn</param>
        /// <param name="strTarget">目标文件 比如D:\111.zip</param>
        public static void Zip(string strSoures, string strTarget, string dirFilter)
        {
            if (Directory.Exists(strSoures))
            {
                FastZip z = new FastZip();
                // Keeps empty subfolders as entries, so the folder tree survives a round trip.
                z.CreateEmptyDirectories = true;
                // The true flag recurses into subfolders, and dirFilter is passed as the directory
                // filter.
                z.CreateZip(strTarget, strSoures, true, "", dirFilter);
            }
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="strSoures">压缩包路径</param>
        /// <param name="strTarget">解压目标目录</param>
        /// <returns>压缩包中第一个条目的名称</returns>
        public static string UnZip(string strSoures, string strTarget)
        {
            ZipEntry theEntry = null;

            if (File.Exists(strSoures) && Directory.Exists(strTarget))
            {
                FastZip z = new FastZip();
                // Opens the archive only to read its first entry name; extraction below reopens it
                // by path.
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(strSoures)))
                {
                    // Gives null for an archive with no entries, so the method then returns null.
                    theEntry = s.GetNextEntry();
                    s.CloseEntry();
                    s.Close();
                }
                z.CreateEmptyDirectories = true;
                z.ExtractZip(strSoures, strTarget, "");
            }
            return theEntry != null ? theEntry.Name : null;
        }
    }
}
