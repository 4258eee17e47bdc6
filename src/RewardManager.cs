/*
 * Holds the player's pending rewards and the daily and friend bonus tables, syncs them with the
 * server and redeems them. UserReward and UserBonusData parse the server's reward JSON; Syncronize
 * returns a GET command whose completion replaces bonusData and sets the chain display flags.
 * RedeemReward posts to an endpoint chosen by reward type, and on completion the bonus row at the
 * reward's chainLevel is applied (credits and up to two items) and the reward is removed from
 * bonusData. Initialize must run before anything that indexes dailyBonus or friendBonus. Ads
 * rewards accumulate locally through AddAdsReward until ConsumeAdsReward zeroes them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using BC_Json;

/// <summary>
/// One reward parsed from a JSON object; the "prize" field is stored as rewardId.
/// </summary>
public class UserReward : JsonParsable
{
    public static readonly string FRIEND_INSTALL = "friend_install";
    public static readonly string FRIEND_REWARD = "friend";
    public static readonly string DAILY_REWARD = "daily";
    public static readonly string ADS_REWARD = "ads";

    public string rewardType;
    public string rewardId;
    public string rewardUser;
    /// <summary>
    /// Index into the daily or friend bonus table, used by ApplyUserReward and the redeem
    /// analytics.
    /// </summary>
    public int chainLevel;

    public void ParseFromJSON(object data) {
        JsonObject json = data as JsonObject;
        rewardType = json.ParseString("rewardType");
        rewardId = json.ParseString("prize");
        chainLevel = json.ParseInt("chainLevel");
        rewardUser = json.ParseString("rewardUser");
    }
}

public class UserBonusData : JsonParsable
{
    public int friendBonusLevel;//last redeemed friends bonus level
    public int friendBonusAdded;//Friends added to get the next level
    public UserReward dailyReward;
    public UserReward firstInstallReward;
    public GenericReward adsRewards;
    public List<UserReward> friendsReward;

    public UserBonusData()
    {
        friendBonusLevel = 0;
        friendBonusAdded = 0;
        friendsReward = new List<UserReward>();
        adsRewards = new GenericReward();
    }

    public void ParseFromJSON(object data)
    {
        JsonObject json = data as JsonObject;
        friendBonusLevel = json.ParseInt("friendBonusLevel");
        friendBonusAdded = json.ParseInt("friendBonusAdded");
        // Each parse overwrites the ads, daily and install references with whatever the JSON
        // yields.
        adsRewards = json.ParseFromJSON<GenericReward>("ads");
        dailyReward = json.ParseFromJSON<UserReward>("daily");
        firstInstallReward = json.ParseFromJSON<UserReward>("install");

        // Friend rewards are replaced on every parse with the list the server sent.
        friendsReward.Clear();
        IList<object> friendData = json.GetList("friends");
        if (friendData != null)
        {
            foreach (object friend in friendData)
            {
                UserReward reward = new UserReward();
                reward.ParseFromJSON(friend);

                friendsReward.Add(reward);
            }
        }
    }

    /// <summary>
    /// True when an install or daily reward is set or any friend reward exists; pending ads rewards
    /// are not counted here.
    /// </summary>
    public bool HasRewardPending
    {
        get {
            return  firstInstallReward != null ||
                    dailyReward != null || 
                    friendsReward.Count > 0;
        }
    }

    /// <summary>
    /// Zeroes counters, ads totals and friend rewards; dailyReward and firstInstallReward are left
    /// as they are.
    /// </summary>
    public void Clear()
    {
        friendBonusLevel = 0;
        friendBonusAdded = 0;
        adsRewards.coins = 0;
        adsRewards.gems = 0;
        friendsReward.Clear();
    }
}

public class RewardManager : Singleton<RewardManager>
{
    //User State
    private UserBonusData bonusData;

    /// <summary>
    /// Backing flags for ShowDailyChain, ShowFriendsChain and ShowRewardChains.
    /// </summary>
    private bool showDailyBonus;
    private bool showFriendBonus;

    private List<Bonus> dailyBonus;
    private List<FriendBonus> friendBonus;

    public RewardManager()
    {
        showDailyBonus = false;
        showFriendBonus = false;

        bonusData = new UserBonusData();
    }

    /// <summary>
    /// Resets flags and user reward data but keeps the loaded bonus tables.
    /// </summary>
    public void ResetState()
    {
        showDailyBonus = false;
        showFriendBonus = false;

        bonusData.Clear();
    }

    public void Initialize()
    {
        dailyBonus = Singleton<GameDatabase>.Instance.DailyBonusRewards;
        friendBonus = Singleton<GameDatabase>.Instance.FriendsBonusRewards;
    }

    /// <summary>
    /// Adds to the pending totals: 100 pending coins plus a 50 coin reward gives 150.
    /// </summary>
    public void AddAdsReward(VirtualCurrency.Credits reward)
    {
        bonusData.adsRewards.coins += reward.coins;
        bonusData.adsRewards.gems += reward.gems;
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.REWARDS_AVAILABLE);
    }

    /// <summary>
    /// The install reward always points at row 0 of the friend table with chain level 0, so
    /// Initialize must have loaded a non-empty friend table.
    /// </summary>
    public void GenerateInstallReward(string otherUser)
    {
        bonusData.firstInstallReward = new UserReward();
        bonusData.firstInstallReward.chainLevel = 0;
        bonusData.firstInstallReward.rewardType = UserReward.FRIEND_INSTALL;
        bonusData.firstInstallReward.rewardId = friendBonus[0].id;
        bonusData.firstInstallReward.rewardUser = otherUser;
        Singleton<EventPublisher>.Instance.notifyEvent(GameEvent.REWARDS_AVAILABLE);
    }

    public void ConsumeAdsReward()
    {
        bonusData.adsRewards.coins = 0;
        bonusData.adsRewards.gems = 0;
    }

    /// <summary>
    /// Returns the command unsent; the caller sends it and HandleUserRewardCmdOnComplete updates
    /// state when it completes.
    /// </summary>
    public AsyncCommand Syncronize()
    {
        ChallengeCommand command = new ChallengeCommand(HttpVerb.Get, "/rewards/me");
        command.OnComplete += HandleUserRewardCmdOnComplete;

        return command;
    }

    /// <summary>
    /// Sends at once and returns the command. Install rewards go to the signin endpoint with the
    /// friend user, daily rewards to the daily endpoint, and any other type to the friends endpoint
    /// with the chain level; analytics read the table row at chainLevel.
    /// </summary>
    public ChallengeCommand RedeemReward(UserReward reward)
    {
        ChallengeCommand redeemCmd; 
        if (reward.rewardType == UserReward.FRIEND_INSTALL)
        {
            redeemCmd = new RedeemUserReward(reward, "/rewards/me/signin");
            redeemCmd.SetArg("friend", reward.rewardUser);
            redeemCmd.OnComplete += HandleSigninRewardOnComplete;
            redeemCmd.Send();

            Analytics.SendDesignEvent(Analytics.EventArea.GP, 
                                      friendBonus[reward.chainLevel].coins, 
                                      friendBonus[reward.chainLevel].gems, 
                                      "BONUS",
                                      "FriendsBonusFB");
        }
        else if (reward.rewardType == UserReward.DAILY_REWARD)
        {
            redeemCmd = new RedeemUserReward(reward, "/rewards/me/daily");
            redeemCmd.OnComplete += HandleRedeemCmdOnComplete;
            redeemCmd.Send();

            Analytics.SendDesignEvent(Analytics.EventArea.GP,
                                      dailyBonus[reward.chainLevel].coins,
                                      dailyBonus[reward.chainLevel].gems,
                                      "BONUS",
                                      "DailyBonusRedeem", reward.rewardId);
        }
        else 
        {
            redeemCmd = new RedeemUserReward(reward, "/rewards/me/friends");
            redeemCmd.SetArg("level", reward.chainLevel);
            redeemCmd.OnComplete += HandleRedeemCmdOnComplete;
            redeemCmd.Send();

            Analytics.SendDesignEvent(Analytics.EventArea.GP,
                                      friendBonus[reward.chainLevel].coins,
                                      friendBonus[reward.chainLevel].gems,
                                      "BONUS",
                                      "FriendsBonusRedeem", reward.rewardId);

            //First redemption is the first visit to the dialog
            if (reward.chainLevel == 1)
            {
                Analytics.SendFTE("FriendsBonusRedeem", false);
            }
        }
        
        return redeemCmd;
    }

    public bool ShowDailyChain
    {
        get{ return showDailyBonus; } 
        set { showDailyBonus = value; }
    }
    public bool ShowFriendsChain
    {
        get{ return showFriendBonus; }
        set { showFriendBonus = value; }
    }

    /// <summary>
    /// One bonus table row; FromCSV sets id, coins, gems and icon, with coins and gems defaulting
    /// to 0.
    /// </summary>
    public class Bonus : CSVImport
    {
        public string id;
        public int coins;
        public int gems;
        public string icon;
        public string item1;
        public string item2;

        public virtual void FromCSV(CSVImporter importer)
        {
            id = importer.GetString("id");
            coins = importer.GetInt("coins", 0);
            gems = importer.GetInt("gems", 0);
            icon = importer.TryGetString("icon");
        }
    }

    public class FriendBonus : Bonus
    {
        public int num_friends;

        /// <summary>
        /// Reads the shared fields first, then num_friends, defaulting to 0.
        /// </summary>
        public override void FromCSV(CSVImporter importer)
        {
            base.FromCSV(importer);
            num_friends = importer.GetInt("num_friends", 0);
        }
    }

    public Bonus FriendInstallBonus { get { return friendBonus[0]; } }

    public UserReward FbReward { get { return bonusData.firstInstallReward; } }
    public UserReward DailyReward { get { return bonusData.dailyReward; } }
    public GenericReward AdsRewards { get { return bonusData.adsRewards; } }

    /// <summary>
    /// True when either pending coins or pending gems is positive.
    /// </summary>
    public bool HasAdsRewardPending
    {
        get
        {
            return bonusData.adsRewards.coins > 0 || bonusData.adsRewards.gems > 0;
        }
    }

    public List<UserReward> FriendRewards { get { return bonusData.friendsReward; } }
    public bool ShowRewardChains { get { return showDailyBonus || showFriendBonus; } }

    /// <summary>
    /// Returns null when no row has the given id.
    /// </summary>
    public Bonus FindFriendBonusById(string bonusId)
    {
        return friendBonus.Find(obj => obj.id == bonusId);
    }

    public Bonus FindDailyBonusById(string bonusId)
    {
        return dailyBonus.Find(obj => obj.id == bonusId);
    }

    public UserBonusData BonusData { get { return bonusData; } }
    public List<Bonus> DailyChain { get { return dailyBonus; } }
    public List<FriendBonus> FriendChain { get { return friendBonus; } }

    /// <summary>
    /// Parses rows until ParseRow returns false, so empty data yields an empty list.
    /// </summary>
    private List<T> LoadBonusData<T>(string data) where T: CSVImport, new()
    {
        List<T> bonus = new List<T>();

        CSVImporter importer = new CSVImporter(data, true, true);
        do
        {
            T item;
            if (!importer.ParseRow<T>(out item))
            {
                break;
            }

            bonus.Add(item);
        } while (true);

        return bonus;
    }

    /// <summary>
    /// Types other than install, daily and friend are ignored; chainLevel must be a valid row index
    /// for its table.
    /// </summary>
    public void ApplyUserReward(UserReward reward)
    {
        if (reward.rewardType == UserReward.FRIEND_INSTALL)
        {
            ApplyBonus(friendBonus[reward.chainLevel], "BonusLogin", "RedeemFBBonus");
        }
        else if (reward.rewardType == UserReward.DAILY_REWARD)
        {
            ApplyBonus(dailyBonus[reward.chainLevel], "BonusDaily", reward.rewardId);
        }
        else if (reward.rewardType == UserReward.FRIEND_REWARD)
        {
            ApplyBonus(friendBonus[reward.chainLevel], "BonusFriends", reward.rewardId);
        }
    }

    /// <summary>
    /// Matched by reference; anything that is neither the daily nor the install reward is removed
    /// from the friend list, which does nothing when it is absent.
    /// </summary>
    private void RemoveReward(UserReward reward)
    {
        if (reward == bonusData.dailyReward)
        {
            bonusData.dailyReward = null;
        }
        else if (reward == bonusData.firstInstallReward)
        {
            bonusData.firstInstallReward = null;
        }
        else
        {
            bonusData.friendsReward.Remove(reward);
        }
    }

    /// <summary>
    /// Grants credits first, then adds each non-null item id as a product in the quantity that
    /// product defines.
    /// </summary>
    private void ApplyBonus(Bonus prize, string bonusType, string bonusId)
    {
        Inventory inventory = Singleton<PlayerData>.Instance.Inventory;

        GameActivities.ApplyCreditsGains(prize.coins, prize.gems, bonusType, bonusId);

        if (prize.item1 != null)
        {
            ShopProductProxy bonus = Singleton<GameDatabase>.Instance.ShopDB.GetProductById(prize.item1);
            inventory.AddProduct(bonus, bonus.Quantity);
        }

        if (prize.item2 != null)
        {
            ShopProductProxy bonus = Singleton<GameDatabase>.Instance.ShopDB.GetProductById(prize.item2);
            inventory.AddProduct(bonus, bonus.Quantity);
        }
    }
    
    /// <summary>
    /// Replaces all user reward data with the server's, then shows the daily chain only when a
    /// daily reward exists, and the friends chain when a daily reward or any friend reward exists.
    /// </summary>
    private void HandleUserRewardCmdOnComplete(AsyncCommand command)
    {
        bonusData.ParseFromJSON(command.Result);
        showDailyBonus = bonusData.dailyReward != null;
        showFriendBonus = bonusData.dailyReward != null || bonusData.friendsReward.Count > 0;
    }

    /// <summary>
    /// Applies the reward before removing it from the pending data.
    /// </summary>
    private void HandleRedeemCmdOnComplete(AsyncCommand command)
    {
        RedeemUserReward redeemCmd = command as RedeemUserReward;
        ApplyUserReward(redeemCmd.reward);
        RemoveReward(redeemCmd.reward);
    }

    private void HandleSigninRewardOnComplete(AsyncCommand command)
    {
        RedeemUserReward redeemCmd = command as RedeemUserReward;
        ApplyUserReward(redeemCmd.reward);
        RemoveReward(redeemCmd.reward);
    }

    /// <summary>
    /// POST command that carries the reward so the completion handlers know what to apply and
    /// remove.
    /// </summary>
    private class RedeemUserReward : ChallengeCommand
    {
        public UserReward reward;

        public RedeemUserReward(UserReward userReward, string path) : base(HttpVerb.Post, path)
        {
            reward = userReward;
        }
    }
}
