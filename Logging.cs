/*
 * Keeps a log file named after the current date and raises an event with each accepted entry. The
 * constructor turns a numeric level string into logLevel and, for any level above System, opens or
 * creates today's file. write filters entries by that level, formats them with the time and level
 * name, raises LogChangedEvent and then appends the line to the file. Before every append,
 * checkLogFile compares today's file name with the open one and switches files when the date has
 * changed. When the level is 0 or opening fails, the writer stays null and write does nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace D2_Conversion
{

    #region LogEventArgs-Class

    /// <summary>
    /// Event arguments carrying a log text
    /// </summary>
    public class LogEventArgs : EventArgs
    {

        #region interne Variablen

        private string m_LogText = "";

        #endregion

        #region definierte Get set-Methoden

        /// <summary>
        /// Get set-Methode für m_LogText
        /// </summary>
        public string LogText
        {
            get { return this.m_LogText; }
            set { this.m_LogText = value; }
        }

        #endregion
        
        /// <summary>
        /// Konstruktor intitalisiert die log event arguments
        /// </summary>
        public LogEventArgs(string logText)
        {
            m_LogText = logText;
        }

    }

    #endregion


    /// <summary>
    /// Log levels
    /// </summary>
    public enum logLevel
    {
        /// <summary>
        /// The numeric order is the filter: an entry is written only when its level is at or below
        /// the configured one. So System (0) passes at every active level, while Info (4) passes
        /// only at level 4 or higher.
        /// </summary>
        System = 0,
        Error,
        Warning,
        Debug,
        Info
    }

    /// <summary>
    /// Logging class
    /// </summary>
    public class Logging
    {

        #region Logginginitialisierung

        /// <summary>
        /// current log level
        /// </summary>
        private logLevel currentLogLevel;

        /// <summary>
        /// name of the log file
        /// </summary>
        private string logFileName;

        /// <summary>
        /// log file (in hard disk)
        /// </summary>
        private StreamWriter logFile;
        #endregion

        /// <summary>
        /// delegate methode
        /// </summary>
        public delegate void progressLog(object sender, LogEventArgs e);

        
        /// <summary>
        /// call back event handler
        /// </summary>
        public event progressLog LogChangedEvent;

        /// <summary>
        /// Konstruktor initialisiert log file
        /// </summary>
        public Logging(string logLev)
        {
            // es sei denn log level wird auf null gesetzt wird einm Log-file angelegt
            this.currentLogLevel = (logLevel)Convert.ToUInt32(logLev);

            // Convert.ToUInt32 above throws for non-numeric text, outside the try. A value of "0"
            // skips this block and leaves the writer null, which disables all logging.
            if (this.currentLogLevel > logLevel.System)
            {
                try
                {
                    // erstelle daten log-file
                    DateTime dt = DateTime.Now;
                    // The name is a relative path, so the file lands in the process working
                    // directory. Month and day are zero-padded, so month 3 and day 12 give "0312"
                    // after the year, matching the name checkLogFile builds.
                    this.logFileName = "D2Conversion_" + dt.Year.ToString();
                    if (dt.Month < 10) this.logFileName += "0" + dt.Month.ToString();
                    else this.logFileName += dt.Month.ToString();
                    if (dt.Day < 10) this.logFileName += "0" + dt.Day.ToString() + ".log";
                    else this.logFileName += dt.Day.ToString() + ".log";

                    // An existing file for today is appended to, with a blank line separating this
                    // run from earlier ones. Either branch then logs the start through write,
                    // which also raises LogChangedEvent.
                    if (File.Exists(this.logFileName))
                    {

                        this.logFile = File.AppendText(this.logFileName);
                        logFile.WriteLine("");
                        logFile.Flush(); 
                        // eigen Log-Eintrag schreiben
                        this.write("log started with log level = " + this.currentLogLevel.ToString() + " = " + Convert.ToString((int)this.currentLogLevel), logLevel.System);
                    }
                    else
                    {
                        this.logFile = File.CreateText(this.logFileName);
                        // eigen Log-Eintrag schreiben
                        this.write("log started with log level = " + this.currentLogLevel.ToString() + " = " + Convert.ToString((int)this.currentLogLevel), logLevel.System);
                    }

                }
                catch (UnauthorizedAccessException)
                {
                    // On either failure the writer is set to null, so the program keeps running
                    // and every later write call is skipped.
                    string message = "The current log file '" + this.logFileName + "' is write-protected.\nTherefore the log file can not be written.";
                    MessageBox.Show(message, "logging error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.logFile = null;
                }
                catch (Exception ex)
                {
                    string message = "The following error occured during creating of logging algorithm:\n" + ex.Message;
                    MessageBox.Show(message, "logging error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.logFile = null;
                }
            }
            else this.logFile = null;
        }

        /// <summary>
        /// write call method for inserting log information
        /// </summary>
        public void write(string logText, logLevel level)
        {

            if (this.logFile != null)
            {

                try
                {
                    // Example: with level Warning (2), System, Error and Warning entries pass,
                    // while Debug and Info are dropped.
                    if (level <= currentLogLevel)
                    {
                        string logPrefix = "";

                        // set prefix name
                        switch (level)
                        {
                            case logLevel.Error: logPrefix = "Error"; break;
                            case logLevel.System: logPrefix = "System"; break;
                            case logLevel.Warning: logPrefix = "Warning"; break;
                            case logLevel.Debug: logPrefix = "Debug"; break;
                            case logLevel.Info: logPrefix = "Info"; break;
                        }

                        // ToLongTimeString carries no date; the date appears only in the file
                        // name.
                        string logLocal = DateTime.Now.ToLongTimeString() + " - [" + logPrefix + "] - " + logText;
                        //call back
                        if (LogChangedEvent != null)
                        {
                            // Listeners get the line before the file write, so they see it even if
                            // that write fails. An exception thrown by a handler lands in the
                            // empty catch below and also skips the file write.
                            LogChangedEvent(this, new LogEventArgs(logLocal));
                        }

                        // This must run before WriteLine so that the first entry after the date
                        // changes goes to the new day's file.
                        this.checkLogFile();
                        this.logFile.WriteLine(logLocal);
                        this.logFile.Flush();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// return the name of the log file
        /// </summary>
        public string getFileName()
        {
            
            // This is null when the level was 0, since the name is built only for active levels.
            return this.logFileName;
        }


        /// <summary>
        /// check if a new log file is reached
        /// (after 12:00AM) therefor stupid check
        /// </summary>
        private void checkLogFile()
        {
            string checkLogFileName;

            try
            {
                // The name is built exactly as in the constructor, so equal names mean the day is
                // unchanged and nothing happens.
                DateTime dt = DateTime.Now;
                checkLogFileName = "D2Conversion_" + dt.Year.ToString();
                if (dt.Month < 10) checkLogFileName += "0" + dt.Month.ToString();
                else checkLogFileName += dt.Month.ToString();
                if (dt.Day < 10) checkLogFileName += "0" + dt.Day.ToString() + ".log";
                else checkLogFileName += dt.Day.ToString() + ".log";

                if (this.logFileName != checkLogFileName)
                {

                    // Marks the end of the old file. These rollover lines print the numeric level
                    // "0" rather than the "System" name that write uses.
                    this.logFile.WriteLine(DateTime.Now.ToLongTimeString() + " - [" + Convert.ToString((int)logLevel.System) + "] - ");
                    this.logFile.Flush();
                    if (File.Exists(checkLogFileName))
                    {

                        this.logFile.Close();
                        this.logFile = File.AppendText(checkLogFileName);
                        logFile.WriteLine("");

                        this.logFile.WriteLine(DateTime.Now.ToLongTimeString() + " - [" + Convert.ToString((int)logLevel.System) + "] - " + "new log file started, please refer to previous log file '" + this.logFileName + "'");
                        logFile.Flush(); 
                        // eigen Log-Eintrag schreiben
                        this.logFileName = checkLogFileName;
                        // logFileName is updated on the line above before this call because write
                        // calls checkLogFile again. With the names now equal, that nested check
                        // returns without switching, and the start line lands in the new file
                        // ahead of the entry that triggered the switch.
                        this.write("log started with log level = " + this.currentLogLevel.ToString(), logLevel.System);
                    }
                    else
                    {
                        this.logFile.Close();
                        this.logFile = File.CreateText(checkLogFileName);

                        this.logFile.WriteLine(DateTime.Now.ToLongTimeString() + " - [" + Convert.ToString((int)logLevel.System) + "] - " + "new log file started, please refer to previous log file '" + this.logFileName + "'");
                        logFile.Flush(); 
                        // eigen Log-Eintrag schreiben
                        this.logFileName = checkLogFileName;
                        this.write("log started with log level = " + this.currentLogLevel.ToString(), logLevel.System);
                    }
                }
            }
            catch (Exception ex)
            {
                // The message box is the only report here. The calling write continues with its
                // own WriteLine, and any exception from it is absorbed by write's empty catch.
                string message = "The following error occured during re-creating of logging algorithm:\n" + ex.Message;
                MessageBox.Show(message, "logging error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


    }
}
