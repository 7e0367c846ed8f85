/*
 * Shows a loading status text and a 0..1 progress value, raising StatusUpdated and ProgressUpdated
 * when they change, and can fake progress with a DOTween tween that drives Progress to 1 over
 * fakeLoadingDuration.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Class assisting the user to know the current status as well as the progress of loading.
/// Also has support for fake loading.
/// </summary>
public class LoadingPage : OpenAndClose
{
    [SerializeField]
    private string status;
    [SerializeField]
    private float progress;

    public UnityEventString StatusUpdated;
    public UnityEventFloat ProgressUpdated;
    public bool autoClose;

    [Header("Fake Loading")]
    public bool fakeLoading;
    public float fakeLoadingDuration = 1f;
    protected Tween fakeLoadingTween;

    public float Progress
    {
        get => progress;
        set
        {
            // Equal values are ignored, so no event fires; reaching 1 or more with autoClose
            // closes the page, and Close resets Progress to 0 without closing again.
            if (progress != value)
            {
                progress = value;
                ProgressUpdated?.Invoke(progress);
                if (progress >= 1f && autoClose)
                {
                    Close();
                }
            }
        }
    }

    public string Status
    {
        get => status;
        set
        {
            if (value != status && StatusUpdated != null)
            {
                StatusUpdated.Invoke(value);
            }
            status = value;
        }
    }

    public virtual void Open(string status = "")
    {
        // A blank or whitespace status becomes "Loading".
        Status = !string.IsNullOrWhiteSpace(status) ? status : "Loading";
        base.Open();
        if (fakeLoading)
        {
            StartFakeLoading();
        }
    }

    public override void Close()
    {
        base.Close();
        if (fakeLoadingTween != null && fakeLoadingTween.active)
        {
            fakeLoadingTween.Kill();
        }
        Progress = 0f;
    }

    public virtual void StartFakeLoading()
    {
        if (fakeLoadingTween != null && fakeLoadingTween.active)
        {
            fakeLoadingTween.Kill();
        }
        // The tween reads and writes through Progress, so every step raises ProgressUpdated and
        // can trigger autoClose; it starts from the current value.
        fakeLoadingTween = DOTween.To(() => Progress, (x) => Progress = x, 1f, fakeLoadingDuration);
    }
}
