/*
 * Wraps a single child and reports that child's size as its own. When shown in perspective, it
 * moves the child forward along local z by half of the child's depth. It needs at least one child,
 * since both members read the first one.
 */
using UnityEngine;

namespace Gui3D.Controls
{
    public class PerspectiveWrapper : MyGameObject
    {
        public PerspectiveWrapper()
        {                  
        }

        public override void AwakeContent()
        {
            gameObject.name = "PerspectiveWrapper"; 
        }

        public override Vector3 ActualDimentions
        {
            get
            {
                return GetChildren()[0].ActualDimentions;
            }
        }

        override public void showInPerspective()
        {
            base.showInPerspective();

            MyGameObject childGo = GetChildren()[0];
            float distance = ActualDimentions.z / 2.00f;
            childGo.gameObject.transform.localPosition = new Vector3(0.00f, 0.00f, distance);

        }
    }
}
