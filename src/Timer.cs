/*
 * Counts down to an end time given in GMT seconds. StartTimer computes the remaining seconds from
 * the clock, and each Update call with a fresh time recomputes them. When they reach zero,
 * OnTimeIsUp marks the timer done, stops it and raises the time-up event. Starting and stopping
 * each announce the running state through the event manager.
 */
using UnityEngine;
using miraTo;

	public class Timer 
    {
		protected string _name;
	   	protected bool _isRunning;
        protected bool _isTimeUp;
        private long _endTime;
        private long _remainingTime;

		public string name { get { return _name; } }
		public bool isRunning { get { return _isRunning; } }
        public bool isTimeUp { get { return _isTimeUp; } }
        public long endTime { get { return _endTime; } }
        public Timer (string name, long endTime)
		{
			_name = name;
			_endTime = endTime;
		}
		
        public void SetEndTime(long time)
        {
            _endTime = time;
        }

       
		public void StartTimer ()
		{
			_isRunning = true;
            _isTimeUp = false;
            // Remaining time is clamped to 0, so an end time already in the past starts at 0;
            // expiry itself waits for the first Update.
            _remainingTime = _endTime - Utils.GetGMTInSeconds();
            if (_remainingTime < 0)
                _remainingTime = 0;

            EventManager.TimerStatusChanged(this, true);
		}

		public void StopTimer ()
		{
			_isRunning = false;
            EventManager.TimerStatusChanged(this, false);
		}
				
		public void Update (long gtmInSeconds)
		{
			if (_isRunning) 
            {
                // For example, an end time of 1000 and a current time of 990 leave 10; a current
                // time of 1000 or later clamps to 0 and triggers expiry.
                _remainingTime = _endTime - gtmInSeconds;
                if (_remainingTime <= 0) 
                {
                    _remainingTime = 0;
					// Runs on every Update while the timer is still running; the base version
					// stops the timer, so it fires once.
					OnTimeIsUp();
                }
            }
		}	

        /// <summary>
        /// Get the Remaining Time with Day, Hour and Minute 
        /// </summary>
        public void GetTimeWithDay(out int days, out int hours, out int minutes)
        {
            // Reports the value from the last StartTimer or Update, not from the live clock.
            Utils.GetTimeWithDay(_remainingTime, out days, out hours, out minutes);
        }

        /// <summary>
        /// Get the Remaining Time with Hour, Minute and Second 
        /// </summary>
        public void GetTime(out int hours, out int minutes, out int seconds)
        {
            Utils.GetTime(_remainingTime, out hours, out minutes, out seconds);
        }

	    protected virtual void OnTimeIsUp ()
	    {
            _isTimeUp = true;
            StopTimer();
            EventManager.TimerIsUp(this);
	    }
	}
