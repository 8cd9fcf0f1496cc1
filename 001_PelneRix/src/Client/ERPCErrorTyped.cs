/*
 * Adds an ApErrorType to ERPCError. Either constructor sets it once, and it is exposed read-only,
 * so handlers can branch on the error category and still keep the message and any inner exception.
 */
using static PelneRix.Utils.EnumUtils;
using System;

namespace PelneRix.Client
{
    public class ERPCErrorTyped : ERPCError
    {
        private ApErrorType _errorType;
        public ApErrorType ErrorType
        {
            get { return this._errorType; }
        }

        public ERPCErrorTyped(string pMsg, ApErrorType pErrorType) : base(pMsg)
        {
            _errorType = pErrorType;
        }

        public ERPCErrorTyped(string pMsg, Exception pInnerException, ApErrorType pErrorType) : base(pMsg, pInnerException)
        {
            _errorType = pErrorType;
        }
    }
}
