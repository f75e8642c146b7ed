/*
 * Holds reward definitions read from XML. SetRewards fills the general reward and routine lists
 * and a handful of integer settings. SetLevelRewards and SetTimedLevelRewards keep one list per
 * level set name, and each call replaces that set's list. The Find methods scan these lists by id
 * and return null when nothing matches. GetRewardPrefixAndParamater splits an id into a text
 * prefix and its trailing number.
 */
using System.Collections.Generic;
using System.Xml;


public class RewardManager
{
    /// <summary>
    /// This list is null until SetRewards runs, so FindRawRewardData needs SetRewards to be called
    /// first.
    /// </summary>
    private List<RewardData> rewards;
    /// <summary>
    /// Both dictionaries are created on the first non-empty set call and stay null before it; the
    /// Remove and Find methods check for that.
    /// </summary>
    private Dictionary<string, List<RewardData>> levelRewards;
    private Dictionary<string, List<TimedRewardData>> timedLevelRewards;
    
    private List<RewardData> routines;

    public static readonly string facebookConnectRewardsKey = "facebook_connect";
    public static readonly string facebookFriendsRewardsKey = "facebook_friends";
    
    private int _levelRewardPopupSlashCountForSlashTheBox;
    private int _levelRewardPopupSlashCountForHelperButton;
    private int _levelRewardPopupTouchCountForHelperButton;
    private int _levelRewardPopupHelperButtonShowCountForPermenant;
    
    private int _friendCountToUnlockFriendReward;

    public int levelRewardPopupSlashCountForSlashTheBox
    {
        get { return _levelRewardPopupSlashCountForSlashTheBox; }
    }

    public int levelRewardPopupSlashCountForHelperButton
    {
        get { return _levelRewardPopupSlashCountForHelperButton; }
    }

    public int levelRewardPopupTouchCountForHelperButton
    {
        get { return _levelRewardPopupTouchCountForHelperButton; }
    }

    public int levelRewardPopupHelperButtonShowCountForPermenant
    {
        get { return _levelRewardPopupHelperButtonShowCountForPermenant; }
    }

    public int friendCountToUnlockFriendReward
    {
        get { return _friendCountToUnlockFriendReward; }
    }

    public void SetRewards(XmlNodeList rewardsNode)
    {
        // Each call rebuilds both lists from scratch, dropping earlier entries. Children other
        // than rewards, routines and settings are ignored. Every child of rewards and routines
        // must carry an id attribute, or GetNamedItem yields null and reading Value throws.
        rewards = new List<RewardData>();
        
        routines = new List<RewardData>();
        foreach (XmlNode childNode in rewardsNode)
        {
            string name = childNode.Name;
            switch (name)
            {
                case "rewards":
                    foreach (XmlNode node in childNode.ChildNodes)
                    {
                        
                        rewards.Add(new RewardData(node.Attributes.GetNamedItem("id").Value, node.ChildNodes) );
                        
                    }
                    break;
                    
                case "routines":
                    foreach (XmlNode node in childNode.ChildNodes)
                    {
                        string id = node.Attributes.GetNamedItem("id").Value;
                        routines.Add(new RewardData(id, node.ChildNodes));
                        
                    }
                    break;
                    
                case "settings":
                    
                    // Only settings present in the XML overwrite their fields; absent ones keep
                    // their previous value, which is zero at first. int.Parse throws on
                    // non-integer text, and any settings parsed before that point stay applied.
                    foreach (XmlNode node in childNode.ChildNodes)
                    {
                        name = node.Name;
                        
                        if(name == "levelRewards")
                        {
                            foreach(XmlNode child in node.ChildNodes)
                            {
                                name = child.Name;
                                
                                if(name == "slashCountForSlashTheBox")
                                {
                                    this._levelRewardPopupSlashCountForSlashTheBox = int.Parse( child.InnerText );
                                }else if( name == "slashCountForHelperButton" ){
                                    this._levelRewardPopupSlashCountForHelperButton = int.Parse( child.InnerText );
                                }else if( name == "touchCountWithoutSlashForHelperButton" )
                                {
                                    this._levelRewardPopupTouchCountForHelperButton = int.Parse( child.InnerText );
                                }else if( name == "helperButtonShowCountForPermenant" )
                                {
                                    this._levelRewardPopupHelperButtonShowCountForPermenant = int.Parse( child.InnerText );
                                }
                            }
                            
                        }else if(name == "facebookFriends")
                        {
                            foreach(XmlNode child in node.ChildNodes)
                            {
                                if(child.Name == "friendCountToUnlock")
                                {
                                    this._friendCountToUnlockFriendReward = int.Parse( child.InnerText );
                                }
                            }
                        }
                        
                    }
                    
                    break;
            }
        }
    }
    
    public void SetLevelRewards(string levelSetName, XmlNodeList rewardsNode)
    {
        // A blank name or an empty list returns without touching the dictionary, so an earlier
        // list for that set survives.
        if(string.IsNullOrEmpty(levelSetName) == true || rewardsNode == null || rewardsNode.Count == 0)
        {
            return;
        }
        
        if(levelRewards == null)
        {
            levelRewards = new Dictionary<string, List<RewardData>>();
        }
        
        List<RewardData> rewards = new List<RewardData>();
        foreach (XmlNode childNode in rewardsNode)
        {
            string id = childNode.Attributes.GetNamedItem("id").Value;
            RewardData reward = new RewardData(id, childNode.ChildNodes);
            rewards.Add(reward);
        }
        
        // Indexer assignment adds or replaces, so sending a set again overwrites its list rather
        // than throwing as Add would.
        levelRewards[levelSetName] = rewards;
    }
    
    public void RemoveLevelRewards(string levelSetName)
    {
        if(levelRewards != null && levelRewards.ContainsKey (levelSetName) == true)
        {
            levelRewards.Remove (levelSetName);
        }
    }
    
    public void SetTimedLevelRewards(string levelSetName, XmlNodeList rewardsNode)
    {
        if(string.IsNullOrEmpty(levelSetName) == true || rewardsNode == null || rewardsNode.Count == 0)
        {
            return;
        }
        
        if(timedLevelRewards == null)
        {
            timedLevelRewards = new Dictionary<string, List<TimedRewardData>>();
        }
        
        
        
        List<TimedRewardData> rewards = new List<TimedRewardData>();
        foreach (XmlNode childNode in rewardsNode)
        {
            string id = childNode.Attributes.GetNamedItem("id").Value;
            // Each timed reward needs id, level, triggerLevel and dur attributes. A missing
            // attribute throws a NullReferenceException and bad text throws a FormatException. In
            // either case nothing is stored for this set, because the assignment comes after the
            // loop.
            int level = int.Parse(childNode.Attributes.GetNamedItem("level").Value);
            int triggerLevel = int.Parse(childNode.Attributes.GetNamedItem("triggerLevel").Value);
            long duration = long.Parse(childNode.Attributes.GetNamedItem("dur").Value);
            TimedRewardData reward = new TimedRewardData(id, level, triggerLevel, duration, childNode.ChildNodes);
            
            rewards.Add(reward);
        }
        
        timedLevelRewards[levelSetName] = rewards;
    }
    
    public void RemoveTimedLevelRewards(string levelSetName)
    {
        if(timedLevelRewards != null && timedLevelRewards.ContainsKey (levelSetName) == true)
        {
            timedLevelRewards.Remove (levelSetName);
        }
    }
    
    public void AddTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
    {
    }

    public void ChangeTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, bool save = true)
    {
    }
    
    public void ChangeTimedRewardStatus(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime, bool save = true)
    {
    }
    
    private void SendTimedRewardStatusToGameSpark(string rewardId, TimedRewardStatusData.TimedRewardStatus status, long startTime)
    {
        string prefix;
        int parameter;
        GetRewardPrefixAndParamater(rewardId, out prefix, out parameter);

    }
    
    public RewardData FindRawRewardData(string id)
    {
        foreach (RewardData r in rewards)
        {
            if (r.id == id)
                return r;
        }
        
        return null;
    }
    
    /// <summary>
    /// Searches every level set and returns the first match. If the same id appears in two sets,
    /// which one is found depends on Dictionary enumeration order, and that order is not
    /// guaranteed.
    /// </summary>
    public RewardData FindRawLevelRewardData(string rewardId)
    {
        if(levelRewards != null)
        {
            foreach (List<RewardData> list in levelRewards.Values )
            {
                foreach(RewardData r in list)
                {
                    if (r.id == rewardId)
                        return r;
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Looks only in the named set and returns null for an unknown name or a null dictionary. A
    /// null name throws from ContainsKey once the dictionary exists.
    /// </summary>
    public TimedRewardData FindRawTimedLevelRewardData(string levelSetName, string rewardId)
    {
        if(timedLevelRewards != null && timedLevelRewards.ContainsKey(levelSetName) == true)
        {
            foreach(TimedRewardData r in timedLevelRewards[levelSetName])
            {
                if(r.id == rewardId)
                {
                    return r;
                }
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// The same first-match search as FindRawLevelRewardData, run over every timed list.
    /// </summary>
    public TimedRewardData FindRawTimedLevelRewardData(string rewardId)
    {
        if (timedLevelRewards != null)
        {
            foreach (List<TimedRewardData> list in timedLevelRewards.Values)
            {
                foreach (TimedRewardData r in list)
                {
                    if (r.id == rewardId)
                        return r;
                }
            }
        }
        
        return null;
    }
    

    /// <summary>
    /// Walks back from the end while each single character parses as a digit, leaving lastNum at
    /// the last non-digit. For "coin25" it stops at index 3, giving prefix "coin" and parameter 25.
    /// For "coin" nothing is skipped, so the whole id is the prefix and the parameter is 0. For
    /// "123" lastNum reaches -1, giving an empty prefix and 123. Null or empty ids give a null
    /// prefix and 0. More trailing digits than an int can hold make int.Parse throw.
    /// </summary>
    public static void GetRewardPrefixAndParamater(string id, out string prefix, out int parameter)
    {
        if (!string.IsNullOrEmpty(id))
        {
            int len = id.Length;
            int lastNum = len - 1;
            int num;
            while (lastNum >= 0 && int.TryParse(id.Substring (lastNum, 1), out num))
            {
                lastNum--;
            }
            
            
            if (lastNum >= (len - 1))
            {
                prefix = id;
                parameter = 0;
            }else if(lastNum == 0)
            {
                prefix = null;
                parameter = 0;
            }else
            {
                prefix = id.Substring (0, lastNum + 1);
                parameter = int.Parse(id.Substring (lastNum + 1, ( id.Length - lastNum - 1) ) );
            }

        }else
        {
            prefix = null;
            parameter = 0;
        }
    }
    
    
    
    
    public bool IsRewardCollected(string rewardId)
    {
        return true;
    }
}
