/// <summary>
/// Three reward kinds: Experience is 0, Premium is 1 and Freemium is 2.
/// </summary>
public enum RewardTypes
{
    Experience,
    Premium,
    Freemium
}
