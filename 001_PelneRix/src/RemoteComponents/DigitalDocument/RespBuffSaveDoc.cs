/*
 * Layout of the save reply: the result code is at field 0 and the message at field 1, with code 1
 * meaning signed.
 */
using System;

namespace PelneRix.RemoteComponents.DigitalDocument
{
    class RespBuffSaveDoc
    {
        public const byte FIELD_RESPONSECODE=0;
        public const byte FIELD_RESPONSEMESSAGE=1;
        public const byte FIELDCOUNT = 2;
        public const Int32 RESPONSECODE_DOC_SIGNED = 1;

    }
}
