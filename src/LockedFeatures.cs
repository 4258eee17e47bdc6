/// <summary>
/// Tracks which game features are unlocked as bits in an integer mask, one bit per enum value, plus
/// a second mask of unlocks still waiting for a notification. Unlock only marks a feature as
/// pending, and Synchronize then moves it into the unlocked mask and posts the whole mask to the
/// server.
/// </summary>
public class LockedFeatures
{
    private int mPendingUnlock;
    private int mUnlocked;

    public LockedFeatures()
    {
        Clear();
    }

    public bool IsLocked(GameFeature f)
    {
        return (mUnlocked & (1 << (int)f)) == 0;
    }

    public bool IsUnlocked(GameFeature f)
    {
        return (mUnlocked & (1 << (int)f)) != 0;
    }

    public void Synchronize(GameFeature f)
    {
        // f is unlocked and does not require notification anymore

        mPendingUnlock &= ~(1 << (int)f);
        mUnlocked |= (1 << (int)f);

        // The full mask is sent, not just the changed bit, so the request carries every feature's
        // state.
        ChallengeCommand request = new ChallengeCommand(HttpVerb.Post, "/me/locks");
        request.SetArg("status", mUnlocked);
        request.Send();
    }

    public void Unlock(GameFeature f)
    {
        // Unlocking a feature that is already unlocked does nothing, so it is not queued for
        // notification again.
        int mask = 1 << (int)f;

        if ((mUnlocked & mask) == 0)
        {
            mPendingUnlock |= mask;
        }
    }

    public void Lock(GameFeature f)
    {
        mUnlocked &= ~(1 << (int)f);
        mPendingUnlock &= ~(1 << (int)f);
    }

    public bool ShouldNotifyUnlockedFeature(GameFeature f)
    {
        return (mPendingUnlock & (1 << (int)f)) != 0;
    }

    public bool HasPendingUnlock
    {
        get { return mPendingUnlock != 0; }
    }

    public void Clear()
    {
        // By default, everything is unlocked

        mUnlocked = 0xFFFFFF;
        mPendingUnlock = 0;
        
        // With only the low 24 bits set above, a fresh state has every feature below bit 24
        // unlocked except MARKET and BETTING.
        Lock(GameFeature.MARKET);
        Lock(GameFeature.BETTING);
    }

    public void ParseFromJSON(object data)
    {
        mUnlocked = BC_Json.utils.ParseInt(data, 0);
        // Loaded state replaces the unlocked mask and drops any pending notifications.
        mPendingUnlock = 0;
    }
}
