using Gui3D.Base;
using Scripts.MyLibs.MyStyle;
using UnityEngine;
using System.Linq;
using Gui3D.Controls;
using iBoxDB.LocalServer;
using Scripts.Pages;

namespace Scripts.Controls
{
	/// <summary>
	/// Button built from a HorizontalStack holding one centred label. One of the create overloads
	/// must run before any setter or ActualDimentions, because label and hs stay null until then.
	/// </summary>
	public  class MyColorButton:MyGameObject
	{
		//Crear tipo de boton con colores y tal
		public enum ButtonColor {
			/// <summary>
			/// Starts at 1, so default(ButtonColor) is 0. That matches no member and falls to the
			/// green default case.
			/// </summary>
			Green=1,
			Blue,
			White,
			Gray,
			Purple,
			EmptyBlue,
			EmptyGreen,
			DarkGrey,
			PurpleMC,
			lightGreen
		};
	
		CybenoWhiteTextBox label;
		HorizontalStack hs;


		public MyColorButton()
		{
			
		}

		public void setFontColor(Color color) {
			label.FontColor = color;	
		}

		public void setFontSize(float size) {
			label.FontSize = size;	
		}

		public override Vector3 ActualDimentions {
			get {
				return hs.ActualDimentions;
			}
			set {
				hs.ActualDimentions=value;
			}
		}

		public void setText(string text) {
			label.Text=text;
		}

		public void setColor(Color color) {
			hs.setBackground(color,"Mobile/Particles/Alpha Blended");
		}

		/// <summary>
		/// Same as the overload below with setDimens false, so the label keeps the size it gets
		/// from label.create.
		/// </summary>
		public void create(string text,Color backColor,Color fontColor,float width, float height, float fontSize) {
			create(text,backColor,fontColor,width,height,fontSize,false);
		}


		public void create(string text,Color backColor,Color fontColor,float width, float height, float fontSize, bool setDimens)
		{
			hs = Instantiate<HorizontalStack>();
			label=Instantiate<CybenoWhiteTextBox>();
			label.create(text,width,0,0);
			label.AligmentMode=CCText.AlignmentMode.Center;
			label.FontColor=fontColor;
			label.FontSize=fontSize;


			// Grows the label on x and y to at least ccTextYellowDimentions and keeps its z.
			if (setDimens) {
				label.ActualDimentions=new Vector3(Mathf.Max(label.ActualDimentions.x,label.ccTextYellowDimentions.x),Mathf.Max(label.ActualDimentions.y,label.ccTextYellowDimentions.y),label.ActualDimentions.z);
			}
			hs.AddChildren(label);

			// The stack width follows the label width, not the width argument. Height comes from
			// the argument and depth is fixed at 0.1.
			hs.ActualDimentions=new Vector3(label.ActualDimentions.x,height,0.1f);
			// TRANSPARENT skips the background entirely instead of drawing a clear one.
			if (backColor != MyColors.TRANSPARENT) {
				hs.setBackground(backColor,"Mobile/Particles/Alpha Blended");
			}
			AddChildren(hs);
			correctCenter();
			// Built last, once the stack is attached and centred.
			createColiderBackground();

		}

		/// <summary>
		/// Height is fixed at 0.1. The background is a texture path rather than a colour.
		/// </summary>
		public void create(string text, string background,Color txtColor, float width=0.74f)
		{
			hs = Instantiate<HorizontalStack>();
			label=Instantiate<CybenoWhiteTextBox>();
			label.create(text,width,0,0);
			label.AligmentMode=CCText.AlignmentMode.Center;
			hs.AddChildren(label);
			hs.ActualDimentions=new Vector3(label.ActualDimentions.x,0.1f,0.1f);
			hs.setBackground(background,true);
			label.FontColor = txtColor;
			AddChildren(hs);
			correctCenter();
			createColiderBackground();
			
		}
		

		public void create(string text,
		                   ButtonColor buttonColor = ButtonColor.Green,
		                   float width=0.74f)
		{
			hs = Instantiate<HorizontalStack>();
			label=Instantiate<CybenoWhiteTextBox>();
			label.create(text,width,0,0);
			label.AligmentMode=CCText.AlignmentMode.Center;
			hs.AddChildren(label);
			// Fixed height of 0.12 for every ButtonColor.
			hs.ActualDimentions=new Vector3(label.ActualDimentions.x,0.12f,0.1f);
			switch(buttonColor)
			{
			case ButtonColor.Blue:
				hs.setBackground ("Textures/ElrevanTextures/Button/blueButton", true);		
				break;

			case ButtonColor.White:
				hs.setBackground ("Textures/ElrevanTextures/Button/whiteButton", true);
				label.FontColor = MyColors.blueInput;
				break;

			case ButtonColor.EmptyBlue:
				hs.setBackground ("Textures/ElrevanTextures/Button/blueWhiteButton", true);
				label.FontColor = MyColors.blueInput;
				break;
				
			case ButtonColor.EmptyGreen:
				hs.setBackground ("Textures/ElrevanTextures/Button/greenWhiteButton", true);
				label.FontColor = MyColors.greenText;
				break;
				
			case ButtonColor.Gray:
				hs.setBackground ("Textures/ElrevanTextures/Button/grayButton", true);
				label.FontColor = MyColors.grayInput;
				break;

            case ButtonColor.Purple:
                // Purple uses a solid colour and not a texture.
                hs.setBackground (Helpers.RGBColor(148, 76, 147));
                label.FontColor = Color.white;
                break;

            case ButtonColor.PurpleMC:
                hs.setBackground("Textures/ElrevanTextures/Button/purpleButtonMC", true);
                label.FontColor = Color.white;
                // Only PurpleMC shifts the label right.
                label.MarginProperty.Left = 0.09f;
                break;


            case ButtonColor.DarkGrey:
                hs.setBackground("Textures/ElrevanTextures/Button/darkGreyButton", true);
                label.FontColor = Color.white;
                
                break;
            case ButtonColor.lightGreen:
                hs.setBackground("Textures/ElrevanTextures/Button/greenButtonRegistry", true);
                label.FontColor = Color.white;

                break;

            // Covers Green and any unlisted value. Green and Blue leave the label's font colour as
            // label.create set it.
            default:
				hs.setBackground ("Textures/ElrevanTextures/Button/greenButton", true);		
				break;
			}

			AddChildren(hs);
			correctCenter();
			createColiderBackground();
			
		}
		



	}
}
