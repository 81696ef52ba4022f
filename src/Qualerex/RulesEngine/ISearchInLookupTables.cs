using System.Data;

namespace Qualerex.RulesEngine
{
    /// <summary>
    /// Lookup checks that rule conditions can call through SearchInLookupTables.
    /// </summary>
    public interface ISearchInLookupTables
    {


        /// <summary>
        ///     Find the Site Lookup table structure of the SON
        /// </summary>
        /// <param name="decSonOrgStruchture">The key of the org structure</param>
        /// <returns>Site lookup table structure of the org structure</returns>
        string GetOrgHeirarchyFromSon(decimal decSonOrgStruchture);

        /// <summary>
        ///     Check if the Hospital code is in the File Sets
        /// </summary>
        /// <param name="hospitalCode">The hospital code from the file set</param>
        /// <returns>True/false</returns>
        bool Hospital(string hospitalCode);

        /// <summary>
        ///     Check if the User is in a specific user group in the site.
        /// </summary>
        /// <param name="resourceIDKey">The User ID</param>
        /// <param name="userGroupName">The user group name</param>
        /// <returns>Is resourceID in user group name</returns>
        bool IsResourceIDInUserGroup(decimal resourceIDKey, string userGroupName);

        /// <summary>
        ///     Check if the Person is in a specific user group in the site.
        /// </summary>
        /// <param name="personKey">The person key</param>
        /// <param name="userGroupName">The user group name</param>
        /// <returns>Is person in user group name</returns>
        bool IsPersonInUserGroup(decimal personKey, string userGroupName);

        /// <summary>
        ///     Check if a value in a datatable is in the list with specific searching in
        /// lookupsettables
        /// </summary>
        /// <param name="primaryLookupName">primary lookup table steady value</param>
        /// <param name="primaryLookupTableName"> primary lookup table name to search in</param>
        /// <param name="secondaryLookupName">secondary lookup table sterdy value</param>
        /// <param name="secondaryLookupTableName">secondary lookup table name to search in</param>
        /// <param name="joinKeyColumnName">name of column in list table with value to check</param>
        /// <param name="valueColumnName">name of column in source table with value to check</param>
        /// <param name="values">values list</param>
        /// <param name="referencedTable">table which includes the valueColumn</param>
        /// <param name="keyColumnName">the primary key column</param>
        /// <returns></returns>
        bool IsKeysInLookupValuesList(string primaryLookupName, string primaryLookupTableName,
                                             string secondaryLookupName, string secondaryLookupTableName,
                                             string joinKeyColumnName, string valueColumnName, string values,
                                             DataTable referencedTable, string keyColumnName);

        /// <summary>
        ///     Check if a value in a datatable is in the list with specific searching in
        /// lookupsettables
        /// </summary>
        /// <param name="primaryLookupName">primary lookup table steady value</param>
        /// <param name="primaryLookupTableName"> primary lookup table name to search in</param>
        /// <param name="valueColumnName">name of column in source table with value to check</param>
        /// <param name="values">mm code list</param>
        /// <param name="referencedTable">table which includes the valuesColumn</param>
        /// <param name="keyColumnName">the primary key column</param>
        /// <returns></returns>
        bool IsKeysInLookupValuesList(string primaryLookupName, string primaryLookupTableName,
                                             string valueColumnName, string values, DataTable referencedTable,
                                             string keyColumnName);

        /// <summary>
        /// Returns wether the Modality Type matches the list of names passed as
        /// semicolon seperated strings
        /// </summary>
        /// <param name="modalityTypeNameList"> list of modality type names in the format of name1;name2; name3; </param> 
        bool ModalityType(string modalityTypeNameList);

        /// <summary>
        /// Returns wether the Study Protocol Step Code matches the list of names passed as
        /// semicolon seperated strings
        /// </summary>
        /// <param name="spsCodeDescriptionList"> list of codes in the format of code1;code2; code3; </param> 
        bool SpsCode(string spsCodeDescriptionList);
                             
        /// <summary>
        /// Returns wether the Ordering Organiztion Code matches the list of values passed as
        /// semicolon seperated strings        
        /// </summary>
        /// <param name="orderingOrganizationCodeList"> list of codes in the format of code1;code2; code3; </param> 
        bool OrderingOrganization(string orderingOrganizationCodeList);

        /// <summary>
        /// Returns wether Patient Class matches the list of values passed as
        /// semicolon seperated strings        
        /// </summary>
        /// <param name="patientClassList"> list of Patient Classes in the format of patClass1;patClass2; matClass3; </param> 
        bool PatientClass(string patientClassList);

        /// <summary>
        /// Returns wether the Message Priority matches the list of values passed as
        /// semicolon seperated strings        
        /// </summary>
        /// <param name="messagePriorityList"> list of Message Priorities in the format of msgPriorityKey1;msgPriorityKey2; msgPriorityKey3; </param> 
        bool MessagePriority(string messagePriorityList);

        /// <summary>
        /// Returns whether the Report Approved By User matches the list of users passed 
        /// as semicolon seperated strings
        /// </summary>
        /// <param name="userList"> list of users in the format of user1; user2; user3; </param> 
        bool ReportApprovedByUser(string userList);
        
        /// <summary>
        /// Returns whether the Report Signed1 By User matches the list of users passed 
        /// as semicolon seperated strings
        /// </summary>
        /// <param name="userList"> list of users in the format of user1; user2; user3; </param> 
        bool ReportSigned1ByUser(string userList);

        /// <summary>
        /// Returns whether the Report Signed2 By User matches the list of users passed 
        /// as semicolon seperated strings
        /// </summary>
        /// <param name="userList"> list of users in the format of user1; user2; user3; </param> 
        bool ReportSigned2ByUser(string userList);

        /// <summary>
        /// Returns whether the Report Signed3 By User matches the list of users passed 
        /// as semicolon seperated strings
        /// </summary>
        /// <param name="userList"> list of users in the format of user1; user2; user3; </param> 
        bool ReportSigned3ByUser(string userList);

        /// <summary>
        /// Returns whether the Site Lookup exists with the present value
        /// </summary>
        /// <param name="lookupName">Name of the lookup to check against</param>
        /// <param name="referencedTable">Table being processed</param>
        /// <param name="fieldName">Column that holds a reference to the site lookup</param>
        /// <param name="valuesList">semicolon separated list of site lookups to find</param>
        /// <returns></returns>
        /*! NOSONAR This has been preserved for backward compatibility.*/
        bool IsKeysInSiteLookupTableValuesList(string lookupName, DataTable referencedTable, string fieldName, string valuesList);

        /// <summary>
        /// Returns whether the Site Lookup (with a well-known field layout as in cdmdata_siteLookupBackup) 
        /// exists with the present value
        /// </summary>
        /// <param name="lookupName">Name of the lookup to check against</param>
        /// <param name="referencedTable">Table being processed</param>
        /// <param name="fieldName">Column that holds a reference to the site lookup's key</param>
        /// <param name="valuesList">semicolon separated list of site lookups to find</param>
        /// <param name="valuesField">Column that holds a reference to the site lookup's value</param>
        /// <returns></returns>
        bool IsKeysInSiteLookupTableValuesList(string lookupName, DataTable referencedTable, string fieldName, string valuesList, string valuesField);
    }
}
