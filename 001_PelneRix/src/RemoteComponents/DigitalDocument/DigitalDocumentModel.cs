/*
 * Holds the client-side state of one digital document being signed and drives its server calls
 * through a DigitalDocumentRemote created per model. initialize opens the remote session once, and
 * later calls reuse it. getDigitalDocumentData and save each call initialize first, then run their
 * requests in order and stop at the first failure. The remote writes description, content,
 * documentId, employeeInformation and the first signature's image fields straight onto the model,
 * while save reads its signature and userLocation to build the request. finalize ends the session,
 * and the notifying setters let bound views update when the remote writes to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.Models;
using PelneRix.RemoteComponents.DigitalSignature;
using Xamarin.Forms;

namespace PelneRix.RemoteComponents.DigitalDocument
{
    public class EmployeeInformation
    {
        /// <summary>
        /// Filled from the employee reply by
        /// DigitalDocumentRemote.getEmployeeInformationFromBuffer.
        /// </summary>
        public int pendingDocuments;
    }
    //----------------------------------------------------------
    public class DigitalDocumentSignatureModel: ObservableObject
    {
        public SubscriberType subscriberType { get; set; }
    }
    //----------------------------------------------------------
    public class DigitalDocumentModel: ObservableObject
    {
        private bool _initialized;
        private bool _signed;
        private string _description;
        private MemoryStream _content;
        private bool _hasLocation;

        public bool signed 
        {   
            get { return _signed; }
            set { _signed = value; notifyPropertyChanged("signed"); }
        }
        public int employeeId { get; set; }
        public int documentId { get; set; }
        public String description { 
            get { return _description; } 
            set { _description = value; notifyPropertyChanged("description"); }    
        }
        public DocumentSignatureStatus status { get; set; }
        public MemoryStream content { 
            get{ return _content; } 
            set { _content = value; notifyPropertyChanged("content"); }    
        }
        /// <summary>
        /// Always the same object as signatures[0], set in the constructor; the remote reads and
        /// writes the signer's data through it.
        /// </summary>
        public DigitalSignature.DigitalSignatureModel signature { get; private set; }
        public List<DigitalSignature.DigitalSignatureModel> signatures { get; private set; }
        public EmployeeInformation employeeInformation { get; private set; }
        public bool hasLocation { get { return _hasLocation; } 
            set { _hasLocation = value; notifyPropertyChanged("hasLocation"); } }
        /// <summary>
        /// Starts at (0, 0) and is sent as two float fields by saveDigitalDocument, longitude
        /// first.
        /// </summary>
        public (double longitude, double latitude) userLocation { get; set; }
        private IDigitalDocumentService digitalDocumentRemote { get; set; }
        //------------------------------------------------------
        public DigitalDocumentModel(IRPCClientService pClient,string pContext, 
            int pEmployeeId , string pEmployeeName, int pDocumentId=0)
        {
            _initialized = false;
            signed = false;
            employeeId = pEmployeeId;
            documentId = pDocumentId;
            digitalDocumentRemote = new DigitalDocumentRemote(pClient,pEmployeeId,pContext);
            signatures = new List<DigitalSignature.DigitalSignatureModel>();
            // The list starts with exactly one signature model for this employee; pEmployeeName is
            // passed only to it.
            signatures.Add(new DigitalSignature.DigitalSignatureModel(pClient, pContext, pEmployeeId, pEmployeeName));
            signature = signatures[0];
            employeeInformation = new EmployeeInformation();
            hasLocation = false;
            userLocation = (longitude: 0, latitude: 0);
        }
        //------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> initialize()
        {
            bool lSuccess = true;
            string lMessage ="";
            // After a success, repeated calls return (true, "") without contacting the server; a
            // failed attempt leaves _initialized false, so the next call retries.
            if (!_initialized)
            {

                (lSuccess, lMessage) = await digitalDocumentRemote.initialize();
                _initialized = lSuccess;
            }
            return (lSuccess, lMessage);
        }
        //------------------------------------------------------
        public async Task<(bool pSuccess, string pMessage)> finalize()
        {
            bool lSuccess = true;
            string lMessage ="";
            if (_initialized)
            {
                (lSuccess, lMessage) = await digitalDocumentRemote.terminate();
                // Stays true when terminate fails, so a later finalize tries again.
                _initialized = !lSuccess;
            }
            return (lSuccess, lMessage);
        }
        //------------------------------------------------------
        public DigitalDocumentModel loadFromRPCRecord(RPCRecord pRec)
        {
            // Requires at least three fields, although only fields 0 and 1 are read below.
            if(pRec.fieldCount < 3)
            {
                throw new ArgumentException("The RPCRecord has invalid format");
            }

            description = pRec[0].asString;
            // The integer passes through byte first, so in C#'s default unchecked context a value
            // such as 257 becomes 1 before the enum cast.
            status = (DocumentSignatureStatus)(byte) pRec[1].asInteger;
            // Content is reset to an empty stream, and the document bytes arrive later through
            // getDigitalDocument; returning this allows chaining after construction.
            content = new System.IO.MemoryStream();
            return this;
        }
        //------------------------------------------------------
        public async Task<(bool pSuccesss, string pMessage)> getDigitalDocumentData()
        {
            bool lSuccess;
            string lMessage;

            (lSuccess, lMessage) = await initialize();
                                    
            // Each step runs only if the one before succeeded, so the returned message comes from
            // the first failing step or else from the last one.
            if (lSuccess)
            {
                (lSuccess, lMessage) = await digitalDocumentRemote.getDigitalDocument(this);
            }  

            if (lSuccess)
            {
                (lSuccess, lMessage) = await digitalDocumentRemote.getEmployeeInformation(this);
            }  
            return( lSuccess, lMessage );
        }
        //------------------------------------------------------
        public async Task<(bool pSuccesss, string pMessage)> save()
        {
            bool lSuccess;
            string lMessage;

            (lSuccess, lMessage) = await initialize();

            if (lSuccess)
            {
                (lSuccess, lMessage) = await digitalDocumentRemote.saveDigitalDocument(this);
            }

            // signed follows the latest save result, so a failed save clears a previous true.
            signed = lSuccess;

            return (lSuccess, lMessage);
        }
        //------------------------------------------------------
    }
    //----------------------------------------------------------
    public class DigitalDocumentListModel
    {
       public List<DigitalDocumentModel> documents { get; private set; }
        public DigitalDocumentListModel(List<DigitalDocumentModel> pDocuments)
        {
            // The given list is stored by reference and not copied, so later changes by the caller
            // show here.
            documents = pDocuments;
        }
    }
    //----------------------------------------------------------
}
