/*
 * Turns BallMovement events into sound. Most events play a one-shot clip through AudioManger.
 * Ground hits play on this object's own source, with a volume taken from the impact speed.
 * Super-jump availability starts or clears a looping clip on AudioManger's shared source.
 */
using UnityEngine;

[RequireComponent(typeof(Ball))]
[RequireComponent(typeof(AudioSource))]
public class BallAudio : MonoBehaviour{
    [Header("Clips")]
    [SerializeField] AudioClip[] strikeSounds = null;
    [SerializeField] AudioClip acGroundCollision = null;
    [SerializeField] AudioClip acJump = null, acSuperJump = null, acSuperJumpAvaliable = null;
    [SerializeField] AudioClip acOnGotSuperJump = null, acSuperJumpCollision = null, acOnBallDestroy = null;


    [Header("Settings")]
    [SerializeField] float accelerationVolumeRatio = 0.5f;
    BallMovement ball;
    AudioSource aSource;
    /// <summary>
    /// Set when a super jump becomes available, so the next strike change plays no strike sound. It
    /// is cleared by that strike change or when availability ends.
    /// </summary>
    bool skipThatCollision = false;

    void Awake () {
        ball = GetComponent<BallMovement>();
        aSource = GetComponent<AudioSource>();
        ball.EventOnDestroy += OnDestroyBall;
        ball.EventOnGroundCollision += OnGroundCollision;
        ball.EventOnStartJump += () => AudioManger.Instance.Play(acJump);
        ball.EventOnSuperJump += () => AudioManger.Instance.Play(acSuperJump);
        ball.EventOnSuperJumpCollision += () => AudioManger.Instance.Play(acSuperJumpCollision);
        ball.EventOnDestroyerCollected += EnableSuperJumpBackgroundAudio;
        ball.EventOnSuperJumpAvaliable += OnSuperJumpAvaliable;
        ball.EventOnSuperJumpNotAvaliable += OnSuperJumpNotAvaliable;
        ball.EventOnSuperBallExpiried += DisableSuperJump;
        ball.EventOnStrikeChanged += OnStrikeChanged;
    }

    void OnDestroyBall(){
        if(ball.IsSuperJumpAvaliable){
            DisableSuperJump();
        }
        AudioManger.Instance.Play(acOnBallDestroy);
    }

    void OnStrikeChanged(int strike){
        if(!skipThatCollision){
            if(!ball.IsDestroyerJump){
                // Strike N plays clip N-1, clamped to the array. For example, strike 0 plays clip
                // 0, and strike 9 with four clips plays clip 3.
                var index = Mathf.Clamp(strike - 1, 0, strikeSounds.Length - 1);
                AudioManger.Instance.Play(strikeSounds[index]);
            }
        }else{
            skipThatCollision = false;
        }
    }

    void OnGroundCollision(){
        if(AudioManger.IsAudioOn){
            // Volume follows the current vertical speed. With a ratio of 0.5 and a velocity of -3
            // the result is 1.5, which AudioSource clamps to 1.
            aSource.volume = Mathf.Abs(accelerationVolumeRatio * ball.Velocity);
            aSource.PlayOneShot(acGroundCollision);
        }
    }

    void OnSuperJumpNotAvaliable(){
        DisableSuperJump();
        skipThatCollision = false;
    }

    void OnSuperJumpAvaliable(){
        EnableSuperJumpBackgroundAudio();
        if(AudioManger.IsAudioOn)
            aSource.PlayOneShot(acOnGotSuperJump);
        skipThatCollision = true;
    }

    void EnableSuperJumpBackgroundAudio(){
        if(AudioManger.IsAudioOn){
            // The loop uses AudioManger's source rather than this object's, so it fills that
            // source's main clip slot alongside its one-shots.
            var source = AudioManger.Instance.ASource;
            source.clip = acSuperJumpAvaliable;
            source.loop = true;
            source.Play();
        }
    }

    void DisableSuperJump(){
        // Only the clip and the looping are reset here. This runs on ball destruction, on
        // super-ball expiry and when availability ends.
        var source = AudioManger.Instance.ASource;
        source.clip = null;
        source.loop = false;
    }
}
