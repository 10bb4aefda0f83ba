/*
 * Tracks a named count toward a total that is fixed at construction. Current is rejected above
 * that total, and Value reports it as a percentage. The caller's object passed as user1 is stored
 * and returned unchanged through User1.
 */
using System;

namespace GarvoNia.Common.Util
{
    public class Progress
    {
        private string _name = String.Empty;
        private string _description = String.Empty;
        private long _total;
        private long _current;
        private object _user1;
        /// <summary>
        /// The total is not checked. A total of zero makes Current accept only values of zero or
        /// less.
        /// </summary>
        public Progress(string name, string description, long total, object user1)
        {
            _name = name;
            _description = description;
            _user1 = user1;
            _total = total;
        }

        public double Value
        {
            get
            {
                // Percentage of total, e.g. 25 of 200 gives 12.5. A total of zero yields NaN
                // rather than an exception.
                return _current * 100.0 / _total;
            }
        }

        public long Current
        {
            get
            {
                return _current;
            }
            set
            {
                // Only the upper bound is checked; negative values are accepted.
                if (value > _total)
                    throw new ArgumentOutOfRangeException();
                // Current starts at zero, so Value starts at 0 for any positive total.
                _current = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        public object User1
        {
            get
            {
                return _user1;
            }
        }
    }
}
