/*
 * Attribute for fields that holds a message string; ErrorCode tags each static code with one,
 * using format items like {0} where parameters go.
 */
using System;

namespace TrackIt.Framework.ErrorHandling
{
	[AttributeUsage(AttributeTargets.Field)]
	public class DefaultErrorMessageAttribute : Attribute
	{
		protected string _defaultErrorMessage;

		#region Properties
		public string DefaultErrorMessage
		{
			get { return _defaultErrorMessage;}
			set { _defaultErrorMessage = value;}
		}
		#endregion

		#region Constructor
		public DefaultErrorMessageAttribute(string defaultErrorMessage)
		{
			_defaultErrorMessage = defaultErrorMessage;
		}
		#endregion
	}
}
