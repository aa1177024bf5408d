using System;
using System.IO;

namespace Zip.Example
{
    /// <summary>
    /// 示例：ZipExample 文件夹 压缩包 解压目录
    /// 用 ZipClass.Zip 压缩文件夹，用 ZipClass.UnZip 解压到解压目录，再用 UnZipClass.UnZip 解压到“解压目录2”
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            ZipClass.Zip(args[0], args[1], "");

            Directory.CreateDirectory(args[2]);
            Console.WriteLine("ZipClass.UnZip -> " + args[2] + ", first entry: " + ZipClass.UnZip(args[1], args[2]));

            UnZipClass.UnZip(args[1], Path.GetFullPath(args[2] + "2"));
            Console.WriteLine("UnZipClass.UnZip -> " + args[2] + "2");
        }
    }
}
