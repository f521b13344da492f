/*
 * Draws a full-screen-width menu row from two copies of a gradient texture, one turned half a turn
 * for the released look. It adds a released and a pushed arrow at the right, an optional icon at
 * the left and a grey label between them. Mouse-down and mouse-up events switch which texture and
 * arrow are active, and activateAll brings back the released texture. The row's size is read from
 * the pushed texture's renderer bounds, and correctColliderSize divides that size by the local
 * scale to fit the box collider.
 */
using UnityEngine;

using Gui3D.Base;

namespace Gui3D.Controls
{
	public class MenuButton : MyGameObject
	{
		protected GameObject mouseDownTextureGo;
		protected GameObject mouseUpTextureGo;
		
		protected GameObject mouseDownArrow;
		protected GameObject mouseUpArrow;
		
		protected GameObject icon;
		
		public TextBox textBox;
		
		public MenuButton ()
		{
		}
		
		public override void deactivateAll ()
		{
			base.deactivateAll();
			
			deactivateGO(mouseUpTextureGo);
			deactivateGO (mouseDownTextureGo);
		}
		
		/// <summary>
		/// After the base activation, the released texture is shown and the pushed one hidden, so
		/// the row comes back showing its released texture.
		/// </summary>
		public override void activateAll ()
		{
			base.activateAll();
			
			activateGO(mouseUpTextureGo);
			deactivateGO(mouseDownTextureGo);
		}
		
		public void create(string label, string iconPath = null, bool imageIsResource = false, float textBoxLeftMargin = 0.05f)
		{
			// The row height is also the size passed for both arrow images.
			float buttonHeight = 0.1f;
			float buttonWidth = Helpers.getScreenWorldDimentions().x;
			float arrowLeftMargin = 0.05f;
			
			// The text width leaves room for the arrow and both margins. On a screen 4 wide with
			// the default 0.05 margin, this gives 4 - 0.1 - 0.05 - 0.05 = 3.8, and 3.8 - 0.175 =
			// 3.625 when an icon is given.
			float textBoxWidth = buttonWidth - buttonHeight - textBoxLeftMargin - arrowLeftMargin;
			
			//TOP deacoration is not consider in buttonHeight therefore it shoulc be taken into account to know the game object actual dimentions
			float decorationHeight = 0.085f;
  			
			float iconDimensions = 0.125f;
			float iconMargin = 0.05f;

			if (iconPath != null)
			{
				textBoxWidth -= iconDimensions+iconMargin;
			}
			
			textBox = Instantiate<TextBox>();
			textBox.FontColor = MyColors.MENU_BUTTON_GREY;
			textBox.gameObject.transform.parent = this.gameObject.transform;
			
			textBox.FontSize = 0.08f;
			textBox.Text = label;
			
			textBox.ActualDimentions = new Vector3(textBoxWidth, Helpers.getScreenWorldDimentions().y*0.5f, 0.1f);
			
			Vector3 tempVec3 = textBox.transform.localPosition;
			tempVec3.z = -0.1f;
			// Left-aligns the label: it shifts left by half the width it does not fill, then right
			// by the margin. With widths 4 and 3.8, x = -0.1 + 0.05 = -0.05, and it moves a
			// further 0.175 right when there is an icon.
			tempVec3.x = -(buttonWidth-textBoxWidth)/2 + textBoxLeftMargin;
			
			if (iconPath != null)
			{
				tempVec3.x += (iconDimensions+iconMargin);
			}
			
			textBox.transform.localPosition = tempVec3;
			
			Vector3 tempBackgroundDimentions = textBox.ActualDimentions;
			tempBackgroundDimentions.x = buttonWidth;
			// The background spans the full button width and the label box's reported height plus
			// the 0.085 decoration.
			tempBackgroundDimentions.y = tempBackgroundDimentions.y + decorationHeight;
			mouseUpTextureGo = LoadImage("Textures/ElrevanTextures/Button/MenuButtonGradient", tempBackgroundDimentions.x, tempBackgroundDimentions.y);
			// The released copy is turned half a turn about z, so its gradient runs the opposite
			// way to the pushed copy.
			mouseUpTextureGo.transform.Rotate(new Vector3(0,0,180));
			
			mouseDownTextureGo = LoadImage("Textures/ElrevanTextures/Button/MenuButtonGradient", tempBackgroundDimentions.x, tempBackgroundDimentions.y);
			
			mouseUpArrow = ImageHandler.getImageFromResources("Textures/ElrevanTextures/Button/MenuButtonArrow", buttonHeight);
			mouseDownArrow = ImageHandler.getImageFromResources("Textures/ElrevanTextures/Button/MenuButtonArrowPushed", buttonHeight);
			
			
			if (iconPath != null)
			{
				if (imageIsResource)
				{
					icon = ImageHandler.getImageFromResources(iconPath, iconDimensions);
				}
				else
				{
					// An icon loaded from a URL uses the icon size for both width and height and
					// is given no callback.
					icon = ImageHandler.getImageFromURL(iconPath, iconDimensions, iconDimensions, null);
				}
				
				icon.transform.parent = this.gameObject.transform;	
				// The icon's centre sits at the left edge plus half the icon size and the margin,
				// in front of the background at z -0.1.
				icon.transform.localPosition = new Vector3(-(buttonWidth-iconDimensions)/2+iconMargin ,0, -0.1f);
			}
			
			mouseDownTextureGo.transform.localPosition = new Vector3(0, 0, 0);
			mouseUpTextureGo.transform.localPosition = new Vector3(0, 0, 0);
			
			// The arrow's centre sits at the right edge, minus half the row height and minus the
			// arrow margin.
			mouseDownArrow.transform.localPosition = new Vector3((buttonWidth-buttonHeight)/2 - arrowLeftMargin, 0, -0.1f);
			mouseUpArrow.transform.localPosition = new Vector3((buttonWidth-buttonHeight)/2 - arrowLeftMargin, 0, -0.1f);
			
			mouseDownTextureGo.gameObject.transform.parent = this.gameObject.transform;
			mouseUpTextureGo.gameObject.transform.parent = this.gameObject.transform;
			
			mouseDownArrow.gameObject.transform.parent = this.gameObject.transform;
			mouseUpArrow.gameObject.transform.parent = this.gameObject.transform;
			
			// Pushed and released looks are swapped only by toggling active state; the label and
			// icon are left unchanged.
			MouseDownEvent += (MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e) => {
				mouseDownTextureGo.SetActive(true);
				mouseDownArrow.SetActive(true);
				
				mouseUpTextureGo.SetActive(false);
				mouseUpArrow.SetActive(false);
			};
			
			MouseUpEvent += (MyGameObject sender, Vector3 mouseWorldPosition, System.EventArgs e) => {
				mouseDownTextureGo.SetActive(false);
				mouseDownArrow.SetActive(false);
				
				mouseUpTextureGo.SetActive(true);
				mouseUpArrow.SetActive(true);
			};
			
			mouseDownTextureGo.SetActive(false);
			mouseDownArrow.SetActive(false);

			mouseUpTextureGo.SetActive(true);
			mouseUpArrow.SetActive(true);
			
			createColiderBackground();
		}

		public override Vector3 ActualDimentions
		{
			get
			{
				// Width and height come from the world-space bounds of the pushed texture's
				// renderer, so they include any scale and rotation; depth is fixed at 0.1.
				float sizeX = mouseDownTextureGo.GetComponent<Renderer>().bounds.max.x - mouseDownTextureGo.GetComponent<Renderer>().bounds.min.x;
				float sizeY = mouseDownTextureGo.GetComponent<Renderer>().bounds.max.y - mouseDownTextureGo.GetComponent<Renderer>().bounds.min.y;
				
				return new Vector3(sizeX, sizeY, 0.1f);
			}
		}
		
		public override void correctColliderSize ()
		{
			Vector3 realDimentions = ActualDimentions;
			
			Vector3 scale = this.gameObject.transform.localScale;

			BoxCollider boxCollider = this.gameObject.GetComponent<BoxCollider>();
			
			if (boxCollider != null)
			{
				// Collider size is in local units, so the world size is divided by the local
				// scale; for example, a 4-wide row on an object scaled by 2 gets a 2-wide
				// collider. The collider depth is fixed at 1.5.
				boxCollider.size = new Vector3(realDimentions.x/scale.x, realDimentions.y/scale.y, 1.5f);
			}
		}		
		
		/// <summary>
		/// Creates an unparented object named Image with a mesh built from the given height and
		/// width, turned 180 degrees about y and 90 degrees about z. Its material is alpha-blended,
		/// opaque white and textured from the resource at path. A missing resource leaves the
		/// texture null.
		/// </summary>
		protected static GameObject LoadImage (string path, float worldWidth, float worldHeight)
		{
			
			GameObject go = new GameObject("Image");
			
			go.transform.localPosition = new Vector3 (0, 0, 2);
			go.transform.localScale = Vector3.one;
			go.transform.Rotate(0, 180, 90);
			
			MeshFilter meshFilter = (MeshFilter)go.AddComponent (typeof(MeshFilter));
			meshFilter.mesh = Helpers.CreateMesh (worldHeight, worldWidth);
	
			MeshRenderer renderer = go.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
			
			renderer.material.shader = Shader.Find("Mobile/Particles/Alpha Blended");
			renderer.material.color = new Color(1,1,1,1);

			Texture2D texture = Resources.Load (path) as Texture2D;
			renderer.material.mainTexture = texture;
		
			return go;
		}
	}
}
