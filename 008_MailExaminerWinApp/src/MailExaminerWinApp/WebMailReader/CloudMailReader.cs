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
    public event FolderItemsCompletion eFolderItemsCompletion
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.r += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.r -= value;
      }
    }

    public event AttachmentFound eGetAttachment
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.t += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.t -= value;
      }
    }

    public event FolderFound eGetFolder
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.u += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.u -= value;
      }
    }

    public event MailFound eGetMail
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.v += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.v -= value;
      }
    }

    public event MailboxFound eGetMailbox
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.w += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.w -= value;
      }
    }

    public event UpdatePercentage eGetPercentage
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.x += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.x -= value;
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
        this.y += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.y -= value;
      }
    }

    public event ICloudReader.ContactEntry eveContactEntry
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.z += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.z -= value;
      }
    }

    public event ICloudReader.CalendarEntry eveCalendarEntry
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.aa += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.aa -= value;
      }
    }

    public event ICloudReader.Documentdownload eveDocumentdownload
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.ab += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.ab -= value;
      }
    }

    public event ICloudReader.DocumentFailure eventDocumentFailure
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.ac += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.ac -= value;
      }
    }

    public event ICloudReader.NetworkFailure eventNetWorkFailure
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.ad += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.ad -= value;
      }
    }

    public event ICloudReader.MailboxCompletion eventMailboxCompletion
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.ae += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.ae -= value;
      }
    }

    public event ICloudReader.ItemDownloadError eventItemDownloadError
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.af += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.af -= value;
      }
    }

    public event ICloudReader.SetLastErrorCode eveSetLastErrorCode
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.ag += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.ag -= value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ICloudReader.ICloudReader.SetDemoDownloadCount(int p_CNT)
    {
      this.m_DemoMailCount = p_CNT;
    }

    public event ICloudReader.NetworkFailure eveNetworkFailure
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        this.ah += value;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        this.ah -= value;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool ValidateServerCertificate(object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
      return sslPolicyErrors == SslPolicyErrors.None;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static CloudMailReader()
    {
      m_objLogFile = new ExceptionLogger("CloudReader");
      m_lockMethod = new object();
      m_lockWriteSsl = new object();
      m_lockReceiveResponce = new object();
      m_lockWriteEML = new object();
    }

    internal enum Flags
    {
      Read,
      Unread,
    }
  }
}
