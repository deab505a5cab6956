using System;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

namespace GalneVan.Tools
{
    public enum Choice
    {
        OK,
        YesNo,
        /// <summary>
        /// YESNO has the same value as YesNo, so either one gives the Yes/No buttons in ShowAlert.
        /// </summary>
        YESNO = YesNo
    }

    public enum IconType
    {
        Info,
        /// <summary>
        /// Information and Tick share Info's value, so ToIcon maps all three to
        /// MessageBoxIcon.Information.
        /// </summary>
        Information = Info,
        Tick = Info,
        Question,
        Warning,
        Exclamation = Warning,
        Error
    }

    /// <summary>The program's message boxes and about box.</summary>
    public static class SysUtil
    {
        internal static MessageBoxIcon ToIcon(IconType p_enumIcon)
        {
            switch (p_enumIcon)
            {
                case IconType.Question: return MessageBoxIcon.Question;
                case IconType.Warning: return MessageBoxIcon.Warning;
                case IconType.Error: return MessageBoxIcon.Error;
                // Info and its aliases land here, as does any int cast to IconType that is outside
                // the enum.
                default: return MessageBoxIcon.Information;
            }
        }

        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage)
        {
            return ShowAlert(p_strTitle, p_strMessage, Choice.OK, IconType.Info);
        }

        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage, Choice p_enumChoice, IconType p_enumIcon)
        {
            // MessageBox.Show takes the text before the caption, so the two arguments swap places
            // here. Any Choice other than YesNo gives a single OK button.
            return MessageBox.Show(p_strMessage, p_strTitle, p_enumChoice == Choice.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK, ToIcon(p_enumIcon));
        }

        public static DialogResult ShowAlert(string p_strCaption, string p_strTitle, string p_strMessage, Choice p_enumChoice, IconType p_enumIcon)
        {
            // With no caption the title stands alone. Otherwise the window caption reads "Caption
            // - Title", e.g. "Backup - Error".
            return ShowAlert(string.IsNullOrEmpty(p_strCaption) ? p_strTitle : p_strCaption + " - " + p_strTitle, p_strMessage, p_enumChoice, p_enumIcon);
        }

        public static DialogResult ShowAlert(string p_strCaption, string p_strTitle, string p_strMessage, string p_strLinkText, string p_strLinkUrl, Choice p_enumChoice, IconType p_enumIcon)
        {
            // The link line is appended only when a URL is given. An empty link text still
            // produces a line of the form ": url" after a blank line.
            if (!string.IsNullOrEmpty(p_strLinkUrl))
                p_strMessage += Environment.NewLine + Environment.NewLine + p_strLinkText + ": " + p_strLinkUrl;
            return ShowAlert(p_strCaption, p_strTitle, p_strMessage, p_enumChoice, p_enumIcon);
        }

        public static void ShowAboutUs(string p_strProduct, string p_strVersion, string p_strUrl, int p_iYear)
        {
            MessageBox.Show(p_strProduct + Environment.NewLine + "Version " + p_strVersion + Environment.NewLine + p_strUrl + Environment.NewLine + "Copyright (c) " + p_iYear + " PrinoVex",
                            "About " + p_strProduct, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowAboutUs(string p_strCompany, string p_strProduct, string p_strVersion, string p_strUrl)
        {
            MessageBox.Show(p_strProduct + Environment.NewLine + "Version " + p_strVersion + Environment.NewLine + p_strUrl + Environment.NewLine + "Copyright (c) " + p_strCompany,
                            "About " + p_strProduct, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void FindAndKillProcess(string p_strName)
        {
            // Kills every process with that name, not just the first. GetProcessesByName expects
            // the name without ".exe". It returns an empty array when nothing matches, so the loop
            // then does nothing.
            foreach (Process objProcess in Process.GetProcessesByName(p_strName))
                objProcess.Kill();
        }

        /// <summary>Opens a web page or folder: with xdg-open on Unix (Mono cannot shell-execute one there), else by shell-execute.</summary>
        public static void Open(string p_strTarget)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) Process.Start("xdg-open", p_strTarget); else Process.Start(p_strTarget);
        }
    }
}

namespace PrinoVex.Gadgets
{
    /// <summary>The program's settings decryption.</summary>
    public static class Util
    {
        /// <summary>Decodes a setting written in the product's encoded form (Base64 of the UTF-8 text); null or empty stays empty.</summary>
        public static string Decrypt(string p_strText, bool p_bIsEncoded)
        {
            if (string.IsNullOrEmpty(p_strText))
                return string.Empty;
            // Convert.FromBase64String throws FormatException on text that is not valid Base64, so
            // an encoded setting has to be well formed.
            return p_bIsEncoded ? Encoding.UTF8.GetString(Convert.FromBase64String(p_strText)) : p_strText;
        }

        /// <summary>
        /// Whether this is the licensed full version. The program runs only the demo (Program starts FrmMain with "DEMO") and
        /// the project has no licence store, so the answer is no.
        /// </summary>
        public static bool IsFullVersion()
        {
            return false;
        }

        public static DialogResult ShowAlert(string p_strTitle, string p_strMessage)
        {
            return GalneVan.Tools.SysUtil.ShowAlert(p_strTitle, p_strMessage);
        }
    }
}
