// Does the host's part: builds a level in code, runs its frames with the stand-in engine and acts as the player.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

GameObject Make(string name, string tag, float x, float y) {
	var g = new GameObject(name) { tag = tag };
	g.transform.position = new Vector3(x, y, 0);
	g.AddComponent<BoxCollider>();
	return g;
}
DamageFX Body(GameObject g) {
	g.AddComponent<Rigidbody>();
	g.AddComponent<ParticleSystem>();
	return g.AddComponent<DamageFX>();
}
// Each clip is named after its action, so the frame loop can find the current state by asking the
// Animation which clip name is playing; each sound is named "<action> sound".
AI_State State(AI_Action type, float duration) => new AI_State { type = type, duration = duration, loopSound = true,
	animationClip = new AnimationClip { name = type.ToString() }, sound = new AudioClip { name = type + " sound" } };

// The frame loop treats every other Enemy-tagged object as a spawned clone, so the carrier must be
// the only Enemy built here.
GameObject carrier = Make("Carrier", "Enemy", 0, 5);
var ai = carrier.AddComponent<Platformer_FlyingAI>();
ai.aiStates = new[] { State(AI_Action.Patrol, 2), State(AI_Action.Rest, 1.5f), State(AI_Action.Die, 1) };
ai.animatedObject = new GameObject("Model").AddComponent<Animation>();
ai.animatedObject.transform.parent = carrier.transform;
ai.movementSpeed = 2;
ai.life = 20;
ai.spawnQuantity = 3;
ai.spawnPrefabs = new[] { new GameObject("UFO"), null };
ai.theFSM = new GameObject("FSM").AddComponent<PlayMakerFSM>();
carrier.AddComponent<ParticleSystem>();
carrier.AddComponent<DamageFX>();
Make("Wall", "Untagged", -4, 5);

GameObject player = Make("Player", "Player", 20, 0);
DamageFX playerFX = Body(player);
playerFX.blinkingObject = player.AddComponent<Renderer>();
playerFX.blinkingObject.material.color = new Color(1, 1, 1);
GameObject ghost = Make("Ghost", "Player", 30, 0);
DamageFX ghostFX = Body(ghost);
carrier.AddComponent<IgnoreCollisionWith>().ignoredColliders = new Collider[] { ghostFX.collider };

// Zeroing the velocity stops the stub's physics from carrying the object on after the move, since
// it moves each non-kinematic body by its velocity every step; g must have a Rigidbody.
void Put(GameObject g, float x, float y) {
	g.transform.position = new Vector3(x, y, 0);
	g.rigidbody.velocity = default;
}

string state = null;
// Under the stub's Transform.forward, yaw 270 faces -x, so a turn is printed only once the heading
// differs from that.
float yaw = 270;
int life = ai.life;
Color colour = playerFX.blinkingObject.material.color;
for (int frame = 1; frame < 5000; frame++) {
	Engine.Step(0.02f);
	string t = $"{Time.time:0.00}s";
	if (!carrier) {
		Console.WriteLine($"{t} the carrier is removed");
		break;
	}
	Vector3 at = carrier.transform.position;
	// A destroyed script reads as false while its object can still exist; the loop then only waits
	// for the object itself to go.
	if (!ai)
		continue;
	// First throws if no state's clip is playing, so the AI must have started one of them by the
	// end of the first step.
	string now = ai.aiStates.First(s => ai.animatedObject.IsPlaying(s.animationClip.name)).type.ToString();
	if (now != state) {
		Console.WriteLine($"{t} carrier {now}: plays '{now}' and '{ai.audio.clip.name}'");
		if (now == "Rest") {
			// With the carrier at height 2 and the player at 2.9, the unit boxes overlap by 0.1 on
			// y and fully on x and z, so they touch on y at the next step.
			Put(carrier, at.x, 2);
			Put(player, at.x, 2.9f);
			Console.WriteLine($"{t} it falls to {carrier.transform.position}; the player lands on it");
		}
	}
	state = now;
	if (carrier.transform.localEulerAngles.y != yaw)
		Console.WriteLine($"{t} carrier turns at {at} to yaw {yaw = carrier.transform.localEulerAngles.y}");
	// Destroy only queues the clone, which is removed by the end of the next Engine.Step, so each
	// clone is listed once; its parent must be set, or the line below throws.
	foreach (GameObject ufo in GameObject.FindGameObjectsWithTag("Enemy").Where(g => g != carrier)) {
		Console.WriteLine($"{t} {ufo.name} spawned at {ufo.transform.position}, child of {ufo.transform.parent.gameObject.name}; the player destroys it");
		Object.Destroy(ufo);
	}
	if (ai.life != life)
		Console.WriteLine($"{t} carrier hit: life {life = ai.life}, particles {carrier.GetComponent<ParticleSystem>().isPlaying}");
	if (playerFX.blinkingObject.material.color != colour)
		Console.WriteLine($"{t} player colour {colour = playerFX.blinkingObject.material.color}, velocity {player.rigidbody.velocity}");
	// The extra Step handles the ghost's contact with the carrier at once and moves time 0.02 s
	// past the printed t; the ghost is then sent back out of reach.
	if (frame == 50) {
		Put(ghost, at.x, 4.5f);
		Engine.Step(0.02f);
		Console.WriteLine($"{t} the ghost, ignored by the carrier's collider, touches it: hurt {ghostFX.fx.isPlaying}");
		Put(ghost, 30, 0);
	}
	// Height 4.1 overlaps the carrier's unit box while the carrier's centre lies between 3.1 and
	// 5.1.
	if (frame == 100)
		Put(player, at.x, 4.1f);
}

Mesh[] meshes = Triangles.GetMeshes(200, 200);
Console.WriteLine($"Triangles.GetMeshes(200, 200): {meshes.Length} meshes of {string.Join(" and ", meshes.Select(m => m.triangles.Length / 3))} triangles");
Triangles.Cleanup();
