/*
 * Renders one line of the sight with a LineRenderer. BuildSight copies the path points into the
 * renderer and applies the gradient chosen by bullet type; while the line is active, Update
 * scrolls the material's texture horizontally to animate it. Init must run first, because it gives
 * the renderer its own material instance and initializes the gradient source. IsActive toggles the
 * whole GameObject, so Update stops running while the line is hidden.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class SightLine : MonoBehaviour, ISightBuilder
    {
        [SerializeField]
        private LineRenderer _lineRenderer = default;
        [SerializeField]
        private ISightFabric _sightFabric = default;
        [SerializeField]
        private float _startOffset = 0f;

        private bool _isActive = false;

        private Material _cachMaterial;
        private float _curOffset;

        [SerializeField]
        private float _speed = 1f;
        /// <summary>
        /// Set by SightBuilder from its own speed; it multiplies _speed.
        /// </summary>
        private float _speedMult = 1f;
        
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                SetActive(_isActive);
            }
        }
        
        public float SpeedMult
        {
            get
            {
                return _speedMult;
            }
            set
            {
                _speedMult = value;
            }
        }

        private float Speed
        {
            get
            {
                return _speed * _speedMult;
            }
        }

        private Vector2 TextureOffset
        {
            get
            {
                if (_cachMaterial != null)
                {
                    return _cachMaterial.mainTextureOffset;
                }

                return Vector2.zero;
            }
            set
            {
                if (_cachMaterial != null)
                {
                    _cachMaterial.mainTextureOffset = value;
                }
            }
        }

        /// <summary>
        /// Unity editor hook that picks up the LineRenderer on the same object when the component
        /// is added or reset.
        /// </summary>
        private void Reset()
        {
            _lineRenderer = GetComponent<LineRenderer>();
        }

        public void Init()
        {
            // Reading material creates a per-renderer instance, and assigning it as sharedMaterial
            // means later offset changes touch only this line.
            _cachMaterial = _lineRenderer.material;
            _lineRenderer.sharedMaterial = _cachMaterial;

            _curOffset = _startOffset;
            _sightFabric.Init();
        }

        private void Update()
        {
            if (IsActive)
            {
                TextureOffset = CalculateOffset();
            }
        }

        public void BuildSight(SightBuildData data)
        {
            _lineRenderer.positionCount = data.PointsForBuild.Count;
            // With distZ at 0, every point gets z = 0, so the line stays flat.
            float distZ = 0f;
            float z = (_lineRenderer.positionCount - 1) * distZ;
            for (int i = 0; i < data.PointsForBuild.Count; i++)
            {
                Vector2 point = data.PointsForBuild[i].position;
                _lineRenderer.SetPosition(i, new Vector3(point.x, point.y, z));
                if (i < data.PointsForBuild.Count - 2)
                {
                    z -= distZ;
                }
            }

            _lineRenderer.colorGradient = _sightFabric.GetGradient(data.bulletType);
        }

        private void SetActive(bool val)
        {
            gameObject.SetActive(val);
        }

        /// <summary>
        /// Advances the offset by speed times frame time and wraps it below 1. At speed 1 and 60
        /// fps it adds about 0.0167 per frame, wrapping after one second.
        /// </summary>
        private Vector2 CalculateOffset()
        {
            float shift = Speed * Time.deltaTime;
            _curOffset = (_curOffset + shift) % 1f;
            return new Vector2(_curOffset, 0);
        }
    }
}
