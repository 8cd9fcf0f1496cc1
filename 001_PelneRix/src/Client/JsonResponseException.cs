/*
 * Exception with no access modifier, so it is internal to its assembly; it always needs a message,
 * with an optional inner cause.
 */
using System;

namespace PelneRix.Client
{
    class JsonResponseException : Exception
    {
        public JsonResponseException(string pMessage) : base(pMessage) { }
        public JsonResponseException(string pMessage, Exception pInnerException) : base(pMessage, pInnerException) { }
    }
}
