/*
 * Pulls a user's Google contacts page by page through the GData contacts API, turns each contact
 * into one row of a string-column DataTable, and hands that row to the file write manager along
 * with the Contacts folder path and the PST flag. CreateVCard drives the loop: it probes
 * connectivity, authenticates, then walks the feed chunks, skipping IDs already recorded in
 * m_ContactIDList or m_ArrContactEntry, and raises OnEntryFound after each written contact through
 * ContactFound. Pause, the demo limit, the timer-driven service restart and network failure are
 * all read from shared fields on every iteration. The calendar handlers forward write requests to
 * the same file write manager and report progress through the same OnEntryFound event, while
 * CheckForInternetConnection is the connectivity probe that the contact loop shares.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Logger;
using DataSource;
using Google.Contacts;
using Google.GData.Contacts;
using Google.GData.Client;
using Google.GData.Extensions;
using DataSourceCommon;
using System.Net;
using GoogleMailDownloaderDataSource.Classes;
using GoogleMailDownloaderDataSource.Events;
using GoogleMailDownloaderDataSource.Events.WriterEvents;
using TORTEZA.SysMessagingItems;

using System.Diagnostics;
using System.Data;
using Google.Apis.Auth;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Util.Store;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Drive.v2;
using System.Windows.Forms;



namespace GoogleMailDownloaderDataSource
{
    public partial class GMailDownloaderDataSource : IGMailDownloaderDataSource, IDataSource
    {
        #region "Calendar functions"

        /// <summary>
        /// Points the credentials' destination path at the per-user destination folder before the
        /// calendar file is built, so CreateICSFile writes where the other downloads go. Any
        /// exception is logged and not rethrown, so callers see no failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllCalendersEntry(ClsSourceCredentials p_objSourceCredentials, bool p_ISPST)
        {

            try
            {
                p_objSourceCredentials.STR_DESTPATH = m_strDestinationFolderPathWithUser;

                // The calendar file is created for the credentials' user name at that path, with
                // the PST flag taken from the m_isPST field.
                CreateICSFile(p_objSourceCredentials.STR_USER_NAME, p_objSourceCredentials.STR_DESTPATH, m_isPST);

            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetAllCalendersEntry", ex);
            }

        }


        /// <summary>
        /// Handler that forwards one calendar entry to the file write manager and returns that
        /// call's result. An exception is logged and turned into false, so the caller only ever
        /// gets a bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool m_objCalender_OnCalEntryFoundForWrite(GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteCalenderEntry p_objWriteCalenderEntry)
        {
            
            bool l_bReturn = false;
            try
            {
                l_bReturn = m_objFileWriteManager.WriteCalenderEntry(p_objWriteCalenderEntry);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objCalender_OnCalEntryFoundForWrite", ex);
                return false;
            }
            return l_bReturn;
        }


        /// <summary>
        /// Reports calendar progress by raising OnEntryFound with the running count, tagged
        /// CALENDAR, for the current user. Nothing is raised when no handler is attached, and a
        /// throwing handler is logged rather than propagated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_objCalender_OnCalEvent(Int32 iCount)
        {

            try
            {

                if (OnEntryFound != null)
                {
                    // Create an instance of OnEntryFoundEventArgs and set the categories property with the number of emails downloaded and invoke the event
                    OnEntryFoundEventArgs l_objOnEntryFoundEventArgs = new OnEntryFoundEventArgs(iCount, DOWNLOAD_TYPE.CALENDAR, m_UserName);
                    OnEntryFound(this, l_objOnEntryFoundEventArgs);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "m_objCalender_OnCalEvent", ex);
            }
        }
        #endregion


        #region "Check for Internet Connection"

        /// <summary>
        /// Probes connectivity by opening a read stream to the URI in the InternetCheckUri app
        /// setting, or to the fixed URL when that setting is absent. Success only means the stream
        /// could be opened, and no content is read. Any exception, such as a DNS failure, a timeout
        /// or an HTTP error status, is logged and yields false. CreateVCard calls this once per
        /// page and again for every contact, so each contact costs one extra web request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckForInternetConnection()
        {
            bool isAvailable = false;
            try
            {
                // The using blocks dispose both the client and the opened stream, even though the
                // method returns from inside them.
                using (var client = new WebClient())
                using (client.OpenRead(System.Configuration.ConfigurationManager.AppSettings["InternetCheckUri"] ?? "http://www.google.com"))
                {
                    isAvailable = true;
                    return isAvailable;
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "CheckForInternetConnection", ex);
            }
            return isAvailable;
        }
        #endregion


        #region "Contacts functions"


        /// <summary>
        /// Entry point for the contact download; any exception that escapes CreateVCard is logged
        /// here and not rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAllContacts(ClsSourceCredentials p_objSourceCredentials, bool p_isPST)
        {
            try
            {
                CreateVCard(p_isPST);
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "GetAllContacts", ex);
            }
        }


        /// <summary>
        /// Downloads all contacts for m_UserName and writes them out one row at a time. It returns
        /// early with m_ISNetworkNotAvailable set when the connectivity probe fails, and returns
        /// quietly when m_bPause is seen. Each contact's ID goes into both skip lists after it is
        /// written, so a rerun after a pause or a network loss resumes by skipping contacts already
        /// done. The finally block stops m_timer on every exit path, the early returns included.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateVCard(bool p_isPST)
        {

            bool l_bIsRestart = false;
            // Contacts are written under a Contacts subfolder of the per-user destination folder;
            // sDownloadPath is a shared field, not a local.
            sDownloadPath = m_strDestinationFolderPathWithUser;
            sDownloadPath = Path.Combine(sDownloadPath, "Contacts");
            ContactItem l_objContactsData = new ContactItem();
            
            try
            {

                // Without connectivity the method stops before authenticating and leaves
                // m_ISNetworkNotAvailable set for the caller.
                if (CheckForInternetConnection() == false)
                {
                    m_ISNetworkNotAvailable = true;
                    return;
                }
                // m_FolderType is set before authentication, which receives the same value along
                // with the user name; the returned flag is kept in l_bIsRestart.
                m_FolderType = "CONTACTS";
                l_bIsRestart = authenticateUser(m_UserName, m_FolderType);

                // The request is built from the access token in m_UserCredentials, which
                // authenticateUser is expected to have filled in, so this step must stay after
                // authentication.
                m_requestSetting = new RequestSettings("exampleCo-exampleApp-1", m_UserCredentials.Token.AccessToken);

                m_contactsRequest = new ContactsRequest(m_requestSetting);

                // A missing request object or feed is only logged here, and execution carries on
                // to the next statement.
                if (m_contactsRequest == null)
                {
                    m_objExceptionLogger.LogInformation(m_UserName + "=> ContactsRequest object not retrieved");
                }
                Feed<Contact> l_Feed = m_contactsRequest.GetContacts();

                if (l_Feed == null)
                {
                    m_objExceptionLogger.LogInformation(m_UserName + "=> Contacts Feed object not retrieved");
                }

                // One table is reused for the whole run: each contact is added as its only row,
                // written out, then cleared.
                DataTable ContactsTable = createDataTable();

                // Count is the running number of contacts seen and is what ContactFound reports.
                // It goes up for every feed entry, including entries skipped as already
                // downloaded, and goes down again when an entry fails. iNextChunksRetrieved counts
                // the pages entered.
                int iNextChunksRetrieved = 0;
                int Count = 0;

                // Page loop: each pass processes the current page and then fetches the next chunk.
                // It ends when there is no next chunk, when the demo limit is hit, on network
                // failure, or when a fetch fails while the connection is still up.
                while (l_Feed != null)
                {
                    iNextChunksRetrieved++;
                    // Pause is also checked at the top of each page; returning here still runs the
                    // finally block that stops the timer.
                    if (m_bPause)
                    {
                        return;
                    }

                    // Page-level demo limit: once more than 25 entries have been counted, no
                    // further page is processed.
                    if (m_bISDemoVersion)
                    {
                        if (Count > 25)
                        {
                            break;
                        }
                    }
                    // Connectivity is checked once per page here; a failure goes to the else
                    // branch, which flags the network loss and stops the loop.
                    if (CheckForInternetConnection())
                    {

                        foreach (Contact ContactEntry in l_Feed.Entries)
                        {
                            Count++;

                            // Pause is checked before each contact, so a pause request takes
                            // effect between contacts rather than in the middle of a row.
                            if (m_bPause)
                            {
                                return;
                            }

                            #region "Check Network Connection"

                            // This per-contact probe means a connection that drops mid-page stops
                            // the run at the next contact. m_ISNetworkNotAvailable is set, but the
                            // OnNetworkFail event raised in the page-level branch is not.
                            if (CheckForInternetConnection() == false)
                            {
                                m_ISNetworkNotAvailable = true;
                                return;
                            }
                            #endregion

                            // When m_ISTimerElapsed is set, the flag is cleared first and
                            // RestartServiceObject is called. If that returns false, the break
                            // leaves this page's foreach and control moves on to the next-chunk
                            // fetch.
                            if (m_ISTimerElapsed)
                            {
                                m_ISTimerElapsed = false;
                                if (RestartServiceObject() == false)
                                {
                                    break;
                                }
                            }
                            // A contact whose ID is already in m_ContactIDList (when that list
                            // exists) or in m_ArrContactEntry is skipped, so repeats across pages
                            // or resumed runs are written only once.
                            if (m_ContactIDList != null && m_ContactIDList.Contains(ContactEntry.Id))
                            {
                                continue;
                            }
                            if (!m_ArrContactEntry.Contains(ContactEntry.Id))
                            {

                                try
                                {

                                    // Per-contact demo check. Count was already incremented, so
                                    // contacts counted 1 through 25 are processed and the 26th
                                    // breaks out of the foreach. The next chunk is still fetched,
                                    // and the page-level check then ends the loop.
                                    if (m_bISDemoVersion)
                                    {
                                        if (Count > 25)
                                        {
                                            break;
                                        }
                                    }

                                    // A new row starts with every column DBNull, so fields the
                                    // contact lacks stay null. ToString on a null field gives an
                                    // empty string, which the Title and Children concatenation
                                    // relies on.
                                    DataRow l_drNewRow = ContactsTable.NewRow();
                                    // Name parts are copied only when non-empty, so a partial name
                                    // leaves the other name columns null.
                                    if (ContactEntry.Name != null)
                                    {
                                        Name name = ContactEntry.Name;

                                        if (!String.IsNullOrEmpty(name.FullName))
                                            l_drNewRow["Name"] = name.FullName;

                                        if (!string.IsNullOrEmpty(name.GivenName))
                                        {
                                            l_drNewRow["First Name"] = name.GivenName;
                                        }
                                        if (!string.IsNullOrEmpty(name.AdditionalName))
                                            l_drNewRow["Middle Name"] = name.AdditionalName;
                                        if (!string.IsNullOrEmpty(name.FamilyName))
                                        {
                                            l_drNewRow["Last Name"] = name.FamilyName;

                                        }
                                        // Prefix and suffix share the Title column, and a suffix
                                        // is appended after a semicolon when a prefix is already
                                        // there. For example, prefix Dr. with suffix Jr. gives
                                        // Dr.;Jr., while a suffix alone gives just Jr.
                                        if (!string.IsNullOrEmpty(name.NamePrefix))
                                            l_drNewRow["Title"] = name.NamePrefix;
                                        if (!string.IsNullOrEmpty(name.NameSuffix))
                                            if (string.IsNullOrEmpty(l_drNewRow["Title"].ToString()))
                                                l_drNewRow["Title"] = name.NameSuffix;
                                            else
                                                l_drNewRow["Title"] += ";" + name.NameSuffix;

                                    }
                                    // Only the first organization supplies Company and Job Title;
                                    // any further organizations are ignored.
                                    if (ContactEntry.Organizations.Count > 0)
                                    {
                                        l_drNewRow["Company"] = ContactEntry.Organizations[0].Name;
                                        l_drNewRow["Job Title"] = ContactEntry.Organizations[0].Title;
                                    }
                                    
                                    // The primary email is used when present, otherwise the first
                                    // email. For a contact with no email the index throws, the
                                    // empty catch swallows it, and the column stays null.
                                    try
                                    {
                                        if (ContactEntry.PrimaryEmail != null)
                                            l_drNewRow["E-mail Address"] = ContactEntry.PrimaryEmail.Address;
                                        else
                                            l_drNewRow["E-mail Address"] = ContactEntry.Emails[0].Address;
                                    }
                                    catch { }

                                    if (ContactEntry.IMs.Count > 0)
                                    {
                                        l_drNewRow["IM Address"] = ContactEntry.IMs[0].Address;
                                    }
                                    // Alternate Emails collects every address that differs from
                                    // the chosen E-mail Address, joined by semicolons, but only
                                    // when there are at least two addresses. For example,
                                    // addresses a, b and c with b as primary give a;c. With one
                                    // address or none, the column is set to an empty string.
                                    string AlternateEmails = "";
                                    if (ContactEntry.Emails.Count > 1)
                                    {
                                        for (int i = 0; i < ContactEntry.Emails.Count; i++)
                                        {
                                            if (ContactEntry.Emails[i].Address!= l_drNewRow["E-mail Address"].ToString())
                                            {
                                                if (AlternateEmails=="")
                                                    AlternateEmails=(ContactEntry.Emails[i].Address);
                                                else
                                                    AlternateEmails = AlternateEmails + ";" + ContactEntry.Emails[i].Address;
                                            
                                                    
                                            }
                                        }

                                    }
                                    l_drNewRow["Alternate Emails"] = AlternateEmails;
                                    // Each number is tested against every GData phone rel
                                    // separately, so it lands in the column for its type. When a
                                    // contact has two numbers of the same type, the later one
                                    // overwrites the earlier. A failure on one number is logged
                                    // and the loop moves on to the next.
                                    foreach (PhoneNumber phone in ContactEntry.Phonenumbers)
                                    {
                                        try
                                        {
                                            if (phone.IsType("http://schemas.google.com/g/2005#home"))
                                            {
                                                l_drNewRow["Home Phone"] = phone.Value;

                                            }
                                             if (phone.IsType("http://schemas.google.com/g/2005#work"))
                                            {
                                                l_drNewRow["Business Phone"] = phone.Value;
                                            }
                                            if (phone.IsType("http://schemas.google.com/g/2005#mobile"))
                                                l_drNewRow["Mobile Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#home_fax"))
                                                l_drNewRow["Home Fax"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#work_fax"))
                                                l_drNewRow["Business Fax"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#pager"))
                                                l_drNewRow["Pager"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#other"))
                                                l_drNewRow["Other Phone"] = phone.Value;

                                            if (phone.IsType("http://schemas.google.com/g/2005#other_fax"))
                                                l_drNewRow["Other Fax"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#assistant"))
                                                l_drNewRow["Assistant Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#callback"))
                                                l_drNewRow["Callback Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#car"))
                                                l_drNewRow["Car Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#company_main"))
                                                l_drNewRow["Company Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#isdn"))
                                                l_drNewRow["ISDN Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#main"))
                                                l_drNewRow["Primary Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#radio"))
                                                l_drNewRow["Radio Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#tty_tdd"))
                                                l_drNewRow["TTY_TDD Phone"] = phone.Value;
                                            if (phone.IsType("http://schemas.google.com/g/2005#telex"))
                                                l_drNewRow["Telex Phone"] = phone.Value;
                                        }
                                        catch (Exception exp)
                                        {
                                        MessageClass.m_objLogFile.Error("Contacts()phone addition : " + exp.Message);
                                        MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);            
                                        }
                                    }

                                    
                                    // Nickname and Birthday come from the underlying ContactEntry
                                    // extension object, and Notes comes from the entry content;
                                    // all three are stored as text in these string columns.
                                    l_drNewRow["Nickname"] = ContactEntry.ContactEntry.Nickname;

                                    l_drNewRow["Notes"] = ContactEntry.Content;

                                    l_drNewRow["Birthday"] = ContactEntry.ContactEntry.Birthday;

                                    // Any event whose relation contains anniversary writes its
                                    // start time into Anniversary, and the last match wins. Errors
                                    // here are logged without dropping the contact.
                                    try
                                    {
                                        if (ContactEntry.ContactEntry.Events.Count > 0)
                                        {
                                            foreach (Google.GData.Contacts.Event eventValue in ContactEntry.ContactEntry.Events)
                                            {
                                                if (eventValue.Relation.Contains("anniversary"))
                                                {
                                                    l_drNewRow["Anniversary"] = eventValue.When.StartTime;
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exp)
                                    {
                                        MessageClass.m_objLogFile.Error("Contacts()events addition : " + exp.Message);
                                        MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                    }
                                    // Website rels are matched by substring: a rel containing
                                    // home, which also covers home-page, fills Personal Web Page,
                                    // and a rel containing work fills Business Web Page. A later
                                    // website of the same kind overwrites an earlier one.
                                    foreach (Google.GData.Contacts.Website website in ContactEntry.ContactEntry.Websites)
                                    {
                                        try
                                        {
                                            if (website.Rel.Contains("home") || website.Rel.Contains("home-page"))
                                                l_drNewRow["Personal Web Page"] = website.Href;
                                            if (website.Rel.Contains("work"))
                                                l_drNewRow["Business Web Page"] = website.Href;
                                        }
                                        catch (Exception exp) 
                                        {
                                            MessageClass.m_objLogFile.Error("Contacts()website addition : " + exp.Message);
                                            MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                        }
                                    }

                                    // Each postal address goes into the Business, Home or Other
                                    // group of columns by a substring match on its rel, and a null
                                    // rel falls into Other. The last address in each group wins.
                                    foreach (StructuredPostalAddress address in ContactEntry.PostalAddresses)
                                    {
                                        try
                                        {
                                            if (address.Rel != null && address.Rel.Contains("work"))
                                            {

                                                l_drNewRow["Business Street"] = address.Street;
                                                l_drNewRow["Business State"] = address.Region;
                                                l_drNewRow["Business City"] = address.City;
                                                l_drNewRow["Business Country/Region"] = address.Country;
                                                l_drNewRow["Business Postal Code"] = address.Postcode;
                                                l_drNewRow["Business POBox"] = address.Pobox;
                                            }
                                            else if (address.Rel != null && address.Rel.Contains("home"))
                                            {
                                                l_drNewRow["Home Street"] = address.Street;
                                                l_drNewRow["Home State"] = address.Region;
                                                l_drNewRow["Home City"] = address.City;
                                                l_drNewRow["Home Country/Region"] = address.Country;
                                                l_drNewRow["Home Postal Code"] = address.Postcode;
                                                l_drNewRow["Home POBox"] = address.Pobox;
                                            }
                                            else
                                            {
                                                l_drNewRow["Other Street"] = address.Street;
                                                l_drNewRow["Other State"] = address.Region;
                                                l_drNewRow["Other City"] = address.City;
                                                l_drNewRow["Other Country/Region"] = address.Country;
                                                l_drNewRow["Other Postal Code"] = address.Postcode;
                                                l_drNewRow["Other POBox"] = address.Pobox;
                                            }
                                        }
                                        catch (Exception exp) 
                                        {
                                            MessageClass.m_objLogFile.Error("Contacts()address addition : " + exp.Message);
                                            MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                        }
                                    }

                                
                                    // The photo is fetched only when the contact has a photo etag.
                                    // The image stream is copied in 8192-byte blocks to test.jpg
                                    // in the current working directory, read back whole, stored
                                    // Base64-encoded in ImageByteArray, and then the file is
                                    // deleted. Any failure is logged and the contact is kept
                                    // without an image.
                                    try
                                    {
                                        if (ContactEntry.PhotoEtag != null)
                                        {
                                            Stream l_objImageStream = ((ContactsService)m_contactsRequest.Service).Query(ContactEntry.PhotoUri);
                                            FileStream fs = new FileStream("test.jpg", FileMode.Create, FileAccess.Write);
                                            int read;
                                            int BLOCK_SIZE = 8192;
                                            byte[] block = new byte[BLOCK_SIZE];
                                            while ((read = l_objImageStream.Read(block, 0, BLOCK_SIZE)) > 0)
                                            {
                                                fs.Write(block, 0, read);
                                            }
                                            l_objImageStream.Close();
                                            fs.Close();

                                            l_drNewRow["ImageByteArray"] = Convert.ToBase64String(File.ReadAllBytes("test.jpg"));
                                            File.Delete("test.jpg");
                                        }
                                    }
                                    catch (Exception exp) 
                                    {
                                        MessageClass.m_objLogFile.Error("Contacts : photo addition : " + exp.Message);
                                        MessageClass.m_objLogFile.Error("Contacts :  " + exp.StackTrace);
                                    }
                                    // Relation rels are matched by substring, each into its own
                                    // column, with later values overwriting earlier ones. Because
                                    // the match is by substring, a domestic-partner rel also fills
                                    // the partner column. Children are the exception and build up
                                    // comma-separated, so two children Ann and Ben give Ann,Ben. A
                                    // failing relation is logged and the next one is tried.
                                    if (ContactEntry.ContactEntry.Relations.Count > 0)
                                    {
                                        Hashtable l_objHashTable = new Hashtable();
                                        foreach (Google.GData.Contacts.Relation Relation in ContactEntry.ContactEntry.Relations)
                                        {
                                            try
                                            {
                                                if (Relation.Rel.Contains("spouse"))
                                                {
                                                    l_drNewRow["spouse"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("sister"))
                                                {
                                                    l_drNewRow["sister"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("relative"))
                                                {
                                                    l_drNewRow["relative"] = Relation.Value; ;
                                                }

                                                if (Relation.Rel.Contains("referred-by"))
                                                {
                                                    l_drNewRow["referred-by"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("partner"))
                                                {
                                                    l_drNewRow["partner"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("parent"))
                                                {
                                                    l_drNewRow["parent"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("mother"))
                                                {
                                                    l_drNewRow["mother"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("manager"))
                                                {
                                                    l_drNewRow["manager"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("friend"))
                                                {
                                                    l_drNewRow["friend"] = Relation.Value; ;
                                                }
                                                if (Relation.Rel.Contains("father"))
                                                {
                                                    l_drNewRow["father"] = Relation.Value; ;
                                                }

                                                if (Relation.Rel.Contains("domestic-partner"))
                                                {
                                                    l_drNewRow["domestic-partner"] = Relation.Value;
                                                }
                                                if (Relation.Rel.Contains("child"))
                                                {
                                                    if (String.IsNullOrEmpty(l_drNewRow["Children"].ToString()))
                                                        l_drNewRow["Children"] = Relation.Value;
                                                    else
                                                        l_drNewRow["Children"] = l_drNewRow["Children"] + "," + Relation.Value;

                                                    l_objHashTable.Add("Children", Relation.Value);

                                                }
                                                if (Relation.Rel.Contains("brother"))
                                                {
                                                    l_drNewRow["brother"] = Relation.Value; ;
                                                }

                                                if (Relation.Rel.Contains("assistant"))
                                                {
                                                    l_drNewRow["assistant"] = Relation.Value; ;
                                                }

                                            }
                                            catch (Exception exp) 
                                            {
                                                MessageClass.m_objLogFile.Error("Contacts()relations addition : " + exp.Message);
                                                MessageClass.m_objLogFile.Error("Contacts : " + exp.StackTrace);
                                            }
                                        }
                                    }


                                    // The single row is written with an empty first argument, the
                                    // Contacts folder path, the table and the PST flag.
                                    // WriteContactEntry logs its own exceptions, so even a failed
                                    // write goes on to the count event and the ID recording.
                                    ContactsTable.Rows.Add(l_drNewRow);

                                    WriteContactEntry(new GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteContactEntry("", sDownloadPath, ContactsTable, p_isPST));


                                    
                                    // Progress is reported, the table is emptied for the next
                                    // contact, and the ID is recorded in both lists so that later
                                    // pages and reruns skip this contact.
                                    ContactFound(Count);
                                    ContactsTable.Rows.Clear();
                                    m_ContactIDList.Add(ContactEntry.Id);
                                    m_ArrContactEntry.Add(ContactEntry.Id);
                                    
                                        
                                }
                                catch (Exception ex)
                                {
                                    // A contact that threw is not counted, so Count is stepped
                                    // back. The failure is logged with the contact's title and
                                    // first email, and that log call can itself throw for a
                                    // contact with no email, which is why it has its own try.
                                    Count--;
                                    try
                                    {
                                        m_objExceptionLogger.LogInformation(m_UserName + "=>" + ContactEntry.Title + "=>" + ContactEntry.Emails[0].Address + "=>" + ex.Message);
                                    }
                                    catch (Exception exp)
                                    {

                                        MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard for loop1() :: " + exp.Message);
                                        MessageClass.m_objLogFile.Error("Stack Strace :: " + exp.StackTrace);
                                    }

                                    MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard for loop() :: " + ex.Message);
                                    MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);

                                    continue;
                                }

                            }


                        }
                    }
                    else
                    {
                        // Network loss during paging marks this user's run as network-failed,
                        // paused and incomplete, notifies OnNetworkFail with the credentials' user
                        // name, and stops the loop.
                        m_ISNetworkNotAvailable = true;
                        m_bPause = true;
                        m_bIsCompleteUser = false;
                        if (OnNetworkFail != null)
                        {
                            OnNetworkFail(m_objClassSourceCredentials.STR_USER_NAME, "Network Failure");
                        }
                        break;

                    }
                    try
                    {

                        // NextChunk is the link to the feed's next page; when it is absent, the
                        // last page has been processed.
                        if (l_Feed.AtomFeed.NextChunk != null)
                        {
                            // The next-chunk URI becomes a new query, fetched through the same
                            // request object and so with the same access token.
                            ContactsQuery query = new ContactsQuery(l_Feed.AtomFeed.NextChunk);
                            l_Feed = m_contactsRequest.Get<Contact>(query);
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (Exception exp)
                    {
                        // If the next-page fetch fails while the connection is still up, the loop
                        // ends. If the connection is down, the loop runs again with the same feed
                        // and the page-level probe routes to the network-failure branch. If the
                        // connection has come back by then, the same page is walked again, its
                        // entries are skipped by ID, and the fetch is retried.
                        MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard() next feed :: " + exp.Message);
                        MessageClass.m_objLogFile.Error("Stack Strace :: " + exp.StackTrace);
                        if (CheckForInternetConnection())
                            break;
                    }
                }
            }

            catch (Exception ex)
            {
                MessageClass.m_objLogFile.Error("Contacts Class -> CreateVCard() :: " + ex.Message);
                MessageClass.m_objLogFile.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                // The timer is stopped whether the method finishes, returns early or throws.
                m_timer.Stop();
            }
        }



        /// <summary>
        /// Builds the column layout for one contact row. Columns.Add with only a name creates
        /// string columns, so the dates and other values assigned in CreateVCard are stored as
        /// text. Column names must match the keys used when filling rows, because indexing a
        /// DataRow by an unknown name throws. Any error here is logged and the partly built table
        /// is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        DataTable createDataTable()
        {
            DataTable dtNew = new DataTable();

            try
            {

                dtNew.Columns.Add("Last Name");
                dtNew.Columns.Add("Middle Name");
                dtNew.Columns.Add("First Name");
                dtNew.Columns.Add("Name");
                dtNew.Columns.Add("Gender");
                dtNew.Columns.Add("Company");
                dtNew.Columns.Add("Department");
                dtNew.Columns.Add("Job Title");
                dtNew.Columns.Add("Business Phone");
                dtNew.Columns.Add("Home Phone");
                dtNew.Columns.Add("Home Fax");
                dtNew.Columns.Add("Mobile Phone");
                dtNew.Columns.Add("Business Fax");
                dtNew.Columns.Add("Home POBox");
                dtNew.Columns.Add("Business POBox");
                dtNew.Columns.Add("Home Street");
                dtNew.Columns.Add("Home City");
                dtNew.Columns.Add("Home State");
                dtNew.Columns.Add("Title");
                dtNew.Columns.Add("Home Country/Region");
                dtNew.Columns.Add("Home Postal Code");
                dtNew.Columns.Add("Business Street");
                dtNew.Columns.Add("Business City");
                dtNew.Columns.Add("Business State");
                dtNew.Columns.Add("Business Postal Code");
                dtNew.Columns.Add("Office Location");
                dtNew.Columns.Add("Business Country/Region");
                dtNew.Columns.Add("Personal Web Page");
                dtNew.Columns.Add("Business Web Page");
                dtNew.Columns.Add("E-mail Address");
                dtNew.Columns.Add("Alternate Emails");
                dtNew.Columns.Add("Other POBox");
                dtNew.Columns.Add("Other Street");
                dtNew.Columns.Add("Other City");
                dtNew.Columns.Add("Other State");
                dtNew.Columns.Add("Other Country/Region");
                dtNew.Columns.Add("Other Postal Code");
                dtNew.Columns.Add("Birthday");
                dtNew.Columns.Add("Notes");
                dtNew.Columns.Add("Nickname");
                dtNew.Columns.Add("Pager");
                dtNew.Columns.Add("IM Address");
                dtNew.Columns.Add("spouse");
                dtNew.Columns.Add("sister");
                dtNew.Columns.Add("relative");
                dtNew.Columns.Add("referred-by");
                dtNew.Columns.Add("partner");
                dtNew.Columns.Add("parent");
                dtNew.Columns.Add("mother");
                dtNew.Columns.Add("manager");
                dtNew.Columns.Add("friend");
                dtNew.Columns.Add("father");
                dtNew.Columns.Add("domestic-partner");
                dtNew.Columns.Add("Children");
                dtNew.Columns.Add("brother");
                dtNew.Columns.Add("Assistant");
                dtNew.Columns.Add("Other Phone");
                dtNew.Columns.Add("Other Fax");
                dtNew.Columns.Add("Assistant Phone");
                dtNew.Columns.Add("Callback Phone");
                dtNew.Columns.Add("Car Phone");
                dtNew.Columns.Add("Company Phone");
                dtNew.Columns.Add("ISDN Phone");
                dtNew.Columns.Add("Primary Phone");
                dtNew.Columns.Add("Radio Phone");
                dtNew.Columns.Add("TTY_TDD Phone");
                dtNew.Columns.Add("Telex Phone");
                dtNew.Columns.Add("Anniversary");
                dtNew.Columns.Add("ImageByteArray");
            }

            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "createDataTable", ex);
            }

            return dtNew;
        
        }
        #region "Create .vcf Files"

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void FindParentFolders()
        { 
        }

        /// <summary>
        /// Hands the contact table to the file write manager, which does the actual writing.
        /// Exceptions are logged and not rethrown, so CreateVCard carries on with the next contact.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteContactEntry(GoogleMailDownloaderDataSource.Events.WriterEvents.OnWriteContactEntry p_objWriteContactEntry)
        {
            try
            {
                m_objFileWriteManager.WriteContactEntry(p_objWriteContactEntry);

                DataTable l_dtTable = p_objWriteContactEntry.CONTACT_ENTRY_DATA;
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "WriteContactEntry", ex);
            }

        }

        /// <summary>
        /// Raises OnEntryFound with the running contact count, tagged CONTACTS_1, and does nothing
        /// when no handler is attached. A handler exception is logged rather than propagated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContactFound(Int32 iCount)
        {

            try
            {

                if (OnEntryFound != null)
                {
                    // When m_UserIDList has an entry for the current user name, m_UserName itself
                    // is replaced by the mapped value. The field keeps that value afterwards, so
                    // later calls look up the mapped name rather than the original.
                    if (m_UserIDList.ContainsKey(m_UserName))
                    {
                        m_UserName = m_UserIDList[m_UserName].ToString();
                    }
                    // Create an instance of OnEntryFoundEventArgs and set the categories property with the number of emails downloaded and invoke the event
                    OnEntryFoundEventArgs l_objOnEntryFoundEventArgs = new OnEntryFoundEventArgs(iCount, DOWNLOAD_TYPE.CONTACTS_1 , m_UserName);

                    OnEntryFound(this, l_objOnEntryFoundEventArgs);
                }
            }
            catch (Exception ex)
            {
                m_objExceptionLogger.LogError(CLASS_NAME, "ContactFound", ex);
            }
        }

        #endregion

        #endregion


    }
}
