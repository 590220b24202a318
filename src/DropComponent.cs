/*
 * Drives a bird's fall off the board and scores it. On activation, the bird is removed from its
 * board row and given a random cubic Bezier path sized to the camera resolution. A 0-to-1 tween
 * then moves the bird's parent transform along that path. There are two path shapes: a "final
 * drop" when the bird starts at x ≈ 0, and otherwise a sideways arc away from the side it sits on.
 * The fall ends when the tween finishes or earlier, when the path crosses a precomputed x edge.
 * The bird is then pooled, reported as collected and scored, after a score animation if it is a
 * BirdColored. SetBirdReference has to be called before the component goes Active.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using CalveVel.Helpers.Singleton;

public sealed class DropComponent : GameComponentBase
{
   private DG.Tweening.Tweener _dropTween;
   private Vector2 _startPoint;
   private Vector2 _endPoint;
   private Vector2 _controlPoint1;
   private Vector2 _controlPoint2;
   private Vector2 _initScale;
   private Vector2 _screenRes;
   private bool _isFinalDrop;
   private float _finalPosX;
   private float _xEdge;
   private bool _xEdgeInitDirection;
   private int _dropScore;
   private GameElementBase _birdReference;

   public override void Init(GameComponentType cType, GameComponentState initialState, IComponentParams componentParams)
   {
      base.Init(cType, initialState, componentParams);
      // If initialState is Active, the drop starts here. _dropScore is then reset to the default,
      // so any SetDropScore call must come after Init; the score is read only when the drop
      // completes.
      ChangeState(initialState);
      _dropScore = ScoreConsts.DropScore;
   }

   public void SetBirdReference(GameElementBase birdReference)
   {
      _birdReference = birdReference;
   }

   /// <summary>
   /// There is no same-state check here, so each call sends a state-change event.
   /// </summary>
   public override void ChangeState(GameComponentState newState)
   {
      State = newState;
      if (State == GameComponentState.Active)
      {
         StartDropAnimation();
      }
      else
      {
         StopDropAnimation();
      }
      SendEventChangeState(State == GameComponentState.Active);
   }

   public void SetDropScore(int newScore)
   {
      _dropScore = newScore;
   }

   private void StartDropAnimation()
   {
      UpdateStateBird();
      ResetDropCoefs();
      // The tweened value is the Bezier parameter t. Its duration is random within the min/max
      // seconds held in x/y, for example 1.5–3 s for a normal drop. InSine makes the bird start
      // slowly and speed up. SetTarget(this) is what lets DOTween.Kill(this) stop it.
      _dropTween = DOTween.To(DropAnimationUpdate, 0.0f, 1.0f, _isFinalDrop ? UnityEngine.Random.Range(GameElementConsts.FinalDropTime.x, GameElementConsts.FinalDropTime.y) : UnityEngine.Random.Range(GameElementConsts.DropTime.x, GameElementConsts.DropTime.y))
                     .SetEase(Ease.InSine)
                     .OnComplete(DropAninationComplete)
                     .SetTarget(this);
   }

   /// <summary>
   /// Turns off the bird's trigger collider, moves it to the drop layer and removes it from the
   /// board row given by Center.X at slot Center.Y; coloured elements also pass their colour to the
   /// row.
   /// </summary>
   private void UpdateStateBird()
   {
      _birdReference.IsColliderTrigger = false;
      _birdReference.gameObject.layer = GameConsts.DropLayer;

      //if manager have the bird
      if (_birdReference != null && _birdReference.Center != null)
      {
         GameBoardPoint point = _birdReference.Center;
         var gameBoardLine = Singleton<GameBoardTable>.Instance.GetBoardRow(point.X);
         GameElementColored coloredElement = _birdReference as GameElementColored;
         if (gameBoardLine != null)
         {
            if (coloredElement != null)
            {
               gameBoardLine.RemoveElement(point.Y, coloredElement.Color);
            }
            else
            {
               gameBoardLine.RemoveElement(point.Y);
            }

         }
      }
   }

   private void ResetDropCoefs()
   {
      _initScale = Vector2.one;
      // The parent's world position is the path's start, because the parent transform is what
      // DropAnimationUpdate moves.
      _startPoint = transform.parent.position; // position
      _screenRes = Singleton<GameUtils>.Instance.GetCameraResolution(false);
      _isFinalDrop = Math.Abs(_startPoint.x) < GameConsts.FloatTolerance;

      int direction;
      // Range(0, 10) returns 0–9, so values 6–9 give -1 (4 in 10) and 0–5 give 1 (6 in 10).
      if (_isFinalDrop) // если это последняя птица, которая бросается вниз
      {
         //координата X для конечной точки. Задаем с рандомом, чтобы птица не двигалась строго по одной траетории вниз
         direction = UnityEngine.Random.Range(0, 10) > 5 ? -1 : 1; // берем направление
         // The final-drop points are absolute, not relative to the start. With a resolution of
         // (10, 20) and direction 1, end x falls in 2–4 and end y in -2–8. Control point 1 sits at
         // x = -2.5, 3 below the end; control point 2 sits at x = 0, 2 above the end. _xEdge is
         // ±5, half the width.
         _endPoint = new Vector2(direction * (GameElementConsts.FinalDropEndPoint.x + UnityEngine.Random.Range(-0.1f, 0.1f)) * _screenRes.x, (GameElementConsts.FinalDropEndPoint.y + UnityEngine.Random.Range(-0.25f, 0.25f)) * _screenRes.y);
         _controlPoint1 = new Vector2(-direction * GameElementConsts.FinalDropControlPoint1.x * _screenRes.x, _endPoint.y - 0.15f * _screenRes.y);
         _controlPoint2 = new Vector2(direction * GameElementConsts.FinalDropControlPoint2.x * _screenRes.x, _endPoint.y + 0.1f * _screenRes.y);
         _xEdge = direction * _screenRes.x / 2;
      }
      else
      {
         // A normal drop heads away from the bird's side, so a start x above 0 goes left. The end
         // is 1.25 widths sideways at the start's height. Control point 1 has an absolute negative
         // y, and control point 2 an absolute positive y.
         direction = _startPoint.x > 0.0f ? -1 : 1;
         _endPoint = new Vector2((direction * GameElementConsts.DropEndPoint.x * _screenRes.x) + transform.parent.position.x,
                                  GameElementConsts.DropEndPoint.y * _screenRes.y + transform.parent.position.y);
         _controlPoint1 = new Vector2(direction * ((GameElementConsts.DropControlPoint1.x + UnityEngine.Random.Range(0, GameElementConsts.DropControlPoint1Random.x)) * _screenRes.x)
                                    + transform.parent.position.x, -1 * ((GameElementConsts.DropControlPoint1.y + UnityEngine.Random.Range(0, GameElementConsts.DropControlPoint1Random.y)) * _screenRes.y));
         _controlPoint2 = new Vector2(direction * ((GameElementConsts.DropControlPoint2.x + UnityEngine.Random.Range(0, GameElementConsts.DropControlPoint2Random.x)) * _screenRes.x)
                                    + transform.parent.position.x, (GameElementConsts.DropControlPoint2.y + UnityEngine.Random.Range(0, GameElementConsts.DropControlPoint2Random.y)) * _screenRes.y);

         // The edge is a random 0.1–0.9 of half the width on the travel side. For example, with
         // width 10 and direction -1 it lands between -0.5 and -4.5.
         _xEdge = UnityEngine.Random.Range(GameElementConsts.ForcedEndPoint.x, GameElementConsts.ForcedEndPoint.y) * direction * _screenRes.x / 2;
      }
      // Records which side of _xEdge the start lies on, so DropAnimationUpdate can detect the
      // crossing.
      _xEdgeInitDirection = (_startPoint.x - _xEdge) > 0f;
   }

   private void DropAnimationUpdate(float newValue)
   {
      Vector2 res = Bezier3(newValue);
      transform.parent.position = res;
      // Scale grows linearly with t by DropScaleFactor; at its value of 0 the parent stays at
      // scale 1.
      transform.parent.localScale = new Vector2(_initScale.x + GameElementConsts.DropScaleFactor * newValue, _initScale.y + GameElementConsts.DropScaleFactor * newValue);

      // The drop ends as soon as the path moves to the other side of _xEdge, before the tween
      // reaches t = 1.
      if ((res.x - _xEdge > 0f) != _xEdgeInitDirection) // if it pass end X point
      {
         DropAninationComplete();
      }
   }

   private void DropAninationComplete()
   {
      // Kill with complete = false stops the tween without invoking OnComplete, so an early finish
      // from DropAnimationUpdate does not run this method again through the tween.
      DG.Tweening.DOTween.Kill(this, false);
      BirdColored _birdColored = _birdReference as BirdColored;
      if (_birdColored != null)
      {
         // A BirdColored plays animation 3, showing the score, and is pooled without delay when
         // its callback fires; any other element is pooled at once with a delay.
         _birdColored.StartAnim(3, new BirdColoredAnimator.BirdAnimParams() {Score = _dropScore},
            (data) => { DropComplete(false); });
      }
      else
      {
         DropComplete(true);
      }

   }

   private void DropComplete(bool withDelay)
   {
      // The bird goes back to the pool, then collection is reported, the completion event is sent
      // and the score is added, in that order.
      Singleton<GameObjectPool>.Instance.ReturnToPool(_birdReference, withDelay);
      Singleton<GameEventManager>.Instance.ReportBirdCollected();
      SendEventChangeComplete();
      Singleton<ScoreManager>.Instance.AddScore(_dropScore);
   }

   private void StopDropAnimation()
   {
      if (_dropTween != null && _dropTween.IsPlaying())
      {
         DG.Tweening.DOTween.Kill(this, false);
      }
   }

   /// <summary>
   /// Cubic Bernstein form: t = 0 gives _startPoint, t = 1 gives _endPoint, and t = 0.5 gives
   /// (start + 3·cp1 + 3·cp2 + end) / 8.
   /// </summary>
   private Vector2 Bezier3(float t)
   {
      Vector2 res = (1 - t) * (1 - t) * (1 - t) * _startPoint + 3 * t * (1 - t) * (1 - t) * _controlPoint1 + 3 * t * t * (1 - t) * _controlPoint2 + t * t * t * _endPoint;
      return res;
   }
}
