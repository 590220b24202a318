/*
 * Animates a flower flying from a board point to a target, which is either a world object or a
 * canvas element converted to world space. Play relies on what ApplyParams stores: the flight
 * data, skin and colour, target position and render layer. Play then randomizes the arc and tweens
 * a progress value that positions the flower on each update. When the tween ends it calls the
 * callback and hides the object.
 */
using System.Collections;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Settings;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Flight settings delivered through ApplyParams under the "flyingAnimData" key. Delay is used
    /// as the tween's duration, not as a wait before it.
    /// </summary>
    public class AnimFlyingData
    {
        public bool IsCanvasTarget;
        public float Delay = 1f;
        public Transform Target;
        public Vector3 StartPoint = Vector3.zero;
        public Model.Game.GameBoardPoint GameBoardStartPoint;
        public Color Color = Color.Blue;
    }
}

namespace BubbleBirds5.Game
{
    public class FlowerEffect : BirdEffectBase
    {
        [SerializeField]
        private Tk2DSpriteArray[] _layers;

        [SerializeField]
        private SkeletonAnimation _flower;

        [SerializeField]
        private GameElementSkinSwitcher _skinSwitcher;

        [SerializeField]
        private AnimationCurve _curveFly;

        private System.Action _callback;

        private float _deltaFly;
        private bool _isPlaying;

        [SerializeField]
        private float _delayBeforeFlyMin = 0.33f;

        [SerializeField]
        private float _delayBeforeFlyMax = 0.33f;

        /// <summary>
        /// Both bounds set the end value of the progress tween, not a time. With the default 1 the
        /// progress ends at exactly 1. Larger values make x reach the target early, because
        /// Mathf.Lerp clamps its t.
        /// </summary>
        [SerializeField]
        private float _timeFlyMin = 1f;

        [SerializeField]
        private float _timeFlyMax = 1f;

        private AnimFlyingData _animData = new AnimFlyingData();

        private Vector2 _targetPos = Vector2.one;

        public override void Play(System.Action callback)
        {
            _callback = callback;

            // Sets the curve's value at its second key to something between 0.15 and 0.6, giving
            // each flight a different vertical arc.
            if (_curveFly.keys.Length > 1)
            {
                var key = _curveFly[1];
                key.value = Random.Range(0.15f, 0.6f);
                _curveFly.MoveKey(1, key);
            }

            gameObject.SetActive(true);
            UpdateLayer();
            StartAnimFly();
        }

        private void StartAnimFly()
        {
            _deltaFly = 0;
            _isPlaying = true;
            float time = Random.Range(_timeFlyMin, _timeFlyMax);
            float delay = Random.Range(_delayBeforeFlyMin, _delayBeforeFlyMax);
            // Tweens _deltaFly from 0 to time over _animData.Delay seconds, after the random
            // delay, with an ease-in that speeds up. _isPlaying stays true through that delay.
            DOTween.To(() => _deltaFly, x => _deltaFly = x, time, _animData.Delay).SetEase(Ease.InQuad).SetDelay(delay).OnUpdate(UpdatePosition).OnComplete(OnEndFly);
        }

        private void UpdatePosition()
        {
            // x follows progress linearly while y follows the curve. For example, start (0,0),
            // target (4,2), progress 0.5 and a curve value of 0.6 give (2, 1.2); z is always 0.
            float x = Mathf.Lerp(_animData.StartPoint.x, _targetPos.x, _deltaFly);
            float y = Mathf.Lerp(_animData.StartPoint.y, _targetPos.y, _curveFly.Evaluate(_deltaFly));
            transform.position = new Vector3(x, y);
        }

        private void OnEndFly()
        {
            _isPlaying = false;
            if (_callback != null)
            {
                _callback();
            }

            gameObject.SetActive(false);
        }

        private void UpdateLayer()
        {
            // The layer index is the start column plus 10 plus the global FX offset, so X 3 with
            // offset 2 gives 15. The same index is applied to the skeleton and to every sprite
            // layer.
            int x = _animData.GameBoardStartPoint.X + 10 + GameplaySettings.Game.OffsetLayerFx;
            _flower.gameObject.SetLayer(GameplaySettings.Game.GetLayer(x));
            GameplaySettings.Game.SetLayer(_layers, x);
        }

        public override bool IsPlaying()
        {
            return _isPlaying;
        }

        public override GameObject GetGameObject()
        {
            return gameObject;
        }

        public override void ApplyParams(Hashtable animParams)
        {
			// Passed outside params to effect
		    if (animParams.ContainsKey("flyingAnimData"))
		    {
		        _animData = animParams["flyingAnimData"] as AnimFlyingData;
		    }

		    _skinSwitcher.SetSkin((int) PermanentSingleton<BonusLocationController>.Instance.Data.CurrentFlowerType - 1);
            _skinSwitcher.SetColor(_animData.Color);

		    // Canvas targets are converted through GameUtils first. Storing the result as a
		    // Vector2 drops z.
		    _targetPos = _animData.IsCanvasTarget ? Singleton<GameUtils>.Instance.GetPositionByWorldCamera(_animData.Target.position) : _animData.Target.position;

			UpdateLayer();
        }

        public override Renderer GetRenderer()
        {
            return null;
        }

        public override void OnInit()
        {
        }

        public override BirdEffectBase Clone()
        {
            FlowerEffect clone = Instantiate(GetGameObject()).GetComponent<FlowerEffect>();
            clone.GetGameObject().transform.SetParent(GetGameObject().transform.parent);
            clone.OnInit();
            return clone;
        }
    }
}
