/*
 * Draws a selectable card with a title, an optional description and a price, stacked in a
 * container. The container sits inside a frame 0.007 larger on each axis, which always has the
 * accent colour. Selecting the card swaps the colours: white text on an accent background when
 * selected, accent text on a white background otherwise. `create` must run before
 * `ActualDimentions` or `Selected` is used, since both reach into `container` and `marco`.
 */
using UnityEngine;
using Gui3D;
using Gui3D.Controls;
using Scripts.Controls;
namespace Scripts.Controls{
	public class CuadroDeco : MyGameObject{
		private VerticalStack container;
		private VerticalStack marco;
		private CybenoWhiteTextBox descripcionLabel;
		private CybenoBoldWhiteTextBox tituloLabel;
		private CybenoBoldWhiteTextBox precioLabel;
		private Color accentColor;
		private bool selected;

		public CuadroDeco(){
		}
		/// <summary>
		/// Resizing goes to the inner container. Re-assigning `Selected` then repaints it and
		/// regrows the frame to the new size.
		/// </summary>
		public override Vector3 ActualDimentions {
			get {
				return container.ActualDimentions;
			}
			set {
				container.ActualDimentions =value;
				Selected = selected;
			}
		}
		/// <summary>
		/// Repaints the labels and both backgrounds. It keeps the layer each background plane
		/// already had, so repainting does not move a card out of its rendering layer. With no
		/// plane yet, it falls back to "OrthographicObjects".
		/// </summary>
		private void setColors(Color txtColor, Color bgColor){
			if(descripcionLabel != null){
				descripcionLabel.FontColor = txtColor;
			}
			if(tituloLabel != null){
				tituloLabel.FontColor = txtColor;
			}
			if(precioLabel != null){
				precioLabel.FontColor = txtColor;
			}
			int backgroundLayer = LayerMask.NameToLayer ("OrthographicObjects");
			if(container.backgroundPlaneGo != null){
				backgroundLayer = container.backgroundPlaneGo.layer;
			}
			container.setBackground (bgColor,"Mobile/Particles/Alpha Blended");
			Helpers.setLayerRecursively(container.backgroundPlaneGo,backgroundLayer);
			marco.ActualDimentions = new Vector3(container.ActualDimentions.x+0.007f,container.ActualDimentions.y +0.007f,marco.ActualDimentions.z);
			if(marco.backgroundPlaneGo != null){
				backgroundLayer = marco.backgroundPlaneGo.layer;
			}
			marco.setBackground (accentColor,"Mobile/Particles/Alpha Blended");
			Helpers.setLayerRecursively(marco.backgroundPlaneGo,backgroundLayer);
		}
		public bool Selected {
			get {
				return selected;
			}
			set {
				selected = value;
				if(selected){
					setColors (Color.white, accentColor);
				}else{
					setColors (accentColor, Color.white);
				}
			}
		}
		public void create(float width, Color color, string titulo, string des, string valor){
			container = MyGameObject.Instantiate<VerticalStack> ();
			accentColor = color;
			tituloLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
			tituloLabel.create (titulo, width * 0.85f, 0);
			tituloLabel.AligmentMode = CCText.AlignmentMode.Center;
			tituloLabel.MarginProperty.Top = 0.04f;
			container.AddChildren (tituloLabel);

			if(!string.IsNullOrEmpty(des)){
				descripcionLabel = MyGameObject.Instantiate<CybenoWhiteTextBox> ();
				descripcionLabel.create (des, width * 0.85f);
				descripcionLabel.AligmentMode = CCText.AlignmentMode.Center;
				descripcionLabel.FontSize = 0.07f;
				descripcionLabel.MarginProperty.Top = 0.023f;
				descripcionLabel.correctCenter ();//fuerza calculo de dimensiones
				// The label is grown to the larger of its laid-out size and its
				// `ccTextYellowDimentions`, so wrapped text is not clipped.
				descripcionLabel.ActualDimentions = new Vector3(
					Mathf.Max(descripcionLabel.ActualDimentions.x,descripcionLabel.ccTextYellowDimentions.x),
					Mathf.Max(descripcionLabel.ActualDimentions.y, descripcionLabel.ccTextYellowDimentions.y),
					descripcionLabel.ActualDimentions.z
				);
				container.AddChildren (descripcionLabel);
			}
			precioLabel = MyGameObject.Instantiate<CybenoBoldWhiteTextBox> ();
			precioLabel.create (valor,width * 0.85f);
			precioLabel.AligmentMode = CCText.AlignmentMode.Center;
			precioLabel.FontSize = 0.1f;
			precioLabel.MarginProperty.Top = 0.085f;
			precioLabel.MarginProperty.Bottom = 0.04f;
			container.AddChildren (precioLabel);

			// The width is forced to the requested width, while the height comes from the stacked
			// labels.
			container.ActualDimentions = new Vector3(width,container.ActualDimentions.y,container.ActualDimentions.z);

			marco = MyGameObject.Instantiate<VerticalStack> ();
			marco.ActualDimentions = new Vector3(container.ActualDimentions.x+0.007f,container.ActualDimentions.y +0.007f,marco.ActualDimentions.z);
			marco.setBackground (color,"Mobile/Particles/Alpha Blended");
			marco.AddChildren (container);
			// Applies the unselected colours and sizes the frame to the finished container.
			Selected = false;
			this.AddChildren (marco);
		}
	}
}
