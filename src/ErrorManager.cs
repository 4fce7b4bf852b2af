/*
 * Resolves an ErrorCode into an ErrorMessage: one part is resource text keyed on the code and
 * formatted with the parameters, the other is built from an exception's message or from the
 * parameters themselves. The lookup and the not-found fallback are public delegate fields that
 * callers may replace; the static constructor sets them to a ResourceManager over the
 * ApplicationErrors assembly and to a default text.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;

namespace TrackIt.Framework.ErrorHandling
{
	public static class ErrorManager
	{
		#region Constants
		internal const string ErrorDescriptionDelimiter = "||";
		internal const string ErrorsAssemblyName    = "ApplicationErrors";
		internal const string ErrorsRepositoryName  = "ApplicationErrors.AppErrors";
		private const string ErrorCodeNotFoundMessage = "No description found for error code:";
		private const string NoResourceManagerMessage = "Could not access Application Errors Resource.";
		private const string ErrorCodeResourceKeyPrefix = "TechConsole.ErrorCode.";
		private const string ErrorCodeResourceKeySuffix = ".Label";
		#endregion
		
		#region Datamembers
		
		private static string[] _stringSeparators = new string[] {ErrorDescriptionDelimiter};

		private static ResourceManager ErrorResources;

		private static object ErrorResourcesLock = new object();
		#endregion

		#region Delegates
		public delegate string GetErrorCodeNotFoundMessageDelegate(ErrorCode errorCode, object[] args);

		public delegate string GetResourceStringDelegate(string key);

		public static GetResourceStringDelegate GetResourceStringMethod;
		
		public static GetErrorCodeNotFoundMessageDelegate GetErrorCodeNotFoundMessageMethod;
		#endregion
		#region Methods
		public static ErrorMessage GetMessage( ErrorCode code, params object[] parameters )
		{
			return GetMessage( null,
					code,
					parameters );
		}

		public static ErrorMessage GetMessage(Exception exception, ErrorCode code, params object[] parameters )
		{
			if ( code == null )
			{
				// Building this exception calls back here with NoErrorCode, which is not null, so
				// the call does not recurse again.
				throw new ErrorHandlingException( ErrorCode.NoErrorCode, parameters );
			}
			
			string description = null;

			var summary = string.Empty;
			
			// Example: code "Frameworks.ErrorCode.003" gives key
			// "TechConsole.ErrorCode.Frameworks.ErrorCode.003.Label".
			var key = ErrorCodeResourceKeyPrefix + code.Code + ErrorCodeResourceKeySuffix;

			// Any failure of the lookup, a null GetResourceStringMethod included, is swallowed and
			// treated as no text found.
			try
			{
				description = GetResourceStringMethod(key);
			}
			catch (Exception)
			{
				
			}
			
			// A lookup that echoes the key back also counts as not found; unlike the summary step
			// below, a FormatException from the found text is not caught here.
			if ( ErrorUtility.IsEmptyOrNullString( description ) || key == description)
			{
				description = GetErrorCodeNotFoundMessageMethod( code, parameters );
			}
			else
			{
				if (parameters != null && parameters.Length > 0)
				{
					description = ErrorUtility.Format( description, parameters );
				}

			}

			if (exception != null)
			{
				summary = exception.Message;
			}

			if(ErrorUtility.IsNotEmptyOrNullString(summary))
			{
				// The summary is formatted with the parameters after the indent is added; an
				// exception message whose braces are no format items is kept as it is.
				summary = ErrorUtility.ErrorMessageIndent + summary;
				if(parameters != null && parameters.Length > 0)
				{
					try
					{
						summary = ErrorUtility.Format(summary, parameters);
					}
					catch (FormatException)
					{
						
					}
				}
			}
			else
			{
				// Without an exception message the parameters themselves form the line, so
				// ("name", 5) gives "  -- name, 5", and no parameters give an empty string.
				StringBuilder sb = new StringBuilder();
				if (parameters != null && parameters.Length > 0)
				{
					sb.Append(ErrorUtility.ErrorMessageIndent);
					for( int i = 0; i < parameters.Length; i++ )
					{
						sb.Append(parameters[i]);
						if (i + 1 < parameters.Length)
							sb.Append( ", " );
					}
				}
				summary = sb.ToString();
			}
			// The looked-up text is the first constructor argument, so it lands in
			// ErrorMessage.Summary and the line built here in Description.
			return new ErrorMessage( description, summary );									  
		}
		
		public static string GetErrorCodeNotFoundDefaultMessage(ErrorCode code, object[] args)
		{
			return ErrorCodeNotFoundMessage + " " + code.Code;
		}

		public static string GetResourceAssemblyString(string key)
		{
			return ErrorResources.GetString(key, Thread.CurrentThread.CurrentCulture);
		}

		private static void Initialize()
		{
			if (ErrorResources == null)
			{
				lock (ErrorResourcesLock)
				{
					if (ErrorResources == null)
					{
						// If this assembly cannot be loaded, the exception escapes the static
						// constructor, and every later use of ErrorManager throws
						// TypeInitializationException.
						Assembly clientAssembly = Assembly.Load(ErrorsAssemblyName);
						ErrorResources = new ResourceManager(ErrorsRepositoryName, clientAssembly);
					}
				}
			}
		}

		#region Type Constructor
		static ErrorManager()
		{
			Initialize();
			GetResourceStringMethod =  GetResourceAssemblyString;
			GetErrorCodeNotFoundMessageMethod = GetErrorCodeNotFoundDefaultMessage;
		}
		#endregion

		#endregion

	}
}
