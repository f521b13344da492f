/*
 * Draws a thin black bar, 0.01 deep. By default it spans the screen's world width at 0.0025 high;
 * create sets a given width and an optional height.
 */
using UnityEngine;

namespace Gui3D.Controls
{
	public class SeparatorBar : MyGameObject
	{
		public SeparatorBar()
		{
		}

		public override void AwakeContent()
		{
			ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x, 0.0025f, 0.01f);
			setBackground(Color.black);
		}

		public void create(float worldWidth, float barHeight)
		{
			ActualDimentions = new Vector3(worldWidth, barHeight, 0.01f);
			setBackground(Color.black);
		}

		public void create(float worldWidth)
		{
			ActualDimentions = new Vector3(worldWidth, 0.0025f, 0.01f);
			setBackground(Color.black);
		}
	}
}
