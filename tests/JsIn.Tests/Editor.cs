using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using JsIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JsIn.Tests
{
    // Form1.Init works beside the running exe, and the test host runs from elsewhere: so each test runs
    // again in its own `mono JsIn.Tests.exe` beside JsIn.exe. There the program's window runs on one
    // thread that pumps messages, as Program.Main runs it; the test calls the page's window.external
    // (Form1.ScriptManager) on that thread, answers the dialogs it opens, and reads the script calls
    // that the engine stand-in prints.
    public class Editor
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public readonly List<string> Messages = new List<string>();  // message boxes shown
        readonly StringWriter output = new StringWriter();
        Form1 form;
        Form1.ScriptManager page;

        public static int Main(string[] args)
        {
            Type test = Type.GetType(args[0]);
            try
            {
                test.GetMethod(args[1]).Invoke(Activator.CreateInstance(test), null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return 1;
            }
        }

        // Runs body with the program started as `JsIn.exe [package]`, in a process of its own.
        public static void Run(object test, Action<Editor> body, string package = null, [CallerMemberName] string name = null)
        {
            if (Environment.GetEnvironmentVariable("JSIN_TEST") == null)
            {
                ProcessStartInfo info = new ProcessStartInfo("mono", "JsIn.Tests.exe " + test.GetType().FullName + " " + name)
                {
                    WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
                };
                info.EnvironmentVariables["JSIN_TEST"] = "1";
                using (Process child = Process.Start(info))
                {
                    Task<string> errors = child.StandardError.ReadToEndAsync();
                    string printed = child.StandardOutput.ReadToEnd();
                    Assert.True(child.WaitForExit(60000), "timed out");
                    Assert.True(child.ExitCode == 0, printed + errors.Result);
                }
                return;
            }
            body(new Editor(package));
        }

        Editor(string package)
        {
            Console.SetOut(TextWriter.Synchronized(output));
            Thread ui = new Thread(() =>
            {
                form = package == null ? new Form1() : new Form1(package);
                Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Stopwatch waited = Stopwatch.StartNew();
            while (!Output.Contains("initUserAndQuizList") && waited.ElapsedMilliseconds < 20000)
            {
                Thread.Sleep(50);
            }
            Assert.Contains("initUserAndQuizList", Output);
            form.Invoke((MethodInvoker)delegate { page = (Form1.ScriptManager)Browser.ObjectForScripting; });
        }

        public WebBrowser Browser { get { return form.Controls.OfType<WebBrowser>().Single(); } }

        // What the stand-in printed: one `script: fn(args)` line for each script call of the C#.
        public string Output { get { return output.ToString(); } }

        // Calls the page's window.external on the window's thread, answering each dialog that opens
        // with fileName (file dialogs) or OK (message boxes); returns the script calls sent back.
        public string Call(Action<Form1.ScriptManager> call, string fileName = null)
        {
            output.GetStringBuilder().Clear();
            form.Invoke((MethodInvoker)delegate
            {
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
                answer.Tick += delegate { Answer(fileName); };
                answer.Start();
                call(page);
                answer.Dispose();
            });
            form.Invoke((MethodInvoker)delegate { });  // what the call posted to the window has run
            return Output;
        }

        void Answer(string fileName)
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Visible).ToList())
            {
                ComboBox name = dialog.Controls.OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name != null)
                {
                    name.Text = fileName;
                }
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(dialog));
                }
                ((Button)dialog.AcceptButton).PerformClick();
            }
        }

        public static string Base64(string json)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
        }

        public static string Read(string path)
        {
            return File.ReadAllText(Path.Combine(Dir, path));
        }
    }
}
