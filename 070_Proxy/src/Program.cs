/*
 * Converts the document named by the first command-line argument into plain text on standard
 * output, choosing the method by file extension. Plain .txt files are read in code page 1251 and
 * .rtf files are loaded into a RichTextBox. For .docx, .xlsx and .pptx, ProcessArchive runs an
 * external program configured in app settings and waits for it, using a static event that
 * process_Exited sets. DoConsoleOut then copies the expected XML output from the temp folder to
 * the console, and Main deletes it. WriteLog appends progress and errors to a log file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Configuration;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Proxy
{
    class Program
    {
        /// <summary>
        /// Mode 0 writes a plain timestamped line, and any other value inserts the error marker.
        /// The relative file name puts the log in the current working directory, written in code
        /// page 1251.
        /// </summary>
        static void WriteLog(string Msg, int Mode)
        {
            string strLogFile = "ProxyLog.txt";
            string strLog;
            Encoding enc = Encoding.GetEncoding(1251);
            
            if (Mode == 0)
                strLog = String.Format("{0} - {1}{2}", DateTime.Now, Msg, Environment.NewLine);
            else
                strLog = String.Format("{0} - " + @"Ошибка! " + "{1}{2}", DateTime.Now, Msg, Environment.NewLine);

            File.AppendAllText(strLogFile, strLog, enc);
        }

        /// <summary>
        /// Returns the path Temp\outfilename after the configured program exits with code 0, or ""
        /// on a nonzero exit code or any exception.
        /// </summary>
        static string ProcessArchive(string outfilename, string docPath, string arg_name)
        {
            try
            {
                string exe = ConfigurationManager.AppSettings["exe"];
                // The exe setting may contain environment variables, and a relative result is
                // resolved against the current directory.
                exe = Environment.ExpandEnvironmentVariables(exe);
                exe = Path.GetFullPath(exe);
                string args = ConfigurationManager.AppSettings[arg_name];
                string tempDocXsDir = Path.GetTempPath();
                string result = Path.Combine(tempDocXsDir, outfilename);
                // Deleting any earlier file at the result path means the caller's File.Exists
                // check only succeeds on output from this run.
                if (File.Exists(result))
                    File.Delete(result);
                if(String.IsNullOrEmpty(args))
                {
                    args = docPath;
                }
                else
                {
                    // The setting is a format template where {0} is the document path and {1} the
                    // temp directory; for example, "e {0} -o{1}" becomes "e C:\a.docx -o" followed
                    // by the temp path.
                    args = String.Format(args, docPath, tempDocXsDir);
                }
                WriteLog(String.Format("Start: {0} {1}",  exe, args), 0);
                ProcessStartInfo prinfo = new ProcessStartInfo(exe, args);
                Process p = new Process { StartInfo = prinfo, EnableRaisingEvents = true };
                p.Exited += new EventHandler(process_Exited);
                p.Start();
                // Blocks until process_Exited sets the shared event; the handler is attached before
                // Start, so even a tool that exits at once cannot raise Exited unseen.
                exited.WaitOne();
                if (p.ExitCode != 0)
                {
                    WriteLog(String.Format("ExitCode = {0}, processing skipped", p.ExitCode), 1);
                    // Copies the child's failure code into this process's exit code so that
                    // callers of Proxy can see it.
                    Environment.ExitCode = p.ExitCode;
                    return "";
                }
                return result;
            }
            catch (Exception e)
            {
                WriteLog(e.Message, 1);
                return "";
            }
        }

        /// <summary>
        /// Sends the whole file to standard output and also to any Trace listeners.
        /// </summary>
        static void DoConsoleOut(string outFile)
        {
            using (StreamReader rd = File.OpenText(outFile))
            {
                string text = rd.ReadToEnd();
                Console.Out.Write(text);
				Trace.WriteLine(text);
                rd.Close();
            }
        }
         
		static void Main(string[] args)
        {
            try
            {
                if (args.Length == 0)
                {
                    WriteLog(@"Использование: Proxy file_name", 1);
                    return;
                }

                string fName;
                string docPath = args[0];
                WriteLog(String.Format("Начало обработки файла {0}", docPath), 0);
                // Upper-casing the extension makes the match case-insensitive, so .Docx and .DOCX
                // behave the same.
                if (Path.GetExtension(docPath).ToUpper() == ".DOCX")
                {
                    fName = ProcessArchive("document.xml", docPath, "args-docx");
                    // A failed ProcessArchive returns "", and File.Exists("") is false, so
                    // failures end here without the closing log line.
                    if (!File.Exists(fName))
                    {
                        WriteLog(String.Format("Temp File {0} is not found", fName), 1);
                        return;
                    }
                    DoConsoleOut(fName);
                    if (File.Exists(fName))
                    {
                        File.Delete(fName);
                    }
                }
                else if (Path.GetExtension(docPath).ToUpper() == ".XLSX")
                {
                    fName = ProcessArchive("sharedStrings.xml", docPath, "args-xlsx");
                    if (!File.Exists(fName))
                    {
                        WriteLog(String.Format("Temp File {0} is not found", fName), 1);
                        return;
                    }
                    DoConsoleOut(fName);
                    if (File.Exists(fName))
                    {
                        File.Delete(fName);
                    }
                }
                else if (Path.GetExtension(docPath).ToUpper() == ".TXT")
                {
                    fName = docPath;
                    Encoding enc = Encoding.GetEncoding(1251);
                    string text = File.ReadAllText(fName, enc);
                    Console.Out.Write(text);
                }
                else if (Path.GetExtension(docPath).ToUpper() == ".RTF")
                {
                    fName = docPath;
                    RichTextBox rtb = new RichTextBox();
                    // LoadFile with only a path expects RTF content; anything else throws, and the
                    // outer handler logs it.
                    rtb.LoadFile(fName);
                    string text = rtb.Text;
                    Console.Out.Write(text);
                }
                else if (Path.GetExtension(docPath).ToUpper() == ".PPTX")
                {
                    // Here the name is a folder, so the returned path is the slides directory; on
                    // failure it is "" and GetFiles throws into the outer catch.
                    fName = ProcessArchive("ppt\\slides", docPath, "args-pptx");    //имя любое из папки ppt\slides
                    string[] files = Directory.GetFiles(fName, "*.xml");
                    
                    // Slides print in whatever order Directory.GetFiles returns; each file is
                    // deleted after printing, but the directory itself is left in place.
                    foreach (string file in files)
                    {
                        DoConsoleOut(file);
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
                else
                {
                    WriteLog(String.Format("Недопустимое расширение файла {0}", docPath), 1);
                    return;
                }
                Console.Out.Flush();
                WriteLog(String.Format("Конец обработки файла {0}", docPath), 0);
            }
            catch (Exception e)
            {
               
                // args[0] exists here because the empty-argument case returns before anything can
                // throw.
                WriteLog(String.Format("Oшибка при обработке файла {0} {1}", args[0], e.Message), 1);
            }
        }

        private static void process_Exited(object sender, System.EventArgs e)
        {
            exited.Set();
        }
        
        /// <summary>
        /// Created unsignalled and shared with process_Exited, so WaitOne in ProcessArchive blocks
        /// until the child process's Exited event calls Set.
        /// </summary>
        static System.Threading.ManualResetEvent exited =
            new System.Threading.ManualResetEvent(false);
    }
}
