/*
 * Bundles one message with its write settings: a destination path and an output mail-store type.
 * The two constructors take the message either as a Chilkat.Email or as a GenericMessageItem. Each
 * stores its message in its own field and leaves the other field null. The collections of items
 * and create parameters, the single create parameter, the mail and folder objects and the OAuth
 * flag all start as null or false. They change only through their setters. Code that reads an
 * instance must check which message field holds a value.
 */
using System;


namespace GoogleMailDownloaderDataSource.Events.WriterEvents
{
    public class OnWriteEmailEntry
    {
        /// <summary>
        /// Resets every field, then stores the Chilkat message, path and store type;
        /// GENERIC_MESSAGE_FOR_SINGLE_ITEM stays null.
        /// </summary>
        public  OnWriteEmailEntry(Chilkat.Email p_objEmailToWrite,String p_strDestinationPath,DataSourceCommon.OUTPUT_MAILSTORE_TYPE p_strEmlFormat)
        {
            m_objEmailToWrite = null;
            m_objSYSMailobj = null;
            m_objItemsCollection = null;
            m_objCreateParamsItemsCollection = null;
            m_objSYSFolder = null;
            m_strDestinationPath = string.Empty;
            // MAILSTORE_EML is only a placeholder here, because the argument assigned below
            // replaces it.
            m_strEmlFormat = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MAILSTORE_EML;
            m_objCreateParamForSigleItem = null;
            m_objGenericMessageForSingleItem = null;
            m_ISOAuthReader = false;

            m_objEmailToWrite = p_objEmailToWrite;
            m_strDestinationPath = p_strDestinationPath;
            m_strEmlFormat = p_strEmlFormat;
        }

        /// <summary>
        /// Performs the same reset as the Chilkat constructor, but puts the message into the
        /// generic-item field, so OBJ_CHILKUT_MAIL stays null.
        /// </summary>
        public OnWriteEmailEntry(TORTEZA.SysMessagingItems.GenericMessageItem p_objEmailToWrite, String p_strDestinationPath, DataSourceCommon.OUTPUT_MAILSTORE_TYPE p_strEmlFormat)
        {
            m_objEmailToWrite = null;
            m_objSYSMailobj = null;
            m_objItemsCollection = null;
            m_objCreateParamsItemsCollection = null;
            m_objSYSFolder = null;
            m_strDestinationPath = string.Empty;
            m_strEmlFormat = DataSourceCommon.OUTPUT_MAILSTORE_TYPE.MAILSTORE_EML;
            m_objCreateParamForSigleItem = null;
            m_objGenericMessageForSingleItem = null;
            m_ISOAuthReader = false;

            m_objGenericMessageForSingleItem = p_objEmailToWrite;
            m_strDestinationPath = p_strDestinationPath;
            m_strEmlFormat = p_strEmlFormat;
        }

        /// <summary>
        /// Both constructors set this to false, and only the ISOAuth setter changes it.
        /// </summary>
        private bool m_ISOAuthReader;
        public bool ISOAuth
        {
            get { return m_ISOAuthReader; }
            set { m_ISOAuthReader = value; }
        }

        private TORTEZA.SysMessagingItems.GenericMessageItem m_objGenericMessageForSingleItem;
        public TORTEZA.SysMessagingItems.GenericMessageItem GENERIC_MESSAGE_FOR_SINGLE_ITEM
        {
            get { return m_objGenericMessageForSingleItem; }
            set { m_objGenericMessageForSingleItem = value; }
        }


        private TORTEZA.Writer.CreateParams m_objCreateParamForSigleItem;
        public TORTEZA.Writer.CreateParams CREATE_PARAMS_FOR_SINGLE_ITEM
        {
            get { return m_objCreateParamForSigleItem; }
            set { m_objCreateParamForSigleItem = value; }
        }


        /// <summary>
        /// Starts null in both constructors; no code here sizes this array or ties its length to
        /// GENERIC_ITEM_COLLECTION.
        /// </summary>
        private TORTEZA.Writer.CreateParams[] m_objCreateParamsItemsCollection;
        public TORTEZA.Writer.CreateParams[] CREATE_PARAMS_ITEM_COLLECTION
        { 
            get {return m_objCreateParamsItemsCollection; }
            set { m_objCreateParamsItemsCollection = value; } 
        }

        /// <summary>
        /// Also starts null and is filled only through its setter.
        /// </summary>
        private TORTEZA.SysMessagingItems.GenericMessageItem[] m_objItemsCollection;
        public TORTEZA.SysMessagingItems.GenericMessageItem[] GENERIC_ITEM_COLLECTION
        {
            get { return m_objItemsCollection; }
            set { m_objItemsCollection = value; }
        }

        private Chilkat.Email m_objEmailToWrite;
        public  Chilkat.Email OBJ_CHILKUT_MAIL
        {
            get { return m_objEmailToWrite; }
            set { m_objEmailToWrite = value; }
        }

        private TORTEZA.SysMessagingItems.Mail m_objSYSMailobj;
        public TORTEZA.SysMessagingItems.Mail SYS_MESSAGING_MAIL
        {
            get { return m_objSYSMailobj; }
            set { m_objSYSMailobj = value; }
        }

        private TORTEZA.SysMessagingItems.Folder m_objSYSFolder;
        public TORTEZA.SysMessagingItems.Folder SYS_FOLDER
        {
            get { return m_objSYSFolder; }
            set { m_objSYSFolder = value; }
        }

        /// <summary>
        /// Receives the constructor's destination path whatever EML_FORMAT is set to.
        /// </summary>
        private String m_strDestinationPath;
        public String EML_WRITE_DESTINATION_PATH
        {
            get { return m_strDestinationPath; }
            set { m_strDestinationPath = value; }
        }

        /// <summary>
        /// Holds the OUTPUT_MAILSTORE_TYPE passed to either constructor.
        /// </summary>
        private DataSourceCommon.OUTPUT_MAILSTORE_TYPE m_strEmlFormat;
        public  DataSourceCommon.OUTPUT_MAILSTORE_TYPE EML_FORMAT
        {
            get {return m_strEmlFormat; }
            set { m_strEmlFormat = value; }
        }


    }
}
