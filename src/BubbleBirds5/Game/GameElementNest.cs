/*
 * Nest element that keeps an idle Spine loop running until any of its base animations completes,
 * then switches the idle off, plays the "Final" Spine animation and destroys its GameObject once
 * that finishes. InitAnimation must be called to start the idle loop.
 */
using System;
using BubbleBirds5.Model.Game;
using BubbleBirds5.SpineAnim;
using DG.Tweening;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class GameElementNest : GameElementAnimated
    {
        private const string ANIM_FREE_NEST = "Final";

        [SerializeField]
        private GameObject[] _birdObjects;
        [SerializeField]
        private SkeletonAnimation _anim;
        [SerializeField]
        private SpineAnimManager _animIdle;

        public void InitAnimation()
        {
            _animIdle.IsEnable = true;
        }

        public override void SetLayer(int row, int col)
        {
            // Adds 20 to the row before layering, so a nest in row 3 is layered as row 23.
            base.SetLayer(row + 20, col);
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            base.OnCompleteAnim(typeAnim, data);

            StartWinAnimation();
        }

        private void StartWinAnimation()
        {
            _animIdle.IsEnable = false;
            _anim.PlayAnim(ANIM_FREE_NEST, () =>
            {
                // Destroyed outright rather than returned to the pool.
                UnityEngine.Object.Destroy(gameObject);
            });
        }
    }
}
