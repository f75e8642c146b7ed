/// <summary>
/// Timer that starts with end time 0 and, on expiry, sets its done flag and raises the time-up
/// event without stopping itself.
/// </summary>
public class InGameItemTimer : Timer 
{
    public InGameItemTimer(string name) 
            : base(name, 0)
    {
    }

    protected override void OnTimeIsUp() 
    {
        _isTimeUp = true;
        EventManager.TimerIsUp(this);
    }
}
