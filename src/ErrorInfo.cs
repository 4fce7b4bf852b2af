/*
 * Packages an error for display and tech-support links: application, user, serial and build
 * details plus an ErrorId and ErrorMessage taken from an explicit ErrorCode or, failing that, from
 * a BaseException. Report joins the details with pipes and appends the exception's stack report.
 * BuildSupportURL turns the same data into a query string of error, facility, innermost exception
 * and optional stack trace, followed by language, serial and build.
 */
using System;
using System.Text;
using System.Threading;
using System.Web;

namespace TrackIt.Framework.ErrorHandling
{
	public class ErrorInfo
	{
		#region Datamembers
		private const string ErrorCodeParam = "Error";
		
		private const string FacilityParam = "Facility";
		
		private const string ExceptionTypeParam = "ExceptionType";
		
		private const string ExceptionMessageParam = "ExceptionMessage";
		
		private const string SerialNumberParam = "SerialNumber";
		
		private const string LanguageParam = "Language";
		
		private const string StackTraceParam = "StackTrace";
		
		private const string StackTraceHashCodeParam = "StackTraceHashCode";

		private const string BuildParam = "Build";
		
		private const string Unknown = "";

		public static readonly string DefaultSupportURL = "http://support.example/support/error8.asp";
		
		public static readonly string SupportURLString = "TechnicalSupportURL";
		
		protected ErrorMessage ErrorMessage
		{
			get;
			private set;
		}

		public BaseException BaseException
		{
			get;
			private set;
		}

		public string SerialNumber 
		{ 
			get; 
			private set; 
		}

		public string ApplicationName
		{ 
			get; 
			private set; 
		}

		protected string UserName 
		{ 
			get; 
			private set; 
		}

		protected string BuildNumber 
		{ 
			get; 
			private set; 
		}
		#endregion

		#region Accessor Methods
		
		/// <summary>
		/// Name of the current thread's culture, for example "en-US"; the invariant culture gives
		/// an empty string.
		/// </summary>
		public static string Language
		{
			get
			{
				return Thread.CurrentThread.CurrentCulture.Name;
			}
		}
		
		public string SupportURL 
		{ 
			get; 
			private set; 
		}

		private DateTime DateTime
		{ 
			get; 
			set;
		}

		public string ErrorId
		{ 
			get; 
			private set; 
		}

		public string Summary 
		{
			get { return ErrorMessage.Summary; }
		}

		public string Description
		{
			get { return ErrorMessage.Description; }
		}

		/// <summary>
		/// Without an exception, this and InnerMostExceptionMessage fall back to the message's
		/// Description.
		/// </summary>
		public string StackTraceSummary
		{
			get
			{
				if (BaseException != null)
				{
					return BaseException.StackTraceSummary;
				}

				return ErrorMessage.Description;
			}
		}

		public string InnerMostExceptionMessage
		{
			get
			{
				if( BaseException != null )
				{
					return BaseException.InnerMostExceptionMessage;
				}
					
				return ErrorMessage.Description;
			}
		}

		public string Report
		{
			get
			{
				// Example: application "App", serial "42", culture en-US, user "u" and id
				// "Frameworks.ErrorCode.005" give "App|42|en-US|u|Frameworks.ErrorCode.005".
				string result = "{0}|{1}|{2}|{3}|{4}";

				result = string.Format(result, ApplicationName, SerialNumber, Language, UserName, ErrorId);
				
				if( BaseException != null )
				{
					// This info's own summary is added only when ErrorId differs from the
					// exception's code, that is when an explicit, different ErrorCode was given;
					// the exception's own Summary already appears in its stack report as its
					// Message when not blank.
					if( ErrorId != BaseException.ErrorCode.Code)
					{
						result += ErrorUtility.NewErrorMessageIndent + ErrorMessage.Summary;
					}
	
					result += BaseException.StackTraceReport;
				}

				return result;
			}
		}
		#endregion

		#region Constructors
		public ErrorInfo(string applicationName, string userName, string serialNumber, string supportUrl, string buildNumber, BaseException baseException, ErrorCode errorCode, params object[] parameters)
		{
			ApplicationName = applicationName;
			UserName = userName;
			SerialNumber = serialNumber;
			DateTime = DateTime.Now;
			SupportURL = supportUrl;
			BuildNumber = buildNumber;
			
			// An explicit errorCode wins and rebuilds the message from its own parameters,
			// replacing anything taken from the exception. If both are null, ErrorId and
			// ErrorMessage stay null.
			if (errorCode == null && baseException != null)
			{
				ErrorId = baseException.ErrorCode.Code;
				ErrorMessage = baseException.ErrorMessage;
			}
			
			if (errorCode != null)
			{
				ErrorId = errorCode.Code;
				ErrorMessage = ErrorManager.GetMessage( errorCode, parameters );
			}
			
			this.BaseException = baseException;
		}
		#endregion
		
		#region Methods
		public override string ToString()
		{
			return Report;
		}

		public string BuildSupportURL()
		{
			return BuildSupportURL(false);
		}
		
		public string BuildSupportURL(bool includeStackTrace)
		{
			StringBuilder url = new StringBuilder();
			url.Append(SupportURL).Append("?").Append(BuildSupportURLQueryString(includeStackTrace));
			return url.ToString();
		}

		
		public static string BuildSupportURLQueryString(string errorId, string serialNumber, string buildNumber, string exceptionType, string message, string stackTrace)
		{
			StringBuilder url = new StringBuilder();
			string errorCode = string.Empty;
			string facility = string.Empty;
			// Splits at the last dot into facility and code, so "Frameworks.ErrorCode.005" gives
			// facility "Frameworks.ErrorCode" and code "005". An id with no dot, or only a leading
			// one, leaves both empty.
			if (!string.IsNullOrEmpty(errorId))
			{
				int index = errorId.LastIndexOf('.');
				if (index > 0)
				{
					facility = errorId.Substring(0, index);
					errorCode = errorId.Substring(index + 1);
				}
			}

			url.Append(BuildFirstParameter(ErrorCodeParam, errorCode));
			url.Append(BuildParameter(FacilityParam, facility));
			// Exception fields are URL-encoded and sent only when a type is given, and the stack
			// trace and its hash only when the trace is non-empty as well; the other values are
			// appended unencoded.
			if (!string.IsNullOrEmpty(exceptionType))
			{
				url.Append(BuildParameter(ExceptionTypeParam, HttpUtility.UrlEncode(exceptionType)));
				url.Append(BuildParameter(ExceptionMessageParam, HttpUtility.UrlEncode(message)));
				if (!string.IsNullOrEmpty(stackTrace))
				{
					url.Append(BuildParameter(StackTraceHashCodeParam, stackTrace.GetHashCode().ToString()));
					url.Append(BuildParameter(StackTraceParam, HttpUtility.UrlEncode(stackTrace)));
				}
				
			}

			url.Append(BuildParameter(LanguageParam, Language));
			
			url.Append(BuildParameter(SerialNumberParam, serialNumber));
			
			url.Append(BuildParameter(BuildParam, buildNumber));

			return url.ToString();
		}

		public string BuildSupportURLQueryString(bool includeStackTrace)
		{
			// Type and message come from the innermost exception, not the top one, while the stack
			// trace covers the whole chain and is fetched only when requested.
			return BuildSupportURLQueryString(ErrorId, SerialNumber, BuildNumber,
				BaseException != null ? BaseException.InnerMostException.GetType().ToString() : null,
				BaseException != null ? BaseException.InnerMostException.Message : null,
				(BaseException != null && includeStackTrace) ? ErrorUtility.GetExceptionInnerStackTracesForTechSupport(BaseException) : null
			);
		}

		/// <summary>
		/// Every parameter after the first gets a leading '&amp;', giving for example
		/// "Error=005&amp;Facility=Frameworks.ErrorCode&amp;Language=en-US".
		/// </summary>
		private static string BuildParameter(string paramName, string paramValue)
		{
			return BuildParameter("&", paramName, paramValue);
		}

		private static string BuildFirstParameter(string paramName, string paramValue)
		{
			return BuildParameter( "", paramName, paramValue );
		}

		private static string BuildParameter(string prefix, string paramName, string paramValue)
		{
			return string.Format("{0}{1}={2}", prefix, paramName, paramValue);
		}
		#endregion
	}
}
