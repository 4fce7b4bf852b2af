/*
 * Static helpers that turn exceptions into text: summaries and reports that walk the
 * InnerException chain to a fixed depth, innermost-exception lookups, stack traces trimmed to a
 * line count, caller stack capture and a support report of types and traces. They also provide
 * culture-aware and ${name} string formatting, argument assertions whose messages come from
 * ErrorManager, blank-string tests and the cached host name that BaseException records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TrackIt.Framework.ErrorHandling
{
	public static class ErrorUtility
    {
		#region Constants
		/// <summary>
		/// ErrorMessageIndent is a const, so its value is already available here although it is
		/// declared further down.
		/// </summary>
		public static readonly string NewErrorMessageIndent = Environment.NewLine + ErrorMessageIndent;
		
		public const string ErrorMessageIndent  = "  -- ";
		
		private static readonly string NewIndent = Environment.NewLine + "   ";
		
		/// <summary>
		/// The chain walks use while (count-- &gt; 1), which runs 19 times: GetInnerMostException
		/// moves inward at most 19 steps, and the collectors emit at most 19 exceptions.
		/// </summary>
		private const int MaximumInnerExceptionNestingLevels = 20;
        
        /// <summary>
        /// Any line count of zero or less, this value included, leaves the stack trace untouched.
        /// </summary>
        private const int ReportFullStackTrace = -1;
		
		private const string QuoteStr = "\"";
		
		private const string CommaStr = ",";
		
		private const string SpaceStr = " ";

		private const string SymbolStart = "${";
		
		private const string SymbolEnd = "}";
		
		private const string SymbolStartPattern = "\\x24\\x7b";
		
		private const string SymbolNamePattern = "(\\w*)";
		
		private const string SymbolEndPattern = "\\x7d";
		
		private const string GeneralSymbolPattern = "\\x24\\x7b(\\w*)\\x7d";
		
		private const char BackSlash = '\\';
		
		private const string DoubleBackSlash = "\\\\";
		
		private const string AtString = "  at ";
		
		private static string[] StackTraceSplitSeparator = new string[] { " at " };
		
		private static string[] CallerStackTraceSplitSeparator = new string[] {Environment.NewLine};
		
		private const string LimittedStackTraceEnder = "  Continued...";

		private static string _hostName = null;
		#endregion
		
		#region Methods
		#region Exceptions
		public static string GetExceptionSummary( Exception exception )
		{
			return GetExceptionSummary(exception, ReportFullStackTrace, null);
		}
		
		public static string GetExceptionSummary( Exception exception, int maxLineCount )
		{
			return GetExceptionSummary(exception, maxLineCount, null);
		}

		public static string GetExceptionSummary( Exception exception, string message, params object[] messageArgs )
		{
			return GetExceptionSummary(exception, ReportFullStackTrace, message, messageArgs);
		}

		/// <summary>
		/// The result is the formatted message, if any, then a new line with three spaces, then one
		/// "  -- message  [Type]" line for each exception whose message is not blank. A null
		/// exception returns just the message.
		/// </summary>
		public static string GetExceptionSummary( Exception exception, int maxLineCount, string message, params object[] messageArgs )
		{
			StringBuilder outStringBuilder = new StringBuilder();
			
			if( IsNotEmptyOrNullString( message ) )
			{
				outStringBuilder.Append( Format( message, messageArgs ) );
			}
			
			if( exception == null )
			{
				return outStringBuilder.ToString();
			}

			if( outStringBuilder.Length > 0 )
			{
				outStringBuilder.Append( NewIndent );
			}
			
			string innerMessages;
			
			CollectInnerExceptionsMessages( exception, out innerMessages );
			
			outStringBuilder.Append( innerMessages );
			
			return outStringBuilder.ToString();
		}

		public static string GetExceptionReport( Exception exception )
		{
			return GetExceptionReport(exception, ReportFullStackTrace, null);
		}
		
		public static string GetExceptionReport( Exception exception, int maxLineCount )
		{
			return GetExceptionReport(exception, maxLineCount, null);
		}

		public static string GetExceptionReport( Exception exception, string message, params object[] messageArgs )
		{
			return GetExceptionReport(exception, ReportFullStackTrace, message, messageArgs);
		}

		/// <summary>
		/// Same layout as GetExceptionSummary, except that each message starts on its own new line
		/// and the chain's stack traces follow, trimmed by LimitStackTrace when maxLineCount is
		/// positive and ending in a new line.
		/// </summary>
		public static string GetExceptionReport( Exception exception, int maxLineCount, string message, params object[] messageArgs )
		{
			StringBuilder outStringBuilder = new StringBuilder();
			
			if( IsNotEmptyOrNullString( message ) )
			{
				outStringBuilder.Append( Format( message, messageArgs ) );
			}
			
			if( exception == null )
			{
				return outStringBuilder.ToString();
			}

			if( outStringBuilder.Length > 0 )
			{
				outStringBuilder.Append( NewIndent );
			}
			
			string innerMessages;
			string innerStackTraces;
			
			CollectInnerExceptionsStackTraces( exception, out innerMessages, out innerStackTraces );
			
			outStringBuilder.Append( innerMessages );

			outStringBuilder.Append( LimitStackTrace( innerStackTraces, maxLineCount ) ).Append( Environment.NewLine );
			
			return outStringBuilder.ToString();
		}
	
		/// <summary>
		/// Returns the deepest InnerException, or the 20th exception of a deeper chain; a null
		/// input gives null.
		/// </summary>
		public static Exception GetInnerMostException( Exception topException )
		{
			if ( topException == null )
			{
				return null;
			}

			Exception baseException = topException;

			int maxLoopCount = MaximumInnerExceptionNestingLevels;

			while( maxLoopCount-- > 1 )
			{
				if( baseException.InnerException == null )
				{
					break;
				}

				baseException = baseException.InnerException;
			}
			return baseException;
		}
		
		/// <summary>
		/// Returns the base Exception message, the last one. Discards all preceding messages
		/// </summary>
		public static string GetInnerMostExceptionMessage( Exception exception )
		{
			if ( exception != null )
			{
				Exception innerException = GetInnerMostException(exception);

				if ( innerException != null && IsNotEmptyOrNullString( innerException.Message ) )
				{
					StringBuilder result = new StringBuilder();
				
					// Example: an innermost InvalidOperationException with message "x" gives "x
					// [System.InvalidOperationException]"; a blank message gives an empty string.
					result.Append( innerException.Message ).Append( "  [" ).Append( innerException.GetType() ).Append("]" );

					return result.ToString();
				}
			}

			return string.Empty;
		}
		
		private static void CollectInnerExceptionsMessages( Exception topException, out string innerMessages )
		{
			if ( topException == null)
			{
				innerMessages = "";
				return;
			}

			StringBuilder innerMessagesBuffer = new StringBuilder();
			
			int maxLoopCount = MaximumInnerExceptionNestingLevels;
 
			Exception baseException = topException;

			while( maxLoopCount-- > 1 )
			{
				if( baseException == null )
				{
					break;
				}

				// Exceptions with a blank message add no line, but the walk still continues to
				// their InnerException.
				if( IsNotEmptyOrNullString( baseException.Message ) )
				{
					innerMessagesBuffer.Append( ErrorMessageIndent )
						.Append( baseException.Message )
						.Append( "  [" )
						.Append( baseException.GetType() )
						.Append( "]" )
						.Append( Environment.NewLine );
				}
				
				baseException = baseException.InnerException;
			}

			innerMessages = innerMessagesBuffer.ToString();
		}
		
		private static void CollectInnerExceptionsStackTraces( Exception topException, out string innerMessages, out string innerStackTraces )
		{
			if ( topException == null)
			{
				innerMessages = "";
				innerStackTraces = "";
				return;
			}

			StringBuilder innerStackTracesBuffer = new StringBuilder();

			StringBuilder innerMessagesBuffer = new StringBuilder();

			int maxLoopCount = MaximumInnerExceptionNestingLevels;
 
			Exception baseException = topException;

			while( maxLoopCount-- > 1 )
			{
				if( baseException == null )
				{
					break;
				}

				// Each listed exception adds both a message line and a block made of a blank line,
				// "Type : message" and its StackTrace; exceptions with blank messages add neither.
				if( IsNotEmptyOrNullString( baseException.Message ) )
				{
					innerMessagesBuffer.Append( NewErrorMessageIndent )
						.Append( baseException.Message )
						.Append( "  [" )
						.Append( baseException.GetType() )
						.Append( "]" );
					innerStackTracesBuffer.Append( Environment.NewLine )
						.Append( Environment.NewLine )
						.Append ( baseException.GetType() )
						.Append( " : " )
						.Append( baseException.Message )
						.Append( Environment.NewLine )
						.Append( baseException.StackTrace );
				}
				
				baseException = baseException.InnerException;
			}

			innerMessages = innerMessagesBuffer.ToString();

			innerStackTraces = innerStackTracesBuffer.ToString();
		}
		#endregion
		
		#region StackTrace
		public static string GetCallerStackTrace( )
		{
			StringBuilder result = new StringBuilder();
			
			try
			{				
				// Skips the three innermost frames, this method's own among them, so the listing
				// starts further up the call chain.
				StackTrace stackTrace = new StackTrace(3);
			
				for( int frameIndex = 0; frameIndex < stackTrace.FrameCount; frameIndex++ )
				{
					StackFrame stackFrame = stackTrace.GetFrame(frameIndex);

					MethodBase methodBase = stackFrame.GetMethod();

					// Frames without method or reflected-type information are left out; each kept
					// frame is written as "Namespace.Type.Method()" followed by a new line and
					// four spaces.
					if( methodBase == null || methodBase.ReflectedType == null )
					{
						continue;
					}					
					
					string methodWithNamespacePrefix = ( methodBase.ReflectedType != null ) 
													? methodBase.ReflectedType.FullName
													: string.Empty;
								  
					result.Append( methodWithNamespacePrefix ).Append(".").Append( methodBase.Name ).Append("()");

					result.Append( Environment.NewLine ).Append( "    " );
				}
			}
			catch( Exception )
			{}

			return result.ToString();
		}
		
		public static string GetCallerStackTrace( int stackTraceLimit )
		{
			string callerStackTrace = GetCallerStackTrace( );

			return LimitCallerStackTrace( callerStackTrace, stackTraceLimit );
		}

		private static string LimitCallerStackTrace( string callerStackTrace, int maxLineCount )
		{
			if( maxLineCount <= 0 )
			{
				// No change
				return callerStackTrace;
			}

			// The count is maxLineCount + 1 so the last part holds the remainder, and index 0 is
			// the first frame. Example: max 2 keeps parts 0 and 1.
			string[] partialStackTraces = callerStackTrace.Split( CallerStackTraceSplitSeparator, 
				maxLineCount + 1 ,
				StringSplitOptions.RemoveEmptyEntries );

			StringBuilder resultStackTrace = new StringBuilder();

			for( int lineIndex = 0; lineIndex < partialStackTraces.Length; lineIndex++ )
			{
				resultStackTrace.Append( AtString ).Append( partialStackTraces[lineIndex] ).Append( Environment.NewLine );
				
				// Stops after maxLineCount frames, and "  Continued..." is appended even when
				// nothing was cut.
				if( maxLineCount <= lineIndex + 1 )
				{
					break;
				}
			}

			resultStackTrace.Append( LimittedStackTraceEnder );

			return resultStackTrace.ToString();
		}

		public static string LimitStackTrace( string stackTrace, int maxLineCount )
		{
			if( maxLineCount <= 0 )
			{
				// No change
				return stackTrace;
			}

			// Splitting on " at " into at most maxLineCount + 2 parts makes part 0 the text before
			// the first frame, which is dropped, and parts 1 to maxLineCount the kept frames.
			// Example: maxLineCount 2 keeps the first two frames, and the last part, holding the
			// rest, is never read.
			string[] partialStackTraces = stackTrace.Split( StackTraceSplitSeparator, 
				maxLineCount + 2 ,
				StringSplitOptions.RemoveEmptyEntries );

			StringBuilder resultStackTrace = new StringBuilder();

			for( int lineIndex = 1; lineIndex < partialStackTraces.Length; lineIndex++ )
			{
				// Each kept part gets the "  at " prefix again, and the line breaks inside the
				// parts are kept.
				resultStackTrace.Append( AtString ).Append( partialStackTraces[lineIndex] );
				
				if( maxLineCount <= lineIndex )
				{
					break;
				}
			}

			resultStackTrace.Append( LimittedStackTraceEnder );

			return resultStackTrace.ToString();
		}
		#endregion

		#region Techsupport Email Report
		/// <summary>
		/// Writes one block for each exception in the chain, at most 19: its type name, its stack
		/// trace and a blank line, with trailing whitespace trimmed at the end. Unlike the reports,
		/// exceptions with blank messages are included.
		/// </summary>
		public static string GetExceptionInnerStackTracesForTechSupport(Exception topException)
		{
			StringBuilder supportExceptionReport = new StringBuilder();

			if (topException != null)
			{

				int maxLoopCount = MaximumInnerExceptionNestingLevels;

				Exception baseException = topException;

				while (maxLoopCount-- > 1)
				{
					if (baseException == null)
					{
						break;
					}

					supportExceptionReport.AppendLine(baseException.GetType().ToString());

					supportExceptionReport.AppendLine(baseException.StackTrace).AppendLine();

					baseException = baseException.InnerException;

				}
			}

			return supportExceptionReport.ToString().TrimEnd();
		}
		#endregion
		#region Strings
		/// <summary>
		/// Formats with the current thread's culture; null text gives "", and mismatched braces or
		/// a missing argument throw FormatException.
		/// </summary>
		internal static string Format( string text, params object[] stringParameters )
		{
			if (text == null) return "";
			
			return string.Format( Thread.CurrentThread.CurrentCulture, text, stringParameters);
		}

		internal static string Format(string text, IDictionary<string, string> symbolDictionary)
		{
			// Replaces each ${name} token, where name is letters, digits or underscores, with its
			// dictionary value. Example: "Hi ${user}" with user mapped to "a$b" gives "Hi a$b";
			// the value's $ is doubled because Regex.Replace reads $ as a substitution marker.
			MatchCollection matches = Regex.Matches(text, GeneralSymbolPattern);
			
			foreach( Match match in matches )
			{
				string symbol = match.Groups[1].Value;
				
				// Throws KeyNotFoundException for a symbol with no entry.
				string symbolValue = symbolDictionary[symbol];
				
				string symbolRegex = SymbolStartPattern + symbol + SymbolEndPattern;
				
				// Each pass replaces every occurrence of that symbol, so a repeated symbol is
				// fully handled by its first match.
				text = Regex.Replace(text, symbolRegex, symbolValue.Replace("$", "$$"));
			}
			return text;
		}		

		#region Type Validation

		/// <summary>
		/// Throws ArgumentException whose message is the NullObjectParameter text formatted with
		/// name.
		/// </summary>
		public static void AssertNotNullObject(string name, object checkValue)
		{
			if (checkValue == null)
			{
				throw new ArgumentException(ErrorManager.GetMessage(ErrorCode.NullObjectParameter, name).ToString());
			}
		}

		/// <summary>
		/// Whitespace-only content also fails, and the ArgumentNullException carries name as its
		/// parameter name.
		/// </summary>
		public static void AssertNotEmptyString( string name, string content )
		{
			if( IsEmptyOrNullString(content) )
			{
				throw new ArgumentNullException(name, ErrorManager.GetMessage(ErrorCode.EmptyStringParameter, name).ToString());
			}
		}
		#endregion
		
		/// <summary>
		/// Whitespace-only text counts as empty, so "  " is treated like null.
		/// </summary>
		internal static bool IsEmptyOrNullString(string text)
		{
			if (text == null || text.Trim().Length == 0)
			{
				return true;
			}

			return false;
		}
		
		internal static bool IsNotEmptyOrNullString(string text)
		{
			return !IsEmptyOrNullString(text);
		}
		#endregion

		/// <summary>
		/// The first call resolves the name through DNS and upper-cases it invariantly; later calls
		/// return the cached value, which BaseException stores as DeviceName.
		/// </summary>
		internal static string GetHostName()
		{
			if (_hostName == null)
			{
				_hostName = Dns.GetHostName().ToUpperInvariant();
			}

			return _hostName;
		}
		#endregion
	}
}
