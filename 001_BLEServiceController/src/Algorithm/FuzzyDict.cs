/*
 * Sorted map from double keys whose Find returns the value of the greatest key not above the
 * target, clamping to the first or last entry outside the key range.
 */
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Reflection.Metadata;

namespace BLEServiceController.Algorithm
{
    public class FuzzyDict<T> : SortedList<double, T>
    {
        public T Find(double target_key)
        {
            var keys = Keys;
            var left = 0;
            var right = keys.Count - 1;

            // Needs at least one entry, since keys[right] is read before any check.
            if(keys[right] < target_key)
            {
                return this[keys[right]];
            }

            // With keys 10, 20 and 30, a target of 25 gives 20's value, 5 gives 10's and 99 gives
            // 30's.
            if(keys[left] < target_key)
            {
                while(left < right)
                {
                    var medium = (left + right) / 2;
                    if(keys[medium] <= target_key)
                    {
                        left = medium + 1;
                    }
                    else
                    {
                        right = medium - 1;
                    }
                }

                // The search can stop one past the floor key, so it steps back when it overshoots.
                if (keys[left] > target_key)
                {
                    --left;
                }
            }


            if(left < 0)
            {
                left = 0;
            }

            return this[keys[left]];
        }

        public void AddRange(params (double, T)[] tuplets)
        {
            foreach (var tuple in tuplets)
            {
                // The indexer overwrites, so a repeated key keeps the last tuple's value.
                this[tuple.Item1] = tuple.Item2;
            }
        }
    }


}
