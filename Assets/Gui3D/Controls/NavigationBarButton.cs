/*
 * Builds a navigation bar button. create stacks an icon chosen by ButtonType above a centred white
 * text label, then gives the stack a translucent blue background and hides it. IsActive shows or
 * hides that background to mark the selected button. The stack and highlight exist only after
 * create, so ActualDimentions and IsActive need create to have run first; otherwise they throw
 * NullReferenceException.
 */
using System;
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class NavigationBarButton : MyGameObject 
	{
		
		public enum ButtonType 
		{
			Novedades, MiCuenta, ClubCybeno, Roaming, Ayuda
		}
		
		VerticalStack verticalStack;
		GameObject highlight;
		
		public NavigationBarButton() { }
		
		public override Vector3 ActualDimentions 
		{
			get
			{
				return verticalStack.ActualDimentions;
			}
		}
		
		public void create(ButtonType type, String label)
		{	
			
			verticalStack= MyGameObject.Instantiate<VerticalStack>();
			Image icon 	= MyGameObject.Instantiate<Image>();
			switch(type)
			{
			case ButtonType.Novedades:
				icon.createFromResources("Textures/ElrevanTextures/Icons/novedades", 
				                         0.1f);
				break;
			case ButtonType.MiCuenta:
				
				icon.createFromResources("Textures/ElrevanTextures/Icons/textureCuenta",
				                         0.1f);
				break;
			case ButtonType.ClubCybeno:
				icon.createFromResources("Textures/ElrevanTextures/Icons/iconClubCybeno", 
				                         0.1f);
				break;
			case ButtonType.Roaming:
				icon.createFromResources("Textures/ElrevanTextures/Icons/roaming", 
				                         .1f);
				break;
			case ButtonType.Ayuda:
				icon.createFromResources("Textures/ElrevanTextures/Icons/help", 
				                         0.1f);
				break;
			}
			
			
			icon.MarginProperty.Top		= .0125f;
			verticalStack.AddChildren( icon );

			
			TextBox textBox		= MyGameObject.Instantiate<CybenoWhiteTextBox>();

			
			textBox.Text			= label;
			Vector3 vecTextBoxDims 	= textBox.ActualDimentions;
            // Fixes the label width at a quarter of the world-space screen width from Helpers,
            // keeping the measured height and depth. For example, a screen 8 units wide gives a
            // label 2 units wide.
            vecTextBoxDims.x 		= Helpers.getScreenWorldDimentions().x / 4f;
			textBox.ActualDimentions= vecTextBoxDims;
			
			textBox.AligmentMode	= CCText.AlignmentMode.Center;
			textBox.MarginProperty.Bottom	= .0125f;

			verticalStack.AddChildren(textBox);
			
			Color highlightColor 					= MyColors.BlueHighlight;
			// An alpha of 0.235, about 24 percent opacity, is paired with the Transparent/Diffuse
			// shader so the highlight stays see-through.
			highlightColor.a						= 0.23529412f;
			highlight								= verticalStack.setBackground(highlightColor, "Transparent/Diffuse");
			highlight.SetActive(false);
			
		
			AddChildren(verticalStack);
			
			
		}
		
		public bool IsActive
		{
			get 
			{
				return highlight.activeSelf;
			}

            set 
			{
				highlight.SetActive(value);
			}
		}
	}
}
