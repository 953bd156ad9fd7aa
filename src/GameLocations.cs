/// <summary>
/// Where an ad is offered. The ad config names locations by these values.
/// </summary>
public enum GameLocations
{
    eCoinStore,
    eEnergyStore,
    eLevelMap,
    eOutOfMoves,
    eOutOfEnergy,
}
