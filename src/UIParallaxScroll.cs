/*
 * Each frame, moves this scroll panel by koefScroll times the target panel's vertical position and
 * shifts its clip offset the opposite way. With koefScroll 0.5 and target y 200, the panel sits at
 * y 100 with clip offset y -100.
 */
using BubbleBirds5.Model.Profile;
using UnityEngine;
using UnityEngine.UI;
using CalveVel.Controller;
using CalveVel.Profile;
using CalveVel.View;

public class UIParallaxScroll : MonoBehaviour
{
    [SerializeField] private UIScrollView _targerScroll;
    [SerializeField] private UIScrollView _currentScroll;
    [SerializeField] private float koefScroll = 0.5f;

    private void Update()
    {
        OnMoveParentScroll();
    }

    private void OnMoveParentScroll()
    {
        var yOffset = _targerScroll.panel.transform.localPosition.y * koefScroll;
        _currentScroll.panel.clipOffset = new Vector2(0.0f, -yOffset);
        _currentScroll.panel.transform.localPosition =
            new Vector3(0, yOffset, 0);
    }
}
