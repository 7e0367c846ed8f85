/*
 * Detects a key sequence typed with at most wait seconds between keys and invokes
 * OnKeystrokeComplete when the whole sequence arrives. The constructor treats keys[0] as already
 * pressed and starts a coroutine on controller that waits for the next key. Each match starts the
 * coroutine for the following key until the last one. A timeout or a different typed character
 * ends the wait and resets currentKey to 0.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Keystroker
{
    public int currentKey = 0;
    public MonoBehaviour controller;
    public List<KeyCode> keys;
    public float wait;
    public UnityEvent OnKeystrokeComplete = new UnityEvent();
    private IEnumerator enumerator;

    public Keystroker(MonoBehaviour controller, List<KeyCode> keys, float wait, System.Action callback = null)
    {
        this.controller = controller;
        this.keys = keys;
        this.wait = wait;

        if (callback != null) 
        {
            OnKeystrokeComplete.AddListener( () => { callback(); });
        }

        currentKey = 0;
        // With one key, nextKey is 1, which is not less than the count, so completion fires inside
        // the constructor; an empty list also completes at once.
        KeyPressed();
    }

    public IEnumerator WaitForNextKeystroke(KeyCode key)
    {
        float elapsedTime = 0f;
        while (elapsedTime < wait)
        {
            if (Input.GetKeyDown(key))
            {
                KeyPressed();
                yield break;
            }
            else if (Input.anyKeyDown && !Input.inputString.Equals("") && !Input.inputString.Equals(keys[currentKey - 1].ToString().ToLower()))
            {
                break;
            }
            
            // Time is summed from Time.deltaTime, so the window follows scaled game time.
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        KeyNotPressed();
    }

    private void KeyPressed()
    {
        int nextKey = currentKey + 1;
        if (nextKey < keys.Count)
        {
            currentKey = nextKey;
            enumerator = WaitForNextKeystroke(keys[nextKey]);
            controller.StartCoroutine(enumerator);
        }
        else
        {
            OnKeystrokeComplete.Invoke();
        }
    }

    private void KeyNotPressed() 
    {
        // Nothing starts a new wait after the reset; a new Keystroker is needed to detect the
        // sequence again.
        currentKey = 0;
    }
}
