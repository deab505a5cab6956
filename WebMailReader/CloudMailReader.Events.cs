using TORTEZA;
using ICloudReader = TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;
using Logger;
using System;
using System.Net.Mail;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace TORTEZA.WebMailReader
{
  internal partial class CloudMailReader : ICloudReader.ICloudReader, IReader2, IReader
  {
    /// <summary>
    /// Each event forwards to its private delegate field. Subscribing adds to that field's
    /// invocation list.
    /// </summary>
    public event FolderItemsCompletion eFolderItemsCompletion
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.folderItemsCompletion += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.folderItemsCompletion -= value;
      }
    }

    public event AttachmentFound eGetAttachment
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.attachmentFound += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.attachmentFound -= value;
      }
    }

    public event FolderFound eGetFolder
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.folderFound += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.folderFound -= value;
      }
    }

    public event MailFound eGetMail
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.mailFound += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.mailFound -= value;
      }
    }

    public event MailboxFound eGetMailbox
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.mailboxFound += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.mailboxFound -= value;
      }
    }

    public event UpdatePercentage eGetPercentage
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.updatePercentage += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.updatePercentage -= value;
      }
    }

    public Guid m_ReaderGuid
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.m_GUID;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.m_GUID = value;
      }
    }

    public string m_strDestFolderPath
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.m_DestinationPath;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.m_DestinationPath = value;
      }
    }

    /// <summary>
    /// This property reads and writes m_sUserName.
    /// </summary>
    public string m_strSrcFilePath
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.m_sUserName;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.m_sUserName = value;
      }
    }

    public event ICloudReader.DocumentFound eventDocumentFound
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.documentFound += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.documentFound -= value;
      }
    }

    public event ICloudReader.ContactEntry eveContactEntry
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.contactEntry += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.contactEntry -= value;
      }
    }

    public event ICloudReader.CalendarEntry eveCalendarEntry
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.calendarEntry += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.calendarEntry -= value;
      }
    }

    public event ICloudReader.Documentdownload eveDocumentdownload
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.documentDownload += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.documentDownload -= value;
      }
    }

    public event ICloudReader.DocumentFailure eventDocumentFailure
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.documentFailure += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.documentFailure -= value;
      }
    }

    /// <summary>
    /// This event and eveNetworkFailure below have the same delegate type but separate fields. A
    /// handler added to one is not called through the other.
    /// </summary>
    public event ICloudReader.NetworkFailure eventNetWorkFailure
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.networkFailure += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.networkFailure -= value;
      }
    }

    public event ICloudReader.MailboxCompletion eventMailboxCompletion
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.mailboxCompletion += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.mailboxCompletion -= value;
      }
    }

    public event ICloudReader.ItemDownloadError eventItemDownloadError
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.itemDownloadError += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.itemDownloadError -= value;
      }
    }

    public event ICloudReader.SetLastErrorCode eveSetLastErrorCode
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.setLastErrorCode += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.setLastErrorCode -= value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ICloudReader.ICloudReader.SetDemoDownloadCount(int p_CNT)
    {
      this.m_DemoMailCount = p_CNT;
    }

    /// <summary>
    /// This one is backed by networkFailureAlert, not by networkFailure.
    /// </summary>
    public event ICloudReader.NetworkFailure eveNetworkFailure
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.networkFailureAlert += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.networkFailureAlert -= value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool ValidateServerCertificate(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
      // A certificate is accepted only when there are no SSL policy errors at all.
      return sslPolicyErrors == SslPolicyErrors.None;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static CloudMailReader()
    {
      // The static constructor runs before any instance exists, so the shared logger and lock
      // objects are set before the first member uses them.
      m_objLogFile = new ExceptionLogger("CloudReader");
      m_lockMethod = new object();
      m_lockWriteSsl = new object();
      m_lockReceiveResponce = new object();
      m_lockWriteEML = new object();
    }

    internal enum Flags
    {
      /// <summary>
      /// Read is 0, so an unset Flags value means read.
      /// </summary>
      Read,
      Unread,
    }
  }
}
