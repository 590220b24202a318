/*
 * Defines a coloured bird element. Before each animation starts, it packs its score and colour
 * into one reused parameter object for the animator. For blow-up, match and fast-destroy it raises
 * a global event carrying the bird, and on drop it disables the chain, lock and cloud modifiers.
 * Setting a colour restarts the idle animation. Reset kills tweens that target the object and
 * rebuilds the animator before the base reset clears modifiers. A static class beside it holds
 * named numeric constants for match and drop animations.
 */
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Settings;
using DG.Tweening;
using Game.GameElements.GameComponent;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class BirdAnimationConsts
    {
        public const float MatchAnimationTime = 0.5f;
        public const float MatchYShift = 25;

        public const int MatchScalePeriod = 2;
        public const float ScaleFactor = 0.1f;

        public const float AlphaIn = 0.2f;
        public const float AlphaOut = 0.4f;

        public const float DropYShift = 50;
        public const int DropScalePeriod = 2;
    }

    public class BirdColored : GameElementColored
    {
        public bool IsReserved { get; set; }

        /// <summary>
        /// One parameter instance is reused across animations, so a Score set by an earlier call
        /// stays in place when a later call passes null data.
        /// </summary>
        BirdColoredAnimator.BirdAnimParams _animParam = new BirdColoredAnimator.BirdAnimParams();

        protected override void OnInitStartedAnim(int typeAnim, object data = null)
        {
            if (data != null)
            {
                if (data is BirdColoredAnimator.BirdAnimParams)
                {
                    _animParam.Score = (data as BirdColoredAnimator.BirdAnimParams).Score;
                }
                else if (data is ElementAnimator.ElementAnimParams)
                {
                    _animParam.Score = (data as ElementAnimator.ElementAnimParams).Score;
                }
            }
            // The colour is copied on every call, after the score, so the animator sees the
            // current colour even when no data was passed.
            _animParam.BirdColor = Color;

            var animType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    var score = new ColoredBirdMatchAnimStart();
                    score.Bird = this;
                    // blowUp, match and fastDestroy all report the same event with this bird
                    // before the base class starts the animation.
                    GEvents.Report(score);
                    break;
                case AnimSubTypeDefault.drop:
                        SetModifiersState(new[] { GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud }, GameComponentState.Disabled);
                    break;
            }
            


            // The shared parameter object replaces the incoming data, so only Score and BirdColor
            // reach the base.
            base.OnInitStartedAnim(typeAnim, _animParam);
        }


        protected override void OnAfterSetBirdColor(Color birdColor)
        {


            // Idle is started before the base hook runs.
            StartAnim((int)AnimSubTypeDefault.idle, null);
            base.OnAfterSetBirdColor(birdColor);
        }

        public override void Reset()
        {
            // Kills tweens whose target is this GameObject without completing them, then stops and
            // rebuilds the animator before the base reset clears modifiers.
            DOTween.Kill(gameObject,false);
            StopAnim();
            ReInitAnimator();
            base.Reset();
        }
    }
}
