/*
 * Base exception that pairs an ErrorCode and its call parameters with an ErrorMessage from
 * ErrorManager.GetMessage, stamped with the local time and the upper-cased host name. Each
 * constructor funnels into the five-argument Initialize, which can take over a wrapped
 * BaseException's code. Serialization writes and reads the same five keys, and the report
 * properties hand the whole InnerException chain to ErrorUtility.
 */
using System;
using System.Runtime.Serialization;

namespace TrackIt.Framework.ErrorHandling
{
	[Serializable]
	public abstract class BaseException : Exception
	{
		#region Constructors
		protected BaseException()
		{
			// Initialize is virtual and runs during construction, so a subclass override executes
			// before that subclass's own constructor body.
			Initialize( ErrorCode.NoErrorCode );
		}

		public BaseException(ErrorCode code, params object[] parameters)
		{
			Initialize(code, parameters);
		}

		protected BaseException(Exception wrappedException, ErrorCode code, params object[] parameters) : base(null, wrappedException)
		{
			Initialize(code, wrappedException, parameters);
		}

		protected BaseException( Exception wrappedException )
			:base( null, wrappedException )
		{
			Initialize( ErrorCode.NoErrorCode, wrappedException );
		}		
		#endregion	

		#region  Serialization implementation
		//Required by the ISerializable interface.
		protected BaseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Key names must match those in GetObjectData; a missing or renamed key makes GetValue
			// throw SerializationException.
			this.ErrorCode = (ErrorCode)info.GetValue("ErrorCode", typeof(ErrorCode));
			this.ErrorMessage = (ErrorMessage)info.GetValue("ErrorMessage", typeof(ErrorMessage));
			this.TimeStamp = info.GetDateTime("Timestamp");
			this.DeviceName = info.GetString("DeviceName");
			this.Parameters = (object[])info.GetValue("Parameters", typeof(object[]));
		}

		//Implements the ISerializable interface.
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ErrorCode", this.ErrorCode);
			info.AddValue("ErrorMessage", this.ErrorMessage);
			info.AddValue("DeviceName", this.DeviceName);
			info.AddValue("Timestamp", this.TimeStamp);
			// Each element is serialized too, so any object passed as a constructor parameter must
			// itself be serializable.
			info.AddValue("Parameters", this.Parameters);
			base.GetObjectData(info, context);
		}
		#endregion

		#region Protected Methods
		protected virtual void Initialize(ErrorCode code, params object[] parameters)
		{
			Initialize( code, null, DateTime.Now, ErrorUtility.GetHostName(), parameters);
		}

		protected virtual void Initialize(ErrorCode code, Exception exception, params object[] parameters)
		{
			Initialize(code, exception, DateTime.Now, ErrorUtility.GetHostName(), parameters);
		}

		protected virtual void Initialize(ErrorCode code, Exception exception, DateTime timestamp, string deviceName, params object[] parameters)
		{
			// A code-less wrapper inherits the wrapped BaseException's code, so wrapping an
			// exception that carries ConfigurationError yields ConfigurationError. The comparison
			// uses ErrorCode's ==, which matches on the Code string.
			if ((code == ErrorCode.NoErrorCode) && (exception != null) && (exception is BaseException))
			{
				code = ((BaseException) exception).ErrorCode;
			}
			
			this.ErrorCode = code;
			this.Parameters = parameters;

			this.ErrorMessage = ErrorManager.GetMessage(exception, code, parameters);
			this.TimeStamp = timestamp;
			this.DeviceName = deviceName;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns default(T) when Parameters is null or index is past its end, and a wrong T
		/// throws InvalidCastException. Example: with Parameters {"x", 5},
		/// GetParameter&lt;int&gt;(1) is 5 and GetParameter&lt;int&gt;(2) is 0.
		/// </summary>
		public T GetParameter<T>(int index)
		{
			T param = default(T);

			if (Parameters != null && Parameters.Length > index)
			{
				param = (T)Parameters[index];
			}

			return param;
		}
		#endregion

		#region Properties
		public object[] Parameters
		{
			get;
			private set;
		}

		public override string Message
		{
			get { return ErrorMessage.Summary; }
		}

		public string Description
		{
			get { return ErrorMessage.Description; }
		}

		public ErrorMessage ErrorMessage
		{
			get;
			private set;
		}

		public ErrorCode ErrorCode
		{
			get;
			private set;
		}

		public Exception InnerMostException
		{
			get
			{
				return ErrorUtility.GetInnerMostException(this);
			}
		}

		public string DeviceName
		{
			get;
			private set;
		}

		public DateTime TimeStamp
		{
			get;
			private set;
		}			

		public string StackTraceReport
		{
			get
			{
				return ErrorUtility.GetExceptionReport(this);
			}
		}

		public string StackTraceSummary
		{
			get
			{
				return ErrorUtility.GetExceptionSummary(this);
			}
		}

		public string InnerMostExceptionMessage
		{
			get
			{
				return ErrorUtility.GetInnerMostExceptionMessage(this);
			}
		}
		#endregion
	}
}
