/*
 * Checks how ErrorManager turns an ErrorCode and its parameters, with or without an exception,
 * into an ErrorMessage made of a summary line and an indented detail line. The text comes from a
 * resource lookup and a not-found fallback, both held in static delegates that can be replaced.
 * One test swaps both delegates, which changes ErrorManager for the whole process, so parallel
 * runs are turned off for the assembly and the originals are restored in a finally block. The last
 * test shows that codes compare only by their string.
 */
using System;
using System.IO;
using TrackIt.Framework.ErrorHandling;
using Xunit;

// The test of the replaceable delegates changes ErrorManager for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrackIt.Framework.ErrorHandling.Tests
{
	public class ErrorManagerTests
	{
		#region Helpers
		/// <summary>
		/// An application's own code, as an application declares one.
		/// </summary>
		internal class ApplicationErrorCode : ErrorCode
		{
			/// <summary>
			/// Passing any string to the base constructor lets the tests make codes that have no
			/// text, and codes equal in string to a built-in one.
			/// </summary>
			public ApplicationErrorCode(string code) : base(code)
			{
			}
		}
		#endregion

		#region Text for a code
		[Fact]
		public void TextComesFromTheApplicationErrorsAssembly()
		{
			// The parameters fill the placeholders of the summary, and the description lists them
			// joined by ", " after "  -- ".
			ErrorMessage message = ErrorManager.GetMessage(ErrorCode.InvalidArgumentType, "Int32", "String");

			Assert.Equal("Invalid argument type. Expected type Int32 and specified type String", message.Summary);
			Assert.Equal("  -- Int32, String", message.Description);

			// When an exception is given, the description shows the exception's message in place
			// of the parameters.
			message = ErrorManager.GetMessage(new IOException("disk full"), ErrorCode.ComponentInitializationError, "Store");

			Assert.Equal("Could not initialize Component: Store", message.Summary);
			Assert.Equal("  -- disk full", message.Description);
			// Braces in an exception message are kept as written, so the message is never used as
			// a format string.
			Assert.Equal("  -- bad {x}", ErrorManager.GetMessage(new IOException("bad {x}"), ErrorCode.ComponentInitializationError, "Store").Description);

			// ToString joins the summary and the description with a newline.
			Assert.Equal("Null value specified for parameter: name" + Environment.NewLine + "  -- name", ErrorCode.NullObjectParameter.ToString("name"));
			Assert.Equal("Unknown error" + Environment.NewLine + "  -- lost", ErrorCode.UnknownError.ToString(new Exception("lost")));
		}

		[Fact]
		public void CodeWithoutParametersOrExceptionHasNoDetailLine()
		{
			// With neither parameters nor an exception the description is empty, and ToString is
			// then the summary alone, with no trailing newline.
			ErrorMessage message = ErrorManager.GetMessage(ErrorCode.ConfigurationError);

			Assert.Equal("Configuration error.", message.Summary);
			Assert.Equal(string.Empty, message.Description);
			Assert.Equal("Configuration error.", message.ToString());
		}

		[Fact]
		public void CodeWithoutTextGivesNotFoundMessage()
		{
			// A code missing from the resources gets a fallback summary that names the code.
			ErrorMessage message = ErrorManager.GetMessage(new ApplicationErrorCode("Desk.ErrorCode.404"));

			Assert.Equal("No description found for error code: Desk.ErrorCode.404", message.Summary);
		}

		[Fact]
		public void NullCodeThrows()
		{
			// A null code raises ErrorHandlingException with code 002 rather than an
			// ArgumentNullException.
			ErrorHandlingException exception = Assert.Throws<ErrorHandlingException>(() => ErrorManager.GetMessage(null));

			Assert.Equal("Frameworks.ErrorCode.002", exception.ErrorCode.Code);
			Assert.Equal("No Error Code specified in Exception instance", exception.Message);
		}
		#endregion

		#region Another source of text
		[Fact]
		public void ReplacedDelegatesGiveTheText()
		{
			// The originals are saved so that the finally block can put the process-wide delegates
			// back even when an assertion fails.
			ErrorManager.GetResourceStringDelegate resourceString = ErrorManager.GetResourceStringMethod;
			ErrorManager.GetErrorCodeNotFoundMessageDelegate notFoundMessage = ErrorManager.GetErrorCodeNotFoundMessageMethod;

			try
			{
				ErrorManager.GetErrorCodeNotFoundMessageMethod = (code, args) => "Missing " + code.Code;

				// Resource keys take the form "TechConsole.ErrorCode." + code + ".Label"; every
				// other key is answered with itself.
				ErrorManager.GetResourceStringMethod = key => key == "TechConsole.ErrorCode.Frameworks.ErrorCode.009.Label" ? "Bad argument {0}" : key;
				Assert.Equal("Bad argument x", ErrorManager.GetMessage(ErrorCode.InvalidArgument, "x").Summary);

				// A provider that answers with the key itself has no text for it.
				Assert.Equal("Missing Frameworks.ErrorCode.001", ErrorManager.GetMessage(ErrorCode.UnknownError).Summary);

				// A provider that throws is treated like one with no text, so the not-found
				// delegate supplies the summary.
				ErrorManager.GetResourceStringMethod = key => { throw new InvalidOperationException(); };
				Assert.Equal("Missing Frameworks.ErrorCode.009", ErrorManager.GetMessage(ErrorCode.InvalidArgument, "x").Summary);
			}
			finally
			{
				ErrorManager.GetResourceStringMethod = resourceString;
				ErrorManager.GetErrorCodeNotFoundMessageMethod = notFoundMessage;
			}
		}
		#endregion

		#region Codes compare by their string
		[Fact]
		public void CodesCompareByTheirString()
		{
			// This has the same string as NullObjectParameter, 003, but it is an instance of a
			// different subclass.
			ErrorCode sameCode = new ApplicationErrorCode("Frameworks.ErrorCode.003");

			// Equality and hash code depend only on the code string and not on the type, so such
			// codes also match as dictionary keys.
			Assert.True(sameCode.Equals(ErrorCode.NullObjectParameter));
			Assert.True(sameCode == ErrorCode.NullObjectParameter);
			Assert.False(sameCode != ErrorCode.NullObjectParameter);
			Assert.Equal(ErrorCode.NullObjectParameter.GetHashCode(), sameCode.GetHashCode());

			Assert.True(sameCode != ErrorCode.EmptyStringParameter);
			// A plain string with the same text is not equal, and == handles null on either side:
			// an instance against null is false, and null against null is true.
			Assert.False(sameCode.Equals("Frameworks.ErrorCode.003"));
			Assert.False(sameCode == null);
			Assert.True((ErrorCode) null == null);
		}
		#endregion
	}
}
