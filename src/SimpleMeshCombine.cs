/*
 * Stores serialized settings only: listed game objects, a result object, a mesh name and three
 * flags.
 */
using UnityEngine;
using System;

[AddComponentMenu("Simple Mesh Combine")]
[Serializable]
public class SimpleMeshCombine : MonoBehaviour {
	public GameObject[] combinedGameOjects;
	public GameObject combined;
	public string meshName = "Combined_Meshes";
	public bool _advanced = false;
	public bool _savedPrefab = false;
	public bool _generateLightmapUV;
}
