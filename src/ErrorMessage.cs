/*
 * Serializable pair of summary and description text as built by ErrorManager.GetMessage; ToString
 * puts the summary first and adds the description on a new line only when it is not blank.
 */
using System;
using System.Text;

namespace TrackIt.Framework.ErrorHandling
{
	[Serializable]
	public class ErrorMessage
	{
		#region Const
		public const string MessageNotApplicable = "N/A";
		#endregion

		#region Fields
        /// <summary>
        /// These defaults apply only through the protected parameterless constructor.
        /// </summary>
        private string _summary = MessageNotApplicable;

        private string _description = MessageNotApplicable;
		#endregion

		#region Constructors
		protected ErrorMessage()
		{
		}

		public ErrorMessage(string summary, string description)
		{
			this._summary = summary;
			this._description = description;
		}
		#endregion

		#region Properties
		public string Summary
		{
			get { return _summary; }
		}

		public string Description
		{
			get { return _description; }
		}
		#endregion

		#region Methods
		public override string ToString()
		{
			// A null summary gives an empty builder rather than an exception.
			StringBuilder message = new StringBuilder(_summary);

			if( ErrorUtility.IsNotEmptyOrNullString( Description ) )
			{
				message.AppendLine().Append( Description );
			}
			
			return message.ToString();
		}
		#endregion
	}
}
