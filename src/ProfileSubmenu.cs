/*
 * Toggles a container between shown and hidden, tracking the state in _showed and raising Changed
 * after each toggle; SetShowHeight only stores the value it is given.
 */
using System;
using UnityEngine;
using CalveVel.Helpers.Singleton;

public class ProfileSubmenu : MonoBehaviour {

    public event Action Changed;

    [SerializeField]
    private UIWidget _container;

    private int _startHeight;
    private bool _showed;

    private int _showHeight;

    public void Awake()
    {
        // Only the flag is reset here; the container's active state is left as set in the scene.
        _showed = false;
    }

    public void SetShowHeight(int height)
    {
        _showHeight = height;
    }
    
    public void Show()
    {
        NGUITools.SetActive(_container.cachedGameObject, true);
        _showed = true;
    }

    public void Hide()
    {
        NGUITools.SetActive(_container.cachedGameObject, false);
        _showed = false;
    }

    private void ItemOnClick(GameObject go)
    {
        if(_showed)
        {
            Hide();
        }
        else
        {
            Show();
        }

        if(Changed != null)
        {
            Changed();
        }
    }
}
