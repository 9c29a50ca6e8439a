/// <summary>Settings for how network state is regularly sent per PhotonView of GameObjects with a rigidbody3d attached.</summary>
public enum OnSerializeRigidBody
{
    /// <summary>Send only the velocity.</summary>
    OnlyVelocity, 

    /// <summary>Send only the angular velocity.</summary>
    OnlyAngularVelocity, 

    /// <summary>Send both values.</summary>
    All
}
