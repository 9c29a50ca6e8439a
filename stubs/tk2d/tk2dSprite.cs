// Stand-in for 2D Toolkit's tk2dSprite: a plain sprite.

/// <summary>A sprite from a sprite collection.</summary>
public class tk2dSprite : tk2dBaseSprite
{
}
