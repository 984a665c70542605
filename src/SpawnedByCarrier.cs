using UnityEngine;
using System;

[Serializable]
public class SpawnedByCarrier : MonoBehaviour {
	// Makes the spawned object a child of the carrier that spawned it.
	public void AttachTo(Transform carrier){
		transform.parent = carrier;
	}
}
