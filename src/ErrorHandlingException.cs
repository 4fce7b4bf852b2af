/*
 * Concrete BaseException whose constructors only forward to the base; ErrorManager.GetMessage
 * throws it, tagged NoErrorCode with the caller's parameters, when given a null code.
 */
using System;
using System.Runtime.Serialization;

namespace TrackIt.Framework.ErrorHandling
{
    [Serializable]
    public class ErrorHandlingException : BaseException
	{
		public ErrorHandlingException() : base()
		{
		}	
	
		public ErrorHandlingException(ErrorCode code, params object[] parameters) : base(code, parameters)
		{
		}

		public ErrorHandlingException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters)
		{
		}

		public ErrorHandlingException(Exception wrappedException) : base(wrappedException)
		{
		}

		protected ErrorHandlingException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
