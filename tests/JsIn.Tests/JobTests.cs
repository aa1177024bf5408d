/*
 * Runs each editor job end to end. Every test hands its body to Editor.Run, which reruns it in a
 * process of its own beside JsIn.exe and then drives Form1.ScriptManager through editor.Call,
 * answering file dialogs with a given path. Each test checks the script calls the page would
 * receive, whose last argument is 1 on success, and the files left in the JS folder (quizzes) and
 * the ShiTi folder (questions) beside the exe. Tests pick media with add_media before the
 * add_question or edit_question call that is expected to store it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;
using static JsIn.Tests.Editor;

namespace JsIn.Tests
{
    // One test for each job of the editor, through Form1 and its ScriptManager as the program joins them.
    public class JobTests
    {
        /// <summary>
        /// A four-byte file in the temp folder, offered as the picked media; its name and folder
        /// reappear in the expected results.
        /// </summary>
        static readonly string Picture = Path.Combine(Path.GetTempPath(), "jsin-picture.png");

        /// <summary>
        /// Rewritten by each test instance, both in the test host and again in the child process
        /// that Editor.Main starts.
        /// </summary>
        public JobTests()
        {
            File.WriteAllBytes(Picture, new byte[] { 137, 80, 78, 71 });
        }

        // A quiz package as an export makes it: quiz/data.json beside its question folders.
        static string Package(string quiz, string question)
        {
            // Package("p1", "pq1") builds jsin-p1\p1\data.json holding {"name":"p1"} and
            // jsin-p1\p1\pq1\data.json holding {"q":"pq1"}, plus an empty image folder, then packs
            // them into jsin-p1.zip. The earlier folder and zip are removed first so that reruns
            // start clean.
            string folder = Path.Combine(Path.GetTempPath(), "jsin-" + quiz);
            string zip = folder + ".zip";
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(Path.Combine(folder, quiz, question, "image"));
            File.WriteAllText(Path.Combine(folder, quiz, "data.json"), "{\"name\":\"" + quiz + "\"}");
            File.WriteAllText(Path.Combine(folder, quiz, question, "data.json"), "{\"q\":\"" + question + "\"}");
            File.Delete(zip);
            Zip.ZipClass.Zip(folder, zip, quiz);
            return zip;
        }

        [Fact]
        public void OpenTheEditor()
        {
            // Leftover folders are planted before start-up; the assertions below expect the
            // program to empty JS and ShiTi when it opens.
            Directory.CreateDirectory(Path.Combine(Dir, "JS", "old"));
            Directory.CreateDirectory(Path.Combine(Dir, "ShiTi", "old"));
            Run(this, editor =>
            {
                string exe = Application.StartupPath;
                // Start-up sends exactly two calls: clearData, then initUserAndQuizList with the
                // user JSON, an empty string, and the JS and ShiTi paths, each ending in a
                // backslash.
                Assert.Equal("script: clearData()" + Environment.NewLine +
                    "script: initUserAndQuizList(\"{\"id\":\"t\",\"name\":\"testuser\",\"role\":\"teacher\"}\",\"\",\"" + exe + "\\JS\\\",\"" + exe + "\\ShiTi\\\")" + Environment.NewLine,
                    editor.Output);
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Dir, "JS")));
                Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Dir, "ShiTi")));
            });
        }

        [Fact]
        public void OpenWithAQuizPackage()
        {
            Run(this, editor =>
            {
                // A package given on the command line is unpacked at start-up: its quiz JSON goes
                // to insertNewQuiz, its question goes to ShiTi and its quiz file goes to JS.
                Assert.Contains("script: insertNewQuiz(\"{\"name\":\"p1\"}\")", editor.Output);
                Assert.Equal("{\"q\":\"pq1\"}", Read("ShiTi/pq1/data.json"));
                Assert.Equal("{\"name\":\"p1\"}", Read("JS/p1/data.json"));
            }, Package("p1", "pq1"));
        }

        [Fact]
        public void AddQuestion()
        {
            Run(this, editor =>
            {
                // Picks the picture first, so the add_question that follows stores it under image;
                // that call also creates empty video and audio folders.
                editor.Call(page => page.add_media("single"), Picture);
                string sent = editor.Call(page => page.add_question(Base64("{\"q\":\"a\"}"), "qa"));
                Assert.Contains("script: SyncQuestionData(\"add_question\",\"qa\",1)", sent);
                Assert.Equal("{\"q\":\"a\"}", Read("ShiTi/qa/data.json"));
                Assert.True(File.Exists(Path.Combine(Dir, "ShiTi/qa/image/jsin-picture.png")));
                Assert.True(Directory.Exists(Path.Combine(Dir, "ShiTi/qa/video")) && Directory.Exists(Path.Combine(Dir, "ShiTi/qa/audio")));
            });
        }

        [Fact]
        public void EditQuestion()
        {
            Run(this, editor =>
            {
                editor.Call(page => page.add_question(Base64("{\"q\":\"a\"}"), "qa"));
                // Media picked after the question exists is stored by the edit, which also
                // rewrites data.json.
                editor.Call(page => page.add_media("single"), Picture);
                string sent = editor.Call(page => page.edit_question(Base64("{\"q\":\"b\"}"), "qa"));
                Assert.Contains("script: SyncQuestionData(\"edit_question\",\"qa\",1)", sent);
                Assert.Equal("{\"q\":\"b\"}", Read("ShiTi/qa/data.json"));
                Assert.True(File.Exists(Path.Combine(Dir, "ShiTi/qa/image/jsin-picture.png")));
            });
        }

        [Fact]
        public void DeleteQuestion()
        {
            Run(this, editor =>
            {
                editor.Call(page => page.add_question(Base64("{\"q\":\"a\"}"), "qa"));
                string sent = editor.Call(page => page.delete_question("qa"));
                Assert.Contains("script: SyncQuestionData(\"delete_question\",\"qa\",1)", sent);
                Assert.False(Directory.Exists(Path.Combine(Dir, "ShiTi/qa")));
            });
        }

        [Fact]
        public void PickMedia()
        {
            Run(this, editor =>
            {
                string sent = editor.Call(page => page.add_media("single"), Picture);
                // addMedia receives the picked file's folder with a trailing backslash, the file's
                // name, the kind "image" and the mode passed in.
                Assert.Contains("script: addMedia(\"" + Path.GetDirectoryName(Picture) + "\\\",\"jsin-picture.png\",\"image\",\"single\")", sent);
            });
        }

        [Fact]
        public void AddQuiz()
        {
            Run(this, editor =>
            {
                // Non-ASCII JSON survives the round trip through Base64 and UTF-8 into
                // JS/z/data.json.
                string sent = editor.Call(page => page.add_quiz(Base64("{\"name\":\"试卷\"}"), "z"));
                Assert.Contains("script: SyncQuizData(\"add_quiz\",\"z\",1)", sent);
                Assert.Equal("{\"name\":\"试卷\"}", Read("JS/z/data.json"));
            });
        }

        [Fact]
        public void EditQuiz()
        {
            Run(this, editor =>
            {
                editor.Call(page => page.add_quiz(Base64("{\"name\":\"a\"}"), "z"));
                string sent = editor.Call(page => page.edit_quiz(Base64("{\"name\":\"b\"}"), "z"));
                Assert.Contains("script: SyncQuizData(\"edit_quiz\",\"z\",1)", sent);
                Assert.Equal("{\"name\":\"b\"}", Read("JS/z/data.json"));
            });
        }

        [Fact]
        public void DeleteQuiz()
        {
            Run(this, editor =>
            {
                editor.Call(page => page.add_quiz(Base64("{\"name\":\"a\"}"), "z"));
                string sent = editor.Call(page => page.delete_quiz("z"));
                Assert.Contains("script: SyncQuizData(\"delete_quiz\",\"z\",1)", sent);
                Assert.False(Directory.Exists(Path.Combine(Dir, "JS/z")));
            });
        }

        [Fact]
        public void BuildAQuizPackage()
        {
            Run(this, editor =>
            {
                editor.Call(page => page.add_question(Base64("{\"q\":\"a\"}"), "qa"));
                editor.Call(page => page.add_question(Base64("{\"q\":\"b\"}"), "qb"));
                // Question ids arrive as one comma-separated string, and each named question's
                // folder appears under the quiz folder.
                string sent = editor.Call(page => page.construct_quiz(Base64("{\"name\":\"z\"}"), "z", "qa,qb"));
                Assert.Contains("script: SyncQuizData(\"construct_quiz\",\"z\",1)", sent);
                Assert.Equal("{\"name\":\"z\"}", Read("JS/z/data.json"));
                Assert.Equal("{\"q\":\"a\"}", Read("JS/z/qa/data.json"));
                Assert.Equal("{\"q\":\"b\"}", Read("JS/z/qb/data.json"));
            });
        }

        [Fact]
        public void ExportAQuiz()
        {
            string zip = Path.Combine(Path.GetTempPath(), "jsin-export.zip");
            // Removes the export from an earlier run so the checks read only this one.
            File.Delete(zip);
            Run(this, editor =>
            {
                editor.Call(page => page.add_question(Base64("{\"q\":\"a\"}"), "qa"));
                editor.Call(page => page.construct_quiz(Base64("{\"name\":\"z\"}"), "z", "qa"));
                // The save dialog is answered with the zip path, and the success message box is
                // recorded in Messages.
                editor.Call(page => page.output_quiz("z", ""), zip);
                Assert.Equal(new[] { "导出成功" }, editor.Messages);
                using (var package = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
                {
                    Assert.NotNull(package.GetEntry("z/data.json"));
                    Assert.NotNull(package.GetEntry("z/qa/data.json"));
                }
            });
        }

        [Fact]
        public void ImportAQuiz()
        {
            // Built in both the test host and the child, before the editor starts, so that
            // input_quiz's open dialog can be answered with its path.
            string zip = Package("p2", "pq2");
            Run(this, editor =>
            {
                string sent = editor.Call(page => page.input_quiz(), zip);
                Assert.Contains("script: insertNewQuiz(\"{\"name\":\"p2\"}\")", sent);
                Assert.Equal("{\"q\":\"pq2\"}", Read("ShiTi/pq2/data.json"));
            });
        }

        [Fact]
        public void BackToTheQuestionBank()
        {
            Run(this, editor =>
            {
                Uri went = null;
                string sent = editor.Call(page =>
                {
                    editor.Browser.Navigating += (sender, e) => went = e.Url;
                    page.init_question_bank("index.html");
                });
                Assert.Contains("script: initQuestionList(\"\")", sent);
                // The page argument is resolved under chtml5\teacher\quiz beside the exe.
                Assert.Equal(new Uri(Application.StartupPath + @"\chtml5\teacher\quiz\index.html"), went);
            });
        }

        [Fact]
        public void ShowAMessageFromThePage()
        {
            Run(this, editor =>
            {
                // CallFromJS shows its text in a message box, which Answer records and then
                // presses OK on.
                editor.Call(page => page.CallFromJS("试题操作失败"));
                Assert.Equal(new[] { "试题操作失败" }, editor.Messages);
            });
        }
    }
}
