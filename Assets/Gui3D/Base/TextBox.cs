/*
 * A text label built from a CCText child. Its layout either widens to fit the text on one line or,
 * when fixed dimensions are set or the text contains a newline, fits the text into a width and
 * line budget by cutting it with ellipses. Each Text assignment runs the layout again, raises
 * TextChanged and resizes any BoxCollider to the resulting dimensions. Setting ActualDimentions,
 * centring and the public create helpers all go through Text. AwakeContent creates the text child,
 * so it must run before any member that reads that child.
 */
using System;
using UnityEngine;
using System.Text;

namespace Gui3D.Base
{
	public class TextBox : MyGameObject
	{
		public delegate void TextChangedEventHandler(TextBox sender);
		public event TextChangedEventHandler TextChanged;

		// Hijos
		protected GameObject ccTextGo;
		protected GameObject backGroundGo;
		
		protected CCText _cctext;
		/// <summary>
		/// The string as last assigned; the CCText may hold a shortened version of it.
		/// </summary>
		protected string _text = "";
		
		/// <summary>
		/// Zero means no fixed size; any other value turns on the truncating layout.
		/// </summary>
		protected Vector3 _forcedDimentions = Vector3.zero;

		public TextBox () : base()
		{
		}

		public override void deactivateAll(){
			deactivateGO(ccTextGo.gameObject);
			base.deactivateAll();
		}

		public override void activateAll(){
			activateGO(ccTextGo.gameObject);
			base.activateAll();
		}
		
		public override void AwakeContent()
		{			
			// Default font material and font come from Resources paths, in black at scale 0.08,
			// with the shader looked up by name.
			string fontMaterialPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/materialCybenoRegular";
			string ccFontPath = "Unity3DGUIResources/Fonts/Cybeno/Regular/fontCybenoRegular";
			Color fontColor = Color.black;
			float fontSize = 0.08f;
			string shader = "Text Box/Smooth";
			
			create(fontMaterialPath,ccFontPath,fontColor,fontSize,shader);
		}
		
		/// <summary>
		/// Lays the text out again after centring. The box must stay at unit scale, because widths
		/// are derived from the text child's scale alone; any other scale throws.
		/// </summary>
		public override void correctCenter(bool animated = false) {
			base.correctCenter(animated);
			Text = _text;
			if(transform.localScale != Vector3.one){
				throw new UnityException("Scale for this MyGameObject must be equal to Vector3.one");
			}
			transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Font size is the text child's uniform local scale; the getter reads its x component.
		/// </summary>
		public float FontSize {
			set{
				ccTextGo.transform.localScale = value * Vector3.one;
			}
			get{
				return ccTextGo.transform.localScale.x;
			}
		}

		public CCText.VerticalAnchorMode VerticalAnchor {
			set{
				CCText.VerticalAnchor = value;
			}
			get{
				return CCText.VerticalAnchor;
			}
		}
	
		public CCText.AlignmentMode AligmentMode {
			set{
				CCText.Alignment = value;
			}
			get{
				return CCText.Alignment;
			}
		}

		/// <summary>
		/// Looks up the CCText component once and caches it.
		/// </summary>
		protected CCText CCText {
			get{
				if(_cctext == null){
					_cctext = ccTextGo.gameObject.GetComponent<CCText>();
				}
				return _cctext;
			}
		}

		/// <summary>
		/// Instantiate copies the loaded material and font, so changes made on one box leave the
		/// shared assets alone. The text starts in the given colour, with left alignment, a middle
		/// vertical anchor and a centre horizontal anchor.
		/// </summary>
		protected static GameObject CCTextGameObject(string fontMaterialPath,string ccFontPath,Color fontColor, string shader){	
			GameObject go = new GameObject();
			go.name = "CCText";
			go.AddComponent<MeshRenderer>();
			MeshRenderer goMeshRenderer = go.GetComponent<MeshRenderer>();
			Material goMaterial = Instantiate(Resources.Load(fontMaterialPath)) as Material;
			goMeshRenderer.material = goMaterial;
				go.AddComponent<CCText>();
			CCText ccText = go.GetComponent<CCText>();
			
			CCFont ccf = Instantiate(Resources.Load(ccFontPath)) as CCFont;
			ccText.Font = ccf;
			
			ccText.GetComponent<Renderer>().material.shader = Shader.Find(shader);
			
			ccText.Color = fontColor;
			ccText.Alignment = CCText.AlignmentMode.Left;
			ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			
			return go;
		}
		
		protected bool HasFixedDimentions {
			get {
				// Setting ActualDimentions to Vector3.zero therefore switches back to the free
				// layout.
				return _forcedDimentions != Vector3.zero;
			}
		}
		
		
		/// <summary>
		/// Rendered text height from the renderer bounds in world units; depth is fixed at 0.1.
		/// </summary>
		public Vector3 ccTextYellowDimentions {
			get {
				float x = CCText.GetComponent<Renderer>().bounds.max.x - CCText.GetComponent<Renderer>().bounds.min.x;
				float y = CCText.GetComponent<Renderer>().bounds.max.y - CCText.GetComponent<Renderer>().bounds.min.y;
				float z = 0.1f;
				return new Vector3(x,y,z);
			}
		}
		
		protected Vector3 InnerActualDimentions {
			set {
				throw new UnityException("No se permite modificar esta propiedad");
			}
			// Width is the span of the CCText vertices times the child's x scale, so it reflects
			// the laid-out glyphs; height comes from the renderer bounds. Blank text is briefly
			// replaced by "T" so that a one-line height can be measured, and the letter is then
			// removed.
			get {
				CCText cct = this.CCText;
				bool setValue = false;
				if(cct.Text.Trim().Length == 0){
					cct.Text = "T";
					setValue = true;
				}
				
				float min = float.PositiveInfinity;
				float max = float.NegativeInfinity;
				
				foreach(Vector3 v in cct.vertices){
					if(min > v.x){
						min = v.x;
					}
					
					if(max < v.x){
						max = v.x;
					}
				}
				
				float x = (max - min) * cct.transform.localScale.x;
				float y = cct.GetComponent<MeshRenderer>().bounds.max.y - cct.GetComponent<MeshRenderer>().bounds.min.y;
				float z = 0.2f;
				if(setValue){
					cct.Text = cct.Text.Replace("T","");
				}
				return new Vector3(x,y,z);
			}
		}
		
		public override Vector3 ActualDimentions {
			set {
				_forcedDimentions = value;
				// Applies the text again so the layout uses the new size.
				Text = _text;
			}
			get {
				if( HasFixedDimentions ){
					// With a fixed size, width is the forced width and height is the smaller of
					// the forced height and the rendered text height, so a short text reports its
					// own height.
					return new Vector3(_forcedDimentions.x,Mathf.Min(_forcedDimentions.y,ccTextYellowDimentions.y),0.1f);
				}else{
					Vector3 dims = InnerActualDimentions;
					return dims;
				}
			}
		}

		public Color FontColor {
			get{
				return this.CCText.Color;
			}
			set{
				this.CCText.Color = value;
			}
		}

		public virtual string Text {
			get{
				return _text;		
			}
			set{
				// Chooses the truncating layout when a fixed size is set or the text has a
				// newline; otherwise the text is widened onto one line.
				if(HasFixedDimentions || value.Contains("\n")){
					_text = value;
					
					this.CCText.Text = _text;
					// Wrap width in CCText units: the box width divided by the child's scale, plus
					// a small margin.
					this.CCText.Width = (ActualDimentions.x / ccTextGo.transform.localScale.x) + 0.001f;
					// Line budget is how many line heights fit in the forced height, at least 1.
					// With no fixed size, in the newline case, the forced height is 0, which gives
					// 1 line.
					int MAX_LINE_COUNT = Mathf.Max(1,Mathf.FloorToInt(_forcedDimentions.y / (this.CCText.LineHeight * ccTextGo.transform.localScale.y)));
					
					float valueTransform = ccTextGo.transform.localScale.y;
					
					// Character budget is the width over the child's y scale, times the line
					// count. With a width of 10.001 and a scale of 0.08, one line gives
					// floor(125.0125) = 125 characters, so longitudMaximaFila is also 125.
					int valor = Mathf.FloorToInt((this.CCText.Width / valueTransform) * MAX_LINE_COUNT);
					int longitudMaximaFila = valor / MAX_LINE_COUNT;
					// Text longer than the budget is cut to exactly valor characters and "..." is
					// added.
					if(_text.Length > valor){
						this.CCText.Text = _text.Substring(0,valor) + "...";
					}
					
					StringBuilder builder = new StringBuilder();
					// Each space-separated word at least longitudMaximaFila-3 characters long is
					// cut to that length plus "..."; with a budget of 125, that is any word of 122
					// or more characters. Every word, the last included, is followed by a space.
					foreach(string part in this.CCText.Text.Split(' ')){
						string partNueva = part;
						if(part.Length >= longitudMaximaFila-3 && longitudMaximaFila-3 > 0){
							partNueva = partNueva.Substring(0,longitudMaximaFila-3) + "...";

						}
						builder.Append( partNueva + " ");
					}

					this.CCText.Text = builder.ToString();

					if (TextChanged != null)
						TextChanged(this);

				}else{
					_text = value;
					
					this.CCText.Text = _text;
					// Setting the width to 1000 first lets the text fall onto one line, so
					// ActualDimentions, measured from the vertices, gives its unwrapped width
					// before the real width is applied.
					this.CCText.Width = 1000;
					this.CCText.Width = ActualDimentions.x / ccTextGo.transform.localScale.x;
					
					
					float widthAmount = 0.01f;
					int linecount = 0;
					// While the text still wraps, the width is reset to 1000 for measuring and
					// then set 0.01 wider than on the last pass, until it fits on one line.
					while(this.CCText.LineCount > 1)
					{
						this.CCText.Width = 1000f;
						this.CCText.Width = (ActualDimentions.x / ccTextGo.transform.localScale.x) + widthAmount;
						widthAmount += 0.01f;
						linecount++;
					}

					if (TextChanged != null)
						TextChanged(this);
				}




				// Any collider is resized to the new dimensions.
				BoxCollider bc = base.gameObject.GetComponent<BoxCollider>();
				if(bc != null){
					bc.size = ActualDimentions;
				}
			}
		}


		protected void create(string fontMaterialPath, string ccFontPath, Color fontColor, float fontSize, string shader){

			name = "TextBox";

			// The text child sits at the box origin, scaled uniformly by fontSize.
			ccTextGo = CCTextGameObject(fontMaterialPath,ccFontPath,fontColor,shader);
			ccTextGo.transform.parent = transform;
			ccTextGo.transform.localScale = fontSize * Vector3.one;
			
			ccTextGo.transform.localPosition = new Vector3(0,0,0);
		}
		
		public void create(string label, float scale = 0.1f){
			Text = label;
			FontSize = scale;
		}

		/// <summary>
		/// Lays the text out freely, then fixes the width to fixedWidth minus both margins (2 with
		/// margins of 0.1 and 0.1 gives 1.8) and lays it out again. Finally it fixes the height to
		/// the rendered height, so the box keeps the lines that layout produced.
		/// </summary>
		public void create(string label, float fixedWidth, float leftMargin, float rightMargin = 0){
			Text = label;
			MarginProperty.Left = leftMargin;
			MarginProperty.Right = rightMargin;

			Vector3 dims = ActualDimentions;
			dims.x = fixedWidth - MarginProperty.Left - MarginProperty.Right;
			ActualDimentions = dims;
			dims = ActualDimentions;
			dims.y = ccTextYellowDimentions.y;
			ActualDimentions = dims;
		}
	}
}
