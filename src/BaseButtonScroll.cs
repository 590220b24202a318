/*
 * Base class for one item in a scrolling list: Init and SetData are empty hooks for subclasses,
 * and SetNum stores the item's list index, which subclasses read through Num.
 */
using UnityEngine;

public class BaseButtonScroll<T> : MonoBehaviour
{
    private int _num;

    protected int Num
    {
        get
        {
            return _num;
        }
    }

    public virtual void Init()
    {
    }

    public virtual void SetData(T data)
    {
    }

    public void SetNum(int num)
    {
        _num = num;
    }
}
