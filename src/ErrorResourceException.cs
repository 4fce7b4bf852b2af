/*
 * Concrete BaseException whose public and serialization constructors only forward to the base, so
 * its code, message, timestamp and host name all come from BaseException.Initialize.
 */
using System;
using System.Runtime.Serialization;

namespace TrackIt.Framework.ErrorHandling
{
    [Serializable]
    public class ErrorResourceException : BaseException
	{
		public ErrorResourceException() : base()
		{
		}	
	
		public ErrorResourceException(ErrorCode code, params object[] parameters) : base(code, parameters)
		{
		}

		public ErrorResourceException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters)
		{
		}

		public ErrorResourceException(Exception wrappedException) : base(wrappedException)
		{
		}

		protected ErrorResourceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
