/*
 * Wraps Unity's StartCoroutine so code can start coroutines through any object that provides it,
 * such as a MonoBehaviour.
 */
using System.Collections;
using UnityEngine;

namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDCoroutine
    {
        Coroutine StartCoroutine(IEnumerator routine);
    }
}
