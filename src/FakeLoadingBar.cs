using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This script is used to create a fake loading bar for loading contents.
/// </summary>
public class FakeLoadingBar : MonoBehaviour
{
    private GameObject fillBar;
    public float loadingTime = 2f;
    public float speedMultiplier = .01f;
    public OnDoneLoading onDoneLoading;

    private void OnEnable()
    {
        StartLoading();
    }

    public void StartLoading()
    {
        if (fillBar == null)
        {
            fillBar = transform.GetChild(0).gameObject;
        }

        fillBar.SetActive(true);
        fillBar.transform.localScale = new Vector3(0f, 1f, 1f);

        StartCoroutine(LoadTime(loadingTime));
    }

    /// <summary>
    /// This method is used when you want a random yet constant speed from start to end. It is not reliable as it can finish sooner than expected.
    /// The other method is a lot more reliable as it constantly changes to be much closer/further away from the finish line once started.
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadSpeed()
    {
        float elapsedTime = 0;
        float progress = 0f;

        while (progress < 1f)
        {
            elapsedTime += Time.deltaTime;
            float randomValue = Random.Range(0f, speedMultiplier);
            progress = Mathf.MoveTowards(progress, 1f, elapsedTime * randomValue);
            fillBar.transform.localScale = new Vector3(progress, 1f, 1f);
            yield return null;
        }

        if (onDoneLoading != null)
        {
            onDoneLoading.Invoke();
        }
    }

    /// <summary>
    /// This method is used when you want to have an absolute time from start to end.
    /// </summary>
    public IEnumerator LoadTime(float time)
    {
        float elapsedTime = 0;
        float progress = 0f;

        while (progress < 1f)
        {
            elapsedTime += Time.deltaTime;
            progress = Mathf.Min(elapsedTime / time, 1f);
            fillBar.transform.localScale = new Vector3(progress, 1f, 1f);
            yield return null;
        }

        if (onDoneLoading != null)
        {
            onDoneLoading.Invoke();
        }
    }
}

[System.Serializable]
public class OnDoneLoading : UnityEvent
{

}
