/*
 * Base map animation that only tracks IsPlaying. Subclasses drive real animations, call these
 * methods to keep the flag in sync and raise Stopped when a run ends.
 */
using System;
using UnityEngine;

namespace BubbleBirds5.View.Map.Animation
{
	public class MapAnimation : MonoBehaviour
	{
		public virtual event Action<MapAnimation> Stopped;

		public bool IsPlaying { get; protected set; }

		public virtual void Play()
		{
			this.IsPlaying = true;
		}

		public virtual void Stop()
		{
			this.IsPlaying = false;
		}
	}
}
