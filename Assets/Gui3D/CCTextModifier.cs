using UnityEngine;

public abstract class CCTextModifier : ScriptableObject
{
	public abstract void Modify(CCText text);
	
	public void UpdateAllCCText()
	{
		// Finds every CCText in the scene and refreshes only those whose Modifier is this asset.
		foreach(Object o in FindObjectsOfType(typeof(CCText)))
		{
			CCText text = o as CCText;
			
			if(text.Modifier!=this) continue;
			
			text.UpdateText();
		}
	}
}
