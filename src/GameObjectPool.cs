using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Game;

/// <summary>
/// Initilaize board object's instant.
/// </summary>
public class GameObjectPool : Singleton<GameObjectPool>
{

    #region Inspector Variables
    //Instant Prefabs.
    [SerializeField]
    private GameObject _simpleBirdPrefab;
    #endregion
    /// <summary>
    /// Inactive pooled birds. Index 0 is handed out first, and recycled birds are put back at index
    /// 0.
    /// </summary>
    private List<GameElementBase> _boardList;

    /// <summary>
    /// Init the board instant.
    /// </summary>
    public void InitObjectPool()
    {
        _boardList = new List<GameElementBase>();
        for (int i = 0; i < 200; i++)
        {
            InstantiateSimpleBird();
        }
    }

    /// <summary>
    /// Initial instant for simple bird.
    /// </summary>
    private void InstantiateSimpleBird()
    {
        GameObject simpleBirdObj = Instantiate(_simpleBirdPrefab) as GameObject;
        GameElementBase bird = simpleBirdObj.GetComponent<GameElementBase>() as GameElementBase;
        AddToList(bird);
    }

    /// <summary>
    /// Add object to the list.
    /// </summary>
    /// <param name="element">Element.</param>
    /// <param name="index">default to end of list -1. index = 0 for the element to be added at the start of list.</param>
    private void AddToList(GameElementBase element, int index = -1)
    {
        // Pooled birds are parented to the pool, inactive, and in the Reset state.
        element.State = ElementState.Reset;
        element.transform.SetParent(this.transform);
        element.gameObject.SetActive(false);
        // Any index other than -1 inserts at the front; the value itself is not used.
        if (index != -1)
        {
            _boardList.Insert(0, element);
        }
        else
        {
            _boardList.Add(element);
        }
    }

    /// <summary>
    /// Gets from instances from object pool and clears cache
    /// </summary>
    /// <returns>The new game element.</returns>
    public GameElementBase GetFromPool()
    {
        //If there is no objects allocate new one.
        if (_boardList.Count == 0)
        {
            InstantiateSimpleBird();
        }
        GameElementBase emptyBird = _boardList[0];
        _boardList.RemoveAt(0);
        emptyBird.enabled = true;
        emptyBird.IsColliderEnable = true;
        emptyBird.IsColliderTrigger = true;
        emptyBird.State = ElementState.Default;
        emptyBird.gameObject.SetActive(true);
        (emptyBird as BirdColored).IsReserved = true;
        return emptyBird;
    }

    /// <summary>
    /// Returns the used game element to pool.
    /// </summary>
    /// <param name="usedBird">Used bird.</param>
    public void ReturnToPool(GameElementBase usedBird, bool delayed = false, float timerDelay = -1)
    {
        //Check if the element is not simple bird.
        BirdColored birdScript = usedBird as BirdColored;
        if (birdScript != null && birdScript.ActualType == ElementType.BirdSimple)
        {
            if (birdScript.State == ElementState.Reset)
                return;
            // Marked Reset at once, so another return during the delay does nothing.
            birdScript.State = ElementState.Reset;
            if(delayed)
                StartCoroutine(ResetPrefabCoroutine(birdScript, timerDelay));
            else
                ResetPrefab(birdScript);
        }
        else
        {
            //Destroy the element.
            if (delayed)
                StartCoroutine(DestroyPrefabCoroutine(usedBird.gameObject, timerDelay));
            else
                Destroy(usedBird.gameObject);
        }
    }

    private IEnumerator DestroyPrefabCoroutine(GameObject bird, float timerDelay)
    {
        // A negative delay means no wait.
        if (timerDelay >= 0)
            yield return new WaitForSeconds(timerDelay);

        Destroy(bird);
            
    }

    /// <summary>
    /// Strips physics at end of frame, then waits for the delay before re-pooling the bird.
    /// </summary>
    private IEnumerator ResetPrefabCoroutine(BirdColored birdScript, float timerDelay)
    {
        yield return new WaitForEndOfFrame();
        PreResetPrefab(birdScript);
        if (timerDelay >= 0)
            yield return new WaitForSeconds(timerDelay);
        AfterResetPrefab(birdScript);
    }

    private void PreResetPrefab(BirdColored birdScript)
    {
        // Only reserved birds (handed out by GetFromPool) are cleaned; this guards against
        // resetting twice.
        if (birdScript.IsReserved)
        {
            BirdRotateBlock rotateScript = birdScript.gameObject.GetComponent<BirdRotateBlock>();
            if (rotateScript != null)
            {
                rotateScript.RemoveSelf();
            }
            CollisionHelper collisionHelper = birdScript.gameObject.GetComponent<CollisionHelper>();
            if (collisionHelper != null)
            {
                Destroy(collisionHelper);
            }
            if (birdScript.gameObject.GetComponent<Rigidbody2D>() != null)
            {
                Destroy(birdScript.gameObject.GetComponent<Rigidbody2D>());
            }

            birdScript.IsColliderEnable = true;
            birdScript.IsColliderTrigger = true;

        }
    }

    private void AfterResetPrefab(BirdColored birdScript)
    {
        if (birdScript.IsReserved)
        {
            //Reset game objects values.
            birdScript.gameObject.name = "BirdColored(u)";
            birdScript.gameObject.layer = GameConsts.GameLayer;

            birdScript.Reset();
            //Reset zoom and rotation.
            birdScript.gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
            birdScript.gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            birdScript.gameObject.transform.localScale = Vector3.one;
            // Clearing the reservation before re-pooling is what makes a second reset do nothing.
            birdScript.IsReserved = false;
            AddToList(birdScript, 0);
        }
    }

    private void ResetPrefab(BirdColored birdScript)
    {
        PreResetPrefab(birdScript);
        AfterResetPrefab(birdScript);
    }
}
