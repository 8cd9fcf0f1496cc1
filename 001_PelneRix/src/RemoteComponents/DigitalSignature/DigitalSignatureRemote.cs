using Newtonsoft.Json;
using PelneRix.Buffer;
using PelneRix.Client;
using PelneRix.RemoteComponents.ApProvider;
using PelneRix.RemoteComponents.DigitalSignature;
using System;

namespace PelneRix.RemoteComponents.DigitalSignature
{
    //Constantes para leitura do buffer de resposta de busca de informações do funcionário
    //Buffer de resposta da getStoredSignature
    internal class RespBuffGetEmployee
    {
        /// <summary>
        /// Field indexes in the getStoredSignature reply; FIELDCOUNT must match the number of
        /// fields.
        /// </summary>
        public const byte FIELD_RESPONSECODE = 0;
        public const byte FIELD_RESPONSEMESSAGE = 1;
        public const byte FIELD_HASIMAGE = 2;
        public const byte FIELD_IMAGE_STREAM = 3;
        public const byte FIELD_IMAGE_BASE64 = 4;
        public const byte FIELD_PENDINGDOCUMENTS = 5;
        public const byte FIELD_SIGNATURESTORAGEDATE = 6;

        public const byte FIELDCOUNT = 7;

        //Response Codes para getSignature
        public const byte RESPONSECODE_EMPLOYEE_FOUND = 1;
    }
    internal class RespBuffGetDoc
    {
        /// <summary>
        /// Field indexes in the delete reply, where response code 1 means deleted.
        /// </summary>
        public const byte FIELD_RESPONSECODE = 0;
        public const byte FIELD_RESPONSEMESSAGE = 1;
        public const byte FIELDCOUNT = 2;
        //Response Codes para getDoc
        public const byte RESPONSECODE_SIGNATURE_DELETED = 1;
    }
    internal class RespBuffSaveDoc
    {
        /// <summary>
        /// Field indexes in the save reply, where response code 1 means saved.
        /// </summary>
        public const byte FIELD_RESPONSECODE = 0;
        public const byte FIELD_RESPONSEMESSAGE = 1;
        public const byte FIELDCOUNT = 2;
        //Response Codes para saveDoc
        public const int RESPONSECODE_SIGNATURE_SAVED = 1;
    }
}
