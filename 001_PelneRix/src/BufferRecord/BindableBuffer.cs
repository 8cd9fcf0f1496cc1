/*
 * An RPCBuffer whose two factory overrides make each record a BindableRecord and the record list a
 * BindableBufferDataList. That same list is kept in _bindingRecords and handed out as
 * bindingSource for UI binding.
 */
using System;
using PelneRix.Buffer;

namespace PelneRix.BufferRecord
{
    public class BindableBuffer : RPCBuffer
    {
        private BindableBufferDataList _bindingRecords;

        protected override RPCRecord newRecordInstance()
        {
            return new BindableRecord(this);
        }

        protected override IBufferDataList newRecordCollection()
        {
            _bindingRecords = new BindableBufferDataList();
            return _bindingRecords;
        }

        public BindableBufferDataList bindingSource {
            get {
                // The list may only be read after field names exist; otherwise raiseError is
                // called with this message.
                if (fieldNames == null || fieldNames.Count <= 0)
                    raiseError("Cannot access binding list before setting up field names and types.");
                return _bindingRecords;
            }
        }

        public BindableRecord getBindableRecord(int pIndex)
        {
            return (BindableRecord)getRecord(pIndex);
        }
    }
}
