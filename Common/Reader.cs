using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Reader
{
    public delegate void MailboxFound(object p_objMailbox);
    public delegate void FolderFound(object p_objFolder);
    public delegate void FileFound(object p_objFile);
    public delegate void MailFound(object p_objMail);
    public delegate void AttachmentFound(object p_objAttachment);
    public delegate void UpdatePercentage(int p_iPercentage);
    public delegate void FolderItemsCompletion(ClsFolderCompletion p_objFolderCompletion);

    /// <summary>Asks a reader to stop one user's download.</summary>
    public class ClsStopProcessParams
    {
        public string UserName;
    }

    /// <summary>The reader error codes the program tests by name.</summary>
    public enum INFO_STATUS
    {
        LOGIN_FAILED = 4,
        MAILER_DAEMON = 8
    }

    /// <summary>A reader that can be stopped, and whose state can be saved and loaded again.</summary>
    public interface IReader
    {
        bool StopProcess();
        void Reset();
        bool Serialize(string p_strSerialiseFilePath);
        bool DeSerialize(string p_strDeSerialiseFilePath);
    }

    /// <summary>
    /// The types that a reader's saved state (IReader.Serialize) is read back into: those of the reader's own assembly and of
    /// this one, and the framework's values and collections of them. Any other type named in the file stops the read, so
    /// BinaryFormatter builds nothing else from a file that was replaced.
    /// </summary>
    public sealed class StateFileBinder : System.Runtime.Serialization.SerializationBinder
    {
        private static readonly string[] m_arrFrameworkTypes = { "System.String", "System.Guid", "System.DateTime", "System.Collections.ArrayList",
            "System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2", "System.Collections.Generic.KeyValuePair`2", "System.Collections.Generic.GenericEqualityComparer`1" };
        private readonly Assembly m_objReaderAssembly;

        public StateFileBinder(Assembly p_objReaderAssembly)
        {
            m_objReaderAssembly = p_objReaderAssembly;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type objType = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsStateType(objType))
                throw new System.Runtime.Serialization.SerializationException("A reader's state holds no " + objType.FullName + ".");
            return objType;
        }

        private bool IsStateType(Type p_objType)
        {
            if (p_objType.IsArray)
                return IsStateType(p_objType.GetElementType());
            if (p_objType.Assembly == m_objReaderAssembly || p_objType.Assembly == typeof(StateFileBinder).Assembly || p_objType.IsPrimitive)
                return true;
            Type objDefinition = p_objType.IsGenericType ? p_objType.GetGenericTypeDefinition() : p_objType;
            return objDefinition.Assembly == typeof(object).Assembly && m_arrFrameworkTypes.Contains(objDefinition.FullName)
                && p_objType.GetGenericArguments().All(IsStateType);
        }
    }
}

namespace TORTEZA.Reader.Reader2
{
    public delegate void ContactFound(ContactItem p_objContact);
    public delegate void CalendarFound(AppointmentItem p_objAppointment);
    public delegate void DistributionListFound(DistListItem p_objDistList);
    public delegate void JournalFound(JournalItem p_objJournal);
    public delegate void NoteFound(NoteItem p_objNote);
    public delegate void TaskFound(TaskItem p_objTask);

    /// <summary>A reader that reads items on request; a reader's factory creates one from saved state.</summary>
    public interface IReader2
    {
    }
}

namespace TORTEZA.Reader.Reader2.ICloudReader
{
    public delegate void DocumentFound(DocumentItem p_objDocument);
    public delegate void DocumentFailure(string p_strUserName, string p_strDocumentName, string p_strReason);
    public delegate void MailboxCompletion(ClsMailboxCompletion p_objMailboxCompletion);
    public delegate void Documentdownload(string p_strTempPath, string p_strUserName, string p_strOriginalName);
    public delegate void CalendarEntry(object p_objCalendar, string p_strCalendarName, string p_strUserName);
    public delegate void ContactEntry(string p_strFileName, string p_strUserName, DataTable p_objContacts);
    public delegate void NetworkFailure(string p_strUserName, string p_strMessage);
    public delegate void ItemDownloadError(POCParam p_objPOCParam, string p_strMessage);
    public delegate void SetLastErrorCode(int p_iErrorCode);

    /// <summary>A reader's last error. A name that the readers use for the same error shares its value, the number the data source tests.</summary>
    public enum ErrorCode_Messages
    {
        Undefined = 0,
        Unknown_Error = Undefined,
        Other = Undefined,
        GeneralError = Undefined,
        None = Undefined,
        NoError = Undefined,
        NetworkNotAvaliable = 1,
        NetworkNorAvaliable = NetworkNotAvaliable,
        InternetNotAvailable = NetworkNotAvaliable,
        Network_Interuption = NetworkNotAvaliable,
        No_Internet = NetworkNotAvaliable,
        DownloadCompleted = 2,
        Exports_Complete = DownloadCompleted,
        UserNotCompleted = DownloadCompleted,
        ServerConnectionDissconnected = 3,
        NetConnectionDisconnected = ServerConnectionDissconnected,
        ConnectionLoss = ServerConnectionDissconnected,
        Connection_Lost = ServerConnectionDissconnected,
        ServerNotResponding = ServerConnectionDissconnected,
        IncorrectUserNamePwd = 4,
        LoginFailed = IncorrectUserNamePwd,
        AuthenticationFailed = IncorrectUserNamePwd,
        InvalidUserNameOrPassword = IncorrectUserNamePwd,
        Login_Failure = IncorrectUserNamePwd,
        DownloadingStopExplicitly = 5,
        ProcessStopped = DownloadingStopExplicitly,
        OperationCancelled = DownloadingStopExplicitly,
        DownloadStopped = DownloadingStopExplicitly,
        Export_Stop = DownloadingStopExplicitly,
        DemoReach = 6,
        SoftwareDemoExpired = DemoReach,
        LicenseExpired = DemoReach,
        IMAPNotEnabled = 7,
        Gmail_IMAPUploadLimitReached = 8,
        ERR_UNKNOWN_ERROR = Undefined,
        ERR_NETWORK_NOT_AVAILABLE = NetworkNotAvaliable,
        NET_CONNECTION_NOT_AVAILABLE = NetworkNotAvaliable,
        ERR_NO_ERROR = DownloadCompleted,
        ERR_SERVER_NOT_CONNECTED = ServerConnectionDissconnected,
        ERR_INVALID_CREDENTIAL = IncorrectUserNamePwd,
        GRANT_ACCESS_DENIED = IncorrectUserNamePwd,
        ERR_FORCEFULLY_STOPPED = DownloadingStopExplicitly
    }

    /// <summary>One user's mailbox is done.</summary>
    public class ClsMailboxCompletion
    {
        public string UserName;
        public int ErrorCode;
    }

    /// <summary>A reader of a cloud mailbox: it scans and raises an event for each mailbox, folder and item.</summary>
    public interface ICloudReader : IReader
    {
        event MailboxFound eGetMailbox;
        event FolderFound eGetFolder;
        event MailFound eGetMail;
        event AttachmentFound eGetAttachment;
        event UpdatePercentage eGetPercentage;
        event FolderItemsCompletion eFolderItemsCompletion;
        event Reader2.CalendarFound eventCalendarFound;
        event Reader2.ContactFound eventContactFound;
        event DocumentFound eventDocumentFound;
        event DocumentFailure eventDocumentFailure;
        event MailboxCompletion eventMailboxCompletion;
        event Documentdownload eveDocumentdownload;
        event CalendarEntry eveCalendarEntry;
        event ContactEntry eveContactEntry;
        event NetworkFailure eveNetworkFailure;

        Guid GetReaderGuid();
        bool Scan(ScanParams p_objScanParams);
        void SetDemoDownloadCount(int p_iCount);
        int GetLastErrorCode(out string p_strErrorMessage);
        bool Resume();
        bool StopProcess(ClsStopProcessParams p_objStopProcessParams);
        void Reset(ClsStopProcessParams p_objStopProcessParams);
        ArrayList GetSkippedMailList();
    }

    /// <summary>Creates a cloud reader; a reader plug-in derives its factory from this.</summary>
    public abstract class ICloudReaderFactory
    {
        public abstract ICloudReader CreateInstance(CreateCloudParams p_objCreateInstanceParams, string p_strkey);
        public abstract Reader2.IReader2 CreateInstance(CreateParam p_objCreateInstanceParams, string p_strkey);
    }
}

namespace TORTEZA.ReaderManager
{
    /// <summary>Loads a reader plug-in and asks its factory for a reader.</summary>
    public class ReaderManager
    {
        public object GetReader(string p_strDllPath, string p_strFactoryName, object[] p_objParams)
        {
            Assembly objAssembly = Assembly.LoadFrom(p_strDllPath);
            Type objFactoryType = objAssembly.GetTypes().FirstOrDefault(t => t.Name == p_strFactoryName)
                ?? objAssembly.GetTypes().First(t => typeof(Reader.Reader2.ICloudReader.ICloudReaderFactory).IsAssignableFrom(t) && !t.IsAbstract);
            object objFactory = Activator.CreateInstance(objFactoryType);
            MethodInfo objCreate = objFactoryType.GetMethods().First(m => m.Name == "CreateInstance"
                && m.GetParameters().Length == p_objParams.Length && m.GetParameters()[0].ParameterType.IsInstanceOfType(p_objParams[0]));
            return objCreate.Invoke(objFactory, p_objParams);
        }
    }
}
