/*
 * On each GUI pass, counts every loaded Unity object by runtime type name and draws one black
 * label per type, with the most numerous first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour {
 
	void OnGUI() {
		// OnGUI can run several times per frame, and each call rescans all objects.
		Object[] Allobjects = FindObjectsOfType(typeof(Object));
        Dictionary<string, int> dict = new Dictionary<string, int>();
		foreach(Object obj in Allobjects) {
			string name = obj.GetType().ToString();
			if(dict.ContainsKey(name)) {
				dict[name] += 1;
			} else {
				dict[name] = 1;
			}
		}
		List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>(dict);
		// The arguments are compared in reverse so that the sort is descending by count.
		list.Sort( delegate( 
            KeyValuePair<string, int> firstPair, 
            KeyValuePair<string, int> nextPair )
        {
            return nextPair.Value.CompareTo( firstPair.Value );
        } );
		GUIStyle style = new GUIStyle();
		style.normal.textColor = Color.black;
		foreach(KeyValuePair<string, int> pair in list) {
			GUILayout.Label(pair.Key + ": " + pair.Value, style);
		}
	}
}
