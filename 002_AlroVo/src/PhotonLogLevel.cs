/// <summary>
/// Three log levels numbered 0 to 2; ErrorsOnly is the default zero.
/// </summary>
public enum PhotonLogLevel
{
    ErrorsOnly, 
    Informational, 
    Full
}
