/*
 * Counts seconds from enable, resets on disable, and shows the elapsed time as mm:ss each frame;
 * mm is only the minutes part, so 3700 seconds shows 01:40.
 */
using TMPro;
using UnityEngine;

public class RuntimeTimer : MonoBehaviour
{
    public TextMeshProUGUI text;
    public float time;
    protected bool timing;

    public void StartTimer()
    {
        time = 0;
        timing = true;
    }
    public void StopTimer()
    {
        timing = false;
        time = 0;
    }

    void OnEnable()
    {
        StartTimer();
    }
    void OnDisable()
    {
        StopTimer();
    }

    void Update()
    {
        if (timing)
        {
            time += Time.deltaTime;
            text.text = System.TimeSpan.FromSeconds(time).ToString(@"mm\:ss");
        }
    }
}
