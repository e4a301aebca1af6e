/*
 * Serializable font data: each character's corner positions, UVs, flip flag, gradient UVs and
 * advance, plus a kerning amount for each pair c0, c1.
 */
using UnityEngine;

[System.Serializable]
public class tk2dFontChar {
    public Vector3 p0, p1;
    public Vector3 uv0, uv1;
    public bool flipped;
    
    public Vector2[] gradientUv;
    
    public float advance 	= 0.0f;
}

[System.Serializable]
public class tk2dFontKerning {
    public int c0, c1;
    public float amount;
}
