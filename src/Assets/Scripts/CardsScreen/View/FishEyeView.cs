/*
 * Scales and tints a card by its horizontal distance from the centre of the parent clipping panel,
 * so the centred card is full size and untinted. Each FixedUpdate measures that distance, capped
 * at one cell width, and derives a scale and a colour from it. Widget colours are written only
 * when the colour differs from the previous frame's.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.CardsScreen.View
{
    public class FishEyeView : MonoBehaviour
    {
        [SerializeField]
        private float _cellWidth;
        [SerializeField]
        private float _downScale;
        [SerializeField]
        private List<UIWidget> _widgets;
        [SerializeField]
        private Color _targetTintColor;

        private Color _previousColor = Color.white;
        private Color _defaultColor = Color.white;
        private Transform _transform;
        private UIPanel _panel;

        private float _position;
        private float _distance;
        private float _scaleWidth;
        private Color _currentColor;
        private float _distanceCoeff;

        private void Start()
        {
            _transform = transform;
            _panel = _transform.GetComponentInParent<UIPanel>();
        }

        private void FixedUpdate()
        {
            _position = (_transform.localPosition.x - _panel.clipOffset.x);
            // The distance is capped at _cellWidth, so every card a cell or more away gets the
            // smallest scale and the full tint.
            _distance = Mathf.Clamp(Mathf.Abs(_position), 0, _cellWidth);

            _distanceCoeff = _distance / _cellWidth;
            // With a cell of 400, a distance of 200 and a down-scale of 0.5, the scale is (400 -
            // 100) / 400 = 0.75. At the cap the scale is 1 - _downScale.
            _scaleWidth = (_cellWidth - _distance * _downScale) / _cellWidth;

            _transform.localScale = new Vector3(_scaleWidth, _scaleWidth, 1);
            _currentColor = Color.Lerp(_defaultColor, _targetTintColor, _distanceCoeff);
            SetColor(_currentColor);
            _previousColor = _currentColor;
        }

        private void SetColor(Color color)
        {
            if (_previousColor.Equals(color))
            {
                return;
            }

            foreach (var item in _widgets)
            {
                item.color = color;
            }
        }
    }
}
