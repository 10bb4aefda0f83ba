/*
 * Keeps several Progress objects under arbitrary keys in a Hashtable and reports each one's Value
 * or the plain average of all of them. The keyed getters and setter throw ArgumentException for an
 * unknown key.
 */
using System;
using System.Collections;

namespace GarvoNia.Common.Util
{
    public class MultipartProgress
    {
        public MultipartProgress()
        {
        }

        public void Add(object key, Progress progress)
        {
            // Hashtable.Add throws ArgumentException if the key is already present.
            _htProgress.Add(key, progress);
        }

        public void Remove(object key)
        {
            // Removing a key that is not present does nothing.
            _htProgress.Remove(key);
        }

        public Progress GetProgress(object key)
        {
            if (!_htProgress.Contains(key))
                throw new ArgumentException();

            return (Progress)_htProgress[key];
        }

        public void SetCurrent(object key, long current)
        {
            if (!_htProgress.Contains(key))
                throw new ArgumentException();

            ((Progress)_htProgress[key]).Current = current;
        }

        public double GetValue(object key)
        {
            if (!_htProgress.Contains(key))
                throw new ArgumentException();

            return ((Progress)_htProgress[key]).Value;
        }
        public double Value
        {
            get
            {
                double total = 0;
                foreach (Progress p in _htProgress.Values)
                    total += p.Value;

                // Unweighted mean: entries with Values 0.2 and 0.6 give 0.4. With no entries this
                // computes 0/0, which is NaN.
                return total / _htProgress.Count;
            }
        }
        private Hashtable _htProgress = new Hashtable();
    }
}
