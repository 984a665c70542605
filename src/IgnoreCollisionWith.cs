/*
 * At start, turns off physics collisions between this object's collider and each listed collider.
 */
using UnityEngine;
using System;

[Serializable]
public class IgnoreCollisionWith : MonoBehaviour {
	public Collider[] ignoredColliders;
	
	void Start ()
	{
		foreach(Collider collider in ignoredColliders){
			Physics.IgnoreCollision(collider.collider, this.collider);
		}
	}
}
