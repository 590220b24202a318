/*
 * Switches between parallel arrays of Spine skeletons and particle systems so that only the entry
 * at one index is active, then applies a named skeleton skin chosen by bird colour. SetSkin must
 * run before SetColor, which does nothing until a skeleton has been chosen.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Game.Birds;
using Spine.Unity;
using UnityEngine;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class GameElementSkinSwitcher : MonoBehaviour
    {
        [SerializeField]
        private SkeletonAnimation[] _anims;

        [SerializeField]
        private ParticleSystem[] _effects;

        [Serializable]
        public class SkinData
        {
            public Color Color;
            public string Name = string.Empty;
        }

        [SerializeField]
        private List<SkinData> _skins = new List<SkinData>();

        public SkeletonAnimation Animation { get; private set; }
        public ParticleSystem Effect { get; private set; }

        public void SetSkin(int index)
        {
            UpdateAnimation(index);
            UpdateEffect(index);
        }

        private void UpdateAnimation(int index)
        {
            if (_anims == null)
            {
                return;
            }

            // An index at or past the end leaves every object and the current Animation unchanged.
            // The effect array is checked separately, so one array can switch while the other
            // stays as it was.
            if (_anims.Length <= index)
            {
                return;
            }

            for (int i = 0; i < _anims.Length; i++)
            {
                _anims[i].gameObject.SetActive(i == index);
            }

            Animation = _anims[index];
        }

        private void UpdateEffect(int index)
        {
            if (_effects == null)
            {
                return;
            }

            if (_effects.Length <= index)
            {
                return;
            }

            for (int i = 0; i < _effects.Length; i++)
            {
                _effects[i].gameObject.SetActive(i == index);
            }

            Effect = _effects[index];
        }

        public void SetColor(Color color)
        {
            if (Animation == null)
            {
                return;
            }

            // The first skin whose colour matches wins; a colour with no match keeps the current
            // skin.
            SkinData data = _skins.Find(x => x.Color == color);
            if (data != null)
            {
                Animation.Skeleton.SetSkin(data.Name);
            }
        }
    }
}
