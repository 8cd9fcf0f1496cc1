/*
 * Field positions in the reply to the get-document request, as read by
 * DigitalDocumentRemote.getDigitalDocumentFromBuffer; Rec00 describes the first record, and Rec01
 * describes a second record layout of five fields.
 */
namespace PelneRix.RemoteComponents.DigitalDocument
{
    class RespBuffGetDoc
    {
        /// <summary>
        /// Equals the literal 1 that getDigitalDocumentFromBuffer compares with the code at
        /// FIELD_RESPONSECODE.
        /// </summary>
        public const byte RESPONSECODE_DOC_FOUND = 1;
        // ------------------------------------------------
        public class Rec00 {
            public const byte FIELD_DOCUMENTID = 0;
            public const byte FIELD_RESPONSECODE = 1;
            public const byte FIELD_RESPONSEMESSAGE = 2;
            public const byte FIELD_DOCUMENTDESCRIPTION = 3;
            public const byte FIELD_CREATIONDATE = 4;
            public const byte FIELD_STATUSDATE = 5;
            public const byte FIELD_DOCUMENTSTATUS = 6;
            public const byte FIELD_FILENAME = 7;
            public const byte FIELD_FILECONTENT = 8;
            public const byte FIELD_SIGNATURECOUNT = 9;
            /// <summary>
            /// Three fields cover id, response code and message, the shortest reply the parser
            /// accepts.
            /// </summary>
            public const byte MIN_FIELDCOUNT = 3;
            /// <summary>
            /// Full record length; reading FIELD_FILECONTENT (index 8) needs at least nine fields.
            /// </summary>
            public const byte FIELDCOUNT = 10;
        }
        // ------------------------------------------------
        public class Rec01
        {
            public const byte FIELD_SIGNATUREID = 0;
            public const byte FIELD_EMPLOYEEID = 1;
            public const byte FIELD_SUBMISSIONDATE = 2;
            public const byte FIELD_SIGNATUREDATE = 3;
            public const byte FIELD_SIGNATURESTATUS = 4;
            public const byte FIELDCOUNT = 5;
        }
        // ------------------------------------------------

    }
}
