/*
 * Parameter types for creating a mailbox writer. Credentials, SamAccountName, exchServerName,
 * UserSMTPAdd and User's checked properties all validate in their setters and throw on a null or
 * empty value. Credentials checks both values at construction because its constructor assigns
 * through those setters. CreateMailboxWriterParams holds the user info as the empty
 * GenericUserInfo base type. Either CreateExchUserAndMailbox or ExchangeUserCredentials can be
 * stored there, and a reader must cast back to reach their fields.
 */
using System;

namespace TORTEZA.Writer.SysWriterCommon
{
    /// <summary>
    /// <para>Credentials: User credentials</para>
    /// </summary>
    public class Credentials
    {
        /// <summary>
        /// Internal backing field: code in the same assembly can assign it directly and so bypass
        /// the non-empty check in the UserName setter.
        /// </summary>
        internal string m_UserName;
        internal string m_Password;
        /// <summary>
        /// Both assignments go through the property setters, so construction throws unless both
        /// arguments are non-null and non-empty.
        /// </summary>
        public Credentials(string p_UserName, string p_Password)
        {
            this.UserName = p_UserName;
            this.Password = p_Password;
        }
        public string UserName
        {
            get
            {
                return this.m_UserName;
            }
            set
            {
                // An empty string is rejected as well, although the message only says null; when
                // this throws, the previously stored value is kept.
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("UserName is null");
                }
                else
                {
                    this.m_UserName = value;
                }
            }
        }
        public string Password
        {
            get
            {
                return this.m_Password;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("Password is null");
                }
                else
                {
                    this.m_Password = value;
                }
            }
        }
    }
    /// <summary>
    /// CreateMailboxWriterParams: Parameters
    /// </summary>
    public class CreateMailboxWriterParams
    {
        /// <summary>
        /// Declared as the empty base type, so whatever derived object is stored here must be cast
        /// before its own fields can be read.
        /// </summary>
        public GenericUserInfo userInfo;
        public string tempPath;
        public Credentials UserAdmin;
    }
    /// <summary>
    /// Has no members; its only role in this code is as the common base of CreateExchUserAndMailbox
    /// and ExchangeUserCredentials.
    /// </summary>
    public class GenericUserInfo
    {
    }
    /// <summary>
    /// CreateExchUserAndMailbox: Path of MSExchange, Credentials/Domain/OU-Details/Password, PST file Path
    /// </summary>
    public class CreateExchUserAndMailbox : GenericUserInfo
    {
        public User UserObj;
        public Credentials UserAdmin;
    }
    public class ExchangeUserCredentials : GenericUserInfo
    {
        public Credentials UserAdmin;
        internal string m_SamAccountName;
        public string SamAccountName
        {
            get
            {
                return this.m_SamAccountName;
            }
            set
            {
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
        /// <summary>
        /// Starts as null, so the getter returns null until a non-empty name is assigned; once set,
        /// the setter never lets it become null or empty again.
        /// </summary>
        internal string m_exchServerName = null;
        public string exchServerName
        {
            get
            {
                return this.m_exchServerName;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("exchServerName is null");
                }
                else
                {
                    m_exchServerName = value;
                }
            }
        }
        internal string m_UserSMTPAdd;
        public string UserSMTPAdd
        {
            get
            {
                return this.m_UserSMTPAdd;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("User SMTP Address is null");
                }
                else
                {
                    m_UserSMTPAdd = value;
                }
            }
        } 
    }
}
