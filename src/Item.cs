/*
 * A pooled collectible that spins when its Upd is called and, on collection, hides itself and
 * raises EventOnItemDestroyed for its manager.
 */
using UnityEngine;

public class Item : MonoBehaviour, IPoolable
{
	private const float rotationSpeed = 90f;

	public event System.Action EventOnItemDestroyed;

	public void OnGet()
	{

	}

	public void OnPool()
	{

	}

	public virtual void OnCollect()
	{
		gameObject.SetActive(false);
		EventOnItemDestroyed?.Invoke();
	}

	public virtual void Upd()
	{
		// Spins 90 degrees per second about Y.
		transform.Rotate(0f, rotationSpeed * Time.deltaTime, 0f);
	}
}
