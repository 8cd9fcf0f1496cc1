/*
 * Declares the contract for a remote record provider. It builds on the data-component contract and
 * adds single-record editing. It exposes field metadata lookups by field name, the current
 * ProviderState, permission flags and the operations to create, update, post, cancel, delete,
 * locate and refresh a record. Write and navigation operations report their outcome as a (success,
 * message) tuple, and the asynchronous ones return that tuple inside a Task. Per-field status is
 * held in string-keyed dictionaries of booleans for null, dirty and consistency-modified fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelneRix.RemoteComponents.ApProvider
{
    using Buffer;

    public interface IApProviderService : IRemoteDataComponentService
    {
        IReadOnlyList<TransactionItem> transactions { get; }
        IReadOnlyList<LanguageItem> languageList { get; }
        IReadOnlyList<FieldGroup> groupList { get; }
        bool upperCaseOnly { get; }
        int workflowFormId { get; }
        int workflowEntryId { get; }
        int workflowParentId { get; }
        bool renderOverriddenValues { get; }
        bool canInsert { get; set; }
        bool canUpdate { get; }
        bool canDelete { get; }
        bool allowNullFields { get; }
        uint ReadFlexGridHandle { get; }
        bool writeNullStatus { get; set; }
        Dictionary<string, bool> nullFieldStatus { get; }
        ProviderState state { get; }
        uint customTransactionId { get; }
        DateTime effectiveHistoryDate { get; set; }
        bool canChangeData { get; }
        ( int fieldGroupId, string fieldGroupName ) getFieldGroup(string pFieldName);
        string getFieldLookupName(string pFieldName);
        int getFieldIdxByFieldName(string pFieldName);
        bool fieldIsLookup(string pFieldName);
        string getFieldLookupDescription(string pFieldName);
        void setFieldLookupDescription(string pFieldName, string pNewDescription);
        int getFieldLookupValue(string pFieldName);
        void GetReadFlexGridHandle();
        int getTallarioFieldType(string pFieldName);
        (bool success, string message) newRecord();
        (bool success, string message) updateRecord();
        /// <summary>
        /// Both parameters are optional: a bare call posts with pPreConsist false and a null header
        /// array.
        /// </summary>
        Task<(bool success, string message)> postRecord(bool pPreConsist = false, object[] pAdditionalHeaders = null);
        bool cancelEdit();
        Task<(bool success, string message)> deleteRecord();
        /// <summary>
        /// Unlike the other calls, success is paired with an RPCBuffer rather than a message.
        /// </summary>
        Task<(bool success, RPCBuffer buffer)> fetchCEPData(int fieldId, string cep);
        /// <summary>
        /// pKeys has the same object-array type that getKeys returns.
        /// </summary>
        Task<(bool success, string message)> locateRecord(object[] pKeys, bool pContinueOnCapturedContext = false);
        Task<(bool success, string message)> refreshRecord(bool pContinueOnCapturedContext = false);
        object[] getKeys();
        /// <summary>
        /// These dictionaries have setters, so callers can replace an instance outright instead of
        /// editing its entries.
        /// </summary>
        Dictionary<string, bool> dirtyFieldStatus { get; set; }
        Dictionary<string, bool> FieldsModifiedByPreConsistency { get; set; }
        Dictionary<string, bool> FieldsModifiedByPrePreConsistency { get; set; }
        bool isPreConsistency { get; set; }
        bool isPrePreConsistency { get; set; }
        object getFieldValueFromRecordsData(string name);
        void GetLookupFilter(RPCBuffer buff, int CdiCampo);
    }
}
