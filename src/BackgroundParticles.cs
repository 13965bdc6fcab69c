/*
 * Restarts the background particle systems each time the followed camera resets: it stops them at
 * once and plays them again one frame later.
 */
using UnityEngine;

public class BackgroundParticles : MonoBehaviour{
    [Header("References")]
    [SerializeField] CameraFollow camFollow = null;
    [SerializeField] ParticleSystem[] particles = null;
    int playInFrame = int.MinValue;

    void Awake(){
        camFollow.EventOnReseted += OnCamReseted;
    }

    void OnCamReseted(){
        foreach(var p in particles){
            p.Stop();
        }
        // Play is put off to the next frame's Update. The int.MinValue start value never equals a
        // real frame count.
        playInFrame = Time.frameCount + 1;
    }

    void Update(){
        if(Time.frameCount == playInFrame){
             foreach(var p in particles){
                p.Play();
            }
        }
    }
}
