using UnityEngine;
using System.Collections;

public class CFX_ShurikenThreadFix : MonoBehaviour
{
    private ParticleSystem[] systems;

    void OnEnable()
    {
        // Only child systems present at enable time are restarted after the frame wait.
        systems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in systems)
        {
            ParticleSystem.EmissionModule em = ps.emission;
            em.enabled = false;
        }
        // Started by name, so renaming WaitFrame breaks this without a compile error.
        StartCoroutine("WaitFrame");
    }

    IEnumerator WaitFrame() // We must wait a frame before turning on emission, to let the particles do their OnEnable step - otherwise there will be thread conflicts
    {
        yield return null;
        foreach (ParticleSystem ps in systems)
        {
            ParticleSystem.EmissionModule em = ps.emission;
            em.enabled = true;
            ps.Play();
        }
    }
}
