/*
 * A row for one recent project that shows its name and folder. Its open button raises
 * onOpenProjectButtonPressed with that project, and RecentProjectList subscribes to this event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RecentProjectListItem : MonoBehaviour
{
    public RelayProject project;

    public TextMeshProUGUI nameText;

    public TextMeshProUGUI pathText;

    public RelayProjectUnityEvent onOpenProjectButtonPressed;

    public void Initialize(RelayProject project)
    {
        this.project = project;
        nameText.text = project.Name;
        pathText.text = project.projectFolder;
    }

    public void OnOpenProjectButtonPressed()
    {
        if (onOpenProjectButtonPressed != null)
            onOpenProjectButtonPressed.Invoke(project);
    }
}
