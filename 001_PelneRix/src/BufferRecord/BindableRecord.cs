/*
 * An RPCRecord paired one-to-one with a DictionaryWrapper created in its constructor, with
 * implicit conversions in both directions. refreshBindings calls notifyChanged for every field
 * index up to fieldCount.
 */
using PelneRix.Buffer;

namespace PelneRix.BufferRecord
{
    #pragma warning disable CA2227

    public class BindableRecord : RPCRecord
    {
        public DictionaryWrapper _dictionaryWrapper;

        public BindableRecord(RPCBuffer pOwner) : base(pOwner)
        {
            _dictionaryWrapper = new DictionaryWrapper(this);
        }

        public static implicit operator DictionaryWrapper(BindableRecord pValue) => pValue._dictionaryWrapper;

        public static implicit operator BindableRecord(DictionaryWrapper pValue) => pValue.recordOwner;

        public void refreshBindings()
        {
            for (int i = 0; i < fieldCount; i++)
            {
                notifyChanged(i);
            }
        }
    }
}
