/*
 * A vertically stacked page that turns off every MeshRenderer in its hierarchy while it is far
 * off-screen vertically, and turns them back on when it returns. It carries a page number and a
 * load-order id set by its creator, and initializePage is an override point.
 */
using UnityEngine;
using Gui3D.Controls;

namespace Gui3D.Base
{
	public class PagedMGO : Gui3D.Controls.VerticalStack
	{
		private bool mesh_enabled_value = true;

		public int PageNumber { get; set; }
		public int PageOrderID { get; set; }

		public PagedMGO ()
		{
		}
		
		public override void AwakeContent()
		{
			base.name = "PagedMGO";
		}

		void Update()
		{
			Vector3 pos = gameObject.transform.position;
			// Visible while the page's world y lies within twice the height from
			// Helpers.getScreenWorldDimentions, above or below.
			bool mesh_enabled =  Mathf.Abs(pos.y) <= Helpers.getScreenWorldDimentions().y * 2;

			// The hierarchy is walked only when the state flips, not every frame.
			if(mesh_enabled != mesh_enabled_value)
			{
				mesh_enabled_value = mesh_enabled;
				setMeshEnabledValueRecursively(gameObject, mesh_enabled_value);
			}
		}

		public void setMeshEnabledValueRecursively(GameObject go, bool mesh_enabled)
		{
			for (int i=0; i<go.transform.childCount; i++)
			{
				Transform child = go.transform.GetChild(i);
				setMeshEnabledValueRecursively(child.gameObject, mesh_enabled);
			}
			
			MeshRenderer mesh = go.GetComponent<MeshRenderer>();
			if (mesh != null)
			{
				mesh.enabled = mesh_enabled;
			}
		}

		public virtual void initializePage(){
		}
	}
}
