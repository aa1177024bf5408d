/*
 * Checks the refusals that the editor's jobs rest on, each read from the 0 flag in the script call
 * sent back or from the recorded message box.
 */
using System.IO;
using Xunit;
using static JsIn.Tests.Editor;

namespace JsIn.Tests
{
    // The rules and error paths that the jobs rest on.
    public class RuleTests
    {
        [Fact]
        public void AnIdThatWouldLeaveItsFolderIsRefused()
        {
            Run(this, editor =>
            {
                // An empty id and an id that climbs out with ..\x are both refused, and nothing is
                // written to x beside the exe.
                Assert.Contains("script: SyncQuizData(\"add_quiz\",\"\",0)", editor.Call(page => page.add_quiz(Base64("{}"), "")));
                Assert.Contains("script: SyncQuizData(\"add_quiz\",\"..\\x\",0)", editor.Call(page => page.add_quiz(Base64("{}"), @"..\x")));
                Assert.False(File.Exists(Path.Combine(Dir, "x/data.json")));
            });
        }

        [Fact]
        public void AQuizIsAddedOnce()
        {
            Run(this, editor =>
            {
                editor.Call(page => page.add_quiz(Base64("{\"name\":\"a\"}"), "z"));
                // A second add_quiz with the same id fails and leaves the first quiz's data.json
                // as it was.
                string sent = editor.Call(page => page.add_quiz(Base64("{\"name\":\"b\"}"), "z"));
                Assert.Contains("script: SyncQuizData(\"add_quiz\",\"z\",0)", sent);
                Assert.Equal("{\"name\":\"a\"}", Read("JS/z/data.json"));
            });
        }

        [Fact]
        public void DeletingAMissingQuestionFails()
        {
            Run(this, editor =>
            {
                Assert.Contains("script: SyncQuestionData(\"delete_question\",\"none\",0)", editor.Call(page => page.delete_question("none")));
            });
        }

        [Fact]
        public void ExportingAMissingQuizSaysSo()
        {
            Run(this, editor =>
            {
                // After the save dialog is answered, exporting an unknown quiz shows this
                // not-found message box.
                editor.Call(page => page.output_quiz("none", ""), Path.Combine(Path.GetTempPath(), "jsin-none.zip"));
                Assert.Equal(new[] { "指定的路径或者文件不存在" }, editor.Messages);
            });
        }
    }
}
