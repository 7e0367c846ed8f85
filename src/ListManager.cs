using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// For when you need to be able to display an unknown amount of items.
/// The amount of items is usually determined by whatever script inherited by with this class implemented. You should create a ListItem for
/// your need. This way whatever prefab you provide, it will create a standard which can be implemented, debugged and changed as desired.
/// </summary>
public abstract class ListManager : MonoBehaviour
{
    // standard prefab where the ListItem is attached to
    public GameObject demoListItem;
    public Transform listItemParent;
    public GameObject feedbackText;
    /// <summary>
    /// Get all of the values that listItemsDict should contain.
    /// </summary>
    /// <returns></returns>
    protected abstract List<object> GetAllValues();
    public Dictionary<object, GameObject> listItemsDict = new Dictionary<object, GameObject>();


    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        CreateAllItems();
    }

    protected virtual void OnDisable()
    {
        DestroyAllItems();
    }

    protected virtual void CreateAllItems()
    {
        if (listItemsDict.Count > 0)
        {
            DestroyAllItems();
        }

        foreach (object value in GetAllValues())
        {
            CreateListItem(value);
        }

        if (feedbackText != null)
        {
            feedbackText.SetActive(listItemsDict.Count == 0);
        }
    }

    protected virtual void UpdateItems()
    {
        List<object> allValues = GetAllValues();
        List<object> itemsToRemove = new List<object>(listItemsDict.Keys);
        foreach (object value in allValues)
        {
            if (HasItemForValue(value))
            {
                itemsToRemove.Remove(value);
            }
            else
            {
                CreateListItem(value);
            }
        }

        foreach (object value in itemsToRemove)
        {
            Destroy(listItemsDict[value]);
            listItemsDict.Remove(value);
        }

        if (feedbackText != null)
        {
            feedbackText.SetActive(listItemsDict.Count == 0);
        }
    }

    protected virtual bool HasItemForValue(object value)
    {
        return listItemsDict.ContainsKey(value);
    }

    protected virtual void DestroyAllItems()
    {
        foreach (KeyValuePair<object, GameObject> keyValuePair in listItemsDict)
        {
            Destroy(keyValuePair.Value);
        }
        listItemsDict.Clear();
    }

    protected virtual void CreateListItem(object value)
    {
        GameObject newGO = Instantiate(demoListItem, listItemParent != null ? listItemParent : transform);
        newGO.GetComponentInChildren<ListItem>().SetValue(value);
        listItemsDict.Add(value, newGO);
        newGO.SetActive(true);
    }
}
