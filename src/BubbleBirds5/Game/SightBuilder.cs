/*
 * Draws an aiming sight from a list of path points. BuildSight first drops a too-short final
 * segment, then inserts a point near the end where the line starts to fade. It then places pooled
 * SightPoint markers and hands the same edited data to each SightLine. Init must run before
 * BuildSight, because it clones the template into a pool of seven markers and initializes the
 * lines. Setting IsActive shows or hides the lines and as many markers as the last built path has
 * points. The caller's SightBuildData is changed in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class SightBuilder : MonoBehaviour, ISightBuilder
    {
        [SerializeField]
        private BulletType _testBullet;
        [SerializeField]
        private List<SightLine> _sightLines = new List<SightLine>();
        [SerializeField]
        private float _speed = 1f;

        [SerializeField]
        private Transform _parentPoints;
        [SerializeField]
        private SightPoint _examplePoint;
        /// <summary>
        /// Filled by CreatePool with seven clones; markers beyond the path length are hidden.
        /// </summary>
        [SerializeField]
        private List<SightPoint> _cachPoints = new List<SightPoint>();
        /// <summary>
        /// A final segment shorter than this is dropped, and the previous point becomes the end.
        /// </summary>
        [SerializeField]
        private float _minDistLastSegment = 40f;
        /// <summary>
        /// Length of the fading tail before the end. A fade point is inserted only when the last
        /// segment is longer than twice this value.
        /// </summary>
        [SerializeField]
        private float _endAlphaDist = 30f;

        /// <summary>
        /// Last built data; SetActivePoints reads its point count, so until the first build no
        /// markers are shown.
        /// </summary>
        private SightBuildData _sightData;
        private bool _isActive = false;
        
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                SetActiveLines(_isActive);
                SetActivePoints(_isActive);
            }
        }

        public void Init()
        {
            // The template stays hidden; only its clones are used.
            _examplePoint.gameObject.SetActive(false);
            CreatePool();
            foreach (var item in _sightLines)
            {
                item.Init();
                item.SpeedMult = _speed;
            }
        }

        public void BuildSight(SightBuildData data)
        {
            _sightData = data;
            // The order matters: the end trim must happen before the fade point is placed on the
            // final segment, and both markers and lines must see the finished list.
            CutEndSmallSegment(data);
            AddPreEndPointForAlpha(data);
            BuildPoints(data);
            foreach (var item in _sightLines)
            {
                item.BuildSight(data);
                item.SpeedMult = _speed;
            }
        }

        /// <summary>
        /// Expects at least two points, and at least three when the trim fires. DataPoint is a
        /// class, so retyping and rotating dataLast changes the list entry itself; it is rotated
        /// along the segment from its new predecessor.
        /// </summary>
        private void CutEndSmallSegment(SightBuildData data)
        {
            Vector2 start = data.PointsForBuild[data.PointsForBuild.Count - 2].position;
            Vector2 end = data.PointsForBuild[data.PointsForBuild.Count - 1].position;
            float dist = Vector2.Distance(start, end);
            if (dist < _minDistLastSegment)
            {
                data.PointsForBuild.RemoveAt(data.PointsForBuild.Count - 1);
                SightPoint.DataPoint dataLast = data.PointsForBuild[data.PointsForBuild.Count - 1];
                start = data.PointsForBuild[data.PointsForBuild.Count - 2].position;
                end = dataLast.position;
                dataLast.type = SightPoint.TypePoint.end;
                dataLast.rotation = SightHelper.CreateQuaternion(start, end, Quaternion.identity);
            }
        }

        /// <summary>
        /// With _endAlphaDist 30 and a final segment of 200, t = 170/200 = 0.85, so an alphaPoint
        /// lands 30 units before the end; segments of 60 or less get none.
        /// </summary>
        private void AddPreEndPointForAlpha(SightBuildData data)
        {
            Vector2 start = data.PointsForBuild[data.PointsForBuild.Count - 2].position;
            Vector2 end = data.PointsForBuild[data.PointsForBuild.Count - 1].position;
            float dist = Vector2.Distance(start, end);
            if (dist > _endAlphaDist * 2)
            {
                float t = ((dist - _endAlphaDist)/dist);
                var newData = new SightPoint.DataPoint();
                newData.type = SightPoint.TypePoint.alphaPoint;
                newData.position = start + (end - start) * t;
                // Inserted before the last point so the end point stays last.
                data.PointsForBuild.Insert(data.PointsForBuild.Count - 1, newData);
            }
        }

        private void CreatePool()
        {
            _cachPoints.Clear();
            // Seven markers cap how many path points get a marker; points past the seventh get
            // none.
            for (int i = 0; i < 7; i++)
            {
                SightPoint point = Instantiate(_examplePoint, _parentPoints);
                point.name = "SightPoint_" + i;
                point.Init();
                _cachPoints.Add(point);
            }
        }

        /// <summary>
        /// Gives path point i to marker i and hides every marker past the end of the list.
        /// </summary>
        private void BuildPoints(SightBuildData data)
        {
            int countValidPoints = data.PointsForBuild.Count;
            for (int i = 0; i < _cachPoints.Count; i++)
            {
                if (i < countValidPoints)
                {
                    _cachPoints[i].SetPoint(data.PointsForBuild[i], data.bulletType);
                    _cachPoints[i].IsActive = true;
                }
                else
                {
                    _cachPoints[i].IsActive = false;
                }
            }
        }

        /// <summary>
        /// Rotates the up axis toward the segment direction, keeping the old rotation when both
        /// points coincide.
        /// </summary>
        private Quaternion CreateQuaternion(Quaternion oldRotate, Vector2 startPoint, Vector2 endPoint)
        {
            if (startPoint.Equals(endPoint))
            {
                return oldRotate;
            }
            else
            {
                return Quaternion.FromToRotation(Vector2.up, endPoint - startPoint);
            }
        }

        private void SetActiveLines(bool val)
        {
            foreach (var item in _sightLines)
            {
                item.IsActive = val;
            }
        }

        /// <summary>
        /// Counts down from the built point count, so activating shows only the first N markers,
        /// while deactivating hides them all.
        /// </summary>
        private void SetActivePoints(bool val)
        {
            int drawCountPoints = 0;
            if (_sightData != null)
            {
                drawCountPoints = _sightData.PointsForBuild.Count;
            }

            foreach (var item in _cachPoints)
            {
                if (val && drawCountPoints > 0)
                {
                    item.IsActive = true;
                }
                else
                {
                    item.IsActive = false;
                }

                drawCountPoints--;
            }
        }
        
        /// <summary>
        /// Editor context-menu action. Its last segment, from (600,400) to (-600,800), is about
        /// 1265 long, so nothing is trimmed and an alphaPoint is added, giving four points.
        /// </summary>
        [ContextMenu("Start Test")]
        private void TestSight()
        {
            Init();
            SightBuildData testData = new SightBuildData()
            {
                bulletType = _testBullet,
                PointsForBuild = new List<SightPoint.DataPoint>()
                {
                    new SightPoint.DataPoint()
                    {
                        position = new Vector2(0f, 0f),
                        type = SightPoint.TypePoint.start
                    },
                    new SightPoint.DataPoint()
                    {
                        position = new Vector2(600f, 400f),
                        type = SightPoint.TypePoint.turn
                    },
                    new SightPoint.DataPoint()
                    {
                        position = new Vector2(-600f, 800f),
                        type = SightPoint.TypePoint.end
                    }
                }
            };
            BuildSight(testData);
            IsActive = true;
        }
    }
}
