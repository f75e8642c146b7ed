/*
 * Records a timed reward's id, start time and status, and parses status names.
 */
using System;


public class TimedRewardStatusData
{
    public string id;
    public long startTime;
    public TimedRewardStatus status;
    
    public TimedRewardStatusData(string id, long startTime, TimedRewardStatus status)
    {
        this.id = id;
        this.startTime = startTime;
        this.status = status;
    }
    
    public enum TimedRewardStatus {NotSetted, Running, Expired, Unlocked, Collected};
    
    public static TimedRewardStatus GetRewardStatus(string type)
    {
        TimedRewardStatus status = TimedRewardStatus.NotSetted;
        // Any parse failure, including null or unknown text, returns NotSetted. Enum.Parse also
        // accepts numeric strings.
        try
        {
            status = (TimedRewardStatus) System.Enum.Parse(typeof(TimedRewardStatus), type);
            return status;
        }catch(System.Exception)
        {
            return status;
        }
    }
    

}
