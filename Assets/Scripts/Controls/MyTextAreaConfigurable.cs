/*
 * A text area that swaps its background between a normal and an error texture, loading both in
 * create (with built-in defaults for null paths) before the base input is built. On losing focus
 * it asks its form for the first error message and shows it in a notification when the message is
 * not blank.
 */
using System;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Controls
{
	public class MyTextAreaConfigurable : TextInput
	{
		
		private Texture normalMat;
		private Texture errorMat;
		
		public MyTextAreaConfigurable ()
		{

		}

		/// <summary>
		/// Only null selects a default path; an empty string is passed to Resources.Load as given.
		/// </summary>
		public void create (string bgPath = null, string bgErrorPath = null)
		{
			if (bgPath == null) {
				bgPath = "Textures/ElrevanTextures/TextInputs/GrayTextBoxArea";
			}
			if (bgErrorPath == null) {
				bgErrorPath = "Textures/ElrevanTextures/TextInputs/RedTextBoxArea";
			}
			this.normalMat = Resources.Load (bgPath) as Texture;
			this.errorMat = Resources.Load (bgErrorPath) as Texture;
			
			
			this.gameObject.name = "CybenoTextArea";
			string fontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string fontDefinition = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			Color fontColor = MyColors.grayInput;
			this.backgroundDimentions = new Vector3 (1.1f, 0.5f, 0.1f);
			
			this.create (fontPath, fontDefinition, fontColor, backgroundDimentions, bgPath);
			
			this.LostFocus += delegate(TextInput sender) {
				if (this.Form!=null){
					string msg = this.Form.getFirstErrorMessage (this);
					if (msg != null && msg.Trim ().Length > 0) {
						MyMessageBox.Notification (msg, "Aceptar", "Cybeno");
					}
				}
				return;
			};
		}
		
		/// <summary>
		/// Only the background texture changes; create must have run so that errorMat is loaded.
		/// </summary>
		public override void setErrorState (string errorMsg)
		{			
			base.backGroundGo.gameObject.GetComponent<Renderer> ().material.mainTexture = this.errorMat;
		}
		
		public override void clearErrorState ()
		{
			base.backGroundGo.gameObject.GetComponent<Renderer> ().material.mainTexture = this.normalMat;
		}
	}
}
