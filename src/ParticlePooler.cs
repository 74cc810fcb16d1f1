/*
 * Builds a pool of ParticlePlayer instances under a container and, while the pool holds any, fires
 * particles and sounds at the current touches, each limited by its own timer. StartParticles
 * spreads creation over several frames, and EndParticles stops that and destroys the pool. Touch
 * effects in Update use only the first pool entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticlePooler : MonoSingleton<ParticlePooler>
{
    public ParticlePlayer particlePrefab;
    public GameObject poolContainer;
    public Camera particleCamera;

    /// <summary>
    /// Seconds since the last burst and since the last sound; each one resets to zero when its
    /// effect fires.
    /// </summary>
    float minInputTimer = 0.0f;
    float minSoundInputTimer = 0.0f;

    public float minTimeForInput = 2.0f;
    public float minSoundTimeForInput = 2.0f;
    
    List<ParticlePlayer> particlePool = new List<ParticlePlayer>();
    public int noOfSystems = 1;

    public void StartParticles()
    {
        StartCoroutine(CreateParticlePools());
    }

    public void EndParticles()
    {
        // Stops a CreateParticlePools still running, so no system appears after the clear.
        StopAllCoroutines();
        DestroyParticles();
    }

    void DestroyParticles()
    {
        for (int i = 0; i < particlePool.Count; i++)
        {
            GameObject.Destroy(particlePool[i].gameObject);
        }
        particlePool.Clear();
    }

    IEnumerator CreateParticlePools()
    {
        // The loop yields after each even index, so with 5 systems the pool holds 1, then 3, then
        // 5 systems across three frames.
        for (int i = 0; i < noOfSystems; i++)
        {
            ParticlePlayer player = Instantiate(particlePrefab);
            player.SetCamera(particleCamera);
            
            // Each system is parented under the container and moved to its position, so all pooled
            // systems share one origin.
            player.transform.SetParent(poolContainer.transform);
            player.transform.position = poolContainer.transform.position;

            particlePool.Add(player);

            // Only yield every second loop
            if (i % 2 == 0)
                yield return null;
        }
    }

    /// <summary>
    /// Returns the first system that is not playing, or null when all of them are busy.
    /// </summary>
    ParticlePlayer GetParticlePlayer()
    {
        // If any particles are ready send them
        for (int i = 0; i < particlePool.Count; i++)
        {
            ParticlePlayer player = particlePool[i];
            if (!player.IsPlaying())
            {
                return player;
            }
        }

        return null;
    }
    
    ParticlePlayer GetParticlePlayerOrientation()
    {
        // Get which index to use based on the orientation
        //  3
        // 1 2
        var orientation = Input.deviceOrientation;

        // The numeric value of Input.deviceOrientation is the pool index, so the pool needs an
        // entry for each value that can occur.
        return particlePool[(int)orientation];
    }
    
    void Update()
    {
        // Nothing happens before the pool exists or after EndParticles has cleared it.
        if (particlePool.Count == 0)
            return;

        // The timers keep growing without touches, so the first touch after a pause fires at once.
        minInputTimer += Time.deltaTime;
        minSoundInputTimer += Time.deltaTime;

        if (Input.touchCount > 0)
        {
            ParticlePlayer player = particlePool[0];

            if (player != null)
            {

                // With minTimeForInput 2, a held touch fires at most every 2 seconds, one burst
                // for each finger.
                if(minInputTimer > minTimeForInput)
                {
                    minInputTimer = 0.0f;
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        Touch touch = Input.GetTouch(i);

                        player.EmitParticles(touch.position);
                    }
                }

                if(minSoundInputTimer > minSoundTimeForInput)
                {
                    minSoundInputTimer = 0.0f;
                    // One sound per touch, all started on the same frame.
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        player.PlayParticleSound();
                    }
                }
            }
        }
    }
}
