using UnityEngine;
using UnityEngine.AI;

public abstract class BasicEnemy : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Each subclass must implement its own death handling, given the damage value.
	/// </summary>
	public abstract void OnDie(int damage);
}
