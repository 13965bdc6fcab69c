#if UNITY_EDITOR
using UnityEditor;
#endif

using MyColors;
using UnityEngine;

[RequireComponent(typeof(BallMovement))]
public class BallParticlesManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField]
    private ParticleSystem destroyP = default;
    [SerializeField]
    private ParticleSystem groundCollisionP = default;
    [SerializeField]
    private ParticleSystem[] particlesWithEmissionControl = default;

    [Header("Settings")]
    [Range(0f, 1f)]
    [SerializeField]
    private float randomization = 0.15f;
    [SerializeField]
    private float accelerationParticlesCountRatio = 6f;
    [SerializeField]
    private float accelerationParticlesSpeedRatio = 1f;
    [SerializeField]
    private float colorMultiplier = 1.4f;

    private BallMovement ball;

    private bool hasSuperJumpEmission;

    private ParticleSystem.MinMaxCurve[] startRateOverTime;

    private ParticleSystem.MinMaxGradient currentGradient;

    #region Unity events callbacks
    private void Awake ()
    {
        ball = GetComponent<BallMovement>();
        ball.EventOnGroundCollision += PlayGroundCollisionParticles;
        ball.EventOnDestroy += OnDestroyBall;
        ball.EventOnDestroyerCollected += EnableSuperJump;
        ball.EventOnSuperJumpAvaliable += EnableSuperJump;
        ball.EventOnSuperJumpCollision += OnSuperJumpCollision;
        ball.EventOnSuperBallExpiried += OnBallStartedToFall;
        ball.EventOnSuperJumpReseted += StopSuperJumpParticles;
        ThemeManager.Instance.EventOnThemeChanged += OnThemeChanged;
    }

    private void Start()
    {
        startRateOverTime = new ParticleSystem.MinMaxCurve[particlesWithEmissionControl.Length];
        for (int i = 0; i < particlesWithEmissionControl.Length; i++)
        {
            startRateOverTime[i] = 
                particlesWithEmissionControl[i].emission.rateOverTime.constant;
        }
    }
    #endregion

    public void PlayGroundCollisionParticles()
    {
        //put particles 
        var emission = groundCollisionP.emission;
        var v = ball.Velocity;
        v = Mathf.Abs(Mathf.Lerp(v, v * Random.value, randomization));
        emission.SetBurst(0, new ParticleSystem.Burst(0f, (short)(v * accelerationParticlesCountRatio)));

        var main = groundCollisionP.main;
        main.startSpeed = new ParticleSystem.MinMaxCurve(v * accelerationParticlesSpeedRatio);
        groundCollisionP.Play();

        //put splashes
        var splashPoint = transform.position;
        splashPoint.y = ball.Ground.y;
        SplashesManager.Instance
            .PutSplash(splashPoint, currentGradient.RandomBetweenTwoColors(), v);
    }

    public void OnDestroyBall()
    {
        destroyP.Play();

        CameraVFX.Instance.ShakeCam();
        if (ball.IsSuperJumpAvaliable)
        {
            OnBallStartedToFall();
        }
    }

    private void OnSuperJumpCollision()
    {
        CameraVFX.Instance.PlayExplosion();
    }

    private void EnableSuperJump()
    {
        if (!hasSuperJumpEmission)
        {
            hasSuperJumpEmission = true;
            particlesWithEmissionControl.Foreach(EnableSuperJumpForeach);
        }
    }

    private void EnableSuperJumpForeach(ParticleSystem p, int i)
    {
        if (IsSuperJumpParticlesRange(i))
        {
            if (p.isStopped)
                p.Play();
            else
            {
                var emission = p.emission;
                emission.rateOverTime = startRateOverTime[i];
            }
        }
    }

    private bool IsSuperJumpParticlesRange(int i)
    {
        return ball.IsDestroyerJump || i < particlesWithEmissionControl.Length - 1;
    }

    private void StopSuperJumpParticles()
    {
        if (hasSuperJumpEmission)
        {
            Debug.Log("Reset superJump");
            particlesWithEmissionControl.Foreach(StopSuperJumpParticlesForeach);
            hasSuperJumpEmission = false;
        }
    }

    private void StopSuperJumpParticlesForeach(ParticleSystem p, int i)
    {
        p.Stop();
    }

    private void OnBallStartedToFall()
    {
        hasSuperJumpEmission = false;
        particlesWithEmissionControl.Foreach(DisableSuperJumpForeach);
    }

    private void DisableSuperJumpForeach(ParticleSystem p, int i)
    {
        if (IsSuperJumpParticlesRange(i))
        {
            var emission = p.emission;
            emission.rateOverTime = 0;
        }
    }

    private void OnThemeChanged(ColorTheme theme)
    {
        currentGradient.mode = ParticleSystemGradientMode.RandomColor;
        currentGradient = new ParticleSystem.MinMaxGradient(
            theme.ball.top * colorMultiplier, 
            theme.ball.bottom * colorMultiplier);
        groundCollisionP.SetStartColor(currentGradient);
        destroyP.SetStartColor(currentGradient);
        particlesWithEmissionControl[particlesWithEmissionControl.Length - 1].SetStartColor(currentGradient);
    }
}
