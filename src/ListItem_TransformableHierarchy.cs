/*
 * Shows one transformable object as a row in a hierarchy list and reparents it when the row is
 * dragged onto another row. SetValue stores the object, shows its name and passes it to the
 * ListManager_TransformableHierarchy on the same GameObject, which lists that object's children.
 * While the row is enabled, a drop handler moves the row and the object under the target row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ListItem_TransformableHierarchy : ListItem
{
    public TransformableObject transformableObject;
    public TextMeshProUGUI nameText;


    public UIDraggableItem uIDraggableItem;

    public UnityEngine.UI.LayoutGroup itemLayoutGroup;

    int paddingIncrease = 20;
    public override void SetValue(object value)
    {
        base.SetValue(value);

        transformableObject = (TransformableObject)value;
        nameText.text = transformableObject.name;

        // Setting this property makes the row's own manager call UpdateItems, so the object's
        // children get their own nested rows.
        GetComponent<ListManager_TransformableHierarchy>().TransformableObject = transformableObject;

    }

    public virtual void OnSelectTransformableButtonPressed()
    {
        Debug.Log(string.Format("{0} selected", transformableObject), transformableObject);
    }

    private void OnEnable()
    {
        // Falls back to the first UIDraggableItem in the children when none is assigned, so the
        // subscription below has a source.
        if(uIDraggableItem == null)
            uIDraggableItem = GetComponentInChildren<UIDraggableItem>();

        uIDraggableItem.DraggableItemDropped += UIDraggableItem_DraggableItemDropped;
    }


    private void OnDisable()
    {
        uIDraggableItem.DraggableItemDropped -= UIDraggableItem_DraggableItemDropped;
    }



    void UIDraggableItem_DraggableItemDropped(object sender, UIDraggableItemEventArgs e)
    {
        // GetComponentInParent searches upward from the drop target, so a drop anywhere inside a
        // row finds that row's manager. A null result means the drop landed outside any row, and
        // nothing changes.
        ListManager_TransformableHierarchy listManager = e.target.GetComponentInParent<ListManager_TransformableHierarchy>();

        if (listManager != null)
        {
            this.transform.parent = listManager.listItemParent;

            Debug.Log(string.Format("{0} item dropped in {1}", transformableObject, listManager.TransformableObject), transformableObject);
            transformableObject.SetParent(listManager.TransformableObject);
        }
    }
}
