/*
 * Checks coded exceptions: ErrorResourceException and ErrorHandlingException carry an error code,
 * its parameters and texts built from them, plus device name, time stamp and chain summaries. The
 * ComponentFailure helper gives the other test classes a chain that was really thrown, so its
 * stack traces are filled in. Further tests cover a wrapper that takes over the wrapped
 * exception's code, parameter access past the end and a round trip through DataContractSerializer.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using TrackIt.Framework.ErrorHandling;
using Xunit;

namespace TrackIt.Framework.ErrorHandling.Tests
{
	public class ExceptionTests
	{
		#region Helpers
		/// <summary>
		/// A thrown IOException wrapped, and thrown again, as an application reports a failed start.
		/// </summary>
		internal static ErrorResourceException ComponentFailure(string componentName)
		{
			try
			{
				try
				{
					// Throwing instead of only constructing gives both exceptions a non-null
					// StackTrace, which the reports in other tests are compared against.
					throw new IOException("disk full");
				}
				catch (IOException exception)
				{
					throw new ErrorResourceException(exception, ErrorCode.ComponentInitializationError, componentName);
				}
			}
			catch (ErrorResourceException exception)
			{
				return exception;
			}
		}
		#endregion

		#region Coded exceptions
		[Fact]
		public void ExceptionCarriesCodeAndTexts()
		{
			// Read before creation so the time stamp can be checked to fall between the two
			// readings.
			DateTime before = DateTime.Now;
			ErrorResourceException exception = ComponentFailure("Store");

			Assert.Equal(ErrorCode.ComponentInitializationError, exception.ErrorCode);
			Assert.Equal(new object[] { "Store" }, exception.Parameters);
			Assert.Equal("Store", exception.GetParameter<string>(0));
			Assert.Equal("Could not initialize Component: Store", exception.Message);
			Assert.Equal("  -- disk full", exception.Description);
			// The device name is the host name in upper case.
			Assert.Equal(Dns.GetHostName().ToUpperInvariant(), exception.DeviceName);
			Assert.InRange(exception.TimeStamp, before, DateTime.Now);
			Assert.IsType<IOException>(exception.InnerMostException);
			Assert.Equal("disk full  [System.IO.IOException]", exception.InnerMostExceptionMessage);
			// The summary lists the chain outer first, with each line ending in a newline.
			Assert.Equal("  -- Could not initialize Component: Store  [TrackIt.Framework.ErrorHandling.ErrorResourceException]" + Environment.NewLine
				+ "  -- disk full  [System.IO.IOException]" + Environment.NewLine, exception.StackTraceSummary);
			Assert.Contains("System.IO.IOException : disk full", exception.StackTraceReport);
		}

		[Fact]
		public void WrapperWithoutCodeTakesOverWrappedCode()
		{
			// The wrapper has no code of its own, so it takes the code of the wrapped coded
			// exception; around a plain IOException it falls back to 002.
			ErrorHandlingException wrapper = new ErrorHandlingException(ComponentFailure("Store"));

			Assert.Equal(ErrorCode.ComponentInitializationError, wrapper.ErrorCode);
			Assert.Equal("Frameworks.ErrorCode.002", new ErrorHandlingException(new IOException("disk full")).ErrorCode.Code);
		}

		[Fact]
		public void ParameterPastTheEndIsDefault()
		{
			ErrorHandlingException exception = new ErrorHandlingException(ErrorCode.InvalidArgument, 7);

			Assert.Equal(7, exception.GetParameter<int>(0));
			// An index past the end of the parameters returns default(T), 0 for int, rather than
			// throwing.
			Assert.Equal(0, exception.GetParameter<int>(1));
		}
		#endregion

		#region Exceptions survive serialization
		[Fact]
		public void ExceptionSurvivesSerialization()
		{
			ErrorResourceException exception = ComponentFailure("Store");
			// The known types list the types the exception holds, such as the code, message,
			// parameter array and inner IOException, which DataContractSerializer would otherwise
			// reject as unexpected.
			DataContractSerializer serializer = new DataContractSerializer(typeof(ErrorResourceException),
				new Type[] { typeof(ErrorCode), typeof(ErrorMessage), typeof(object[]), typeof(IOException) });
			MemoryStream stream = new MemoryStream();

			serializer.WriteObject(stream, exception);
			// The stream is rewound so that reading starts at the written object.
			stream.Position = 0;
			ErrorResourceException copy = (ErrorResourceException) serializer.ReadObject(stream);

			Assert.Equal(exception.ErrorCode, copy.ErrorCode);
			Assert.Equal(exception.Message, copy.Message);
			Assert.Equal(exception.Description, copy.Description);
			Assert.Equal(exception.DeviceName, copy.DeviceName);
			// Time stamp and device name are read back from the stream, not taken anew when
			// reading.
			Assert.Equal(exception.TimeStamp, copy.TimeStamp);
			Assert.Equal("Store", copy.GetParameter<string>(0));
			Assert.Equal("disk full", copy.InnerException.Message);
		}
		#endregion
	}
}
