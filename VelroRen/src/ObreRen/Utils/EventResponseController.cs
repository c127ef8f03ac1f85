/*
 * Throttles UI actions through one shared timestamp. CanExecute allows a call only 1000 ms or more
 * after the last allowed one, and ToggleButtonCanExecute requires 5000 ms. Each success from
 * either method resets the same _lastTime, so the two methods hold each other back.
 */
using System;

namespace ObreRen.Utils
{
    public class EventResponseController
    {
        private static EventResponseController _instance;

        public static EventResponseController Instance =>
            _instance ?? (_instance = new EventResponseController());
        /// <summary>
        /// MinValue makes the first check of either method succeed.
        /// </summary>
        private DateTime _lastTime = DateTime.MinValue;

        public bool CanExecute()
        {
            DateTime now = DateTime.Now;
            if (now.Subtract(_lastTime) < TimeSpan.FromMilliseconds(1000))
            {
                return false;
            }

            _lastTime = now;
            return true;
        }

        public bool ToggleButtonCanExecute()
        {
            DateTime now = DateTime.Now;
            if (now.Subtract(_lastTime) < TimeSpan.FromMilliseconds(5000))
            {
                return false;
            }

            _lastTime = now;
            return true;
        }
    }
}
