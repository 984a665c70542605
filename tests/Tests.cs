using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The stand-in engine keeps its scene in static state, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Takes what the carrier sends to a player or a life bar.
public class Receiver : MonoBehaviour {
	/// <summary>
	/// lifeBar stays at -1 until UpdateLifeBar arrives, so the value shows whether the message was
	/// sent.
	/// </summary>
	public float damage;
	public int lifeBar = -1;
	void ApplyDamage(float amount) => damage += amount;
	void UpdateLifeBar(int life) => lifeBar = life;
}

public class Tests {
	StringWriter log = new StringWriter();

	public Tests() {
		Engine.Reset();
		Console.SetOut(log);
	}

	static GameObject Box(string tag, float x, float y) {
		var g = new GameObject(tag) { tag = tag };
		g.transform.position = new Vector3(x, y, 0);
		g.AddComponent<BoxCollider>();
		return g;
	}

	static AI_State State(AI_Action type, float duration) =>
		new AI_State { type = type, duration = duration, loopSound = true, animationClip = new AnimationClip { name = type.ToString() }, sound = new AudioClip { name = type + " sound" } };

	/// <summary>
	/// Patrol lasts 4 s, and Rest and Die 1 s each; the Model child carries the Animation, and one
	/// UFO prefab is ready to spawn.
	/// </summary>
	static Platformer_FlyingAI Carrier(float speed = 2) {
		var ai = Box("Enemy", 0, 5).AddComponent<Platformer_FlyingAI>();
		ai.aiStates = new[] { State(AI_Action.Patrol, 4), State(AI_Action.Rest, 1), State(AI_Action.Die, 1) };
		ai.animatedObject = new GameObject("Model").AddComponent<Animation>();
		ai.animatedObject.transform.parent = ai.transform;
		ai.movementSpeed = speed;
		ai.spawnPrefabs = new[] { new GameObject("UFO") };
		return ai;
	}

	static Receiver Player(float x, float y) {
		GameObject player = Box("Player", x, y);
		player.AddComponent<Rigidbody>();
		return player.AddComponent<Receiver>();
	}

	static GameObject[] Clones(Platformer_FlyingAI ai) => GameObject.FindGameObjectsWithTag("Enemy").Where(g => g != ai.gameObject).ToArray();

	static void Run(float seconds) {
		for (int i = 0; i < seconds * 50; i++)
			Engine.Step(0.02f);
	}

	[Fact]
	public void PatrolMovesAtItsSpeedTurnsWhenItEndsAndAtAWall() {
		Platformer_FlyingAI ai = Carrier(2.5f);
		Run(1);
		Assert.Equal(-2.5f, ai.transform.position.x, 2);
		Assert.Equal(270, ai.transform.localEulerAngles.y);
		Assert.True(ai.animatedObject.IsPlaying("Patrol"));
		Assert.Equal("Patrol sound", ai.audio.clip.name);
		Assert.True(ai.audio.isPlaying && ai.audio.loop);
		// At 4.1 s in all, just past the 4 s Patrol, the heading is expected to have flipped to
		// 90, facing +x.
		Run(3.1f);
		Assert.Equal(90, ai.transform.localEulerAngles.y);
		// The wall is 1.2 ahead in the +x direction the carrier now faces, and a single frame must
		// turn it back to 270.
		Box("Wall", ai.transform.position.x + 1.2f, 5);
		Engine.Step(0.02f);
		Assert.Equal(270, ai.transform.localEulerAngles.y);
	}

	[Fact]
	public void SpawnsTaggedChildClonesWithinItsLimitsAndSkipsEmptySlots() {
		Platformer_FlyingAI ai = Carrier();
		ai.spawnMaxAtOnce = 1;
		ai.spawnQuantity = 3;
		ai.spawnPrefabs = new GameObject[] { null };
		Run(1.5f);
		Assert.Contains("Don't have spawnPrefab!", log.ToString());
		Assert.Empty(Clones(ai));
		ai.spawnPrefabs = new[] { new GameObject("UFO") };
		// Over 8 s, each frame may add at most one clone, and the total is expected to end at
		// spawnQuantity, 3.
		for (int i = 0; i < 400; i++) {
			int before = Clones(ai).Length;
			Engine.Step(0.02f);
			Assert.InRange(Clones(ai).Length - before, 0, 1);
		}
		Assert.Equal(3, Clones(ai).Length);
		Assert.All(Clones(ai), clone => Assert.Same(ai.transform, clone.transform.parent));
	}

	[Fact]
	public void RestsWhenAloneThenClimbsBackSoonerAtHigherSpeedAndPatrolsAgain() {
		int Climb(float speed) {
			// Climb runs twice in one test, so it resets the scene itself; the constructor's reset
			// covers only the first run.
			Engine.Reset();
			Platformer_FlyingAI ai = Carrier(speed);
			ai.spawnMaxAtOnce = 1;
			ai.spawnQuantity = 1;
			Run(2);
			Assert.Single(Clones(ai));
			Object.Destroy(Clones(ai)[0]);
			Run(0.04f);
			Assert.True(ai.animatedObject.IsPlaying("Rest"));
			Assert.False(ai.rigidbody.isKinematic);
			// The stub has no gravity, so the drop is made by hand, three units below the starting
			// height of 5.
			ai.transform.position = new Vector3(ai.transform.position.x, 2, 0);
			Run(1);
			int frames = 0;
			for (; !ai.animatedObject.IsPlaying("Patrol"); frames++)
				Engine.Step(0.02f);
			Assert.Equal(5, ai.transform.position.y, 0.05);
			Assert.True(ai.rigidbody.isKinematic);
			Run(3);
			Assert.Single(Clones(ai));
			return frames;
		}
		// One take-off: each frame closes 0.02 * speed of the gap of 3, until 0.05 is left.
		Assert.Equal(new[] { 50, 101 }, new[] { Climb(4), Climb(2) });
	}

	[Fact]
	public void ContactHurtsAndPushesThePlayerOrTheRestingCarrier() {
		Platformer_FlyingAI ai = Carrier();
		ai.playerDamage = 3;
		Receiver player = Player(20, 0);
		// Touch sets the player straight above the carrier's centre (below for a negative value)
		// and zeroes its velocity, so the velocity read after the step comes from that contact
		// alone; at ±0.9 the unit boxes overlap by 0.1 on y and fully on x and z.
		void Touch(float above) {
			player.transform.position = ai.transform.position + new Vector3(0, above, 0);
			player.rigidbody.velocity = default;
			Engine.Step(0.02f);
		}
		Touch(-0.9f);
		Assert.Equal(3, player.damage);
		Assert.Equal(new Vector3(0, -30, 0), player.rigidbody.velocity);
		Touch(0.9f);
		Assert.Equal(6, player.damage);
		Assert.Equal(new Vector3(-6, 0, 0), player.rigidbody.velocity);
		Touch(20);
		ai.spawnQuantity = 0;
		Touch(20);
		Touch(0.9f);
		// The player takes nothing this time, and the carrier's life drops by 3 from the 10 that
		// the life-bar test starts at, to 7.
		Assert.Equal(6, player.damage);
		Assert.Equal(7, ai.life);
		Assert.Equal(new Vector3(0, 7.5f, 0), player.rigidbody.velocity);
	}

	[Fact]
	public void DamageStopsAtZeroReachesTheLifeBarAndKillsAfterTheDieDuration() {
		// Each pass resets the scene, so the FSM stub's logged event can only come from the second
		// pass.
		foreach (bool fsm in new[] { false, true }) {
			Engine.Reset();
			Platformer_FlyingAI ai = Carrier();
			GameObject carrier = ai.gameObject;
			var bar = new GameObject("Bar").AddComponent<Receiver>();
			bar.transform.parent = ai.transform;
			if (fsm)
				ai.theFSM = new GameObject("FSM").AddComponent<PlayMakerFSM>();
			Engine.Step(0.02f);
			ai.ApplyDamage(4);
			Assert.Equal(6, bar.lifeBar);
			ai.ApplyDamage(50);
			Assert.Equal(0, ai.life);
			Assert.Equal(0, bar.lifeBar);
			Assert.Equal(fsm, log.ToString().Contains("FSM event: ZalczaniePaneluWin"));
			Assert.False(ai.rigidbody.isKinematic);
			Engine.Step(0.02f);
			// One frame later the script reads false while its GameObject still exists; the object
			// is expected to be gone once the 1 s Die duration has passed.
			Assert.True(!ai && carrier);
			Run(1.1f);
			Assert.True(!carrier);
		}
	}

	[Fact]
	public void DamageFXPlaysItsParticlesAndBlinks() {
		var hero = new GameObject("Hero");
		var particles = hero.AddComponent<ParticleSystem>();
		var fx = hero.AddComponent<DamageFX>();
		fx.blinkingObject = hero.AddComponent<Renderer>();
		var white = new Color(1, 1, 1);
		fx.blinkingObject.material.color = white;
		Engine.Step(0.02f);
		Assert.Same(particles, fx.fx);
		// The stub's ParticleSystem starts with both flags true, so this checks that DamageFX
		// switched them off when it started.
		Assert.False(particles.playOnAwake || particles.isPlaying);
		hero.BroadcastMessage("ApplyDamage", 10);
		Engine.Step(0.02f);
		Assert.True(particles.isPlaying);
		Assert.Equal(Color.red, fx.blinkingObject.material.color);
		Run(0.5f);
		Assert.Equal(white, fx.blinkingObject.material.color);
	}

	[Fact]
	public void ListedCollidersTouchTheCarrierUnharmed() {
		Platformer_FlyingAI ai = Carrier();
		// Both players overlap the carrier, 0.5 above its centre; only the one that is not listed
		// is expected to take the contact damage of 10.
		Receiver listed = Player(0, 4.5f), other = Player(0, 4.5f);
		ai.gameObject.AddComponent<IgnoreCollisionWith>().ignoredColliders = new[] { listed.collider };
		Engine.Step(0.02f);
		Assert.Equal(0, listed.damage);
		Assert.Equal(10, other.damage);
	}

	[Fact]
	public void TrianglesBuildGridMeshesAndRebuildOnlyWhenNeeded() {
		Mesh[] meshes = Triangles.GetMeshes(200, 200);
		Assert.Equal(new[] { 21666, 18334 }, meshes.Select(m => m.triangles.Length / 3));
		Assert.Equal(new Vector2(0.005f, 0.005f), meshes[0].uv2[201 * 3 + 2]);
		Assert.Equal(new Vector2(0.33f, 0.54f), meshes[1].uv2[0]);
		// The same size gives back the same cached array until one of its meshes is destroyed.
		Assert.Same(meshes, Triangles.GetMeshes(200, 200));
		Object.DestroyImmediate(meshes[1]);
		Assert.NotSame(meshes, Triangles.GetMeshes(200, 200));
		Mesh[] wide = Triangles.GetMeshes(6, 4), tall = Triangles.GetMeshes(4, 6);
		Assert.NotSame(wide, tall);
		Assert.Equal(new Vector2(0.25f, 1 / 6f), tall[0].uv2[5 * 3]);
		Triangles.Cleanup();
		Assert.True(!tall[0]);
	}
}
