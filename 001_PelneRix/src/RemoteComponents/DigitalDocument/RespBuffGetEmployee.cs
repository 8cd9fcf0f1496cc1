/*
 * Field positions in the reply to the employee-information request; DigitalDocumentRemote requires
 * FIELDCOUNT fields and treats a code of 1 at FIELD_RESPONSECODE as success.
 */
namespace PelneRix.RemoteComponents.DigitalDocument
{
    class RespBuffGetEmployee
    {
        public const byte FIELD_RESPONSECODE=0;
        public const byte FIELD_RESPONSEMESSAGE=1;
        public const byte FIELD_HASIMAGE = 2;
        public const byte FIELD_IMAGE_STREAM=3; 
        public const byte FIELD_IMAGE_BASE64=4; 
        public const byte FIELD_PENDINGDOCUMENTS=5;
        public const byte FIELD_SIGNATURESTORAGEDATE=6;
        public const byte FIELDCOUNT=7;

        public const byte RESPONSECODE_DOC_FOUND = 1;

    }
}
