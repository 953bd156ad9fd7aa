/// <summary>
/// Ad states that AdManager's two status events report to their listeners.
/// </summary>
public enum AdAvialalityStatus
{
    eShowFreeAd,
    eWaitTillInterval,
    eNoAd,
    eQuataForTheDayIsOver,
}
