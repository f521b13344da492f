using UnityEngine;

namespace Scripts.Controls
{
    /// <summary>
    /// Start and Update are empty.
    /// </summary>
    public class NewBehaviourScript : MonoBehaviour
    {
        void Start()
        {
	
        }
	
        // Update is called once per frame
        void Update()
        {
	
        }
    }
}
