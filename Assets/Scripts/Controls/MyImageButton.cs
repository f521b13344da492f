using Gui3D.Base;
using static CCText;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;
using UnityEngine;


namespace Scripts.Controls
{
	/// <summary>
	/// Bordered vertical stack with an icon above a caption. Call create before ActualDimentions,
	/// since container is null until then.
	/// </summary>
	public class MyImageButton:MyGameObject
	{
		VerticalStack container ;
		public MyImageButton()
		{
		}
 

		public override Vector3 ActualDimentions {
			get {
				return container.ActualDimentions;
			}
			set {
				container.ActualDimentions=value;
			}
		}


		public void create(string text, string image, float width)
		{

			// Width 0.8 gives height 0.3, an icon of 0.12 × 0.15 and a caption 0.736 wide.
			float height = width * 0.375f;
			container=Instantiate<VerticalStack>();

			EmptySpace imagen = Instantiate<EmptySpace>();
			imagen.ActualDimentions = new Vector3 (width * 0.15f, height* 0.5f, 0.1f);
			imagen.setBackground (image, true);

			CybenoBlackTextBox txtEmergente = Instantiate<CybenoBlackTextBox> ();
			txtEmergente.create (text, width * 0.92f, 0,0);
			txtEmergente.FontColor = MyColors.barGray;
			txtEmergente.FontSize = 0.06f;
			txtEmergente.AligmentMode = AlignmentMode.Center;

			container.ActualDimentions= new Vector3(width, height, 0.1f);
			container.setBackground ("Textures/ElrevanTextures/Button/borderButton", true);
			container.AddChildren (imagen);
			container.AddChildren (txtEmergente);

			AddChildren (container);
			correctCenter();
			createColiderBackground();
		}
	}
}
