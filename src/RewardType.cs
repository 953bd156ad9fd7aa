/// <summary>
/// The ad config's "rewards" list and a location's "distribution" are indexed by these values.
/// </summary>
public enum RewardType
{
    eCoin,
    eGoldBar,
    eEnergy,
    eMoves,
    eNone,
}
