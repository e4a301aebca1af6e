/*
 * Holds a width, height and scale; Match is true only when a pixel size equals the stored width
 * and height exactly.
 */
using UnityEngine;
using System;

[Serializable]
public class tk2dCameraResolutionOverride 
{
    public int width;
    public int height;
    public float scale;

    public bool Match(int pixelWidth, int pixelHeight) 
    {
        return (pixelWidth == width && pixelHeight == height);
    }
}
