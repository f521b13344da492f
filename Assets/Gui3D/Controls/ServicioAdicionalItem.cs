/*
 * Builds one bulleted line of text: a 2-by-1 grid with a bullet image in column 0 and a text box
 * in column 1, both left-aligned. The grid sits in an empty space that is widened to the screen's
 * world width minus the left page margin.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class ServicioAdicionalItem : MyGameObject
	{
		public ServicioAdicionalItem ()
		{
		}

		public override void AwakeContent ()
		{
			transform.name = "ServicioAdicionalItem";
		}

		public void create (string text)
		{
			StaticGrid.ChildrenSetting childrenSetting = new StaticGrid.ChildrenSetting ();
			childrenSetting.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;

			EmptySpace es = MyGameObject.Instantiate<EmptySpace> ();

			StaticGrid sg  = MyGameObject.Instantiate<StaticGrid> ();

			sg.create (2, 1);
			Image img = MyGameObject.Instantiate<Image> ();
			img.createFromResources ("Textures/ElrevanTextures/Other/Bullet", 0.07f);
			sg.addChildren (0, 0, img);
			sg.addChildrenSetting (0, 0, childrenSetting);
			CybenoBlackTextBox tbox = MyGameObject.Instantiate<CybenoBlackTextBox> ();
			tbox.create (text, 1.25f, 0f, 0f);
			sg.addChildren (1, 0, tbox);
			sg.addChildrenSetting (1, 0, childrenSetting);
			es.AddChildren (sg);
			es.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Left;
			AddChildren (es);


			// Only the width is replaced; the height and depth measured from the grid are kept.
			es.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x - Margins.MARGIN_LEFT_PAGES, es.ActualDimentions.y, es.ActualDimentions.z);
			// The item copies the size after the widening, so the collider background and centring
			// that follow see the final width.
			ActualDimentions = es.ActualDimentions;
			createColiderBackground ();
			correctCenter ();

		}
	}
}
