// Stand-in for Catlike Coding Text Box's CCFont (the font asset): plain fixed metrics, so no font file is needed.
using UnityEngine;

public class CCFont : ScriptableObject
{
    /// <summary>Advance of every character, in text units (em).</summary>
    public float charWidth = 0.5f;

    /// <summary>Distance between two lines, in text units.</summary>
    public float lineHeight = 1f;
}
