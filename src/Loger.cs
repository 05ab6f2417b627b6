/*
 * Writes log lines to a per-day file in the application directory, or to the console when
 * isConsole is set, and keeps the log directory bounded. WriteLog appends under a lock on Msgs;
 * once the file grows past filesize it calls MoveBCLog, which moves the matching logs into a
 * BCLogs subfolder under unique names and then calls deleteLog to prune that folder by age, total
 * size and count. All state is static and shared by every instance; an instance only adds the exit
 * line written through Zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace BelvoLin
{
    /// <summary>
    /// 输出日志
    /// </summary>
    public class Loger : IDisposable
    {
        /// <summary>
        /// 文件大小 5 M
        /// </summary>
        public static long filesize = 1024 * 1024 * 5;
        /// <summary>
        /// 文件数量
        /// </summary>
        public static long filecount = 10;
        /// <summary>
        /// 所有文件的日志大小
        /// </summary>
        public static long fileallsize = filesize * filecount;
        /// <summary>
        /// 调用方式
        /// </summary>
        public static bool isConsole = false;
        /// <summary>
        /// WriteLog locks on this queue so that file writes from different threads run one at a
        /// time.
        /// </summary>
        public static Queue<string> Msgs = new Queue<string>();

        public Loger()
        {

        }
        
        public static int MAX = 10000;
        public static DateTime LastCheck = DateTime.Now;
        public static Action<string> callBack { get; set; }
        /// <summary>
        /// Recomputed on every access, so the file name follows the current day: the date is the
        /// year followed by the zero-padded month and day, so month 3 and day 7 give 0307 after the
        /// year. If building the path throws, an empty string is returned after the message is
        /// printed.
        /// </summary>
        private static string Path
        {
            get
            {
                string path = "";
                try
                {
                    DateTime dateTime = DateTime.Now;
                    string dateStr = dateTime.Year.ToString() + dateTime.Month.ToString().PadLeft(2, '0') + dateTime.Day.ToString().PadLeft(2, '0');
                    path = AppDomain.CurrentDomain.BaseDirectory;
                    path = System.IO.Path.Combine(path, "PrintService" + dateStr + ".log");
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                return path;
            }
        }
        /// <summary>
        /// 记录异常
        /// </summary>
        /// <param name="ex">错误的详细信息</param>
        public static void WriteLog(Exception ex)
        {
            string sLog = "错误信息：" + ex.Message + "<br/>";
            sLog += "错误源：" + ex.Source + "<br/>";
            sLog += "堆栈信息：" + ex.StackTrace + "----" + DateTime.Now.ToString();
            WriteLog(sLog);
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="Msg"></param>
        public static void WriteLog(string Msg)
        {
            try
            {
                if (isConsole)
                {
                    Console.WriteLine(Msg);
                }
                else
                {
                    // Holding the lock through write, measure and move means two threads cannot
                    // both pass the size check and both try to move the same file.
                    lock (Msgs)
                    {
                        AutoClearLog();

                        long length;
                        // OpenOrCreate does not truncate, so earlier lines are kept; the seek to
                        // the end below turns the write into an append.
                        using (FileStream fs = new FileStream(Path, FileMode.OpenOrCreate, FileAccess.Write))
                        {
                            StreamWriter sw = new StreamWriter(fs);                  //创建写入器
                            sw.BaseStream.Seek(0, SeekOrigin.End);              //将读写指针放置在文件最后进行日志追加
                            sw.WriteLine(Msg);
                            sw.Flush();
                            length = sw.BaseStream.Length;               //通过BaseStream.Length可以获取对应源文件的大小
                            sw.Close();                                     //关闭写入
                            fs.Close();
                        }
                        // The limit is 1024 * 1024 * 5 = 5,242,880 bytes; the line that crosses it
                        // is still written first, and then the whole file is moved away, so the
                        // next write starts a new file.
                        if (length > filesize)
                        {
                            MoveBCLog(Path);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.Message + ex.StackTrace);
            }
        }
        /// <summary>
        /// Moves each PrintService* file in the log directory, including the one just written, into
        /// BCLogs. Each new name drops the extension and appends an unpadded date and a GUID, so
        /// month 3 and day 7 add 37 after the year, and several moves on the same day cannot
        /// collide.
        /// </summary>
        private static void MoveBCLog(string FilePath, int days = 15)
        {
            try
            {
                string path = System.IO.Path.GetDirectoryName(FilePath);
                string[] files = Directory.GetFiles(path, "PrintService*", SearchOption.TopDirectoryOnly);
                string bcPath = System.IO.Path.Combine(path, "BCLogs");
                foreach (var item in files)
                {
                    string DstPath = System.IO.Path.GetFileNameWithoutExtension(item);
                    path = bcPath;
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);

                    }
                    DstPath = System.IO.Path.Combine(path, DstPath + "_" + System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString());
                    string guid = Guid.NewGuid().ToString();
                    DstPath = DstPath + "_" + guid;
                    File.Move(item, DstPath);


                }
                // Prunes the archive folder using DeleteDays, 3 by default, as the age limit.
                deleteLog(path, DeleteDays);
            }
            catch (Exception ex)
            {

                Console.WriteLine(ex.Message);
            }
        }

        public static int DeleteDays = 3;

        /// <summary>
        /// 对日志进行需要的清理工作
        /// </summary>
        /// <param name="path">path(目录地址)</param>
        /// <param name="days">用于判断创建时间</param>
        public static void deleteLog(string path, int days = 30)
        {
            // Archived names keep the PrintService prefix, so this pattern still matches them.
            if (Directory.Exists(path) == false) return;
            string[] files = Directory.GetFiles(path, "PrintService*");
            long filescount = 0;// 所有文件的大小
            // 循环删除过期文件
            List<FileInfo> list = new List<FileInfo>();
            foreach (var item in files)
            {
                try
                {
                    FileInfo info = new FileInfo(item);
                    // A file created more than days ago is deleted and left out of both the size
                    // total and the kept list.
                    if (info.CreationTime < DateTime.Now.AddDays(-days))
                    {
                        info.Delete();
                        continue;
                    }
                    filescount += info.Length;
                    list.Add(info);


                    // While the folder holds fewer than filecount files and the running total
                    // passes fileallsize, 5,242,880 * 10 = 52,428,800 bytes, the file most
                    // recently added to the list is deleted.
                    if (files.Length < filecount)
                    {
                        if (filescount > fileallsize)
                        {
                            var info2 = list.LastOrDefault();
                            if (info2 != null)
                            {
                                info2.Delete();
                            }

                        }
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            // Sorting newest first and skipping filecount entries keeps the 10 newest files; with
            // 12 files left, the two oldest are deleted.
            var list2 = list.OrderByDescending(c => c.CreationTime).ToList();

            foreach (var item in list2.Skip((int)filecount))
            {
                item.Delete();
            }
        }

        /// <summary>
        /// Passes the message straight to WriteLog, which writes it at once.
        /// </summary>
        public static void WriteQueueLog(string Msg)
        {
            WriteLog(Msg);
        }

        /// <summary>
        /// 自动清理文件
        /// </summary>
        private static void AutoClearLog()
        {
            try
            {
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message + ex.StackTrace);

            }
        }


        /// <summary>
        /// Called from both Dispose and the finalizer; the exit line goes through the normal
        /// WriteLog path, so it lands in the current day's file or on the console.
        /// </summary>
        public static void Zero()
        {
            MAX = 0;
            // Dispose and the finalizer both log an exit line; Dispose suppresses the finalizer,
            // so a disposed instance logs it once.
            WriteQueueLog("退出日志记录器！" + DateTime.Now.ToString());
        }

        public void Dispose()
        {
            Zero();
            GC.SuppressFinalize(this);
        }

        ~Loger()
        {
            Zero();
        }
    }
}
