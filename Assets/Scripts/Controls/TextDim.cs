/*
 * Shows a value label followed by a smaller units label in one horizontal row. The units text is
 * shrunk and lifted by margins derived from fontSize.
 */
using Gui3D.Base;
using Gui3D.Controls;
using UnityEngine;
using iBoxDB.LocalServer;


namespace Scripts.Controls
{
	public class TextDim : MyGameObject
	{
		public TextDim () : base ()
		{
		}

		HorizontalStack container;
		override public Vector3 ActualDimentions {
			get {
				return container.ActualDimentions;
			}
			set {
				container.ActualDimentions = value;
			}
		}

		public void create (string val, string dims, Color colorVal, Color colorDims, float fontSize)
		{
			container = Instantiate<HorizontalStack> ();

			CybenoBlackTextBox valor = Instantiate<CybenoBlackTextBox> ();
			valor.create (val, 0.1f);
			valor.FontSize = fontSize;
			valor.FontColor = colorVal;

			CybenoBlackTextBox dimensiones = Instantiate<CybenoBlackTextBox> ();
			dimensiones.create (dims, 0.1f);
			// Units text is 0.55 of fontSize and lifted by a quarter of it; fontSize 0.1 gives a
			// 0.055 font with a 0.025 bottom margin.
			dimensiones.FontSize = fontSize*.55f;
			dimensiones.FontColor = colorDims;
			dimensiones.MarginProperty.Left = .01f;
			dimensiones.MarginProperty.Bottom = fontSize*.25f;

			container.AddChildren (valor);
			container.AddChildren (dimensiones);
			AddChildren (container);

			correctCenter ();
		}
	}
}
