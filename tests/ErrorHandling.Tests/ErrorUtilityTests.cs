/*
 * Checks the text builders of ErrorUtility for exception chains: a summary of "  -- message
 * [type]" lines, a report that adds each exception's type, message and stack trace, the innermost
 * exception and its message, and the stack traces sent to tech support. It also covers cutting
 * stack traces to a number of frames, capturing the caller's stack and argument checks that throw
 * with the texts of error codes.
 */
using System;
using System.IO;
using TrackIt.Framework.ErrorHandling;
using Xunit;

namespace TrackIt.Framework.ErrorHandling.Tests
{
	public class ErrorUtilityTests
	{
		#region Exception chain reports
		[Fact]
		public void ReportsListTheExceptionChain()
		{
			ErrorResourceException exception = ExceptionTests.ComponentFailure("Store");

			// A format and its arguments become a heading line; under it the first chain line is
			// indented five spaces and the next keeps two, and every line ends with a newline.
			Assert.Equal("Starting Store" + Environment.NewLine + "     -- Could not initialize Component: Store  [TrackIt.Framework.ErrorHandling.ErrorResourceException]" + Environment.NewLine
				+ "  -- disk full  [System.IO.IOException]" + Environment.NewLine, ErrorUtility.GetExceptionSummary(exception, "Starting {0}", "Store"));

			// The report starts with a newline, then the summary lines and a blank line, then
			// "type : message" and the stack trace of each exception.
			string report = ErrorUtility.GetExceptionReport(exception);

			Assert.StartsWith(Environment.NewLine + "  -- Could not initialize Component: Store  [TrackIt.Framework.ErrorHandling.ErrorResourceException]" + Environment.NewLine
				+ "  -- disk full  [System.IO.IOException]" + Environment.NewLine + Environment.NewLine
				+ "TrackIt.Framework.ErrorHandling.ErrorResourceException : Could not initialize Component: Store" + Environment.NewLine + "   at ", report);
			Assert.Contains(exception.InnerException.StackTrace, report);

			Assert.Same(exception.InnerException, ErrorUtility.GetInnerMostException(exception));
			Assert.Equal("disk full  [System.IO.IOException]", ErrorUtility.GetInnerMostExceptionMessage(exception));
			// The tech-support text gives each exception's type name and stack trace, outer first,
			// separated by a blank line and without messages.
			Assert.Equal("TrackIt.Framework.ErrorHandling.ErrorResourceException" + Environment.NewLine + exception.StackTrace + Environment.NewLine + Environment.NewLine
				+ "System.IO.IOException" + Environment.NewLine + exception.InnerException.StackTrace, ErrorUtility.GetExceptionInnerStackTracesForTechSupport(exception));
		}

		[Fact]
		public void ExceptionsWithBlankMessageAreLeftOut()
		{
			// The outer message is a single space, so it counts as blank.
			Exception exception = new Exception(" ", new IOException("disk full"));

			// Exceptions with a blank message are left out of the summary and the report but still
			// appear in the tech-support traces.
			Assert.Equal("  -- disk full  [System.IO.IOException]" + Environment.NewLine, ErrorUtility.GetExceptionSummary(exception));
			Assert.DoesNotContain("System.Exception", ErrorUtility.GetExceptionReport(exception));
			Assert.Contains("System.Exception", ErrorUtility.GetExceptionInnerStackTracesForTechSupport(exception));
		}

		[Fact]
		public void LineLimitCutsTheStackTrace()
		{
			// Text before the first " at " is dropped, each frame becomes "  at X", and after 2
			// frames "  Continued..." replaces the rest; a limit of 0 leaves the text unchanged.
			Assert.Equal("  at One()  at Two()  Continued...", ErrorUtility.LimitStackTrace("Failed at One() at Two() at Three()", 2));
			Assert.Equal("Failed at One()", ErrorUtility.LimitStackTrace("Failed at One()", 0));

			ErrorResourceException exception = ExceptionTests.ComponentFailure("Store");

			Assert.EndsWith("  Continued..." + Environment.NewLine, ErrorUtility.GetExceptionReport(exception, 1));
			// A negative limit gives the same report as no limit.
			Assert.Equal(ErrorUtility.GetExceptionReport(exception), ErrorUtility.GetExceptionReport(exception, -1));
		}
		#endregion

		#region Caller stack trace
		[Fact]
		public void CallerStackTraceIsLimited()
		{
			// The stack may hold fewer frames than the limit, so one or two "  at " lines are
			// accepted before the closing "  Continued...".
			string[] lines = ErrorUtility.GetCallerStackTrace(2).Split(Environment.NewLine);

			Assert.InRange(lines.Length, 2, 3);
			Assert.All(lines[..^1], line => Assert.StartsWith("  at ", line));
			Assert.Equal("  Continued...", lines[^1]);
			Assert.NotEmpty(ErrorUtility.GetCallerStackTrace());
		}
		#endregion

		#region Argument checks
		[Fact]
		public void ArgumentChecksThrowWithTheCodeTexts()
		{
			// Valid arguments pass without throwing.
			ErrorUtility.AssertNotNullObject("name", new object());
			ErrorUtility.AssertNotEmptyString("name", "Store");

			// Assert.Throws matches the exact type, so a null object raises plain
			// ArgumentException, while a blank string raises ArgumentNullException.
			ArgumentException nullObject = Assert.Throws<ArgumentException>(() => ErrorUtility.AssertNotNullObject("name", null));
			Assert.StartsWith("Null value specified for parameter: name", nullObject.Message);

			// A string of only whitespace counts as empty.
			ArgumentNullException emptyString = Assert.Throws<ArgumentNullException>(() => ErrorUtility.AssertNotEmptyString("name", " \t"));
			Assert.Contains("Null or empty string value specified for parameter: name", emptyString.Message);
		}
		#endregion
	}
}
