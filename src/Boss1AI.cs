/*
 * Follows BasicEnemyAI's chase and facing logic, without melee rotation, and replaces the ranged
 * attack. OnRangedFire gives a SkullBulletLogic projectile a start point at the muzzle, an end
 * point at the player's position when it fires, a splash range and a speed. This replaces the base
 * class's level velocity and camera-projected start, and no shot sound is played.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class Boss1AI : BasicEnemyAI
{
	protected override void Start()
	{
		base.Start();
		// Needs an object named "Arena" carrying a LevelManager to exist when Start runs.
		waveManager = GameObject.Find("Arena").GetComponent<LevelManager>();
	}
	LevelManager waveManager;
	float summonTime = 0;

	public float splashRange;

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
				// As in the base class, the agent moves only while the animator is in "run".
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
			animator.SetBool("Attack", attack);
		}
	}

	public override void OnRangedFire()
	{
		if (player != null)
		{
			GameObject proj = Instantiate(bullet);
			proj.transform.position = transform.FindDeepChild("muzzle_node").position;
			// Assumes the bullet prefab has a SkullBulletLogic component, since its fields are set
			// without a check.
			SkullBulletLogic bl = proj.GetComponent<SkullBulletLogic>();

			Vector3 playerPos = player.transform.position;
			bl.targetTag = "Player";
			bl.damage = damage;
			bl.startPos = proj.transform.position;
			// endPos keeps the player's full position, height included, because no fire-height
			// adjustment is made here.
			bl.endPos = playerPos;
			bl.range = splashRange;
			bl.speed = bulletSpeed;
		}
	}
}
