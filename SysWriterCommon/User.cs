/*
 * Holds the details for a new user. SamAccountName, OUPath, domainName, passWord, pathOfMailStore
 * and MSExchangeServerPath throw from their setters on a null or empty value. FirstName, LastName
 * and exchServerName are plain public fields with no check. Every property starts out null, so
 * reading one before it is assigned returns null.
 */
using System;

namespace TORTEZA.Writer.SysWriterCommon
{
    /// <summary>
    /// User: Parameters required to create New User and returned data about the user once he is created in the
    /// exchange Server
    /// </summary>
    public class User
    {
        /// <summary>
        /// Plain fields: any value is accepted here, including null or empty.
        /// </summary>
        public string FirstName = null;
        public string LastName = null;
        /// <summary>
        /// Internal backing field: code in the same assembly can write it directly and skip the
        /// setter's non-empty check.
        /// </summary>
        internal string m_SamAccountName = null;
        public string SamAccountName
        {
            get
            {
                return this.m_SamAccountName;
            }
            set
            {
                // Rejects both null and empty; when it throws, the previous value is kept.
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("SamAccountName is null");
                }
                else
                {
                    m_SamAccountName = value;
                }
            }
        }
        internal string m_OUPath = null;
        public string OUPath
        {
            get
            {
                return this.m_OUPath;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("OUPath is null");
                }
                else
                {
                    m_OUPath = value;
                }
            }
        }
        /// <summary>
        /// A public field rather than a checked property, so null or empty is accepted here, unlike
        /// ExchangeUserCredentials.exchServerName, which rejects them.
        /// </summary>
        public string exchServerName = null;
        internal string m_domainName = null;
        public string domainName
        {
            get
            {
                return this.m_domainName;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("domainName is null");
                }
                else
                {
                    m_domainName = value;
                }
            }
        }
        internal string m_passWord = null;
        public string passWord
        {
            get
            {
                return this.m_passWord;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("passWord is null");
                }
                else
                {
                    m_passWord = value;
                }
            }
        }
        /// <summary>
        /// Has no initializer, but as a reference-type field it still defaults to null like the
        /// others.
        /// </summary>
        internal string m_pathOfMailStore;
        public string pathOfMailStore
        {
            get
            {
                return this.m_pathOfMailStore;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("pathOfMailStore is null");
                }
                else
                {
                    m_pathOfMailStore = value;
                }
            }
        }
        internal string m_MSExchangeServerPath;
        public string MSExchangeServerPath
        {
            get
            {
                return this.m_MSExchangeServerPath;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("MSExchangeServerPath is null");
                }
                else
                {
                    m_MSExchangeServerPath = value;
                }
            }
        }
    }
}
