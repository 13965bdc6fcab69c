/*
 * Moves a ball around a stack of helix cylinders. Its place is an angle fraction from 0 to 1
 * around the current cylinder, advanced every frame. A jump is integrated vertically under gravity
 * and followed by squash-and-rebound damping on landing. Input, Helix and DestroyerManager events
 * start normal jumps, super jumps and destroyer jumps. While the ball is airborne, Logic tests the
 * next cylinder for a hit or a pass and hands it over as the current cylinder. Consecutive counted
 * landings build toward a super jump. Awake leaves the component disabled until the first helix
 * reset runs Initialize.
 */
using MyColors;
using UnityEngine;

[RequireComponent(typeof(BallParticlesManager))]
public class BallMovement : MonoBehaviour {
    #region ===== Inspector =====
    [Header("References")]
    [SerializeField] PositioinIndicator posIndicator = null;
    [SerializeField] Renderer ballRenderer = null;
    [SerializeField] float jumpSpeed = 0f;

    [Header("Movement settings")]
    [Range(0, 1)] [SerializeField] float dstFromCenter = 0.5f;
    [Range(0, 1)] [SerializeField] float startPos = 0.5f;
    [SerializeField] float groundSpeed = 1f;

    [Header("Jump settings")]
    [SerializeField] float gravity = -9.81f;
    [SerializeField] float jumpForce = 3.75f;
    [SerializeField] float dampingThreshold = 0.1f;

    [Header("Physics")]
    [Range(0, 1)] [SerializeField] float bouncy = 0.1f;
    [SerializeField] float bending = 0.1f;
    [SerializeField] float maxBending = 0.25f;
    [SerializeField] float bendingIntesity = 0.1f;
    [Range(0, 1)] [SerializeField] float resistance = 0.5f;
    [Range(0, 1)] [SerializeField] float bendingSlowing = 0.5f;
    [SerializeField] float jittering = 0.13f;
    [SerializeField] float jitteringSpeed = 1f;
    [Header("Rotation")]
    [SerializeField] Transform rotator = null;

    [Header("SuperJump")]
    [SerializeField] float superjumpDestroyLength = 0.03125f;
    [SerializeField] int superJumpCount = 4;
    #endregion

    float speed;
    Cylinder currCylinder;
    State state;
    bool isGrounded = true;
    Vector3 ground, dir;
    float currPosition;
    float xAngle;
    float step;
    public PositioinIndicator PosIndicator => posIndicator;
    public float Radius => dstFromCenter;
    public int SuperJumpCount => superJumpCount;
    /// <summary>
    /// The setter caches the cylinder's surface point as ground and half its z scale as the radius
    /// vector. step is the ratio of Helper.Circumference for the track radius to that for the
    /// ball's half height, and it drives the rolling. halfStartScale must already be set, which
    /// ResetBall ensures by initializing first.
    /// </summary>
    Cylinder CurrCylinder{
        get => currCylinder;
        set{
            var t = value.transform;
            ground = t.GetSurfacePosition();
            dir = new Vector3(0, 0, t.localScale.z / 2);
            step = Helper.Circumference(t.localScale.x / 2 * dstFromCenter) / Helper.Circumference(halfStartScale.y);
            currCylinder = value;
        }
    }
    public Vector3 Ground => ground;
    public float CurrentPos => currPosition;
    bool isInGroundContact = false;
    float jitteringTime = 0.0f;
    bool isFinalBounce = false;
    float initialCollisionVelocity;
    float bendingElapsedTime;
    float bendingTime;
    float bendingAcceleration;
    /// <summary>
    /// The half scale shrunk by bending times speed, with the factor clamped to 0..1. For example,
    /// bending 0.1 and velocity 4 leave 60% of the size.
    /// </summary>
    Vector3 HalfBendScale => halfStartScale * (1 - Mathf.Clamp01(bending * Mathf.Abs(Velocity)));
    Vector3 halfStartScale;
    float velocity;
    public float Velocity{
        get => velocity;
        // EventOnChangedDir fires when velocity goes from nonnegative to negative, which is the
        // jump apex. A super jump with no further super jump pending reports expiry at that same
        // moment.
        private set{
            if(velocity >= 0 && value < 0 ){
                EventOnChangedDir?.Invoke();
                if(isSuperJumpNow && !isSuperJumpAvaliable){
                    EventOnSuperBallExpiried?.Invoke();
                }
            }
            velocity = value;
        }
    }
    /// <summary>
    /// A jump is allowed on the ground, or while touching the ground during a landing bounce, and
    /// only when Helix has a next cylinder.
    /// </summary>
    bool CanJump => (state != State.JUMP || isInGroundContact)
        && Helix.Instance.Next != null;

    bool isCylinderPassed = false;
    bool cylinderCollisionWasHandled = false;
    bool isDamping = false;
    bool isDestroyerJump = false;
    public bool IsDestroyerJump { 
        get => isDestroyerJump;
        private set => isDestroyerJump = value;
    }
    bool isSuperJumpAvaliable = false;
    public bool IsSuperJumpAvaliable{
        get => isSuperJumpAvaliable;
        private set{
            isSuperJumpAvaliable = value;
            if(value){
                EventOnSuperJumpAvaliable?.Invoke();
            }else{
                EventOnSuperJumpNotAvaliable?.Invoke();
                superJumpStrike = 0;
            }
        }
    }
    bool isSuperJumpNow = false;
    public bool IsSuperJumpNow => isSuperJumpNow;

    int superJumpStrike = 0;
    public int SuperJumpStrike {
        get => superJumpStrike;
        private set{
            // While a super jump is available, increases are ignored but the event still fires
            // with the unchanged count. Otherwise the value is clamped to 0..superJumpCount.
            // Reaching the cap outside a super jump makes one available; with a count of 4, the
            // fourth counted landing does it.
            if(!IsSuperJumpAvaliable || value < superJumpStrike){

                superJumpStrike = Mathf.Clamp(value, 0, superJumpCount);
                if(superJumpStrike >= superJumpCount && !isSuperJumpNow){
                    IsSuperJumpAvaliable = true;
                }
            }
            EventOnStrikeChanged?.Invoke(superJumpStrike);
        }
    }

    #region ===== Events =====
    public event System.Action EventOnCurrentCylinderPassed, EventOnInitialized, EventOnReseted, EventOnGameOver, EventOnDestroy;
    public event System.Action EventOnGroundCollision, EventOnBallGrounded, EventOnDumpingEnded;
    public event System.Action EventOnStartJump, EventOnSuperJumpAvaliable, EventOnSuperJumpNotAvaliable, EventOnSuperJumpCollision, EventOnSuperBallExpiried, EventOnSuperJumpReseted, EventOnSuperJump;
    public event System.Action<bool> EventOnDestroyerDestroyedCylinder;
    public event System.Action EventOnDestroyerCollected;
    public event System.Action EventOnChangedDir;
    public event System.Action<int> EventOnStrikeChanged;
    #endregion

    bool isInteractalbe = false;
    public bool IsInteractable {
        get => isInteractalbe;
        private set {
            isInteractalbe = value;
            // Every set to false raises EventOnGameOver, including repeated ones.
            if(!value && EventOnGameOver != null){
                EventOnGameOver();
            }
        }
    }

    void Awake () {
        Helix.Instance.EventOnHelixGenerated += () => ResetBall(true);
        Singleton<SecondChanceView>.Instance.EventOnSecondChanceYes += () => ResetBall(false);
        Helix.Instance.EventOnCurrentCylinderDestroyed += OnPreviousCylinderDestroyed;
        Helix.Instance.EventOnNextCylinderActivated += OnHelixPutNextCylinder;
        InputHandler.Instance.EventOnJump += OnJump;
        InputHandler.Instance.EventOnSuperJump += OnSuperJump;
        Singleton<DestroyerManager>.Instance.EventOnDestroyerJustCollected += OnDestroyerCollected;
        // Update does nothing until ResetBall enables the component after the helix is generated.
        this.enabled = false;
    }

    bool isInitialized = false;
    void Initialize(){
        posIndicator.EventOnIndicatorCleared += OnPosIndicatorCleared;
        // The half scale is captured at the first reset, and every later reset restores the scale
        // from it.
        halfStartScale = transform.localScale / 2;
        isInitialized = true;
        EventOnInitialized?.Invoke();
    }

    void ResetBall(bool resetPosition){
        if(!isInitialized){
            Initialize();
        }
        if(!this.enabled)
            this.enabled = true;
        if(!ballRenderer.enabled)
            ballRenderer.enabled = true;
        speed = groundSpeed;
        CurrCylinder = Helix.Instance.Current;
        // A second chance passes false here, keeping the angle so the ball returns to the same
        // spot.
        if(resetPosition){
            currPosition = startPos;
            SetUpPosIndicator();
        }
        transform.position = CalculatePosition();
        transform.localScale = 2 * halfStartScale;
        // The field is zeroed directly so the setter's event and availability logic are skipped.
        // Setting IsSuperJumpAvaliable to false then raises NotAvaliable, and
        // EventOnSuperJumpReseted fires only when a super jump was pending.
        superJumpStrike = 0;
        if(IsSuperJumpAvaliable)
            EventOnSuperJumpReseted?.Invoke();            
        IsSuperJumpAvaliable = false;
        isInGroundContact = false;
        IsInteractable = true;
        state = State.GROUND;
        EventOnReseted?.Invoke();
    }

    void OnPreviousCylinderDestroyed(){
        posIndicator.gameObject.SetActive(false);
    }

    void OnHelixPutNextCylinder(){
        if(!IsSuperJumpAvaliable){
            posIndicator.gameObject.SetActive(true);
            SetUpPosIndicator();
        }
    }

    void Update () {
        // After game over, Logic keeps running only until both flags show the ball's end was
        // handled. A crash stops it at once, while a fall through a gap runs until the ball
        // reaches the lowered ground.
        if(IsInteractable || (!isCylinderPassed && !cylinderCollisionWasHandled)){
            Logic();
        }
    }

    void Logic(){
        var position = CalculatePosition();
        currPosition += Time.deltaTime * speed;
        // The angle wraps around: 0.98 plus 0.05 becomes 0.03.
        currPosition %= 1;
        posIndicator.P = currPosition;
        switch (state)
        {
            case State.JUMP: {
                var oldPos = transform.position;
                Vector3 scale = (transform.localScale / 2);
                if(!isCylinderPassed){
                    var nextCylinder = Helix.Instance.Next;
                    var cylTransform = nextCylinder.transform;
                    if(!cylinderCollisionWasHandled && nextCylinder.SphereCollision(transform, OnBallPassedCylinder)){
                        cylinderCollisionWasHandled = true;
                        // A hit during a super jump cuts segments at the mirrored angle 1 -
                        // currPosition instead of ending the game. The hit is handled only once
                        // per jump.
                        if(isSuperJumpNow){
                            nextCylinder.RemoveSegments(1 - currPosition, superjumpDestroyLength);
                            EventOnSuperJumpCollision?.Invoke();
                        }else{
                            ballRenderer.enabled = false;
                            EventOnDestroy?.Invoke();
                            IsInteractable = false;
                        }
                    }else if(cylTransform.GetSurfacePosition().y < oldPos.y - scale.y){
                        if (isDestroyerJump){
                            cylinderCollisionWasHandled = isCylinderPassed = Helix.Instance.CurrentIndex == lastDestroyerCylinder;
                            EventOnDestroyerDestroyedCylinder?.Invoke(cylinderCollisionWasHandled);
                        }else{
                            isCylinderPassed = true;
                        }
                        CurrCylinder = nextCylinder;
                        EventOnCurrentCylinderPassed?.Invoke();
                    }
                }
                var preVelocity = Velocity;
                // Damping after landing: the squash runs for bendingTime under a constant
                // deceleration, and velocity is integrated with the trapezoid rule over time
                // slowed by bendingSlowing. When the time runs out, a final bounce settles on the
                // ground; otherwise the ball rebounds.
                if(isDamping && !wasBallBounced){
                    var delta = Time.deltaTime * bendingSlowing;
                    bendingElapsedTime += delta;
                    if(bendingElapsedTime > bendingTime){
                        if(isFinalBounce){
                            Velocity = 0;
                            state = State.GROUND;
                            isDamping = false;
                            position.y = ground.y + halfStartScale.y;
                            scale = halfStartScale;
                        }else{
                            // The rebound speed is bouncy times the impact speed. For example, an
                            // impact at -5 with bouncy 0.1 rebounds at 0.5.
                            Velocity = -initialCollisionVelocity * bouncy;
                            position.y = oldPos.y + Velocity * Time.deltaTime;
                            wasBallBounced = true;
                            jitteringTime = 1;
                        }
                    }else{
                        Velocity = initialCollisionVelocity + bendingAcceleration * bendingElapsedTime;
                        var dValue = (preVelocity + velocity) / 2 * delta;
                        position.y = oldPos.y + dValue;
                    }
                }else{
                    Velocity += Time.deltaTime * gravity;
                    position.y = oldPos.y + Time.deltaTime * Velocity;
                }

                if(state == State.JUMP){

                    float moveValue;
                    if(!isInGroundContact || velocity > 0){
                        // PingPong is mapped to the range -1..1, so in the air the ball stretches
                        // and squeezes in proportion to its velocity.
                        var jitter = Mathf.PingPong(jitteringTime, 1) * 2 - 1;
                        moveValue = halfStartScale.y * (velocity * jittering * jitter);
                        jitteringTime += jitteringSpeed * Time.deltaTime;
                        scale = new Vector3(halfStartScale.x, halfStartScale.y + moveValue, halfStartScale.z);
                    }
                    // How far the ball's bottom is from the ground. A value of zero or below means
                    // it touches or overlaps.
                    moveValue = position.y - scale.y - ground.y;
                    if(moveValue <= 0){
                        if(!IsInteractable){
                            isCylinderPassed = cylinderCollisionWasHandled = true;
                            return;
                        }
                        // A falling normal jump where CurrCylinder.IsOnCylinder reports false
                        // drops the ground to -5. This ends the game and lets the ball fall until
                        // Logic stops.
                        if(velocity < 0 && !isGrounded && !isSuperJumpNow && !CurrCylinder.IsOnCylinder(1 - currPosition)){
                            ground.y = -5;
                            IsInteractable = isCylinderPassed = cylinderCollisionWasHandled = false;
                        }else{
                            // Squash: the overlap comes off the y scale and half of it is added to
                            // x and z. A moveValue of -0.2 lowers y by 0.2 and widens x and z by
                            // 0.1 each.
                            scale += new Vector3(-moveValue / 2, moveValue, -moveValue / 2);
                            if(velocity < 0){
                                if (!isDamping){
                                    if(isSuperJumpNow){
                                        isSuperJumpNow = false;
                                    }
                                    // A destroyer-jump landing with the indicator at or below 0
                                    // re-sets the strike unchanged, which still fires the strike
                                    // event. Every other first landing adds one.
                                    if(isDestroyerJump && posIndicator.P <= 0){
                                        isDestroyerJump = false;
                                        SuperJumpStrike = superJumpStrike;
                                    }else{
                                        isDestroyerJump = false;
                                        SuperJumpStrike ++;
                                    }
                                    speed = groundSpeed;
                                    isGrounded = true;
                                    isDamping = true;
                                    
                                    EventOnBallGrounded?.Invoke();
                                }
                                // True on the frame a rebound's rise turns into a fall. That
                                // starts a fresh squash even though the ball is still touching the
                                // ground.
                                var bounced = preVelocity > 0 && velocity < 0;
                                if(!isInGroundContact | bounced){
                                    float dstFromGround;
                                    // If the next rebound would be slower than dampingThreshold,
                                    // this is the final bounce. For example, velocity -0.8 with
                                    // bouncy 0.1 gives 0.08, which is below 0.1.
                                    if(-velocity * bouncy < dampingThreshold){
                                        isFinalBounce = true;
                                        initialCollisionVelocity = bounced ? -initialCollisionVelocity : -velocity;
                                        dstFromGround = halfStartScale.y - scale.y;
                                    }else{
                                        initialCollisionVelocity = velocity;
                                        dstFromGround = Mathf.Clamp(scale.y - halfStartScale.y +
                                            halfStartScale.y * (-velocity * resistance), 0, scale.y);
                                    }
                                    wasBallBounced = false;
                                    bendingElapsedTime = 0;
                                    // Constant deceleration to zero over a distance d takes t =
                                    // 2d/v. With d 0.1 and v -2 that is 0.1 s, and the
                                    // acceleration is 20.
                                    bendingTime = Mathf.Abs(2 * dstFromGround / initialCollisionVelocity);
                                    bendingAcceleration = -initialCollisionVelocity / bendingTime;
                                    if(!isInGroundContact){
                                        isInGroundContact = true;
                                        EventOnGroundCollision?.Invoke();
                                    }
                                }
                            }
                        }
                    }else{
                        isInGroundContact = false;
                    }
                }
                transform.localScale = scale * 2;
            }break;
        }
        // Rolls the mesh by speed times step full turns per second around its local x axis.
        rotator.Rotate(Time.deltaTime * speed * step * 360, 0,0, Space.Self);
        transform.position = position;
    }

    public static readonly Quaternion QuarterTurn = Quaternion.Euler(0, 90, 0);

    void OnBallPassedCylinder(Gap g){
        g.DestroyRuby();
    }


    enum State{
        GROUND,
        JUMP,
    }

    void OnJump(){
        OnJump(false);
    }

    void OnJump(bool isSuperJump){
        if(CanJump){
            // Each jump clears the landing and cylinder flags, so the next cylinder is tested
            // again from the start.
            isSuperJumpNow = isSuperJump;
            isDestroyerJump = false;
            isFinalBounce = false;
            isGrounded = false;
            isDamping = false;
            cylinderCollisionWasHandled = false;
            isCylinderPassed = false;
            state = State.JUMP;
            Velocity = jumpForce;
            speed = jumpSpeed;
            isInGroundContact = false;
            jitteringTime = 1;
            if(isSuperJump){
                EventOnSuperJump?.Invoke();
            }else{
                EventOnStartJump?.Invoke();
            }
        }
    }

    void OnSuperJump(){
        if(CanJump){
            isSuperJumpNow = true;
            // Clearing availability raises NotAvaliable and zeroes the strike before the jump
            // starts.
            IsSuperJumpAvaliable = false;
            OnJump(true);
        }
    }

    void SetUpPosIndicator(){
        posIndicator.SetUp(currPosition, dir.z * dstFromCenter, ground);
    }

    Vector3 CalculatePosition(){
        // The angle fraction becomes yaw, so 0.25 is 90 degrees. The ball is placed dstFromCenter
        // of the half depth out from the surface point and lifted by half its height. As a side
        // effect this also sets the ball's rotation.
        var rot = Quaternion.Euler(0, currPosition * 360, 0);
        transform.rotation = rot * QuarterTurn;
        var pos = ground + rot * (dir * dstFromCenter);
        pos.y += halfStartScale.y;
        return pos;
    }

    void OnPosIndicatorCleared(){
        if(!isSuperJumpAvaliable && !isDestroyerJump){
            // Losing the indicator ends the streak unless a super jump is pending or a destroyer
            // jump is under way.
            superJumpStrike = 0;
        }
    }

    int lastDestroyerCylinder = 0;
    bool wasBallBounced = false;

    void OnDestroyerCollected(int power){
        if(IsInteractable){
            isSuperJumpNow = true;
            // The target is the cylinder power steps ahead of the current one.
            lastDestroyerCylinder = Helix.Instance.CurrentIndex + power;
            isDestroyerJump = true;
            var ground = Helix.Instance.GetCylinder(lastDestroyerCylinder).transform.GetSurfacePosition().y;
            // The distance is the height from the ball's bottom to the target surface, plus the
            // apex height of a normal jump, v squared over 2|g|. With 3.75 and -9.81 that apex
            // height is about 0.717.
            var jumpDistance = ground - (transform.position.y - transform.localScale.y / 2) + - (jumpForce * jumpForce) / (2 * gravity);
            // This is the launch speed that rises exactly jumpDistance. It is written to the
            // field, so the Velocity setter's events do not fire.
            velocity = Mathf.Sqrt(-2 * gravity * jumpDistance);
            EventOnDestroyerCollected?.Invoke();
        }
    }
}
