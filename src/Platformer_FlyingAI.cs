using UnityEngine;
using System.Collections;
using System; //serializable
using Boo.Lang;
using System.Collections.Generic; //arrays, collections
using System.Text; //StringBuilder

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody))]
[Serializable]
public class Platformer_FlyingAI : MonoBehaviour{
	public Animation animatedObject; //real animated character model
	public AI_State[] aiStates; //AI states with animation, duration, sound etc.
	public float movementSpeed = 10;
	public int life = 10; //Carrier's life
	public int playerDamage = 10; //How much damage Player get when hit Carrier
	public float pushForce = 30; //How strong Carrier pushes Player when hit it
	public GameObject[] spawnPrefabs; //Prefabs it spawns
	public Vector3 spawnPointOffset; //Carrier's spawn point offset
	public float spawnFrequency = 1; // Carriers spawns every X seconds
	public int spawnQuantity = 5; //how many aircrafts spawns
	public int spawnMaxAtOnce = 2;
	
	private AI_Action currentAction; //Current AI action
	private int currentStateId; // to which of these states we are switching to
	private float currentStateEndTime;
	private Action actionDelegateFunction;
	
	private float timeToSpawn;
	private int spawnedNum;
	private float initialHeight;
	private GameObject spawnedClone;
	
	public PlayMakerFSM theFSM;

	void Start(){
		rigidbody.constraints = RigidbodyConstraints.FreezeRotation
					   | RigidbodyConstraints.FreezePositionZ;
		rigidbody.isKinematic = true;
		// Faces -X (yaw 270). Turning negates the yaw.
		transform.rotation = Quaternion.LookRotation(Vector3.left);
		timeToSpawn = Time.time + spawnFrequency;	
		// Height that TakeOff returns to.
		initialHeight = transform.position.y;
		
		ChangeActionTo(AI_Action.Patrol);
		
		// broadcasting Lifebar after spawning
		gameObject.BroadcastMessage("UpdateLifeBar", life, SendMessageOptions.DontRequireReceiver);
	}
	
	void FixedUpdate(){
		if(rigidbody.velocity.y < 0.5f && !animatedObject.animation.isPlaying){
			if(aiStates[currentStateId].animationClip){
				animatedObject.Play(aiStates[currentStateId].animationClip.name);
			}			
		}
		// Set by ChangeActionTo. Start calls it before the first FixedUpdate.
		actionDelegateFunction();
	}
	
	public void ChangeActionTo(AI_Action newAction){
		// Takes the first state of that type. With no match, currentStateId keeps the previous
		// state.
		for(int i=0; i < aiStates.Length; i++){
			if(aiStates[i].type == newAction){
				currentStateId = i;
				break;
			}
		}
		currentAction = newAction;
		currentStateEndTime = Time.time + aiStates[currentStateId].duration;
		
		//animation
		if(aiStates[currentStateId].animationClip)
			animatedObject.CrossFade(aiStates[currentStateId].animationClip.name);
		
			//sound
		if(aiStates[currentStateId].sound){
			audio.clip = aiStates[currentStateId].sound;
			audio.loop = aiStates[currentStateId].loopSound;
			audio.Play();
		}
		
		#region switching actions
		// Only Rest, Die and Patrol set a delegate. Other actions leave the previous one running.
		switch(currentAction)
		{
		case AI_Action.Rest:
			actionDelegateFunction = Rest;
			break;
		
		case AI_Action.Die:
			actionDelegateFunction = Die;
			break;
		
		case AI_Action.Patrol:
			actionDelegateFunction = Patrol;
			break;
		
		//attack not needed
		
		default:
			Debug.Log("Doesn't support that");
			break;
		}
		#endregion
	}
	
	#region AI states
	public void Spawn(){
		// Spawned clones are tagged Enemy, so this waits until only one tagged object remains.
		if(GameObject.FindGameObjectsWithTag("Enemy").Length == 1 && spawnedNum >= spawnQuantity){ 
			//if Carrier is the only enemy on the scene and spawnLimit hit -> switch to Rest and End FSM
			rigidbody.isKinematic = false;
			ChangeActionTo(AI_Action.Rest);
		}
		else if(timeToSpawn < Time.time && spawnedNum < spawnQuantity){ 
			//else normaly spawn something
			int numToSpawn = UnityEngine.Random.Range(0, spawnMaxAtOnce + 1);
			// The integer Random.Range excludes the max, hence the + 1: 0 to spawnMaxAtOnce. On
			// zero the timer isn't reset, so the next step tries again.
			for(int i=0; i < numToSpawn; i++){
				int which = UnityEngine.Random.Range(0, spawnPrefabs.Length);
				// Empty prefab slots don't count toward spawnQuantity.
				if(!spawnPrefabs[which]){
					Debug.Log ("Don't have spawnPrefab!");
					continue;
				}
				
				spawnedNum++;
				spawnedClone = Instantiate(spawnPrefabs[which], transform.position + spawnPointOffset, transform.rotation) as GameObject;
				spawnedClone.tag = "Enemy";
				(spawnedClone.AddComponent("SpawnedByCarrier") as SpawnedByCarrier).AttachTo(transform); //atach spawned UFO to Carrier
				timeToSpawn = Time.time + spawnFrequency;
			}
		}
	}
	
	public void Rest(){
		if(currentStateEndTime < Time.time){
			rigidbody.isKinematic = true;
			// Takes off once; the climb's end switches back to Patrol.
			actionDelegateFunction = delegate {};
			StartCoroutine(TakeOff());
		}
	}
	
	public IEnumerator TakeOff(){
		while(Mathf.Abs(transform.position.y - initialHeight) > 0.05f){
			// The factor grows with movementSpeed. At speed 10 and 60 fps, each frame closes
			// about 17% of the gap, so the climb slows near the target.
			float newHeight = Mathf.Lerp(transform.position.y, initialHeight, Time.deltaTime*movementSpeed);
			Vector3 newPosition = transform.position;
			newPosition.y = newHeight;
			transform.position = newPosition;
			yield return null;
		}
		
		// Resets the quota so the next patrol spawns again.
		spawnedNum = 0;
		rigidbody.isKinematic = true;
		ChangeActionTo(AI_Action.Patrol);
	}
	
	public void Die(){
		// Removing this script stops FixedUpdate from calling Die again. The object goes after the
		// Die duration.
		Destroy(gameObject, aiStates[currentStateId].duration);
		Destroy(this);
	}
	
	public void Patrol(){
		Move(movementSpeed);
		if(currentStateEndTime < Time.time){
			// Negating yaw reverses facing: 270 becomes -90, which is 90, so -X turns to +X.
			float newRotation = -transform.localEulerAngles.y;
			Vector3 newRotationV= transform.localEulerAngles;
			newRotationV.y = newRotation;
			transform.localEulerAngles = newRotationV;
			// Re-entering Patrol restarts the timer, so it turns every Patrol duration.
			ChangeActionTo(AI_Action.Patrol);
		}
		
		Spawn();
	}
	
	#endregion
	
	#region other scripts
	public void Move(float speed){
		RaycastHit hit = new RaycastHit();
		
		// moving
		transform.Translate(Vector3.forward * speed * Time.deltaTime);
		
		// checking collision for roatation
		if(Physics.Raycast(transform.position, transform.forward, out hit, 1)){
			Debug.DrawRay(new Vector3(transform.position.x, transform.position.y + collider.bounds.extents.y/2, transform.position.z), transform.forward, Color.red);
			
			// check collision again because the first one is trigger and if there is an enemy in front if it it's going to 1. destroy him and 2. now he thinks that he need to rotate
			if(Physics.Raycast(new Vector3(transform.position.x, transform.position.y + collider.bounds.extents.y/2, transform.position.z), transform.forward, 1)){
				float newRotation = -transform.localEulerAngles.y;
				Vector3 newRotationV= transform.localEulerAngles;
				newRotationV.y = newRotation;
				transform.localEulerAngles = newRotationV;
			}
		}
	}
	
	// Damage for Player when hit Carrier
	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "Player"){
			// Counts as a bottom hit while the player's centre is no more than the carrier's
			// half-height above its centre.
			if(collision.transform.position.y - transform.position.y <= collider.bounds.extents.y){ // bottom hit
				collision.gameObject.BroadcastMessage("ApplyDamage", playerDamage); // damage to Player
				
				// Assumes at least one contact.
				ContactPoint point = collision.contacts[0];
				collision.gameObject.rigidbody.AddForce(-point.normal * pushForce,ForceMode.Impulse); //push Player
			}else{//top hit			
				if(currentAction == AI_Action.Rest && !rigidbody.isKinematic){ // damage for Carrier when hit Player on the bottom
					BroadcastMessage("ApplyDamage", playerDamage);
				}else{ // damage for Player when hit Carrier on the top
					collision.gameObject.BroadcastMessage("ApplyDamage", playerDamage); 
				}
				
				// what happens when Player hit Carrier on the top and on the bottom
				if(!rigidbody.isKinematic){ // push Player up is Carrier is moving
					collision.gameObject.rigidbody.AddForce(Vector3.up * pushForce/4,ForceMode.Impulse); //push Player up
				}
				else{ // push Player forward if Carrier is staying
					collision.gameObject.rigidbody.AddForce(Vector3.left * pushForce/5,ForceMode.Impulse); //push Player forward
				}
			}
		}
	}
	
	void OnCollisionStay(Collision collision) {
        // Contact effects repeat every physics step while touching, not once.
        OnCollisionEnter(collision);
    }
	
	public void ApplyDamage(int amount) {
		life -= amount; //take damage
		// Clamped so the life bar never gets a negative value.
		if(life < 0)
			life = 0;
		
		gameObject.BroadcastMessage("UpdateLifeBar", life, SendMessageOptions.DontRequireReceiver);
		
		// death
		if(life <= 0){
			if(theFSM != null)
				theFSM.Fsm.Event("ZalczaniePaneluWin");
			
			rigidbody.isKinematic = false; //make AI fall down, so he can be destroyed
			ChangeActionTo(AI_Action.Die);
		}
	}
	#endregion
}

[Serializable]
public class AI_State{
	public AI_Action type;
	/// <summary>
	/// Duration is in seconds and read from the first state matching an action.
	/// </summary>
	public float duration;
	
	//self-explanatory
	public AnimationClip animationClip;
	public AudioClip sound;
	public bool loopSound;
}
