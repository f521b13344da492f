using System;


namespace Sharer 
{
	/// <summary>
	/// Arguments passed when a completed event is fired.
	/// </summary>
	public class CompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Object containg returning data. Format depends on the sharer.
		/// </summary>
		/// <value>Return data.</value>
		public object Object { get; set; }
	}
}
