/*
 * Unpacks every entry of a zip file into a target folder, reading the entries one by one from a
 * ZipInputStream. It creates the folder and any subfolders an entry needs, replaces files that
 * already exist, and throws IOException at the first entry whose path resolves outside the folder.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
namespace Zip
{
    /// <summary>
    /// 解压缩类
    /// </summary>
    public class UnZipClass
    {
        /// <summary>
        /// 解压文件 提取GzipFile文件到dPath指定的目录
        /// </summary>
        /// <param name="GzipFile">压缩包的完整路径</param>
        /// <param name="dPath">解压目标目录</param>
        public static void UnZip(string GzipFile, string dPath) //解压
        {
            using (ZipInputStream str = new ZipInputStream(File.OpenRead(GzipFile)))//添加压缩包路径
            {
                // Paths are built by plain concatenation with backslash separators, so each entry
                // name is appended directly to this folder path.
                String dirPath = dPath + "\\";
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);// 创建解压目标目录
                }
                String outPath = dirPath;
                byte[] buffer = new byte[2048];
                int size = 2048;
                ZipEntry entry = null;
                // 读取各个文件，解压
                FileStream stream = null;
                while ((entry = str.GetNextEntry()) != null)
                {
                    // Compares full paths. With dPath C:\out, an entry ..\x.txt resolves to
                    // C:\x.txt, which lacks the prefix C:\out\ and stops the unpacking. The
                    // trailing backslash also keeps C:\out2\a from passing. Entries written before
                    // that point stay on disk.
                    if (!Path.GetFullPath(outPath + entry.Name).StartsWith(Path.GetFullPath(outPath), StringComparison.Ordinal))
                    {
                        throw new IOException("压缩包条目不在解压目标目录内: " + entry.Name);// 不解压到目标目录之外
                    }
                    if (entry.IsDirectory) // 如果是文件夹
                    {
                        if (!Directory.Exists(outPath + entry.Name))
                            Directory.CreateDirectory(outPath + entry.Name);
                    }
                    else // 如果是文件
                    {
                        if (entry.Name != String.Empty)
                        {
                            String[] vs = (outPath + entry.Name.Replace('/', '\\')).Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
                            if (vs.Length > 2)
                            {
                                String ss = vs[0];
                                for (int i = 1; i < vs.Length - 1; i++)
                                {
                                    ss = ss + "\\" + vs[i];
                                    if (!Directory.Exists(ss))
                                    {
                                        Directory.CreateDirectory(ss);// 创建压缩文件里的子文件夹
                                    }
                                }
                            }
                            if (File.Exists(outPath + entry.Name))
                            {
                                File.Delete(outPath + entry.Name);
                            }
                            using (stream = File.Create(outPath + entry.Name))
                            {
                                while (true)
                                {
                                    // Read returns only the current entry's data and 0 at its end,
                                    // so this loop copies one file in chunks of up to 2048 bytes.
                                    size = str.Read(buffer, 0, buffer.Length);
                                    if (size > 0) stream.Write(buffer, 0, size);
                                    else break;
                                }

                                stream.Close();
                            }
                        }
                    }
                }
                str.Close();
            }
        }
    }
}
