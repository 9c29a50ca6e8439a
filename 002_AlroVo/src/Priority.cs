/// <summary>Options regarding priority.</summary>
public enum Priority
{
    /// <summary>Low priority.</summary>
    Low, 

    /// <summary>Medium priority.</summary>
    Medium, 

    /// <summary>High priority.</summary>
    High, 

    /// <summary>Immediate priority.</summary>
    Immediate
}
