/*
 * A fluent wrapper around a UnityWebRequest. Callers chain OnSuccess, OnError and OnProgress, then
 * call Send. Send creates a temporary GameObject with a GdprUnityWebRequestMono component and
 * passes it the request, the stored callbacks and a completion hook that destroys that object. Any
 * callback not set before Send is passed on as null.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Melteria.Gdpr
{
	public class GdprUnityWebRequestObserver
	{
		readonly UnityWebRequest _request;

		ProgressDelegtate _progress;
		SuccessDelegate _success;
		ErrorDelegate _failed;

		GdprUnityWebRequestMono mono;

		public GdprUnityWebRequestObserver( UnityWebRequest request )
		{
			_request = request;
		}

		public static GdprUnityWebRequestObserver Request( UnityWebRequest request )
		{
			return new GdprUnityWebRequestObserver( request );
		}

		public GdprUnityWebRequestObserver OnSuccess( SuccessDelegate callback )
		{
			_success = callback;
			return this;
		}

		public GdprUnityWebRequestObserver OnError( ErrorDelegate callback )
		{
			_failed = callback;
			return this;
		}

		public GdprUnityWebRequestObserver OnProgress( ProgressDelegtate callback )
		{
			_progress = callback;
			return this;
		}

		public void Send()
		{
			GameObject gameObject = new GameObject( "GDPRUnityWebRequestObserver" );
			mono = gameObject.AddComponent<GdprUnityWebRequestMono>();
			mono.Send( _request, _success, _failed, _progress, OnRequestSended);
		}

		void OnRequestSended()
		{
			// This destroys the object held in mono, which is the one created by the most recent
			// Send.
			MonoBehaviour.DestroyImmediate( mono.gameObject );
		}
	}

}
