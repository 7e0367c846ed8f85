using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Class that assist the user by displaying a message for a certain duration for both info, warnings and errors.
/// Can specify a text and color via scene or via code. When a duration is set, a new message restarts the timer to close.
/// </summary>
public class FeedbackText : OpenAndClose
{
    public enum FeedbackType { Info, Warning, Error }

    [SerializeField]
    protected float duration;
    [SerializeField]
    protected TextMeshProUGUI text;
    protected Coroutine closeCoroutine;

    public Color infoColor = Color.white;
    public Color warningColor = Color.yellow;
    public Color errorColor = Color.red;

    public virtual void ShowFeedback(string feedback, float duration, FeedbackType feedbackType = FeedbackType.Info)
    {
        if (string.IsNullOrWhiteSpace(feedback))
        {
            return;
        }
        this.duration = duration;
        ShowFeedback(feedback, feedbackType);
    }

    public virtual void ShowFeedback(string feedback, FeedbackType feedbackType = FeedbackType.Info)
    {
        if (string.IsNullOrWhiteSpace(feedback))
        {
            return;
        }

        if (text == null)
        {
            text = GetComponentInChildren<TextMeshProUGUI>();
        }

        text.text = feedback;

        switch (feedbackType)
        {
            case FeedbackType.Info:
                text.color = infoColor;
                break;
            case FeedbackType.Warning:
                text.color = warningColor;
                break;
            case FeedbackType.Error:
                text.color = errorColor;
                break;
        }

        Open();

        if (duration > 0f)
        {
            if (closeCoroutine != null)
            {
                StopCoroutine(closeCoroutine);
            }
            closeCoroutine = StartCoroutine(WaitAndClose(duration));
        }
    }

    public override void Closed()
    {
        base.Closed();
        text.text = null;
    }

    protected virtual IEnumerator WaitAndClose(float duration)
    {
        yield return new WaitForSeconds(duration);
        Close();
    }
}
