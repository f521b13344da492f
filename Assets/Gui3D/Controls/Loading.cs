/*
 * Provides a single shared full-screen loading overlay: a dark translucent background with a white
 * label, plus a collider background. showLoadingPopup creates the overlay on first use, then sets
 * the message and activates it. hideLoadingPopup deactivates it and does nothing if the overlay
 * was never shown.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class Loading : MyGameObject
	{
		public TextBox label;
		public static Loading loading;
		
		public Loading ()
		{
		}

		static Loading ()
		{
		}
		
		public override UnityEngine.Vector3 ActualDimentions {
			get {
				// This is always the orthographic camera's world size, so the overlay is sized to
				// the whole view.
				return Helpers.getScreenWorldDimentions(BaseConfiguration.Script.orthographicCamera);
			}
		}

		public override void AwakeContent ()
		{
			base.name = "LoadingPopup";

			BlackTransparentBackground transparency = Instantiate<BlackTransparentBackground>();
			AddChildren(transparency);
			
			label = Instantiate<TextBox>();
			label.FontColor = Color.white;
			label.Text = "Cargando";
			label.gameObject.transform.parent = transparency.transform;
			AddChildren(label);
			
			label.transform.localPosition = new Vector3(0,0,5);
			
			createColiderBackground();
		}
		
		/// <summary>
		/// The same instance is reused on every call, and the call moves it back to z = 1 each
		/// time.
		/// </summary>
		public static void showLoadingPopup(string message = "Cargando")
		{
			if (loading == null)
			{
				loading = Instantiate<Loading>();
			}
			
			loading.label.Text = message;
			
			loading.activateAll();
			
			loading.transform.position = new Vector3(0,0,1);
		}
		
		public static void hideLoadingPopup()
		{
			if (loading == null)
			{
				return;
			}
			
			loading.deactivateAll();
		}
	}
}
