/*
 * Runs the same chase and facing logic as BasicEnemyAI, without turning a melee root, and adds a
 * summon cycle. A countdown in FixedUpdate sets the animator's Summoning flag every summonInterval
 * seconds. The flag stays set until OnSummon clears it and spawns four minions through
 * LevelManager.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class Boss0AI : BasicEnemyAI
{
	public GameObject minion;
	/// <summary>
	/// Because this starts at zero, the first physics step that has an animator requests a summon
	/// at once.
	/// </summary>
	float summonTime = 0;
	public float summonInterval = 10.0f;
	protected override void Start()
	{
		base.Start();
	}

	public float attackInterval = 2.0f;

	protected override void FixedUpdate()
	{
		var graphicsTransform = transform.Find("Gfx");

		if (isDying)
		{
			// dying
			navmeshAgent.enabled = false;
			navmeshAgent.velocity = Vector3.zero;
			var scale = graphicsTransform.localScale;
			scale.x *= 0.9f;
			scale.y *= 0.9f;
			graphicsTransform.localScale = scale;
			if (Math.Abs(graphicsTransform.localScale.x) < 0.01f)
			{
				Destroy(this.gameObject);
			}
			return;
		}

		bool attack = false;
		float speed = 0;
		float deltaX = 0;

		if (player != null)
		{
			Vector3 playerPos = player.transform.position;
			Vector3 delta = playerPos - transform.position;
			if (delta.magnitude < navmeshAgent.stoppingDistance + 0.01f)
			{
				attack = true;
			}

			if (animator != null)
			{
				if (!attack && animator.GetCurrentAnimatorStateInfo(0).IsName("run"))
				{
					navmeshAgent.isStopped = false;
					navmeshAgent.SetDestination(playerPos);
				}
				else
				{
					// Don't go running, don't move
					navmeshAgent.isStopped = true;
					navmeshAgent.velocity = Vector3.zero;
				}
			}
			else
			{
				// if for some reason there is no animator, just make the monster run towards the player
				navmeshAgent.SetDestination(playerPos);
			}

			speed = navmeshAgent.velocity.magnitude;
			if (navmeshAgent.isStopped)
			{
				deltaX = delta.x;
			}
			else
			{
				deltaX = navmeshAgent.velocity.x;
			}
		}
		
		// face the direction they are headed
		if (graphicsTransform.localScale.x > 0 && deltaX > 0 || graphicsTransform.localScale.x < 0 && deltaX < 0)
		{
			graphicsTransform.localScale = new Vector3(-graphicsTransform.localScale.x, graphicsTransform.localScale.y, graphicsTransform.localScale.z);
		}

		if (animator != null)
		{
			if (speed > 0)
			{
				animator.SetInteger("Direction", 1);
				animator.SetFloat("Velocity", Math.Max(speed, 0.2f));
			} else {
				animator.SetInteger("Direction", 0);
				animator.SetFloat("Velocity", speed);
			}

			// if it's time to summon, summon
			summonTime -= Time.fixedDeltaTime;
			if (summonTime <= 0)
			{
				summonTime = summonInterval;
				animator.SetBool("Summoning", true);
			}

			// don't attack if summoning
			else
			{
				// Attack is left unchanged only on the step that requests a summon; later steps
				// update it as usual, even while Summoning is still true.
				animator.SetBool("Attack", attack);
			}
		}
	}

	public void OnSummon()
	{
		// Ends the summon state, then makes four identical SpawnEnemyAtRandom calls for minion.
		animator.SetBool("Summoning", false);
		LevelManager.instance.SpawnEnemyAtRandom(minion, false);
		LevelManager.instance.SpawnEnemyAtRandom(minion, false);
		LevelManager.instance.SpawnEnemyAtRandom(minion, false);
		LevelManager.instance.SpawnEnemyAtRandom(minion, false);
	}
}
