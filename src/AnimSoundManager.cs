/*
 * Declares five empty virtual sound hooks for subclasses to override; the base class plays
 * nothing.
 */
using UnityEngine;
public class AnimSoundManager : MonoBehaviour
{
	public AnimSoundManager()
	{
	}

	public virtual void PlaySoundFX1()
	{
	}

	public virtual void PlaySoundFX2()
	{
	}

	public virtual void PlaySoundFX3()
	{
	}

	public virtual void PlaySoundFX4()
	{
	}

	public virtual void PlaySoundFX5()
	{
	}
}
