/*
 * Starts coroutines from static code by lazily creating one hidden host GameObject with an empty
 * component. That host is shared by all callers and is created again if it has been destroyed.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineRunnerExtension {
    public class CoroutineRunner : MonoBehaviour
    {
    }
    private static CoroutineRunner coroutineRunner;

    public static Coroutine RunCoroutine(this IEnumerator ienum)
    {
        if (coroutineRunner == null)
        {
            coroutineRunner = new GameObject("[CoroutineRunner]").AddComponent<CoroutineRunner>();
            // HideAndDontSave keeps the host out of the hierarchy window and out of saved scenes.
            coroutineRunner.hideFlags = HideFlags.HideAndDontSave;
            coroutineRunner.gameObject.hideFlags = HideFlags.HideAndDontSave;
        }

        return coroutineRunner.StartCoroutine(ienum);
    }
}
