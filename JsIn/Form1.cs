/*
 * Hosts a full-window WebBrowser that shows a local HTML quiz editor and exposes ScriptManager to
 * its scripts, so page buttons can save, delete, import and export questions and quizzes as
 * folders on disk. Each question is a folder under pathST holding data.json plus image, video and
 * audio subfolders. Each quiz is a folder under pathJS holding its own data.json and, after
 * construct_quiz, copies of its question folders. Init wipes and recreates both roots, then loads
 * index.html; the first completed load of index.html seeds the page and, when a zip path was given
 * to the constructor, imports that package. Save and delete methods report back by invoking
 * SyncQuizData or SyncQuestionData with the action name, the id and 1 or 0.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;


namespace JsIn
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static so the nested ScriptManager, which keeps no reference to the form, can call into
        /// the page. A second Form1 instance would share and re-add this same control.
        /// </summary>
        static WebBrowser webBrowser1 = new WebBrowser();  //显示浏览器  

        /// <summary>
        /// Folder of the HTML pages. Init swaps in the quiz folder beside the executable when that
        /// folder exists, and init_question_bank resolves page names against this folder.
        /// </summary>
        static string path = @"H:\chtml5\teacher\quiz";

        /// <summary>
        /// Root where every question is a subfolder named by its id. Init replaces this value and
        /// pathJS with folders under the startup path before the page can call in.
        /// </summary>
        static string pathST = @"H:\shiti";
        /// <summary>
        /// Root for quiz folders. input_quiz and the startup import also unzip packages here before
        /// their question folders are copied into pathST.
        /// </summary>
        static string pathJS = @"H:\JS";

        //根据首页的操作新增或者修改试题的数据
        static string imageStr = "";
        /// <summary>
        /// Together with imageStr, these queue the full paths of media picked in add_media, each
        /// followed by ';'. For example, picking C:\a.mp4 and then C:\b.mp4 gives
        /// "C:\a.mp4;C:\b.mp4;", and splitting that leaves a trailing empty entry that File.Exists
        /// rejects.
        /// </summary>
        static string videoStr = "";
        /// <summary>
        /// These queues are emptied only by add_question or edit_question, so media picked while
        /// editing one question stays queued for whichever question is saved next.
        /// </summary>
        static string audioStr = "";

        /// <summary>
        /// Set after the first index.html load has been handled. Returning to index.html later, for
        /// example through init_question_bank, then neither clears page data nor repeats the zip
        /// import.
        /// </summary>
        static bool clear = false;


        /// <summary>
        /// The second constructor assigns this after Init has started navigation. The import relies
        /// on DocumentCompleted running later and reading it then.
        /// </summary>
        static string zipPath = null; //如果不为空，表示初始化时需要导入初始zip包里面的试题


        //初始化
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]  //指定权限
        public Form1()
        {
            InitializeComponent();
            // Must follow InitializeComponent because Init adds the shared browser to this form's
            // Controls.
            Init();
        }

        /// <summary>
        /// Same setup as the default constructor, but it also remembers a package path for import
        /// on the first index.html load.
        /// </summary>
        public Form1(string path)
        {
            InitializeComponent();
            Init();
            zipPath = path;
        }

        //注入c#对象到脚本中
        [ComVisible(true)]
        public class ScriptManager
        {
            /// <summary>
            /// Holds no state. Every member works through Form1's static fields and the shared
            /// browser.
            /// </summary>
            public ScriptManager()
            {

            }

            /// <summary>
            /// The page sends payloads Base64-encoded. These are turned into bytes and then into
            /// text in the given encoding, for example "aGk=" becomes "hi" in UTF-8. Only the
            /// text-decoding step is inside the try; an exception from Convert.FromBase64String
            /// goes to the caller.
            /// </summary>
            public static string DecodeBase64(Encoding encode, string result)
            {
                string decode = "";
                byte[] bytes = Convert.FromBase64String(result);
                try
                {
                    // Encoding.UTF8 replaces invalid bytes instead of throwing, so with UTF-8 the
                    // fallback to the raw input is reached only for encodings that throw.
                    decode = encode.GetString(bytes);
                }
                catch
                {
                    decode = result;
                }
                return decode;
            }


            //新增试题
            // ('add_quiz', quiz_id);
            public void add_quiz(string quiz_instance, string quiz_id)
            {
                // Decoded before the id check, so a malformed payload throws even when the id
                // would have been rejected.
                string quiz_string = DecodeBase64(Encoding.UTF8, quiz_instance);

                // IsChildOf turns away empty ids and ids that resolve outside pathJS, such as
                // "..\x". The page still gets a 0 for the action so it can settle its state.
                if (!IsChildOf(pathJS, quiz_id))
                {
                    webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "add_quiz", quiz_id, 0 });
                    return;
                }

                // When pathJS is missing, nothing is written and no SyncQuizData call is made, so
                // the page gets no answer.
                if (Directory.Exists(pathJS))  //先判断本地cache是否存在，不存在的话要创建,以及solution的结构
                {
                    //创建空的试卷文件夹
                    Directory.CreateDirectory(pathJS + @"\" + quiz_id);

                    FileStream fsST = null;
                    StreamWriter stST = null;
                    bool IsSuccess = false;   //判断试题是否添加成功
                    // FileMode.CreateNew throws when data.json already exists. Adding an id that
                    // already has a saved quiz therefore reports 0 and leaves the existing file
                    // unchanged.
                    try
                    {
                        //data.json
                        fsST = new FileStream(pathJS + @"\" + quiz_id + @"\data.json", FileMode.CreateNew);
                        stST = new StreamWriter(fsST);
                        stST.Write(quiz_string);
                        // Flushing inside the try means a disk error while writing is caught and
                        // reported as 0, instead of surfacing later from Close in finally.
                        stST.Flush();
                        IsSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        IsSuccess = false;
                    }
                    finally
                    {
                        // Closing the writer also closes its FileStream; the second Close below is
                        // then a no-op and only matters if the writer was never created.
                        if (stST != null)
                        {
                            stST.Close();
                        }
                        if (fsST != null)
                        {
                            fsST.Close();
                        }
                    }


                    //同时添加试卷成功,或者失败
                    if (IsSuccess)
                    {
                        // The third argument tells the page whether the save took effect: 1 for
                        // success, 0 for failure.
                        webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "add_quiz", quiz_id, 1 });
                    }
                    else
                    {
                        webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "add_quiz", quiz_id, 0 });
                    }
                }
            }



            //修改试卷
            //('edit_quiz', quiz_id);
            public void edit_quiz(string quiz_instance, string quiz_id)
            {
                string quiz_string = DecodeBase64(Encoding.UTF8, quiz_instance);

                if (!IsChildOf(pathJS, quiz_id))
                {
                    webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "edit_quiz", quiz_id, 0 });
                    return;
                }

                if (Directory.Exists(pathJS))  //先判断本地cache是否存在，不存在的话要创建,以及solution的结构
                {
                    // Unlike add_quiz, this creates the folder only when it is missing and then
                    // opens data.json with FileMode.Create, which truncates any existing file.
                    // Editing works whether or not the quiz was saved before.
                    if (!Directory.Exists(pathJS + @"\" + quiz_id))
                    {
                        //创建空的试卷文件夹
                        Directory.CreateDirectory(pathJS + @"\" + quiz_id);
                    }

                    FileStream fsST = null;
                    StreamWriter stST = null;
                    bool IsSuccess = false;   //判断试题是否添加成功
                    try
                    {
                        //data.json
                        fsST = new FileStream(pathJS + @"\" + quiz_id + @"\data.json", FileMode.Create);
                        stST = new StreamWriter(fsST);
                        stST.Write(quiz_string);
                        stST.Flush();
                        IsSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        IsSuccess = false;
                    }
                    finally
                    {
                        if (stST != null)
                        {
                            stST.Close();
                        }
                        if (fsST != null)
                        {
                            fsST.Close();
                        }
                    }


                    //同时修改试卷成功,或者失败
                    if (IsSuccess)
                    {
                        webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "edit_quiz", quiz_id, 1 });
                    }
                    else
                    {
                        webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "edit_quiz", quiz_id, 0 });
                    }
                }
            }

            //新增或者修改试题界面的返回按钮
            //init_question_bank
            public void init_question_bank(string nextUrl)
            {
                // Runs on the current page before navigation replaces it, so the page can reset
                // its question list first.
                webBrowser1.Document.InvokeScript("initQuestionList", new object[] { "" });
                // nextUrl is appended to path as given; for example "index.html" gives
                // path\index.html. Landing on index.html again fires DocumentCompleted, but clear
                // keeps the first-load setup from running twice.
                webBrowser1.Url = new Uri(path + @"\" + nextUrl);
            }

            //新增或者修改时候的添加本地媒体文件的按钮
            public void add_media(string qtype)
            {
                // addMedia
                // 添加媒体资源
                OpenFileDialog openfile = new OpenFileDialog();
                // Filter entries are numbered from 1 in FilterIndex: 1 is images, 2 is audio and 3
                // is video. The branch below depends on this order.
                openfile.Filter = "图片|*.jpg;*.gif;*.png|音频|*.mp3|视频|*.mp4";
                openfile.RestoreDirectory = true;
                DialogResult result = openfile.ShowDialog();
                if (result == DialogResult.OK)
                {
                    openfile.AddExtension = true;
                    string mediaPath = openfile.FileName;
                    if (File.Exists(mediaPath))
                    {
                        // Only the file's location is sent to the page, with a trailing backslash
                        // added, so it can preview the media from where it lies. Copying into the
                        // question folder waits for the next question save.
                        string exAwayfromWeb = Path.GetDirectoryName(mediaPath); //url地址,这个是不需要加"\\"的
                        mediaPath = Path.GetFileName(mediaPath);//文件名字

                        //判断是添加了哪种格式的文件，并添加到指定位置
                        string type = "image";
                        // The type comes from the filter selected in the dialog, not from the
                        // file's extension. Any index other than 2 or 3 counts as an image.
                        if (openfile.FilterIndex == 3)
                        {
                            type = "video";
                            // The full path plus ';' goes onto the queue that add_question or
                            // edit_question later copies into the question's video folder.
                            videoStr += openfile.FileName + ";";
                        }
                        else if (openfile.FilterIndex == 2)
                        {
                            type = "audio";
                            audioStr += openfile.FileName + ";";
                        }
                        else
                        {
                            type = "image";
                            imageStr += openfile.FileName + ";";
                        }                    

                        // qtype is passed through unchanged so the page can tell which question
                        // form asked for the media.
                        webBrowser1.Document.InvokeScript("addMedia", new object[] { exAwayfromWeb + @"\", mediaPath, type, qtype });
                    }
                    else
                    {
                        // Reached when the chosen name does not match a file on disk, for example
                        // a name typed into the dialog.
                        MessageBox.Show("文件不存在");
                    }
                }
            }








            //  试题保存至本地
            //('add_question', question_id);
            public void add_question(string question_instance, string question_id)
            {
                string question_string = DecodeBase64(Encoding.UTF8, question_instance);

                // Same id check as for quizzes, but against pathST.
                if (!IsChildOf(pathST, question_id))
                {
                    webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "add_question", question_id, 0 });
                    return;
                }

                bool IsSuccess = false;  //判断试题是否添加成功
                // Starts true, and any failed copy clears it. The reported result at the end is
                // this flag, and only if data.json was also written.
                bool IsCopied = true;  //判断媒体文件是否复制成功

                // When pathST is missing, nothing happens and the page gets no SyncQuestionData
                // call.
                if (Directory.Exists(pathST))  //先判断本地cache是否存在，不存在的话要创建,以及solution的结构
                {
                    // Media is copied only when the question folder does not exist yet. For an id
                    // that already has a folder, the queues are left untouched, while data.json
                    // below is still overwritten.
                    if (!Directory.Exists(pathST + @"\" + question_id))
                    {
                        //创建动态的控件的时候
                            //先创建空的当前试题文件夹
                        Directory.CreateDirectory(pathST + "\\" + question_id);

                            //创建image文件夹,将act类型的文件放到本地的对应的文件
                        Directory.CreateDirectory(pathST + "\\" + question_id + "\\image");
                        
                        if (!String.IsNullOrEmpty(imageStr))
                        {
                            string[] imagePath = imageStr.Split(';');
                            for (int i = 0; i < imagePath.Length; i++)
                            {
                                if (File.Exists(imagePath[i]))
                                {
                                    try
                                    {
                                        // Files keep only their file name, so two picked files
                                        // with the same name from different folders end up as one
                                        // file, and the later copy wins.
                                        File.Copy(imagePath[i], pathST + @"\" + question_id + @"\image\" + Path.GetFileName(imagePath[i]), true);
                                    }
                                    catch
                                    {
                                        IsCopied = false;
                                    }
                                    finally
                                    {
                                        // Clearing the queue inside the loop does not stop the
                                        // loop, because the loop walks the array split out
                                        // beforehand.
                                        imageStr="";  //清空一下字符串
                                    }
                                }
                            }
                            // Also empties the queue when none of its entries named an existing
                            // file.
                            imageStr="";  //清空一下字符串
                        }

                        //创建video文件夹,将video类型的文件放到本地的对应的文件
                        
                        Directory.CreateDirectory(pathST + @"\" + question_id + @"\video");
                        // Same copy pattern as images, into the video subfolder.
                        if (!String.IsNullOrEmpty(videoStr))
                        {
                            string[] videoPath = videoStr.Split(';');
                            for (int i = 0; i < videoPath.Length; i++)
                            {
                                if (File.Exists(videoPath[i]))
                                {
                                    try
                                    {
                                        File.Copy(videoPath[i], pathST + @"\" + question_id + @"\video\" + Path.GetFileName(videoPath[i]), true);
                                    }
                                    catch
                                    {
                                        IsCopied = false;
                                    }
                                    finally
                                    {
                                        videoStr="";  //清空一下字符串
                                    }
                                }
                            }
                            videoStr="";  //清空一下字符串
                        }

                        
                            //创建audio文件夹,将audio类型的文件放到本地的对应的文件，先判断是否存在这个文件夹，没有才创建,创建文件夹前不用判断，因为动态创建时候本来就是没有的
                        Directory.CreateDirectory(pathST + @"\" + question_id + @"\audio");
                        // Same copy pattern as images, into the audio subfolder.
                        if (!String.IsNullOrEmpty(audioStr))
                        {
                            string[] audioPath = audioStr.Split(';');
                            for (int i = 0; i < audioPath.Length; i++)
                            {
                                if (File.Exists(audioPath[i]))
                                {
                                    try
                                    {
                                        File.Copy(audioPath[i], pathST + @"\" + question_id + @"\audio\" + Path.GetFileName(audioPath[i]), true);
                                    }
                                    catch
                                    {
                                        IsCopied = false;
                                    }
                                    finally
                                    {
                                        audioStr="";  //清空一下字符串
                                    }
                                }
                            }
                            audioStr="";  //清空一下字符串
                        }
                    }
                    

                    FileStream fsST = null;
                    StreamWriter stST = null;

                    //创建data.json，编辑模式和新增模式共用
                    try
                    {
                        //data.json
                        fsST = new FileStream(pathST + @"\" + question_id + @"\data.json", FileMode.Create);  //只能是filemode.create,如果退出全部就会没有data.json
                        stST = new StreamWriter(fsST);
                        stST.Write(question_string);
                        stST.Flush();
                        // A failed media copy makes the save report 0 even though data.json itself
                        // was written.
                        IsSuccess = IsCopied;
                    }
                    catch (Exception ex)
                    {
                        IsSuccess = false;
                    }
                    finally
                    {
                        if (stST != null)
                        {
                            stST.Close();
                        }
                        if (fsST != null)
                        {
                            fsST.Close();
                        }
                    }


                    //同时添加试卷成功,或者失败
                    if (IsSuccess)
                    {
                        webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "add_question", question_id, 1 });
                    }
                    else
                    {
                        webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "add_question", question_id, 0 });
                    }
                }
            }



            //  修改试题保存至本地
            //('edit_question', question_id);
            public void edit_question(string question_instance, string question_id)
            {
                string question_string = DecodeBase64(Encoding.UTF8, question_instance);

                if (!IsChildOf(pathST, question_id))
                {
                    webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "edit_question", question_id, 0 });
                    return;
                }

                bool IsSuccess = false;  //判断试题是否添加成功
                bool IsCopied = true;  //判断媒体文件是否复制成功

                if (Directory.Exists(pathST))  //先判断本地cache是否存在，不存在的话要创建,以及solution的结构

                {
                    //修改时候的json更新***********************************②

                    if (!Directory.Exists(pathST + @"\" + question_id))
                    {
                        Directory.CreateDirectory(pathST + "\\" + question_id);
                    }
                    // Media subfolders are created only when missing, so files already there stay.
                    // A new file with the same name overwrites the old one.
                    if (Directory.Exists(pathST + @"\" + question_id))  //当文件夹存在时候才写入
                    {
                        if (!Directory.Exists(pathST + @"\" + question_id + @"\image"))
                        {
                            Directory.CreateDirectory(pathST + @"\" + question_id + @"\image");
                        }

                        if (!String.IsNullOrEmpty(imageStr))
                        {
                            string[] imagePath = imageStr.Split(';');
                            for (int i = 0; i < imagePath.Length; i++)
                            {
                                if (File.Exists(imagePath[i]))
                                {
                                    // Unlike the video and audio loops, an exception from this
                                    // copy is not caught here. It leaves edit_question before
                                    // data.json is written or SyncQuestionData is called, and
                                    // imageStr stays queued.
                                    File.Copy(imagePath[i], pathST + @"\" + question_id + @"\image\" + Path.GetFileName(imagePath[i]), true);
                                }
                            }

                            imageStr = "";  //清空一下字符串

                        }


                        if (!Directory.Exists(pathST + @"\" + question_id + @"\video"))
                        {
                            Directory.CreateDirectory(pathST + @"\" + question_id + @"\video");
                        }

                        if (!String.IsNullOrEmpty(videoStr))
                        {
                            string[] videoPath = videoStr.Split(';');
                            for (int i = 0; i < videoPath.Length; i++)
                            {
                                if (File.Exists(videoPath[i]))
                                {
                                    try
                                    {
                                        File.Copy(videoPath[i], pathST + @"\" + question_id + @"\video\" + Path.GetFileName(videoPath[i]), true);
                                    }
                                    catch
                                    {
                                        IsCopied = false;
                                    }
                                    finally
                                    {
                                        videoStr = "";  //清空一下字符串
                                    }
                                }
                            }

                            videoStr = "";  //清空一下字符串



                        }

                        if (!Directory.Exists(pathST + @"\" + question_id + @"\audio"))
                        {
                            Directory.CreateDirectory(pathST + @"\" + question_id + @"\audio");
                        }

                        if (!String.IsNullOrEmpty(audioStr))
                        {

                            string[] audioPath = audioStr.Split(';');
                            for (int i = 0; i < audioPath.Length; i++)
                            {
                                if (File.Exists(audioPath[i]))
                                {
                                    try
                                    {
                                        File.Copy(audioPath[i], pathST + @"\" + question_id + @"\audio\" + Path.GetFileName(audioPath[i]), true);
                                    }
                                    catch
                                    {
                                        IsCopied = false;
                                    }
                                    finally
                                    {
                                        audioStr = "";  //清空一下
                                    }
                                }
                            }

                            audioStr = "";  //清空一下
                        }

                    }

                    FileStream fsST = null;
                    StreamWriter stST = null;

                    //创建data.json，编辑模式和新增模式共用
                    try
                    {
                        //data.json
                        fsST = new FileStream(pathST + @"\" + question_id + @"\data.json", FileMode.Create);  //只能是filemode.create,如果退出全部就会没有data.json
                        stST = new StreamWriter(fsST);
                        stST.Write(question_string);
                        stST.Flush();
                        // As in add_question, a failed video or audio copy reports 0 even though
                        // data.json was saved.
                        IsSuccess = IsCopied;
                    }
                    catch (Exception ex)
                    {
                        IsSuccess = false;
                    }
                    finally
                    {
                        if (stST != null)
                        {
                            stST.Close();
                        }
                        if (fsST != null)
                        {
                            fsST.Close();
                        }
                    }


                    //添加试卷成功,或者失败
                    if (IsSuccess)
                    {
                        webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "edit_question", question_id, 1 });
                    }
                    else
                    {
                        webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "edit_question", question_id, 0 });
                    }
                }
            }


            //*******新增或者修改试题部分  ******* 结束 *************//


            //*******导入导出部分  *******************//
            //导入模式，就是两步按钮，导入试卷的时候，就存入idequiz，导入试题时候，就存储

            //在创建试卷时候的构造试题包的按钮
            //   (quiz_string,quiz_id , q_ids);
            public void construct_quiz(string quiz_instance, string quiz_id, string question_ids)
            {
                // Builds the quiz package folder: clears old question copies, copies each listed
                // question folder into the quiz folder, then rewrites the quiz's data.json.
                string quiz_string = DecodeBase64(Encoding.UTF8, quiz_instance);

                //所有的试题都在一个文件夹里面

                bool IsSuccess = false;  //判断试题是否构造成功，用一个bool来判断是否要创建试题包，*先动态建立一个本地的存储结构再说，然后存到一个压缩文件里面
                bool IsComplete = true;  //判断是否所有试题都已复制到试题包

                // Ids are comma-separated: "q1,q2" gives two ids. An empty string gives one empty
                // id, which IsChildOf rejects, so IsComplete becomes false.
                string[] question_id_arr = question_ids.Split(',');

                if (!IsChildOf(pathJS, quiz_id))
                {
                    webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "construct_quiz", quiz_id, 0 });
                    return;
                }

                    //先判断pathJS里面的所有试题，全部删除
                if (Directory.Exists(pathJS + @"\" + quiz_id))
                {
                    // Only subfolders, which are question copies from an earlier build, are
                    // removed. Files such as data.json stay and are overwritten below.
                    string[] fileEntries = Directory.GetFileSystemEntries(pathJS + @"\" + quiz_id);
                    for (int i = 0; i < fileEntries.Length; i++)
                    {
                        if (Directory.Exists(fileEntries[i]))   //如果是文件夹，直接删除
                        {
                            Directory.Delete(fileEntries[i], true);
                        }
                    }
                }


                // Each id must pass IsChildOf and exist under pathST. Any id that fails this marks
                // the package incomplete, but the remaining ids are still copied.
                for (int i = 0; i < question_id_arr.Length; i++ )
                {
                    if (IsChildOf(pathST, question_id_arr[i]) && Directory.Exists(pathST + @"\" + question_id_arr[i]))  
                    {

                        try
                        {
                            // CopyDirectory places the source folder under the destination by
                            // name, so question q1 lands in pathJS\quiz_id\q1 along with its media
                            // subfolders.
                            CopyDirectory(pathST + @"\" + question_id_arr[i], pathJS + @"\" + quiz_id);
                        }
                        catch (Exception e)
                        { IsComplete = false; }     

                        // This value is overwritten below by IsComplete or by the write failure,
                        // so the final result depends only on those.
                        IsSuccess = true;
                    }
                    else
                    {
                        IsSuccess = false;
                        IsComplete = false;
                    }
                }

                FileStream fsST = null;
                StreamWriter stST = null;

                // The quiz folder exists here only if a quiz save created it or a question copy
                // made it as a parent folder. Otherwise FileMode.Create throws and 0 is reported.
                try
                {
                    //data.json
                    fsST = new FileStream(pathJS + @"\" + quiz_id + @"\data.json", FileMode.Create);  //只能是filemode.create,如果退出全部就会没有data.json
                    stST = new StreamWriter(fsST);
                    stST.Write(quiz_string);
                    stST.Flush();
                    // A missing or failed question makes the whole build report 0, even though
                    // data.json and the other copies were written.
                    IsSuccess = IsComplete;
                }
                catch (Exception ex)
                {
                    IsSuccess = false;
                }
                finally
                {
                    if (stST != null)
                    {
                        stST.Close();
                    }
                    if (fsST != null)
                    {
                        fsST.Close();
                    }
                }


                //添加试卷成功,或者失败
                if (IsSuccess)
                {
                    webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "construct_quiz", quiz_id, 1 });
                }
                else
                {
                    webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "construct_quiz", quiz_id, 0 });
                }

            }



            //   导入试题,导入试题的功能仅仅是 
            /* 1.如果导入的时候和本地的试卷里面的试题的id一致，不导入
             * 2.如果不一致，则导入，并且更新题目列表
             */
             //在"简易测试系统" 和 "简易创建试卷系统-试题包"界面中的导入试卷的按钮
            public void input_quiz()
            {
                // Stays false unless the package's data.json is read. Only then is the page asked
                // to insert the quiz.
                bool IsSuccess = false;   //判断是否导入成功，导入成功才重新更新界面的json
                string str = "";

                //打开一个文件选择对话框，选择试题包
                OpenFileDialog openfile = new OpenFileDialog();
                openfile.Filter = "试题包|*.zip";
                openfile.RestoreDirectory = true;
                DialogResult result = openfile.ShowDialog();

                if (result == DialogResult.OK)
                {
                    openfile.AddExtension = true;
                    // This local path hides the static HTML-folder field of the same name inside
                    // this block.
                    string path = openfile.FileName;

                    //解压,解压到临时文件夹里面**********①重要

                    string json_parent_path = Zip.ZipClass.UnZip(path, Form1.pathJS);    //返回json文件的路径 
                    // Keeps the part of UnZip's result before its last '/', so "q1/data.json"
                    // becomes "q1". A result without '/' makes LastIndexOf return -1, and
                    // Substring then throws.
                    json_parent_path = json_parent_path.Substring(0, json_parent_path.LastIndexOf("/"));

                    //创建完成之后***********①重要

                    if (Directory.Exists(pathJS + @"\" + json_parent_path))
                    {
                        //对于pathtemp路径下的子文件夹，放到pathst里面去
                        string[] fileEntries = Directory.GetFileSystemEntries(pathJS + @"\" + json_parent_path);

                        // Every subfolder at the package's top level is copied into pathST as a
                        // question folder, and same-named files there are overwritten. Top-level
                        // files are skipped.
                        for (int i = 0; i < fileEntries.Length; i++)
                        {
                            if (Directory.Exists(fileEntries[i]))
                            {
                                Form1.CopyDirectory(fileEntries[i], pathST);
                            }
                        }


                        //从json_path里面取出json字符串传递给文件
                        FileStream fs = null;
                        StreamReader sr = null;
                        try
                        {
                            // The whole of the package's data.json is read as UTF-8. If it cannot
                            // be opened or read, the empty catch leaves IsSuccess false and the
                            // page is not called.
                            fs = File.Open(pathJS + @"\" + json_parent_path + @"\data.json", FileMode.Open, FileAccess.Read);  //里面只有一个data.json
                            sr = new StreamReader(fs, Encoding.GetEncoding("utf-8"));
                            str = sr.ReadToEnd();

                            IsSuccess = true;
                        }
                        catch (Exception)
                        {

                        }
                        finally
                        {
                            if (sr != null)
                            {
                                sr.Close();
                            }
                            if (fs != null)
                            {
                                fs.Close();
                            }
                        }
                    }
                }



                //判断是否导入成功，导入成功才重新创建类
                if (IsSuccess)
                {
                    // The page receives the raw JSON text and rebuilds its quiz list from it.
                    webBrowser1.Document.InvokeScript("insertNewQuiz", new[] { str });
                }
            }



            //在创建试卷界面的导出试题的按钮
            public void output_quiz(string quiz_id, string quiz_str)
            {
                SaveFileDialog savefile = new SaveFileDialog();
                savefile.Filter = "压缩包|*.zip";
                savefile.RestoreDirectory = true;

                DialogResult result = savefile.ShowDialog();
                if (result == DialogResult.OK)
                {
                    savefile.AddExtension = true;
                    string path = savefile.FileName;

                    try
                    {
                        // The id must pass IsChildOf and its folder must exist under pathJS.
                        // Zip.ZipClass.Zip receives the quiz root, the chosen file and the id, and
                        // any exception it throws shows the failure message instead of reaching
                        // the page.
                        if (IsChildOf(pathJS, quiz_id) && Directory.Exists(pathJS + @"\" + quiz_id + @"\"))
                        {
                            Zip.ZipClass.Zip(pathJS, path, quiz_id);
                            MessageBox.Show("导出成功");
                        }
                        else
                        {
                            MessageBox.Show("指定的路径或者文件不存在");
                        }

                    }
                    catch (Exception)
                    {
                        MessageBox.Show("导出失败");
                    }
                }
            }





            //删除试题
            public void delete_question(string question_id)
            {
                // Stays false when the folder is missing or deletion throws, so deleting an
                // unknown id reports 0.
                bool IsSuccess = false;  //判断试题是否删除成功
                if (!IsChildOf(pathST, question_id))
                {
                    webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "delete_question", question_id, 0 });
                    return;
                }
                // When pathST is missing, no SyncQuestionData call is made.
                if (Directory.Exists(pathST))  //先判断本地cache是否存在，不存在的话要创建,以及solution的结构
                {
                    //先判断是否存在这个文件夹，存在则删除
                    if (Directory.Exists(pathST + @"\" + question_id))
                    {
                        try
                        {
                            // Recursive delete removes data.json and all media subfolders of the
                            // question.
                            Directory.Delete(pathST + @"\" + question_id, true);
                            IsSuccess = true;
                        }
                        catch (Exception ex)
                        {

                        }
                    }

                    //删除试卷成功,或者失败
                    if (IsSuccess)
                    {
                        webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "delete_question", question_id, 1 });
                    }
                    else
                    {
                        webBrowser1.Document.InvokeScript("SyncQuestionData", new object[] { "delete_question", question_id, 0 });
                    }
                }
            }



            //删除试卷
            public void delete_quiz(string quiz_id)
            {
                if (!IsChildOf(pathJS, quiz_id))
                {
                    webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "delete_quiz", quiz_id, 0 });
                    return;
                }

                // Any exception from the delete itself is not caught and leaves the method without
                // calling SyncQuizData.
                bool IsSuccess = false;   //判断试卷是否删除成功

                if (Directory.Exists(pathJS))  //先判断本地cache是否存在，不存在的话要创建,以及solution的结构
                {

                    //创建空的试卷文件夹，如果不创建的话，删除之后，再次新增json会报错
                    Directory.CreateDirectory(pathJS + @"\" + quiz_id);

                    //删除试卷文件夹
                    if (Directory.Exists(pathJS + @"\" + quiz_id))
                    {
                        // Recursive delete of the quiz folder, including its data.json and any
                        // question copies from construct_quiz.
                        Directory.Delete(pathJS + @"\" + quiz_id, true);

                        IsSuccess = true;
                    }

                    FileStream fsWriter = null;
                    StreamWriter stWriter = null;
                    // Any failure opening or writing here is swallowed and leaves IsSuccess as the
                    // delete step set it.
                    try
                    {
                        fsWriter = new FileStream(pathJS + @"\" + quiz_id + @"\" + "data.json", FileMode.CreateNew);
                        stWriter = new StreamWriter(fsWriter);
                        stWriter.Flush();

                        IsSuccess = true;
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        if (stWriter != null)
                        {
                            stWriter.Close();
                        }
                        if (fsWriter != null)
                        {
                            fsWriter.Close();
                        }
                    }


                    //同时删除试卷成功,或者失败
                    if (IsSuccess)
                    {
                        webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "delete_quiz", quiz_id, 1 });
                    }
                    else
                    {
                        webBrowser1.Document.InvokeScript("SyncQuizData", new object[] { "delete_quiz", quiz_id, 0 });
                    }
                }
            }


            // js调用C#代码
            public void CallFromJS(string message)
            {
                // Shows text passed from the page in a message box.
                MessageBox.Show(message);
            }

        }



        //*********************函数部分  ********************//

        //判断是否是第一次WebBrowser结束加载
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            //加载默认的目录文件
            string url = webBrowser1.Url.ToString();

            if (url.Substring(url.LastIndexOf('/')).Contains("index.html") && !clear)
            {
                // Clears data the page may hold from an earlier session, since the disk roots were
                // just emptied by Init.
                webBrowser1.Document.InvokeScript("clearData");
                clear = true;

                // Passes a fixed teacher-role user as JSON, an empty second argument, and both
                // roots with trailing backslashes so the page can append ids to them.
                webBrowser1.Document.InvokeScript("initUserAndQuizList",
                new object[] { "{\"id\":\"t\",\"name\":\"testuser\",\"role\":\"teacher\"}", "", pathJS + @"\", pathST + @"\" });


                // Same import as input_quiz, but from the package given at launch and without a
                // dialog. A path that is not an existing file is ignored.
                if (!String.IsNullOrEmpty(zipPath))
                {
                    if (File.Exists(zipPath))
                    {
                        bool IsSuccess = false;   //判断是否导入成功，导入成功才重新更新界面的json
                        string str = "";
                        // Unpacks into pathJS; the result is cut below to the package's top
                        // folder.
                        string json_parent_path = Zip.ZipClass.UnZip(zipPath, Form1.pathJS);    //返回json文件的路径 
                        // Same cut as in input_quiz; a result with no '/' throws here.
                        json_parent_path = json_parent_path.Substring(0, json_parent_path.LastIndexOf("/"));

                        //创建完成之后***********①重要

                        if (Directory.Exists(pathJS + @"\" + json_parent_path))
                        {
                            //对于pathtemp路径下的子文件夹，放到pathst里面去
                            string[] fileEntries = Directory.GetFileSystemEntries(pathJS + @"\" + json_parent_path);
                            // Question folders from the package are copied into pathST so that
                            // later question edits find them.
                            for (int i = 0; i < fileEntries.Length; i++)
                            {
                                if (Directory.Exists(fileEntries[i]))
                                {
                                    CopyDirectory(fileEntries[i], pathST);
                                }
                            }

                            //从json_path里面取出json字符串传递给文件
                            FileStream fs = null;
                            StreamReader sr = null;

                            try
                            {
                                // Read failures are swallowed, which leaves IsSuccess false and
                                // skips insertNewQuiz.
                                fs = File.Open(pathJS + @"\" + json_parent_path + @"\data.json", FileMode.Open, FileAccess.Read);  //里面只有一个data.json
                                sr = new StreamReader(fs, Encoding.GetEncoding("utf-8"));
                                str = sr.ReadToEnd();

                                IsSuccess = true;
                            }
                            catch (Exception)
                            {

                            }
                            finally
                            {
                                if (sr != null)
                                {
                                    sr.Close();
                                }
                                if (fs != null)
                                {
                                    fs.Close();
                                }
                            }
                        }



                        //判断是否导入成功，导入成功才重新创建类
                        if (IsSuccess)
                        {
                            // Hands the package's quiz JSON to the page after both roots have been
                            // seeded.
                            webBrowser1.Document.InvokeScript("insertNewQuiz", new[] { str });
                        }
                    }
                }
   
            }
            
        }


        //运行cmd命令
        private void RunCmd(string cmd)
        {
            // Writes the command and then "exit" to a hidden cmd.exe's standard input, and returns
            // without waiting for it or reading the redirected output.
            System.Diagnostics.Process process = new System.Diagnostics.Process();//创建进程对象
            process.StartInfo.FileName = "cmd.exe";//创建的进程名或文件名(声明启动属性)：要启动的 cmd.exe 程序
            process.StartInfo.UseShellExecute = false;//是否指定操作系统外壳进程启动程序
            process.StartInfo.RedirectStandardInput = true;//重定向输入
            process.StartInfo.RedirectStandardOutput = true;//重定向输出   
            process.StartInfo.RedirectStandardError = true;//重定向错误输出
            process.StartInfo.CreateNoWindow = true;//不创建窗口
            process.Start();//启动程序
            process.StandardInput.WriteLine(cmd);//控制台的执行命令：cmd 将参数传递给要启动的 cmd.exe 程序
            // Ends the shell once the command before it has run.
            process.StandardInput.WriteLine("exit");//控制台的执行命令：退出
        }

        //判断名称拼接后的路径是否位于指定文件夹之内
        private static bool IsChildOf(string baseDir, string name)
        {
            // Null and empty names are rejected, so an empty id can never stand for the root
            // folder itself.
            if (String.IsNullOrEmpty(name))
            {
                return false;
            }
            try
            {
                // The trailing separator on root keeps a sibling folder from matching. With root
                // C:\app\ShiTi\, the name "..\ShiTi2\x" resolves to C:\app\ShiTi2\x, which does
                // not start with root, so the result is false.
                string root = Path.GetFullPath(baseDir + "\\");
                // GetFullPath collapses ".." segments: "q1" gives C:\app\ShiTi\q1, which is
                // accepted, while "..\JS" gives C:\app\JS, which is rejected.
                string full = Path.GetFullPath(baseDir + "\\" + name);
                // Case is ignored, matching how Windows compares paths.
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Names that GetFullPath cannot resolve, such as ones with invalid characters,
                // count as outside.
                return false;
            }
        }

        /*用c#框架中的专属函数方法，来实现高效快捷拷贝本地文件的目的 */
        private static void CopyDirectory(string srcdir, string desdir)
        {
            // The copy keeps the source folder's own name: copying ShiTi\q1 into JS\quiz1 produces
            // JS\quiz1\q1.
            string folderName = Path.GetFileName(srcdir);

            string desfolderdir = desdir + "\\" + folderName;

            // When desdir already ends with a backslash, no second one is added.
            if (desdir.LastIndexOf("\\") == (desdir.Length - 1))
            {
                desfolderdir = desdir + folderName;
            }
            string[] filenames = Directory.GetFileSystemEntries(srcdir);

            foreach (string file in filenames)// 遍历所有的文件和目录
            {
                // For a subfolder, the matching destination folder is created first, then the
                // method recurses with desfolderdir as the new parent, so q1\image lands in
                // quiz1\q1\image.
                if (Directory.Exists(file))// 先当作目录处理如果存在这个目录就递归Copy该目录下面的文件
                {

                    string currentdir = desfolderdir + "\\" + Path.GetFileName(file);
                    if (!Directory.Exists(currentdir))
                    {
                        Directory.CreateDirectory(currentdir);
                    }

                    CopyDirectory(file, desfolderdir);
                }

                else // 否则直接copy文件
                {
                    string srcfileName = Path.GetFileName(file);


                    srcfileName = desfolderdir + "\\" + srcfileName;

                    // The destination is created only when a file is about to be copied into it.
                    // An empty source folder therefore creates nothing at the destination.
                    if (!Directory.Exists(desfolderdir))
                    {
                        Directory.CreateDirectory(desfolderdir);
                    }

                    // Overwrites an existing file of the same name at the destination.
                    File.Copy(file, srcfileName, true);  //一个覆盖另外一个
                }
            }
        }


        /*初始化全部绑定之前生成的临时文件夹的路径
         */

        void Init()
        {
            // Uses the HTML folder beside the executable when present; otherwise the default in
            // path stays.
            if (Directory.Exists(Application.StartupPath + @"\chtml5\teacher\quiz"))
            {
                path = Application.StartupPath + @"\chtml5\teacher\quiz";
            }

            try
            {
                // Both roots move beside the executable and are deleted and recreated, so every
                // launch starts with no questions or quizzes on disk. Content comes only from page
                // saves or zip imports.
                pathJS = Application.StartupPath + @"\JS";
                pathST = Application.StartupPath + @"\ShiTi";  //删除之前已有的文件夹,和js文件夹
                if (Directory.Exists(pathJS))
                {
                    Directory.Delete(pathJS, true);
                }
                Directory.CreateDirectory(Application.StartupPath + @"\JS");
                // The roots are marked hidden on the file system.
                File.SetAttributes(pathJS, FileAttributes.Hidden);

                if (Directory.Exists(pathST))
                {
                    Directory.Delete(pathST, true);
                }
                Directory.CreateDirectory(Application.StartupPath + @"\ShiTi");
                File.SetAttributes(pathST, FileAttributes.Hidden);
            }
            catch
            {
                // A failure here only shows a message; the finally block still tries to create
                // both roots.
                MessageBox.Show("初始化失败");
            }
            finally
            {
                // CreateDirectory does nothing for an existing folder, so this makes sure both
                // roots exist before the page can call in. An exception thrown here is not caught
                // and leaves the constructor.
                Directory.CreateDirectory(Application.StartupPath + @"\JS");
                File.SetAttributes(pathJS, FileAttributes.Hidden);

                Directory.CreateDirectory(Application.StartupPath + @"\ShiTi");
                File.SetAttributes(pathST, FileAttributes.Hidden);
            }





            webBrowser1.Dock = DockStyle.Fill;  //如果不加这一句，WebBrowser1默认的大小是350

            // Subscribed before navigation starts, so the first completed load is not missed. Each
            // Form1 instance adds another handler to the shared static browser.
            webBrowser1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser1_DocumentCompleted);  //进行界面的初始化，只执行加载一次

            webBrowser1.Url = new Uri(path + @"\index.html");

            // Script errors on the page then show no error dialogs.
            webBrowser1.ScriptErrorsSuppressed = true;

            //注入c#对象到脚本中
            webBrowser1.ObjectForScripting = new ScriptManager();

            // The browser becomes visible only once it is added to this form.
            this.Controls.Add(webBrowser1);
        }

    }
}
