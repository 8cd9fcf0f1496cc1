/*
 * Declares an indexed, enumerable list of RPCRecord items with add, removeAt and count, which
 * BindableBufferDataList implements over observable wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PelneRix.Buffer;

namespace PelneRix.Buffer
{
    public interface IBufferDataList: IEnumerable<RPCRecord>
    {
        RPCRecord this[int pIndex] { get; set; }
        void add(RPCRecord pRec);
        void removeAt(int pIndex);
        int count { get; }
    }
}
