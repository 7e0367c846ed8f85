/*
 * Helpers for property tables: custom properties are the string-keyed entries of a Hashtable,
 * and merging applies a change set where a null value removes the key.
 */
using System.Collections;

namespace BeamNetworking
{
    public static class Extensions
    {
        /// <summary>
        /// Copies only the string-keyed entries of source into target; a null source copies
        /// nothing.
        /// </summary>
        public static void MergeStringKeys(this Hashtable target, Hashtable source)
        {
            if (source == null)
            {
                return;
            }

            foreach (DictionaryEntry entry in source)
            {
                if (entry.Key is string)
                {
                    target[entry.Key] = entry.Value;
                }
            }
        }

        /// <summary>
        /// Applies changes to target: a null value removes its key, any other value is set.
        /// </summary>
        public static void MergeChanges(this Hashtable target, Hashtable changes)
        {
            foreach (DictionaryEntry entry in changes)
            {
                if (entry.Value == null)
                {
                    target.Remove(entry.Key);
                }
                else
                {
                    target[entry.Key] = entry.Value;
                }
            }
        }
    }
}
