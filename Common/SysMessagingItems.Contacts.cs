using System;

namespace TORTEZA.SysMessagingItems
{
    /// <summary>
    /// A contact's vCard properties, as the OAuth reader fills them from the contacts feed and writes them to the .vcf.
    /// Children, Gender and Department start empty: the reader calls ToString on them before it sets them.
    /// </summary>
    public partial class ContactItem
    {
        public string FoldePath, MessageClass, FullName, MiddleName, LastName, Title, CompanyName, Companies, JobTitle, IMAddress, NickName,
                      Body, Spouse, AssistantName, ManagerName, ReferredBy, PersonalHomePage, BusinessHomePage, BusinessAddress;
        /// <summary>
        /// Without these initialisers that ToString call would throw NullReferenceException. The
        /// fields on the other lines start as null.
        /// </summary>
        public string Children = string.Empty, Gender = string.Empty, Department = string.Empty;
        public string HomeTelephoneNumber, BusinessTelephoneNumber, MobileTelephoneNumber, PagerNumber, OtherTelephoneNumber,
                      AssistantTelephoneNumber, CallbackTelephoneNumber, CarTelephoneNumber, PrimaryTelephoneNumber, RadioTelephoneNumber,
                      TTYTDDTelephoneNumber, TelexNumber, ISDNNumber, HomeFaxNumber, BusinessFaxNumber, OtherFaxNumber;
        public string BusinessAddressStreet, BusinessAddressCity, BusinessAddressState, BusinessAddressPostalCode, BusinessAddressCountry,
                      BusinessAddressPostOfficeBox, HomeAddressStreet, HomeAddressCity, HomeAddressState, HomeAddressPostalCode,
                      HomeAddressCountry, HomeAddressPostOfficeBox, OtherAddressStreet, OtherAddressCity, OtherAddressState,
                      OtherAddressPostalCode, OtherAddressCountry, OtherAddressPostOfficeBox;
        /// <summary>
        /// DateTime is a value type, so an unset date is DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Birthday, Anniversary;
    }
}
