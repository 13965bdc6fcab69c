/*
 * Builds a stack of gap-cut cylinders on each Generate and stretches the helix column to cover
 * them. It reports every cylinder to listeners so item managers can place items. Afterwards it
 * reacts to ball and animator events. Those handlers advance CurrentIndex, hide passed cylinders
 * and move pool slot 0 into their place. The pool and currentIndex are the shared state, and both
 * are reset by Generate.
 */
using UnityEngine;

[RequireComponent(typeof(PaintableVertexColor))]
public class Helix : Singleton<Helix>
{
	[Header("Root Settings")]
	[SerializeField] private float lowerShift = 2f;
	[SerializeField] private float topShift = 0f;
	[SerializeField] private Vector3 cylinderScale = new Vector3(1f, 0.15f, 1f);
	[SerializeField] private int cylinderSegments = 32;

	[Header("Cylinder Settings")]
	[SerializeField] private Cylinder cylinderPrefab;

	[Header("Generation Settings")]
	[SerializeField] private int minLevelHeight = 6;
	[SerializeField] private int randomLevelHeight = 3;
	[SerializeField, Range(0f, 1f)] private float aditionalRandomHeightByLevel = 0.1f;
	[SerializeField] private float cylindersDst = 0.5f;
	
	public event System.Action EventOnCurrentCylinderDestroyed;
	public event System.Action EventOnNextCylinderActivated;

	public event System.Action EventOnStartBuilding;
	public event System.Action<Cylinder> EventOnBuiltTopCylinder;
	public event System.Action<GapInfo[], int> EventOnBuiltNextCylinder;
	public event System.Action EventOnLastCylinder;
	public event System.Action EventOnHelixGenerated;

	private MonoBehaviourBatchPool<Cylinder> pool;
	private PaintableVertexColor paint;
	private bool isInitialized;

	private int startHeight;
	public int Height => startHeight;

	private int currentIndex;
	public int CurrentIndex
	{
		get
		{
			return currentIndex;
		}
		private set
		{
			if(value == pool.ActiveCount - 1)  //We are going to hit last cylinder so raise the event
			{	
				EventOnLastCylinder?.Invoke();
			}
			currentIndex = value;
		}
	}
	public Cylinder Current => pool.Get(CurrentIndex);
	/// <summary>
	/// Returns null when the current cylinder is the top active one.
	/// </summary>
	public Cylinder Next => (pool.ActiveCount) > CurrentIndex + 1 ? pool.Get(CurrentIndex + 1) : null;

	/// <summary>
	/// Fraction of active cylinders passed, e.g. index 3 of 8 gives 0.375.
	/// </summary>
	public float Progress => (float)currentIndex / pool.ActiveCount;

	protected override void Awake()
	{
		base.Awake();

		var ball = Ball.Instance.BallMovement;
		ball.EventOnBallGrounded += OnBallGrounded;
		ball.EventOnStartJump += OnBallStartJump;
		ball.EventOnSuperJump += OnBallStartJump;
		ball.EventOnDestroyerDestroyedCylinder += OnBallDestroyerDestroyedCylinder;

		CylinderAnimator.Instance.EventOnPutNextCylinder += PutNextCylinder;

		InputHandler.Instance.EventOnContinueGame += Generate;
		InputHandler.Instance.EventOnGoToMenu += Generate;
		MyColors.ThemeManager.Instance.EventOnThemeChanged += OnColorThemeChanged;
		SecondChanceView.Instance.EventOnSecondChanceYes += OnSecondChance;
	}

	private void Start()
	{
		Generate();
	}

	private void Initialize()
	{
		paint = GetComponent<PaintableVertexColor>();
		// The pool starts with the largest base height; it grows in Get when a level needs more.
		pool = new MonoBehaviourBatchPool<Cylinder>(cylinderPrefab, minLevelHeight + randomLevelHeight);

		isInitialized = true;
	}

	private void Generate()
	{
		if (!isInitialized) Initialize();

		CurrentIndex = 0;

		var level = Game.Instance.Level;

		// With 6, 3, level 10 and both randoms at 0.5, the height is 6 + 1.5 + 0.5 = 8 cylinders.
		startHeight = (int)(minLevelHeight + randomLevelHeight * Random.value + level * Random.value * aditionalRandomHeightByLevel);

		Vector3 localScale = transform.localScale;
		// For 8 cylinders, the height is 7*0.5 + 2 + 0 + 0.15 = 5.65.
		localScale.y = (startHeight - 1) * cylindersDst + lowerShift + topShift + cylinderScale.y;
		transform.localScale = localScale;
		// The centre is 0.75 for that case, so the column runs from -2.075 to 3.575. That covers
		// the first cylinder at y 0 and the top one at 3.5, plus the shifts and half a cylinder.
		transform.position = new Vector3(0f, localScale.y / 2f - lowerShift - cylinderScale.y / 2f, 0f);

		Vector3 position = Vector3.zero;

		// Restarts handing out cylinders from pool slot 0, so slot i is always cylinder i of this
		// helix.
		pool.StartBatch();

		EventOnStartBuilding?.Invoke();
		for (int i = 0; i < startHeight; i++)
		{
			Cylinder nextCylinder = pool.Get();

			// The bottom cylinder gets no gaps and reports null gap info to listeners.
			GapInfo[] gapInfo = i != 0 ? GapGenerator.Instance.Generate(1f / cylinderSegments) : null;
			nextCylinder.Create(gapInfo, cylinderSegments);

			nextCylinder.Scale = cylinderScale;
			nextCylinder.Position = position;

			position.y += cylindersDst;

			EventOnBuiltNextCylinder?.Invoke(gapInfo, i);
			if (i == startHeight - 1) EventOnBuiltTopCylinder?.Invoke(nextCylinder);
		}
		// Hides cylinders left over from a taller previous helix.
		pool.EndBatch();

		EventOnHelixGenerated?.Invoke();
	}

	private void OnBallGrounded()
	{
		// Requires a cylinder above the current one; Get(int) indexes the list directly.
		CylinderAnimator.Instance.FadeIn(pool.Get(CurrentIndex + 1).transform.position);
	}

	/// <summary>
	/// Moves up one cylinder, hides the one now reached and shows slot 0 at its position instead.
	/// </summary>
	private void PutNextCylinder()
	{
		CurrentIndex++;

		var passedCyl = pool.Get(CurrentIndex);
		passedCyl.gameObject.SetActive(false);

		var newCyl = pool.Get(0);
		newCyl.gameObject.SetActive(true);
		newCyl.Position = passedCyl.Position;

		EventOnNextCylinderActivated?.Invoke();
	}

	/// <summary>
	/// Handles both normal and super jumps by hiding slot 0 and fading it out where it stood.
	/// </summary>
	private void OnBallStartJump()
	{
		DeactivateCylinder(0);
		CylinderAnimator.Instance.FadeOut(pool.Get(0).Position);
	}

	private void OnBallDestroyerDestroyedCylinder(bool itsLastCylinder)
	{
		// Compares the current cylinder's position with slot 0's, so the current one is hidden
		// only if slot 0 is not sitting in its place.
		if (pool.Get(currentIndex).transform.position != pool.Get(0).transform.position) //Destroyer isn't jumped on cylinder
		{
			DeactivateCylinder(currentIndex);
			CylinderAnimator.Instance.FadeOutParticles(pool.Get(currentIndex).Position);
		}

		if (!itsLastCylinder) CurrentIndex++; //Don't go to next cylinder on the last cylinder
	}

	private void DeactivateCylinder(int index)
	{
		pool.Get(index).gameObject.SetActive(false);
		EventOnCurrentCylinderDestroyed?.Invoke();
	}

	private void OnColorThemeChanged(MyColors.ColorTheme theme)
	{
		// Only cylinders of the current batch are recoloured; hidden leftovers keep their old
		// colours.
		for (int i = 0; i < pool.ActiveCount; i++)
		{
			pool.Get(i).paint.SetColors(theme.cylinder, theme.gap);
		}
		paint.Color = theme.helix;
	}

	private void OnSecondChance()
	{
		pool.Get(0).gameObject.SetActive(true);
	}

	public Cylinder GetCylinder(int index)
	{
		return pool.Get(index);
	}
}
