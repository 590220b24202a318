using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Melteria.Gdpr
{
	/// <summary>
	/// Runs one web request on its own host object and reports progress each frame, then success
	/// or error, then the completion hook.
	/// </summary>
	public class GdprUnityWebRequestMono : MonoBehaviour
	{
		public void Send( UnityWebRequest request, SuccessDelegate success, ErrorDelegate failed, ProgressDelegtate progress, Action completed )
		{
			StartCoroutine( SendRoutine( request, success, failed, progress, completed ) );
		}

		IEnumerator SendRoutine( UnityWebRequest request, SuccessDelegate success, ErrorDelegate failed, ProgressDelegtate progress, Action completed )
		{
			request.SendWebRequest();
			while ( !request.isDone )
			{
				if ( progress != null )
				{
					progress( request.downloadProgress );
				}

				yield return null;
			}

			if ( request.isNetworkError || request.isHttpError )
			{
				if ( failed != null )
				{
					failed( request.error );
				}
			}
			else if ( success != null )
			{
				success( request.downloadHandler.text );
			}

			request.Dispose();

			if ( completed != null )
			{
				completed();
			}
		}
	}
}
