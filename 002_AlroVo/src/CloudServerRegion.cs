/// <summary>Options for the cloud servers locations.</summary>
public enum CloudServerRegion
{
    /// <summary>
    /// Values are implicit: EU is 0, US 1, Asia 2, Japan 3.
    /// </summary>
    EU, 
    US, 
    Asia, 
    Japan
}
