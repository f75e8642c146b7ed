using System.Collections.Generic;
using System.Xml;


/// <summary>
/// A reward tied to a level window. It can appear from "level" onward, and "triggerLevel" is where
/// it unlocks. "duration" is read as a long from the XML "dur" attribute.
/// </summary>
public class TimedRewardData : RewardData
{
   
    public int level;   //at what level will this reward possibly appear
    
    public int triggerLevel;   //at what level will this reward stop showing up, a.k.a this reward will be unlocked. 
    
    public long duration;
    
    
    public TimedRewardData(string id, int level, int triggerLevel, long duration, int hardCoin, int softCoin, Dictionary<string, int> vGoods, bool randomVGoods = false)
                                : base(id, hardCoin, softCoin, vGoods, randomVGoods)
    {
        this.level = level;
        this.triggerLevel = triggerLevel;
        this.duration = duration;
    }
    
    
    public TimedRewardData(string id, int level, int triggerLevel, long duration, XmlNodeList nodeList) : base(id, nodeList)
    {
        this.level = level;
        this.triggerLevel = triggerLevel;
        this.duration = duration;
    }
    
    
}
