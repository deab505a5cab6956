using System;
using log4net;

namespace Logger
{
    /// <summary>
    /// Writes the errors and information of one class to the application's log4net log.
    /// </summary>
    public class ExceptionLogger
    {
        /// <summary>
        /// This field is static, so every ExceptionLogger writes to the one logger named
        /// "ErrorWarning". The class name only prefixes the message.
        /// </summary>
        private static readonly ILog m_objLog = LogManager.GetLogger("ErrorWarning");
        private string m_strClassName;

        public ExceptionLogger(string p_strClassName)
        {
            m_strClassName = p_strClassName;
        }

        public void LogError(string p_strMessage)
        {
            m_objLog.Error(m_strClassName + ": " + p_strMessage);
        }

        /// <summary>
        /// The exception goes to log4net as its own argument, so an appender can print its stack
        /// trace. These overloads take the class name from their arguments, not from
        /// m_strClassName.
        /// </summary>
        public void LogError(string p_strClass, string p_strMethod, Exception p_objException)
        {
            m_objLog.Error(p_strClass + "." + p_strMethod, p_objException);
        }

        public void LogError(string p_strClass, string p_strMethod, string p_strMessage)
        {
            m_objLog.Error(p_strClass + "." + p_strMethod + ": " + p_strMessage);
        }

        /// <summary>
        /// The object is concatenated, so only its ToString text reaches the log, and a null adds
        /// nothing.
        /// </summary>
        public void LogError(string p_strClass, string p_strMethod, string p_strMessage, object p_objException)
        {
            m_objLog.Error(p_strClass + "." + p_strMethod + ": " + p_strMessage + " " + p_objException);
        }

        public void LogInformation(string p_strMessage)
        {
            m_objLog.Info(m_strClassName + ": " + p_strMessage);
        }

        public void LogDebug(string p_strMessage)
        {
            m_objLog.Debug(m_strClassName + ": " + p_strMessage);
        }
    }
}
