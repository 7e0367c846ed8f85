/*
 * Keyboard input that code can add to: GetKey, GetKeyDown and GetKeyUp answer Unity's Input ORed
 * with the keys set through SetKey, SetKeyDown and SetKeyUp during the current frame. SetKeyDown
 * also holds the key for that frame. KeyCode.None is never pressed.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AuxInput
{
    static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();
    static readonly Dictionary<KeyCode, int> down = new Dictionary<KeyCode, int>();
    static readonly Dictionary<KeyCode, int> up = new Dictionary<KeyCode, int>();

    public static bool GetKey(KeyCode key)
    {
        return Input.GetKey(key) || Injected(held, key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return Input.GetKeyDown(key) || Injected(down, key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return Input.GetKeyUp(key) || Injected(up, key);
    }

    public static void SetKey(KeyCode key)
    {
        Inject(held, key);
    }

    public static void SetKeyDown(KeyCode key)
    {
        Inject(down, key);
        Inject(held, key);
    }

    public static void SetKeyUp(KeyCode key)
    {
        Inject(up, key);
    }

    static void Inject(Dictionary<KeyCode, int> keys, KeyCode key)
    {
        if (key != KeyCode.None)
        {
            keys[key] = Time.frameCount;
        }
    }

    static bool Injected(Dictionary<KeyCode, int> keys, KeyCode key)
    {
        return keys.TryGetValue(key, out int frame) && frame == Time.frameCount && key != KeyCode.None;
    }
}
