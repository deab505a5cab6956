global using SysMessagingItems = TORTEZA.SysMessagingItems;
using System;
using System.Collections;
using System.Configuration;
using System.Net;
using TORTEZA.MailExaminerCommon;

namespace PrinoVex.GoogleReader.Common
{
}

namespace PrinoVex.GoogleReader
{
    /// <summary>
    /// The reader's shared settings: how it signs in, the calendar range, retries, and the labels it leaves out.
    /// </summary>
    internal static class MessageClass
    {
        internal static bool IsSingleUser;
        internal static Mode m_objMode;
        internal static DateTime CalFromDate, CalToDate;
        internal static string ClientID, ClientSecret;
        internal static int RetryCount = 3;
        internal static int GCClearCount = 100;

        /// <summary>Where the service account's token is asked for (the GoogleTokenUri setting, else Google's own).</summary>
        internal static string TokenServerUrl
        {
            // AppSettings gives null for a missing key, so the ?? falls back to the library's own
            // token address.
            get { return ConfigurationManager.AppSettings["GoogleTokenUri"] ?? Google.Apis.Auth.OAuth2.GoogleAuthConsts.OidcTokenUrl; }
        }

        /// <summary>True when the internet-check address (the InternetCheckUri setting) answers.</summary>
        internal static bool CheckInternetConnection()
        {
            try
            {
                // The response is opened and disposed unread. Any failure (name lookup, timeout,
                // error status) counts as no connection.
                using (WebClient objClient = new WebClient())
                using (objClient.OpenRead(ConfigurationManager.AppSettings["InternetCheckUri"] ?? "http://www.google.com"))
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The system labels that only mark mails of other labels: backing them up would copy those mails again.</summary>
        internal static ArrayList GetExcludeLabelList()
        {
            return new ArrayList { "CHAT", "UNREAD", "STARRED", "IMPORTANT" };
        }

        /// <summary>True when a label is left out of the backup: a listed system label or a category; user labels are always kept.</summary>
        internal static bool IsExcludeLabel(string p_strLabelId, ArrayList p_objExcludeList, string p_strLabelType)
        {
            // The type is compared ignoring case. A user label is kept even if its id is a listed
            // name or starts with CATEGORY_.
            if ("user".Equals(p_strLabelType, StringComparison.OrdinalIgnoreCase))
                return false;
            // A null list means the default list. Contains and StartsWith both match
            // case-sensitively.
            return (p_objExcludeList ?? GetExcludeLabelList()).Contains(p_strLabelId) || p_strLabelId.StartsWith("CATEGORY_");
        }
    }
}
