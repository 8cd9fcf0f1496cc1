/*
 * Public exception type with the three usual constructors: no arguments, a message, or a message
 * plus inner cause.
 */
using System;

namespace PelneRix.Client
{
    public class ERPCError : Exception
    {
        public ERPCError() : base() { }
        public ERPCError(string pMsg) : base(pMsg) { }
        public ERPCError(string pMsg, Exception pInnerException): base(pMsg, pInnerException) { }
    }
}
