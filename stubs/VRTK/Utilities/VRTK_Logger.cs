// Stand-in for VRTK.VRTK_Logger (VRTK stand-in, see README.md): VRTK's messages, written to the
// Unity log.
using UnityEngine;

namespace VRTK
{
    /// <summary>
    /// Picks a format string by key, SDK_OBJECT_NOT_FOUND or any unlisted value getting the last,
    /// and sends warnings and errors to Debug.
    /// </summary>
    public static class VRTK_Logger
    {
        public enum CommonMessageKeys
        {
            REQUIRED_COMPONENT_MISSING_FROM_GAMEOBJECT,
            REQUIRED_COMPONENT_MISSING_NOT_INJECTED,
            COULD_NOT_FIND_OBJECT_FOR_ACTION,
            SDK_OBJECT_NOT_FOUND
        }

        public static string GetCommonMessage(CommonMessageKeys messageKey, params object[] parameters)
        {
            switch (messageKey)
            {
                case CommonMessageKeys.REQUIRED_COMPONENT_MISSING_FROM_GAMEOBJECT:
                    return string.Format("{0} needs a {1} component on {2} GameObject{3}.", parameters);
                case CommonMessageKeys.REQUIRED_COMPONENT_MISSING_NOT_INJECTED:
                    return string.Format("{0} needs a {1} component, set in its {2} field or found on {3} GameObject.", parameters);
                case CommonMessageKeys.COULD_NOT_FIND_OBJECT_FOR_ACTION:
                    return string.Format("{0} could not find {1} to {2}.", parameters);
                default:
                    return string.Format("No {0} was found in the {1}.", parameters);
            }
        }

        public static void Warn(string message)
        {
            Debug.LogWarning(message);
        }

        public static void Error(string message, bool forcePause = false)
        {
            Debug.LogError(message);
        }
    }
}
