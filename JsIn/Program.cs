/*
 * Runs the Form1 window, handing it the first command-line argument when one is given.
 */
using System;
using System.Windows.Forms;

namespace JsIn
{
    static class Program
    {
        //应用程序的主入口点，参数为要导入的试题包(.zip)
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(args.Length > 0 ? new Form1(args[0]) : new Form1());
        }
    }
}
