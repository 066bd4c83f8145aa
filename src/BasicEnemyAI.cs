/*
 * Moves an enemy across the NavMesh toward the object tagged "Player", and stops it to raise the
 * animator's Attack flag once it is within the agent's stopping distance. FixedUpdate does the
 * steering each physics step, but lets the agent move only while the animator is in its "run"
 * state. It then flips the "Gfx" child to face the heading and passes the speed to the animator.
 * OnMeleeHitStart opens the melee collider for one physics step, OnRangedFire spawns a bullet
 * aimed at the player, and OnDie starts a shrink that ends in destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class BasicEnemyAI : MonoBehaviour
{
	public GameObject bullet;
	public float bulletSpeed;

	public AudioClip meleeHitSound;
	public AudioClip rangedShotSound;

	protected NavMeshAgent navmeshAgent;
	protected Transform m_Cam;
	protected Animator animator;
	protected GameObject player;
	protected Transform meleeRoot;
	protected CapsuleCollider meleeCollider;
	protected bool isDying;

	public int score = 1;
	public int damage = 1;

	protected float bulletFireHeight = 1.5f;

	protected virtual void Start()
	{
		// The player may be absent, and every later use of player checks for that first.
		player = GameObject.FindGameObjectWithTag("Player");
		navmeshAgent = GetComponent<NavMeshAgent>();
		animator = GetComponentInChildren<Animator>();
		meleeRoot = transform.Find("MeleeRoot");
		if (meleeRoot != null)
		{
			meleeCollider = meleeRoot.GetComponentInChildren<CapsuleCollider>();
		} else {
			// Without a "MeleeRoot" child the collider comes from a "MeleeHit" child instead, so
			// one of the two has to exist.
			meleeCollider = transform.Find("MeleeHit").GetComponent<CapsuleCollider>();
		}

		if (animator != null)
		{
			// Advances the animator by a hundredth of a second up front, before FixedUpdate first
			// reads its current state.
			animator.Update(0.01f);
		}
	}

	public void OnHit(int damage)
	{
		if (player)
		{
			player.GetComponent<ThirdPersonUserControl>().OnEnemyHit();
		}
		if (animator != null)
		{
			animator.SetTrigger("Hit");
		}
	}

	public void OnDie()
	{
		// Because of this guard, repeated calls add the score only once, and FixedUpdate switches
		// to the shrink branch from then on.
		if (!isDying)
		{
			GameObject.Find("Score").GetComponent<ScoreHandler>().AddScore(score);

			isDying = true;
			navmeshAgent.enabled = false;
			navmeshAgent.velocity = Vector3.zero;
			GetComponent<Collider>().enabled = false;
		}
	}

	protected virtual void FixedUpdate()
	{
		var graphicsTransform = transform.Find("Gfx");

		if (isDying)
		{
			// dying
			navmeshAgent.enabled = false;
			navmeshAgent.velocity = Vector3.zero;
			var scale = graphicsTransform.localScale;
			// Shrinks x and y by 10% each step. From a scale of 1 it falls under 0.01 after 44
			// steps, and the object is then destroyed.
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
			// The 0.01 margin counts an agent that halted exactly at stoppingDistance as in range.
			if (delta.magnitude < navmeshAgent.stoppingDistance + 0.01f)
			{
				attack = true;
			}

			if (animator != null)
			{
				// Movement depends on the animation: in any state other than "run" the agent is
				// stopped and its velocity zeroed, so it does not slide.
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

				if (meleeRoot != null && attack)
				{
					if(!animator.GetCurrentAnimatorStateInfo(0).IsName("attack"))
					{
						// if not yet attacking, rotate towards player
						var angle = Vector3.Angle(Vector3.left, delta);
						// Vector3.Angle is unsigned (0 to 180), so delta.z supplies the sign. For
						// example, a player straight toward -z gives 90, which becomes -90.
						if (delta.z < 0) angle = -angle;
						meleeRoot.rotation = Quaternion.AngleAxis(angle, Vector3.up);
					}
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
				// When stopped, facing follows the direction to the player; otherwise it follows
				// the agent's own x velocity.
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
			// Flips when scale.x and deltaX share a sign, so scale.x ends up with the opposite
			// sign to the heading; a deltaX of zero leaves it as it is.
			graphicsTransform.localScale = new Vector3(-graphicsTransform.localScale.x, graphicsTransform.localScale.y, graphicsTransform.localScale.z);
		}

		if (animator != null)
		{
			if (speed > 0)
			{
				animator.SetInteger("Direction", 1);
				// Any motion reports at least 0.2, so a speed of 0.05 is sent as 0.2.
				animator.SetFloat("Velocity", Math.Max(speed, 0.2f));
			} else {
				animator.SetInteger("Direction", 0);
				animator.SetFloat("Velocity", speed);
			}
			animator.SetBool("Attack", attack);
		}
	}

	public virtual void OnObjectHitMelee(GameObject go)
	{
		// Contains matches any tag that has "Player" in it, not just an exact tag.
		if (go.tag.Contains("Player"))
		{
			go.BroadcastMessage("OnHit", damage);
			SoundManager.instance.PlayOneShot(meleeHitSound, 1);
		}
	}

	public void OnMeleeHitStart()
	{
		meleeCollider.enabled = true;
		// HitTimer closes the collider after the next physics step, so a swing can connect only in
		// that window.
		StartCoroutine(HitTimer());
	}

	public virtual void OnRangedFire()
	{
		if (player != null)
		{
			GameObject proj = Instantiate(bullet);
			proj.transform.position = transform.FindDeepChild("muzzle_node").position;
			{
				// figure out the fire point
				Ray r0 = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(proj.transform.position));
				// 1.5 is a height estimate
				Plane plane = new Plane(Vector3.down, bulletFireHeight);
				float d;
				// This is the plane y = bulletFireHeight. Cutting the camera ray through the
				// muzzle's screen point puts the bullet at that height while it still appears at
				// the drawn muzzle. If the ray misses the plane, the muzzle position is kept.
				if (plane.Raycast(r0, out d))
				{
					proj.transform.position = r0.GetPoint(d);
				}
			}

			Vector3 playerPos = player.transform.position;
			playerPos.y = bulletFireHeight;// aim higher
			// When the plane hit succeeded, both ends sit at bulletFireHeight, so the bullet
			// travels level.
			Vector3 delta = playerPos - proj.transform.position;

			BulletLogic bl = proj.GetComponent<BulletLogic>();
			if (bl != null)
			{
				bl.targetTag = "Player";
				bl.damage = damage;
				bl.velocity = delta.normalized * bulletSpeed;
			}

			SoundManager.instance.PlayOneShot(rangedShotSound, 1);
		}
	}

	IEnumerator HitTimer()
	{
		// Resumes after the next physics step has run, which gives the collider one step of
		// contact checks.
		yield return new WaitForFixedUpdate();

		meleeCollider.enabled = false;
	}
}
