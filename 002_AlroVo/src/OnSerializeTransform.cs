/// <summary>Options to define how Unity's Transform component is synchronized by a PhotonView.</summary>
public enum OnSerializeTransform
{
    /// <summary>Only position is synchronized.</summary>
    OnlyPosition, 

    /// <summary>Only rotation is synchronized.</summary>
    OnlyRotation, 

    /// <summary>Only scale is synchronized.</summary>
    OnlyScale, 

    /// <summary>Synchronize both position and rotation.</summary>
    PositionAndRotation, 

    /// <summary>Synchronize position, rotation and scale.</summary>
    All
}
