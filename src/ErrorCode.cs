/*
 * Serializable error identifier whose identity is its Code string, declared as static readonly
 * instances that each carry a default message attribute. Equals, GetHashCode and the == and !=
 * operators all work on the Code text, and the ToString overloads render the localized message
 * through ErrorManager.
 */
using System;

namespace TrackIt.Framework.ErrorHandling
{
	[Serializable]
	public class ErrorCode
	{
		#region  Universal Framework Error Codes (use values 0000-1999)
		[DefaultErrorMessage( "Unknown error" )]
		public static readonly ErrorCode UnknownError = new ErrorCode("Frameworks.ErrorCode.001");

		/// <summary>
		/// Internal marker for a missing code: BaseException replaces it with a wrapped exception's
		/// code, and ErrorManager raises an ErrorHandlingException with it when given a null code.
		/// </summary>
		[DefaultErrorMessage("No Error Code specified in Exception instance")]
		internal static readonly ErrorCode NoErrorCode = new ErrorCode("Frameworks.ErrorCode.002");		

		[DefaultErrorMessage( "Null value specified for parameter: {0}")]
		public static readonly ErrorCode NullObjectParameter = new ErrorCode("Frameworks.ErrorCode.003");
		
		[DefaultErrorMessage("Null or empty string value specified for parameter: {0}")]
		public static readonly ErrorCode EmptyStringParameter = new ErrorCode("Frameworks.ErrorCode.004");

		[DefaultErrorMessage("Configuration error.")]
		public static readonly ErrorCode ConfigurationError = new ErrorCode("Frameworks.ErrorCode.005");

		[DefaultErrorMessage("Required configuration value was not found: {0}")]
		public static readonly ErrorCode NoConfigurationValue = new ErrorCode("Frameworks.ErrorCode.006");

		[DefaultErrorMessage("Invalid configuration value specified: {0}")]
		public static readonly ErrorCode InvalidConfigurationValue = new ErrorCode("Frameworks.ErrorCode.007");

		[DefaultErrorMessage("Could not initialize Component: {0}")]
		public static readonly ErrorCode ComponentInitializationError = new ErrorCode("Frameworks.ErrorCode.008");

		[DefaultErrorMessage( "Invalid argument specified: {0}" )]
		public static readonly ErrorCode InvalidArgument = new ErrorCode("Frameworks.ErrorCode.009");

		[DefaultErrorMessage("Invalid argument type. Expected type {0} and specified type {1}")]
		public static readonly ErrorCode InvalidArgumentType = new ErrorCode("Frameworks.ErrorCode.010");
		#endregion

		#region Implementation
		private string code;

		public string Code
		{
			get { return code; }
		}

		protected ErrorCode()
		{
		}

		protected ErrorCode(string code)
		{
			this.code = code;
		}

		/// <summary>
		/// Renders the whole message for this code with the given format arguments: the summary,
		/// then the description on a new line when it is not blank.
		/// </summary>
		public string ToString(params object[] parameters)
		{
			return ErrorManager.GetMessage(this, parameters).ToString();
		}

		public string ToString(Exception exception, params object[] parameters)
		{
			return ErrorManager.GetMessage(exception, this, parameters).ToString();
		}

		/// <summary>
		/// Accepts any ErrorCode, subclasses included, with an equal Code string, so separately
		/// created instances with the same code compare equal.
		/// </summary>
		public override bool Equals(object errorCode)
		{
			if (errorCode == null || !(errorCode is ErrorCode))
			{
				return false;
			}

			ErrorCode clientBaseErrorCode = (ErrorCode) errorCode;
			return this.code.Equals(clientBaseErrorCode.code);
		}

		/// <summary>
		/// Hashes the Code string, consistent with Equals, so instances can serve as dictionary
		/// keys.
		/// </summary>
		public override int GetHashCode()
		{
			return code.GetHashCode();
		}

		/// <summary>
		/// The null checks below cast to object so that they do not call back into this operator.
		/// </summary>
		public static bool operator == ( ErrorCode a, ErrorCode b )
		{
			// If both are null, or both are same instance, return true.
			if ( System.Object.ReferenceEquals( a, b ) ) 
			{
				return true;
			}

			// If one is null, but not both, return false.
			if ( ( ( object ) a == null ) || ( ( object ) b == null ) ) 
			{
				return false;
			}

			// Return true if the fields match:
			return a.Equals( b );
		}

		public static bool operator != ( ErrorCode a, ErrorCode b )
		{
			return !( a==b );
		}		
		#endregion		
	}
}
