/*
 * Runs the given action every interval milliseconds between Start and Stop, using a
 * System.Timers.Timer whose Elapsed handler runs on a thread-pool thread.
 */
using System;
using System.Timers;

namespace bridavex
{
    /// <summary>
    /// Watchdogタイマークラス
    /// </summary>
    class WatchdogTimer
    {
        Action _act;
        Timer _tm;
        public WatchdogTimer(int interval, Action act)
        {
            _act = act;
            _tm = new Timer(interval);
            _tm.Elapsed += TmOnElapsed;
        }

        public void Start()
        {
            _tm.Start();
        }

        public void Stop()
        {
            _tm.Stop();
        }

        private void TmOnElapsed(object sender, ElapsedEventArgs e)
        {
            _act();
        }
    }
}
