using System;

/// <summary>
/// Gives a camera scale for one exact pixel resolution.
/// </summary>
[Serializable]
public class tk2dCameraResolutionOverride
{
    public int width;
    public int height;
    public float scale;
    
    public tk2dCameraResolutionOverride()
    {
    }
    
    /// <summary>
    /// Returns true if this resolution override matches the supplied target
    /// resolution
    /// </summary>
    public bool Match(int pixelWidth, int pixelHeight)
    {
        // Needs an exact match on both sides; the scale is not checked.
        return (pixelWidth == width && pixelHeight == height);
    }
}
