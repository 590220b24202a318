/*
 * Generic scrolling list that keeps one TButton per item of Data, cloned from an inactive template
 * under grid. UpdateScroll hides the template, grows or shrinks the button list to Data.Count,
 * flags the grid for repositioning, then sorts the data and gives each button its index and item.
 * Data returns null unless a subclass overrides it, so CountButtons and UpdateScroll need that
 * override.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBaseScroll<TButton, TData> : MonoBehaviour where TButton : BaseButtonScroll<TData>
{
    [SerializeField]
    private TButton exampleBtn;

    public UIGrid grid;

    private Transform cachTransform;

    protected List<TButton> scrollButtons = new List<TButton>();

    protected List<TData> dataForButtons = new List<TData>();

    protected virtual List<TData> Data
    {
        get
        {
            return null;
        }
    }

    protected int CountButtons
    {
        get
        {
            return Data.Count;
        }
    }

    protected virtual void UpdateScroll()
    {
        exampleBtn.gameObject.SetActive(false);
        SetCountButtons(CountButtons);
        grid.repositionNow = true;
        UpdateDataAllButton();
    }

    protected TButton GetButton(int i)
    {
        if (i >= 0 && i < scrollButtons.Count)
        {
            return scrollButtons[i];
        }
        Debug.LogError("Error count button scroll");
        return null;
    }

    protected virtual void OnCreateButton(TButton button)
    {
    }

    protected virtual void UpdateDataButton(TButton button, TData data)
    {
        if (button != null)
        {
            button.SetData(data);
        }
    }

    protected virtual void SortData(List<TData> data)
    {
    }

    private void UpdateDataAllButton()
    {
        List<TData> list = Data;
        // SortData sorts in place the list returned by Data, so the sorted order lasts only if
        // Data returns a stored list.
        SortData(list);
        for (int i = 0; i < list.Count; i++)
        {
            // GetButton logs an error and returns null for a missing index; UpdateDataButton then
            // skips that item.
            TButton button = GetButton(i);
            if (button != null)
            {
                button.SetNum(i);
            }
            UpdateDataButton(button, list[i]);
        }
    }

    private void SetCountButtons(int number)
    {
        if (scrollButtons.Count < number)
        {
            for (int i = scrollButtons.Count; i < number; i++)
            {
                scrollButtons.Add(CreateButton());
            }
            return;
        }
        // Extra buttons are destroyed from the front; for example, 5 buttons for 3 items removes
        // the first two, and the rest get fresh data anyway.
        while (scrollButtons.Count - number > 0)
        {
            TButton tButton = scrollButtons[0];
            Object.Destroy(tButton.gameObject);
            scrollButtons.Remove(tButton);
        }
    }

    private TButton CreateButton()
    {
        // Each clone is activated because the template is kept inactive, then Init and
        // OnCreateButton run before first use.
        GameObject gameObject = Object.Instantiate(exampleBtn.gameObject, Vector3.zero, Quaternion.identity, grid.transform);
        NGUITools.SetActive(gameObject, true);
        TButton component = gameObject.GetComponent<TButton>();
        component.Init();
        OnCreateButton(component);
        return component;
    }
}
