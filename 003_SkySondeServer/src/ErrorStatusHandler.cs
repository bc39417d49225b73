/*
 * Records error and status messages, each one tagged and stamped with the UTC time, in a log file
 * under the user's application-data folder, and passes the same text to a hidden viewer form and
 * to optional callbacks. The static constructor runs before first use. It creates the log folder,
 * opens the first numbered log file for today's UTC date that can be opened, then creates the
 * viewer form and hides it. ReportError and ReportStatus write to the shared LogWriter only while
 * holding logLockObj, then forward the message to the form and the callback.
 */
using System;
using System.Linq;
using System.IO;


namespace SkySonde_Server
{
    public static class ErrorStatusHandler
    {
        /// <summary>
        /// Lock shared by the static constructor and both report methods around LogWriter; every
        /// holder waits with a timeout rather than blocking indefinitely.
        /// </summary>
        private static object logLockObj;
        public static StreamWriter LogWriter { private get; set; }
        /// <summary>
        /// The getters are private, so only this class can invoke the callbacks, while any caller
        /// can assign them.
        /// </summary>
        public static ErrorStatusHandler.VoidStringDelegate CallbackShowErrorMessage { private get; set; }
        public static ErrorStatusHandler.VoidStringDelegate CallbackShowStatusMessage { private get; set; }

        private static ErrorStatusMessageViewerForm errorStatusMessageViewerForm;

        static ErrorStatusHandler()
        {
            logLockObj = new object();

            errorStatusMessageViewerForm = null;

            // If the lock is not taken within 5 s, a message box is shown and the constructor
            // throws, so the type cannot be used afterwards.
            if (System.Threading.Monitor.TryEnter(logLockObj, 5000))            
            {
                try
                {

                    string logFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + System.IO.Path.DirectorySeparatorChar.ToString() + "SkySonde Server Error Status Logs";
                    if (!System.IO.Directory.Exists(logFolder))
                    {
                        System.IO.Directory.CreateDirectory(logFolder);
                    }

                    //This loop cycles through a set of potential filenames until we succeed in opening a log file
                    bool attemptingToOpenLog = true;
                    // Candidate names end in _1.txt, _2.txt and so on. FileMode.Append extends an
                    // existing file of the same day, and a name whose open throws, for example
                    // because another instance holds it, moves the loop on to the next number.
                    int fileLogNum = 1;
                    while (attemptingToOpenLog)
                    {
                        DateTime utcTime = DateTime.UtcNow;
                        string filename = logFolder + System.IO.Path.DirectorySeparatorChar.ToString() + string.Format("log_{0:d4}_{1:d2}_{2:d2}_", utcTime.Year, utcTime.Month, utcTime.Day) + fileLogNum.ToString() + ".txt";
                        try
                        {
                            LogWriter = new StreamWriter(new FileStream(filename, System.IO.FileMode.Append, FileAccess.Write));
                            attemptingToOpenLog = false;
                        }
                        catch (Exception) { }

                        //Only allow up to N attempts before declaring error
                        fileLogNum++;
                        // The counter is bumped even after success, so the limit applies only
                        // while no file has opened.
                        if (attemptingToOpenLog && fileLogNum > 50)
                        {
                            // Reached after 50 numbered names have failed to open.
                            throw new Exception("Could not open log file for writing (or too many SkySonde Server instances are running)");
                        }
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(logLockObj);
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Could not acquire monitor for creating log file in static constructor!");
                throw new Exception("Could not acquire monitor for creating log file in static constructor.  Critical error, try restarting SkySonde.  ");
            }

            CallbackShowErrorMessage = null;
            CallbackShowStatusMessage = null;

            // The form is shown once and then hidden; ShowViewerForm makes it visible again.
            errorStatusMessageViewerForm = new ErrorStatusMessageViewerForm();
            errorStatusMessageViewerForm.Show();
            errorStatusMessageViewerForm.Visible = false;            
        }
        public static void ShowViewerForm(bool show)
        {
            if (show)
            {
                errorStatusMessageViewerForm.Visible = true;
                errorStatusMessageViewerForm.Opacity = 100.0;
            }
            else
            {
                errorStatusMessageViewerForm.Visible = false;
                errorStatusMessageViewerForm.Opacity = 0.0;
            }
        }


        /// <summary>
        /// Builds a zero-padded prefix such as "[yyyy/MM/dd hh:mm:ss UTC] " with a trailing space,
        /// read once from DateTime.UtcNow.
        /// </summary>
        private static string TimestampUTC()
        {
            DateTime utcTime = DateTime.UtcNow;
            return string.Format("[{0:d4}/{1:d2}/{2:d2} {3:d2}:{4:d2}:{5:d2} UTC] ", utcTime.Year, utcTime.Month, utcTime.Day, utcTime.Hour, utcTime.Minute, utcTime.Second);
        }

        public static void ReportError(string message)
        {
            // Any exception in this body, including one from Trim on a null message, is swallowed,
            // so reporting never throws to the caller.
            try
            {
                // Trimming and then adding one newline makes every entry end in exactly one line
                // break in the log and in the form.
                message = message.Trim() + Environment.NewLine;

                string timestamp = TimestampUTC();
                // If the lock is not taken within 2 s, the file write is skipped, but the form and
                // the callback still receive the message.
                if (System.Threading.Monitor.TryEnter(logLockObj, 2000))
                {
                    try
                    {
                        LogWriter?.Write(timestamp + "[error] " + message);
                        LogWriter.Flush();
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(logLockObj);
                    }
                }

                // The form and the callback get the message without the timestamp; true marks it
                // as an error.
                errorStatusMessageViewerForm?.AppendStatusOrErrorMessage(message, true);

                CallbackShowErrorMessage?.Invoke(message);
            }
            catch (Exception)
            { }


        }

        public static void ReportStatus(string message)
        {
            try
            {
                message = message.Trim() + Environment.NewLine;

                string timestamp = TimestampUTC();
                if (System.Threading.Monitor.TryEnter(logLockObj, 2000))
                {
                    try
                    {
                        // Status lines are not flushed here; they reach the disk when the writer
                        // flushes, for example on a later error or on Close.
                        LogWriter?.Write(timestamp + "[status] " + message);
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(logLockObj);
                    }
                }

                errorStatusMessageViewerForm?.AppendStatusOrErrorMessage(message, false);

                CallbackShowStatusMessage?.Invoke(message);
            }
            catch (Exception)
            { }

        }

        /// <summary>
        /// Closes the writer, which also flushes any pending status lines; LogWriter keeps its
        /// reference afterwards.
        /// </summary>
        public static void Close()
        {
            if (LogWriter != null)
            {
                LogWriter.Close();
            }
        }

        public delegate void VoidStringDelegate(string message);
    }
}
