using System;

namespace TrackIt.Framework.ErrorHandling
{
    /// <summary>
    /// Thrown by ErrorManager when it is asked for a message without an error code.
    /// </summary>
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
	}
}
