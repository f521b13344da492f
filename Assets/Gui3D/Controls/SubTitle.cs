/*
 * Builds a subtitle strip: a text box inside a light grey empty space. create uses the screen's
 * world width when width is -1 or less and sets a side margin from the alignment. The text box is
 * sized to the width minus its margins, then to ccTextYellowDimentions, and the strip is as tall
 * as the text box including margins. ActualDimentions reports the strip, so create must run first.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class SubTitle : MyGameObject
	{
        private EmptySpace es;

		public SubTitle()
		{
		}
	

		public void create(string text, float width = -1, CCText.AlignmentMode alignment = CCText.AlignmentMode.Center){
			if(width <= -1){
				width = Helpers.getScreenWorldDimentions().x;
			}
            es = MyGameObject.Instantiate<EmptySpace>();
			CybenoBlackTextBox subTitleTextBox = MyGameObject.Instantiate<CybenoBlackTextBox>();

			subTitleTextBox.Text = text;
			subTitleTextBox.FontSize = 0.08f;
			subTitleTextBox.AligmentMode = alignment;
			if(alignment == CCText.AlignmentMode.Left){
				subTitleTextBox.MarginProperty.Left = Margins.MARGIN_LEFT_PAGES;
			}else if(alignment == CCText.AlignmentMode.Right){
				subTitleTextBox.MarginProperty.Left = Margins.MARGIN_RIGHT_PAGES;
			}

			subTitleTextBox.MarginProperty.Top = 0.02f;
			subTitleTextBox.MarginProperty.Bottom = 0.02f;

			Vector3 dimides = subTitleTextBox.ActualDimentions;
			dimides.x = (width - subTitleTextBox.MarginProperty.Left - subTitleTextBox.MarginProperty.Right);

			subTitleTextBox.ActualDimentions = dimides;
			// Replaces the size set just above with ccTextYellowDimentions; the width assignment
			// still runs first.
			subTitleTextBox.ActualDimentions = subTitleTextBox.ccTextYellowDimentions;
			subTitleTextBox.AligmentMode = alignment;
			es.AddChildren(subTitleTextBox);
			es.ActualDimentions = new Vector3(width, subTitleTextBox.MarginDimentions.y, 0.1f);
			es.setBackground(MyColors.LIGHTER_GREY);
			AddChildren(es);
		}

		public override Vector3 ActualDimentions
		{
			get{
				return es.ActualDimentions;
			}
		}
	}
}
