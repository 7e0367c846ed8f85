/*
 * Concrete serializable UnityEvent types with one argument each, so events taking a float, int,
 * bool, string, byte array, texture or key code can be shown and wired in the Inspector;
 * UnityEventClass has no members.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class UnityEventFloat : UnityEvent<float> { }

[Serializable]
public class UnityEventInt : UnityEvent<int> { }

[Serializable]
public class UnityEventBool : UnityEvent<bool> { }

[Serializable]
public class UnityEventString : UnityEvent<string> { }

[Serializable]
public class UnityEventByteArray : UnityEvent<byte[]> { }

[Serializable]
public class UnityEventTexture2D : UnityEvent<Texture2D> { }

[Serializable]
public class UnityEventTexture : UnityEvent<Texture> { }

[Serializable]
public class UnityEventKeycode : UnityEvent<KeyCode> { }

public class UnityEventClass : MonoBehaviour
{
}
