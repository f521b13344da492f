/*
 * Builds a title strip: a centred headline text box inside an empty space as wide as the given
 * width, or the screen's world width when width is -1 or less. The text box gets 0.04 side margins
 * and 0.02 top and bottom margins, is sized to the width minus margins and then to
 * ccTextYellowDimentions, and sets the strip's height. The grey transparent background goes on
 * this object, not on the inner space. FontColor passes through to the text box, so create must
 * run before it or ActualDimentions is used.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class Title : MyGameObject
	{
        private EmptySpace es;
		private TitleTextBox textBox;

		public Title()
		{
		}
				
		public void create(string text, float width = -1){
			if(width <= -1){
				width = Helpers.getScreenWorldDimentions().x;
			}
            es = MyGameObject.Instantiate<EmptySpace>();
			textBox = MyGameObject.Instantiate<TitleTextBox>();
			
			textBox.Text = text;
			textBox.MarginProperty.Left = 0.04f;
			textBox.MarginProperty.Right = 0.04f;
			textBox.MarginProperty.Top = 0.02f;
			textBox.MarginProperty.Bottom = 0.02f;

			Vector3 dimides = textBox.ActualDimentions;
			dimides.x = (width - textBox.MarginProperty.Left - textBox.MarginProperty.Right);

			textBox.ActualDimentions = dimides;
			textBox.ActualDimentions = textBox.ccTextYellowDimentions;
			textBox.AligmentMode = CCText.AlignmentMode.Center;
			es.AddChildren(textBox);
			es.ActualDimentions = new Vector3(width, textBox.MarginDimentions.y, 0.1f);
			setBackground(MyColors.GREY, "Transparent/Diffuse");
			AddChildren(es);
		}

		public Color FontColor {
			get{ 
				return textBox.FontColor;
			}
			set{
				textBox.FontColor = value;
			}
		}

		public override Vector3 ActualDimentions
		{
			get{
				return es.ActualDimentions;
			}
		}
	}

}
