/*
 * Simulates a component start that fails with an I/O error, wraps that error in a resource
 * exception, and prints the resulting error report and support link to the console.
 */
using System;
using System.IO;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Framework.ErrorHandling.Example
{
	/// <summary>
	/// Reports a failed component start: the error info line with the exception chain, then the
	/// technical support link.
	/// </summary>
	public static class Program
	{
		#region Methods
		public static void Main(string[] args)
		{
			// Uses Settings as the component name when no argument is given.
			string componentName = args.Length > 0 ? args[0] : "Settings";

			try
			{
				InitializeComponent(componentName);
			}
			catch (BaseException exception)
			{
				ErrorInfo errorInfo = new ErrorInfo("Example", Environment.UserName, "0000-0001", ErrorInfo.DefaultSupportURL, "1.0.0", exception, null);

				Console.WriteLine(errorInfo.Report);
				Console.WriteLine(errorInfo.BuildSupportURL(true));
			}
		}

		/// <summary>
		/// Always throws: the IOException is caught at once and rethrown wrapped in an
		/// ErrorResourceException with the component name.
		/// </summary>
		private static void InitializeComponent(string componentName)
		{
			try
			{
				throw new IOException("The store of " + componentName + " could not be opened.");
			}
			catch (IOException exception)
			{
				throw new ErrorResourceException(exception, ErrorCode.ComponentInitializationError, componentName);
			}
		}
		#endregion
	}
}
