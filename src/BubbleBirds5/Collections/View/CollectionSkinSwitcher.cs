/*
 * Applies a Spine skin picked by collection type to whichever skeleton component is assigned,
 * using the inspector-set SkinData list as a table from type to skin name.
 */
using System;
using BubbleBirds5.Collections.Logic;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using BubbleBirds5.Logger;

namespace BubbleBirds5.Collections.View
{
    public class CollectionSkinSwitcher : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation _anim;
        [SerializeField] private SkeletonAnimator _anim2;

        [SerializeField] private List<SkinData> _skins = new List<SkinData>();

        [Serializable]
        public class SkinData
        {
            public CollectionsType Type;
            public string SkinName = String.Empty;
        }

        public void SetSkin(CollectionsType type)
        {
            Skeleton skeleton = null;
            if (_anim != null)
            {
                skeleton = _anim.Skeleton;
            }

            // If both components are set, the SkeletonAnimator's skeleton is used because it is
            // checked second.
            if (_anim2 != null)
            {
                skeleton = _anim2.Skeleton;
            }
                
            SetSkin(skeleton, type);
        }

        private void SetSkin(Skeleton skeleton, CollectionsType type)
        {
            if (skeleton == null)
            {
                return;
            }

            // The first matching entry wins; a type with no entry, or no assigned component,
            // leaves the current skin unchanged.
            var skin = _skins.Find(x => x.Type == type);
            if (skin != null)
            {
                skeleton.SetSkin(skin.SkinName);
            }
        }
    }
}
