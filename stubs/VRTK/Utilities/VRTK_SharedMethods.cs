// Stand-in for VRTK.VRTK_SharedMethods (VRTK stand-in, see README.md): VRTK's small helpers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VRTK
{
    public static class VRTK_SharedMethods
    {
        /// <summary>The first component of the type on any object, inactive ones too, in the active scene or in all loaded scenes.</summary>
        public static T FindEvenInactiveComponent<T>(bool searchAllScenes = false) where T : Component
        {
            var active = SceneManager.GetActiveScene();
            return Object.FindObjectsOfType<T>(true).FirstOrDefault(c => searchAllScenes || c.gameObject.scene == active);
        }

        /// <summary>Adds the value unless duplicates are prevented and it is there; true when it added.</summary>
        public static bool AddListValue<TValue>(List<TValue> list, TValue value, bool preventDuplicates = false)
        {
            if (list == null || (preventDuplicates && list.Contains(value)))
            {
                return false;
            }
            list.Add(value);
            return true;
        }

        /// <summary>Adds the entry, or with overwriteExisting replaces it; true when the key was new.</summary>
        public static bool AddDictionaryValue<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, TValue value, bool overwriteExisting = false)
        {
            if (dictionary == null)
            {
                return false;
            }
            bool added = !dictionary.ContainsKey(key);
            if (added || overwriteExisting)
            {
                dictionary[key] = value;
            }
            return added;
        }

        /// <summary>There is no editor here: it is never edit time.</summary>
        public static bool IsEditTime()
        {
            return false;
        }

        public static TValue GetDictionaryValue<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default(TValue))
        {
            return dictionary != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>The name VRTK gives objects it makes: "[VRTK][AUTOGEN][part][part]...".</summary>
        public static string GenerateVRTKObjectName(bool autoGen, params object[] replacements)
        {
            return "[VRTK]" + (autoGen ? "[AUTOGEN]" : "") + string.Concat(replacements.Select(r => "[" + r + "]"));
        }
    }
}
