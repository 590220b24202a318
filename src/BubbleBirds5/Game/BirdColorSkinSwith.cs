/*
 * Applies the Spine skin configured for a bird color to the skeleton of a SkeletonAnimation or a
 * SkeletonAnimator on this object.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using BubbleBirds5.Model.Game;

namespace BubbleBirds5.Game
{
    public class BirdColorSkinSwith : MonoBehaviour
    {
        [System.Serializable]
        public class SkinData
        {
            public Model.Game.Birds.Color Color;
            public string SkinName = string.Empty;
        }

        [SerializeField]
        private SkeletonAnimation _anim;
        [SerializeField]
        private SkeletonAnimator _anim2;
        
        [SerializeField]
        private List<SkinData> _skins = new List<SkinData>();
        

        public void SetSkin(BubbleBirds5.Model.Game.Birds.Color color)
        {
            Spine.Skeleton skeleton = null;
            if (_anim != null)
                skeleton = _anim.Skeleton;
            // If both components are assigned, _anim2's skeleton is used because it is checked
            // last.
            if (_anim2 != null)
                skeleton = _anim2.Skeleton;

            SetSkin(skeleton, color);
        }

        private void SetSkin(Spine.Skeleton skeleton, BubbleBirds5.Model.Game.Birds.Color color)
        {
            if (skeleton == null)
                return;
            // The first entry with a matching color wins. With no match the current skin is left
            // unchanged.
            var data = _skins.Find(x => x.Color == color);
            if (data != null)
                skeleton.SetSkin(data.SkinName);
        }
    }
}
