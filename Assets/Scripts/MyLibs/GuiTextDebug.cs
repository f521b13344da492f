using UnityEngine;

namespace Scripts.MyLibs
{
	/// <summary>
	/// The app's debug log, written by MyHelpers.WriteLog while Bootstrap.debugging is on.
	/// </summary>
	public static class GuiTextDebug
	{
		public static void debug(string message)
		{
			Debug.Log(message);
		}
	}
}
