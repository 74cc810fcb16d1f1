/*
 * Emits a burst of particles at a screen position with random speed, size, lifetime and direction,
 * and plays a one-shot sound at a random pitch. SetCamera has to be called before EmitParticles,
 * because the screen point is turned into a world point with that camera.
 */
using UnityEngine;

public class ParticlePlayer : MonoBehaviour
{
    public AudioClip audioEffect;
    public bool randomiseColour;
    public Material[] materials;

    public float maxSpeed = 5.0f;
    public float minSpeed = 1.0f;
    public float maxSize = 2.0f;
    public float minSize = 1.0f;
    public float maxLife = 2.0f;
    public float minLife = 1.0f;
    public int maxEmit = 10;
    public int minEmit = 2;
    public float maxPitch = 1.5f;
    public float minPitch = 0.5f;

    [Range(0.0f, 1.0f)]
    public float colourLevel = 1.0f;

    Camera particleCamera;
    ParticleSystem ps;
    AudioSource audioSource;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();
        audioSource = GetComponent<AudioSource>();
    }

    public void SetCamera(Camera particleCamera)
    {
        this.particleCamera = particleCamera;
    }

    public void EmitParticles(Vector3 position)
    {
        // Calls are ignored until Start has cached the particle system.
        if (ps == null)
            return;
        
        Vector3 worldPoint = particleCamera.ScreenToWorldPoint(position);

        // The burst is split across touches: with maxEmit 10 and 3 touches each burst is 3, while
        // 6 touches gives 10/6 = 1, which is raised to minEmit 2.
        int touches = Mathf.Max(Input.touchCount, 1);
        int noEmit = maxEmit / touches;
        noEmit = Mathf.Max(minEmit, noEmit);

        for (int i = 0; i < noEmit; i++)
        {
            // Each particle gets its own depth, offset from this object's z by i plus 2 to 3, so a
            // burst spreads over several depths instead of sharing one plane.
            worldPoint.z = transform.position.z + i +  2.0f + Random.value * 1.0f;
            float angle = Random.value * 360.0f;
            // Each value is uniform between its min and max; with the defaults, speed lies between
            // 1 and 5.
            float speed = Random.value * (maxSpeed - minSpeed) + minSpeed;
            float size = Random.value * (maxSize - minSize) + minSize;
            float life = Random.value * (maxLife - minLife) + minLife;

            Vector3 v = new Vector3((float)System.Math.Cos(angle) * speed,
                                    (float)System.Math.Sin(angle) * speed,
                                0);
            ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
            emitParams.position = worldPoint;
            emitParams.velocity = v;
            emitParams.startSize = size;
            emitParams.startLifetime = life;
            // The same random angle sets both the direction of travel and the particle's rotation.
            emitParams.rotation = angle;
            ps.Emit(emitParams, 1);
        }
    }


    public void PlayParticleSound()
    {
        if (audioSource == null)
            return;

        // Float Random.Range includes both ends, so by default the pitch lies between 0.5 and 1.5.
        audioSource.pitch = Random.Range(minPitch, maxPitch);
        audioSource.PlayOneShot(audioEffect);
    }

    public bool IsPlaying()
    {
        return ps.isPlaying;
    }
}
