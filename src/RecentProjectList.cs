/*
 * Shows the recent projects from RecentProjectsManager as cloned rows while active, and forwards
 * any row's open press through the list's own event. Rows are built on enable and destroyed on
 * disable, so the list reloads every time it opens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A non-generic subclass of UnityEvent&lt;RelayProject&gt;, marked Serializable so fields of this
/// type can be serialized.
/// </summary>
[System.Serializable]
public class RelayProjectUnityEvent : UnityEvent<RelayProject>
{
}

public class RecentProjectList : MonoBehaviour
{
    public RecentProjectListItem demoListItem;

    public GameObject feedbackText;

    public List<RecentProjectListItem> listItems = new List<RecentProjectListItem>();

    public RelayProjectUnityEvent onOpenProjectButtonPressed;

    private void OnEnable()
    {
        CreateAllItems();
    }

    private void OnDisable()
    {
        DestroyAllItems();
    }

    public void OnOpenProjectButtonPressed(RelayProject project)
    {
        if (onOpenProjectButtonPressed != null)
            onOpenProjectButtonPressed.Invoke(project);
    }

    private void CreateAllItems()
    {
        demoListItem.gameObject.SetActive(false);
        List<RelayProject> items = RecentProjectsManager.GetRecents();
        // The feedback text is hidden only when at least one recent project exists.
        if (items != null && items.Count > 0)
            feedbackText.SetActive(false);
        foreach (RelayProject project in items)
        {
            CreateListItem(project);
        }
    }

    private void DestroyAllItems()
    {
        // The feedback text is shown again so the next open starts from the empty state.
        feedbackText.SetActive(true);
        foreach (RecentProjectListItem item in listItems)
        {
            Destroy(item.gameObject);
        }

        listItems.Clear();
    }

    private void CreateListItem(RelayProject project)
    {
        RecentProjectListItem listItem =
            Instantiate(demoListItem.gameObject, demoListItem.transform.parent)
                .GetComponent<RecentProjectListItem>();
        listItem.gameObject.SetActive(true);
        listItem.Initialize(project);
        // Each row's event re-raises on the list's own event, so listeners attach once to the list
        // instead of to each row.
        listItem.onOpenProjectButtonPressed.AddListener(OnOpenProjectButtonPressed);
        listItems.Add(listItem);
    }
}
