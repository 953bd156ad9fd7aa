/// <summary>
/// A reward's currency and amount; eNone with 0 means nothing is left today.
/// </summary>
public class RewardInfo
{
    public RewardType mRewardType = RewardType.eNone;
    public int mRewardAmount;
}
