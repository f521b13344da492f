using System;

namespace Sharer
{
	/// <summary>
	/// Arguments passed when an error event is fired.
	/// </summary>
	public class ErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Sharer error types.
		/// </summary>
		public enum ReasonType 
		{
			/// <summary>
			/// Every reason is negative, so an unset ErrorReason, which defaults to 0, matches none
			/// of them.
			/// </summary>
			GeneralError = -1,
			AuthenticationError = -2,
			NetworkError = -3,
			ParseError = -4,
			ExceptionError = -5,
		}
		
		/// <summary>
		/// Reason of the error.
		/// </summary>
		/// <value>Sharer Error.</value>
		public ReasonType ErrorReason { get; set; }
	}
}
