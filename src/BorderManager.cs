/*
 * Positions a left and a right border transform mirrored about their parent's origin, at a
 * horizontal distance of the game's border width times the UI root's pixel size adjustment. While
 * the loading screen shows, enabling defers the recalculation to the next loading-change event,
 * whose handler unsubscribes itself.
 */
using UnityEngine;

using CalveVel.Helpers.Singleton;
using CalveVel.Controller;

using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;

public class BorderManager : MonoBehaviour
{
    [SerializeField]
    private Transform _leftBorder;
    [SerializeField]
    private Transform _rightBorder;
    [SerializeField]
    private UIRoot _root;

    void Start()
    {
        if (_root == null)
        {
            _root = GetComponentInParent<UIRoot>();
        }
        RecalculateBorder();
    }

    private void OnEnable()
    {
        if (PermanentSingleton<LoadingController>.Instance.Showed)
        {
            GEvents.AddListener<GE_Common.ChangeShowLoading>(OnLoadingChangeShow);
        }
        else
        {
            RecalculateBorder();
        }
    }

    private void OnDisable()
    {
        GEvents.RemoveListener<GE_Common.ChangeShowLoading>(OnLoadingChangeShow);
    }

    [ContextMenu("Refresh")]
    private void RecalculateBorder()
    {
        float width = Singleton<GameUtils>.Instance.GetBorderWidth() * _root.pixelSizeAdjustment;
        // For example, a border width of 10 with adjustment 2 puts the left border at x = 20 and
        // the right border at x = -20 in local space.
        _leftBorder.transform.localPosition = new Vector3(width, 0);
        _rightBorder.transform.localPosition = new Vector3(-width, 0);
    }

    private void OnLoadingChangeShow(GE_Common.ChangeShowLoading data)
    {
        GEvents.RemoveListener<GE_Common.ChangeShowLoading>(OnLoadingChangeShow);
        RecalculateBorder();
    }
}
