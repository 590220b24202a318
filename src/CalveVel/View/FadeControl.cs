/*
 * Drives a full-screen fade overlay. Show snaps the sprite's alpha to fully opaque or fully
 * transparent and toggles the overlay's root. FadeIn and FadeOut run a coroutine that animates the
 * alpha over time, then hides the overlay and fires an optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Singleton;  

namespace CalveVel.View
{
    public class FadeControl : Singleton<FadeControl>
    {
        [SerializeField]
        UISprite _sprite;

        [SerializeField]
        GameObject _root;

        public bool IsShown { get; private set; }

        public override void Init()
        {
            base.Init();
            // The overlay starts inactive once the singleton initializes.
            _root.SetActive( false );
        }

        public void Show( bool show )
        {
            Color color = _sprite.color;
            color.a = show ? 1f : 0f;
            _sprite.color = color;
            _root.SetActive( show );
            IsShown = show;
        }

        public void FadeIn( float time = 1f, Action callback = null )
        {
            StartCoroutine( ChangeTransparency( 0f, 1f, time, callback ) );
        }

        public void FadeOut( float time = 1f, Action callback = null )
        {
            StartCoroutine( ChangeTransparency( 1f, 0f, time, callback ) );
        }

        /// <summary>
        /// The root is activated first so the animation is visible, and Show(true) also sets alpha
        /// to 1 before the first frame. Mathf.Lerp clamps its t, so the last frame lands exactly on
        /// "to", and with a time of 0 the loop is skipped. Both directions end with Show(false),
        /// which leaves the overlay inactive and transparent before the callback runs.
        /// </summary>
        IEnumerator ChangeTransparency( float from, float to, float time, Action callback )
        {
            Show( true );

            Color color = _sprite.color;
            float counter = 0f;
            while ( counter < time )
            {
                counter += Time.deltaTime;
                color.a = Mathf.Lerp( from, to, counter / time );
                _sprite.color = color;

                yield return null;
            }


            Show( false );
            if ( callback != null )
            {
                callback();
            }
        }
    }
}
