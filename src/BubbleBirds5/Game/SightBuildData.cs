/*
 * Input for one sight build: the bullet type that selects colors and the ordered path points,
 * which SightBuilder edits in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class SightBuildData
    {
        public BulletType bulletType = BulletType.Blue;
        public List<SightPoint.DataPoint> PointsForBuild = new List<SightPoint.DataPoint>();
    }
}
