/*
 * Appends timestamped lines to a log file and can show a message box for each entry when
 * HKM_BREAK_AT_LOG holds an affirmative value. Instance Log(string) honours the static
 * SuppressLogging switch, which starts true and changes only when the path-taking constructor
 * finds HKM_SUPPRESS_LOG set. LogAlways and the static LogError helpers write regardless of that
 * switch. LogError builds a default logger for each call, and failures while writing are swallowed
 * rather than passed to callers.
 */
namespace Talrotro.OfficeTools.HotKeyManager.Model
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Xml.Serialization;

    public class QuickLogger
    {
        private const string BreakAtLog = "HKM_BREAK_AT_LOG";
        private const string SuppressLog = "HKM_SUPPRESS_LOG";
        [XmlIgnore]
        public string OutputLogPath { get; private set; }
        public static bool SuppressLogging { get; set; }

        static QuickLogger()
        {
            SuppressLogging = true;
        }
     
        /// <summary>
        /// SuppressLogging is static, so a non-empty HKM_SUPPRESS_LOG value switches suppression on
        /// or off for every logger; an unset variable leaves the current value.
        /// </summary>
        public QuickLogger(string outputLogPath)
        {
            OutputLogPath = outputLogPath;
            var suppressLog = Environment.GetEnvironmentVariable(SuppressLog);
            if (!string.IsNullOrEmpty(suppressLog))
            {
                SuppressLogging = IsTextAffirmative(suppressLog);
            }
        }
        public QuickLogger()
        {
            // Falls back from TEMP to TMP to the current directory. The log goes in Talrotro\Log
            // beneath that directory, which is created if missing, and the file is named after the
            // executing assembly, so App.dll logs to App.hkm.log.
            var tempPath = Environment.GetEnvironmentVariable("TEMP");
            if(string.IsNullOrEmpty(tempPath))
                tempPath = Environment.GetEnvironmentVariable("TMP");
            if(string.IsNullOrEmpty(tempPath))
                tempPath = @".\";
            var fileName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
            var path = Path.Combine(tempPath, @"Talrotro\Log");
            Directory.CreateDirectory(path);
            OutputLogPath = Path.Combine(path, fileName + ".hkm.log");
        }
        public string Log(Exception exception, string source)
        {
            return LogAlways(Utils.GetExceptionText(exception), source);
        }

        public string LogAlways(string message, string source)
        {
            // Writes even when SuppressLogging is set, and returns the message without the
            // timestamp so that LogError callers get their own text back.
            try
            {               
                using (StreamWriter sw = File.AppendText(OutputLogPath))
                {
                    sw.WriteLine("{0} - {1}: {2}", DateTime.Now, source, message);
                }

                var breakAtLog = Environment.GetEnvironmentVariable(BreakAtLog);
                if(IsTextAffirmative(breakAtLog))
                {                    
                    MessageBox.Show(message, "Hot Key Manager Logger Break");
                }
            }
            catch (Exception)
            {}

            return message;
        }


        public string Log(string message, string source)
        {
            var logLine = string.Empty;
            // A suppressed call returns an empty string; otherwise the formatted line is returned,
            // even if the write failed.
            if (SuppressLogging)
                return logLine;

            try
            {
                
                logLine = string.Format("{0} - {1}: {2}", DateTime.Now, source, message);
                using (StreamWriter sw = File.AppendText(OutputLogPath))
                {
                    sw.WriteLine(logLine);
                }

                var breakAtLog = Environment.GetEnvironmentVariable(BreakAtLog);
                if (IsTextAffirmative(breakAtLog))
                {
                    MessageBox.Show(logLine, "Hot Key Manager Logger Break");
                }
            }
            catch (Exception)
            { }

            return logLine;
        }

        public static string LogError(Exception exception, string source)
        {
            return LogError(Utils.GetExceptionText(exception), source);
        }

        public static string LogIf(bool condition, string message, string source)
        {
            // Returns an empty string when the condition is false, which HotKey.AddParsingError
            // counts as no error.
            if (condition)
                return LogError(message, source);
            return string.Empty;
        }

        public static string LogError(string message, string source)
        {
            // Returns the message itself, so callers get their text back even when creating the
            // logger or writing fails.
            var logLine = message;
            try
            {
                var logger  = new QuickLogger();
                logLine = logger.LogAlways(message, source);

            }
            catch (Exception)
            { }

            return logLine;
        }


        public static bool IsTextAffirmative(string varContent)
        {
            // Case-insensitive match against a fixed list of yes and true words in several
            // languages; null or empty text is false.
            if (string.IsNullOrEmpty(varContent)) 
                return false;

            varContent = varContent.ToLower();
            return varContent == "1"       || 
                   varContent == "yes"     || 
                   varContent == "true"    || 
                   varContent == "si"      || 
                   varContent == "sim"     || 
                   varContent == "да"      ||
                   varContent == "是的"    ||
                   varContent == "verdadero" ||
                   varContent == "verdadeiro" ||
                   varContent == "правда";
        }
    }
}
