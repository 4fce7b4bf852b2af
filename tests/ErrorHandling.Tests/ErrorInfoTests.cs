/*
 * Checks that ErrorInfo turns an application name, user, serial number, support address, build and
 * an exception or error code into a pipe-separated report, summary texts and a support query
 * string. Every exception here comes from ExceptionTests.ComponentFailure, so the expected texts
 * follow from a thrown IOException "disk full" wrapped with the component-initialization code.
 */
using System;
using System.Web;
using TrackIt.Framework.ErrorHandling;
using Xunit;

namespace TrackIt.Framework.ErrorHandling.Tests
{
	public class ErrorInfoTests
	{
		#region Error info and support link
		[Fact]
		public void ReportAndSupportLinkDescribeTheFailure()
		{
			ErrorResourceException exception = ExceptionTests.ComponentFailure("Store");
			// The last argument is null, so no explicit code is given and the report takes code
			// 008 from the exception's own ErrorCode.
			ErrorInfo errorInfo = new ErrorInfo("Desk", "bob", "123", ErrorInfo.DefaultSupportURL, "7", exception, null);

			// The report fields run application, serial number, language, user and code, and the
			// exception's stack trace report is appended with no separator.
			Assert.Equal("Desk|123|" + ErrorInfo.Language + "|bob|Frameworks.ErrorCode.008" + exception.StackTraceReport, errorInfo.Report);
			Assert.Equal(errorInfo.Report, errorInfo.ToString());
			Assert.Equal("Could not initialize Component: Store", errorInfo.Summary);
			Assert.Equal("  -- disk full", errorInfo.Description);
			Assert.Equal(exception.StackTraceSummary, errorInfo.StackTraceSummary);
			Assert.Equal("disk full  [System.IO.IOException]", errorInfo.InnerMostExceptionMessage);

			// URL encoding turns the space in "disk full" into "+".
			string query = "Error=008&Facility=Frameworks.ErrorCode&ExceptionType=System.IO.IOException&ExceptionMessage=disk+full";
			string tail = "&Language=" + ErrorInfo.Language + "&SerialNumber=123&Build=7";
			string stackTrace = ErrorUtility.GetExceptionInnerStackTracesForTechSupport(exception);

			Assert.Equal(ErrorInfo.DefaultSupportURL + "?" + query + tail, errorInfo.BuildSupportURL());
			// With true, the stack trace hash and the encoded stack trace sit between the
			// exception fields and the language tail; the hash is computed in the same run because
			// string hash codes can differ between processes.
			Assert.Equal(ErrorInfo.DefaultSupportURL + "?" + query + "&StackTraceHashCode=" + stackTrace.GetHashCode() + "&StackTrace=" + HttpUtility.UrlEncode(stackTrace) + tail,
				errorInfo.BuildSupportURL(true));
		}

		[Fact]
		public void ExplicitCodeAddsItsSummaryLine()
		{
			ErrorResourceException exception = ExceptionTests.ComponentFailure("Store");
			// A code given together with an exception takes the code slot, 009 here, and adds its
			// own summary line before the exception's report.
			ErrorInfo errorInfo = new ErrorInfo("Desk", "bob", "123", ErrorInfo.DefaultSupportURL, "7", exception, ErrorCode.InvalidArgument, "mode");

			Assert.Equal("Desk|123|" + ErrorInfo.Language + "|bob|Frameworks.ErrorCode.009" + Environment.NewLine
				+ "  -- Invalid argument specified: mode" + exception.StackTraceReport, errorInfo.Report);
		}

		[Fact]
		public void ErrorInfoWithoutExceptionUsesItsCode()
		{
			// Without an exception, the stack trace summary and innermost message fall back to the
			// parameter detail line, and the URL has no exception or stack trace fields even when
			// they are asked for.
			ErrorInfo errorInfo = new ErrorInfo("Desk", "bob", "123", ErrorInfo.DefaultSupportURL, "7", null, ErrorCode.InvalidArgument, "mode");

			Assert.Equal("Desk|123|" + ErrorInfo.Language + "|bob|Frameworks.ErrorCode.009", errorInfo.Report);
			Assert.Equal("  -- mode", errorInfo.StackTraceSummary);
			Assert.Equal("  -- mode", errorInfo.InnerMostExceptionMessage);
			Assert.Equal(ErrorInfo.DefaultSupportURL + "?Error=009&Facility=Frameworks.ErrorCode&Language=" + ErrorInfo.Language + "&SerialNumber=123&Build=7",
				errorInfo.BuildSupportURL(true));
		}

		[Fact]
		public void ErrorIdSplitsAtItsLastDot()
		{
			// The id splits at its last dot, so "Desk.Store.Code.7" gives facility
			// "Desk.Store.Code" and error "7".
			Assert.StartsWith("Error=7&Facility=Desk.Store.Code&ExceptionType=System.IO.IOException&ExceptionMessage=a+b&Language=",
				ErrorInfo.BuildSupportURLQueryString("Desk.Store.Code.7", "1", "2", "System.IO.IOException", "a b", null));
			// An id whose only dot comes first leaves both Error and Facility empty, and null
			// exception type and message leave those fields out.
			Assert.StartsWith("Error=&Facility=&Language=", ErrorInfo.BuildSupportURLQueryString(".7", "1", "2", null, null, null));
		}
		#endregion
	}
}
