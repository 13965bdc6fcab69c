/*
 * Base for managers that place pooled items on a helix while it is built. On start of building, it
 * creates the pool on first use and opens a batch. The subclass places items per cylinder. When
 * generation ends, unused items are hidden. Each new item is wired to OnItemCollected, and the
 * item itself calls PlayItemDestroyParticles on collection.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ItemManager<T, S> : Singleton<S> where T : Item where S: ItemManager<T, S>
{
	[Header("Particles")]
	[SerializeField] private int startPoolSize = 5;

	[Header("Settings")]
	[SerializeField] protected float spawnPosition = 0.425f;

	[Header("References")]
	[SerializeField] protected T itemPrefab = null;
	[SerializeField] protected ParticleSystem collectParticles = null;

	[Header("Audio")]
	[SerializeField] protected AudioClip acOnCollect = null;

	protected bool isInitialized;
	protected MonoBehaviourBatchPool<T> pool;
	protected List<T> topRubies = new List<T>();

	protected abstract void OnBuiltNextCylinder(GapInfo[] gapInfo, int index);

	protected virtual void Initialize()
	{
		// The callback runs for every instance, including later growth, so all items report
		// collection.
		pool = new MonoBehaviourBatchPool<T>(itemPrefab, startPoolSize, OnInstantiateItem);

		isInitialized = true;
	}

	protected override void Awake()
	{
		base.Awake();

		Helix helix = Helix.Instance;
		helix.EventOnStartBuilding += OnStartHelixBuilding;
		helix.EventOnBuiltNextCylinder += OnBuiltNextCylinder;
		helix.EventOnHelixGenerated += OnBuilt;
	}

	protected virtual void OnStartHelixBuilding()
	{
		if (!isInitialized) Initialize();
		// Recycles all items each build, so items from the previous helix are reused from index 0.
		pool.StartBatch();
	}

	protected virtual void OnBuilt()
	{
		pool.EndBatch();
	}

	protected virtual void OnInstantiateItem(T item)
	{
		item.EventOnItemDestroyed += OnItemCollected;
	}

	protected virtual void OnItemCollected()
	{
		AudioManger.Instance.Play(acOnCollect);
	}

	public virtual void PlayItemDestroyParticles(Vector3 pos)
	{
		// Moves this manager to the collect point before playing its particle system.
		transform.position = pos;
		collectParticles.Play();
	}
}
