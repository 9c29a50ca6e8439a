/// <summary>Options for optional "Custom Authentication" services used with Photon. Used by OpAuthenticate after connecting to Photon.</summary>
public enum CustomAuthenticationType : byte
{
    /// <summary>Use a custom authentication service.</summary>
    Custom = 0, 

    /// <summary>Disables custom authentication.</summary>
    None = byte.MaxValue
}
