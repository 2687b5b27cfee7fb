using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Builds fur as stacked copies of this object's mesh, each pushed further out along the normals,
/// one child GameObject per layer.
/// </summary>
public class FurGenerator : SceneObject 
{
	
	
	/// <summary>
	/// Default Layers to 12 and length to 1, gravity direction to down.
	/// </summary>
	// Default values:
	public int layers = 12;
	public float length = 1f;
	public Vector3 gravityDirection = Vector3.down;
	
	/// <summary>
	/// Show Debug lines, currebntly only works with Static Meshes.
	/// </summary>
	public bool showDebug = false;
	
	/// <summary>
	/// Enable this if you are generating this asset on a skinned mesh.
	/// </summary>
	public bool isAnimatedMesh = false;
	
	/// <summary>
	/// Simply turn on Real time probes if used in a reflection probe.
	/// </summary>
	public bool realTimeProbes = false;
	
	/// <summary>
	/// Fur shader material we should use.
	/// </summary>
	public Material furMaterial;
	
	public int uvAmount= 0;
	public int uv1Amount = 0;
	public int uv2Amount = 0;
	public Camera gameCamera;
	
	public int curObjectLayer = 0;
	
	public bool m_cacheFur = false;
	
	// For Shell Generation
	public List<GameObject> furShells = new List<GameObject>();
	Mesh curFurMesh = null;
	MeshFilter curFurMeshFilter = null;
	MeshRenderer curMeshRenderer = null;
	SkinnedMeshRenderer curSkinnedMesh = null;
	public bool generatedShells = false;
	Vector3[] tempVerts = null;

	public string m_furLayerPrefix = "FurLayer";
	
	/// <summary>
	/// Only ever lowers the layer count; a larger n is ignored. It takes effect on the next shell
	/// build.
	/// </summary>
	public void ReduceLayersTo(int n){
		if(layers <= n) {
			return;
		}
		layers = n;
	}
	
	/// <summary>
	/// Registers a shell under its layer name so a later FurGenerator using the same prefix can
	/// reuse it.
	/// </summary>
	void CacheLayer(string key, GameObject obj) 
	{
		if(!m_cacheFur) {
			return; // No Caching
		}
		ObjectCache cache = Game.Acquire<ObjectCache>();
		
		if(cache == null) {
			return; // Nothing to cache in this model.
		}
		
		cache.AddFur(key, obj);
	}
	
	/// <summary>
	/// Reuses cached shells only when every layer from 1 to layers is found; any gap returns false
	/// and the caller rebuilds all of them.
	/// </summary>
	bool CachedLayers()
	{
		if(!m_cacheFur) {
			return false; // No Caching
		}		
		
		ObjectCache cache = Game.Acquire<ObjectCache>();
		
		if(cache == null) {
			return false; // Nothing to cache in this model.
		}
		
		// Cached shells are rebound to this object's skeleton when both this object and the
		// cached shell have a SkinnedMeshRenderer.
		SkinnedMeshRenderer parentRend = transform.GetComponent<SkinnedMeshRenderer>();
		// Cleared before the search, so a partial match leaves the shells found so far in the list
		// for the caller to destroy.
		furShells.Clear();
		for(int i = 0;i < layers;i++) {
			// Must match the name given in GenerateShells, e.g. "FurLayer_3" for layer index 2.
			string layerName = m_furLayerPrefix + "_" + (i+1).ToString();
			
			// Search!
			GameObject obj = cache.FindFur(layerName);
			
			if(obj != null) {
				SkinnedMeshRenderer rend = obj.GetComponent<SkinnedMeshRenderer>();
				if(rend != null && parentRend != null) {
					rend.bones = parentRend.bones;
					rend.rootBone = parentRend.rootBone;
				}
				 
				// Give it the right parent
				obj.transform.parent = transform;
				
				// Enable it again
				obj.SetActive(true);
				
				// Renderer
				if(obj.GetComponent<Renderer>() != null) {
					obj.GetComponent<Renderer>().enabled = true;
				}
				
				// Store into our elist. that is all
				furShells.Add(obj);
			} else {
				return false;
			}
		}
		return true;
	}


	/*
	 * We need to setup the FurShells laters, since its possible that the Entity mgt gets called.
	 * */
	public override void FirstUpdate() 
	{
		// On platforms without fur support no shells are built and furShells stays as it was.
		if(PlatformCaps.SupportsFur() == false) {
			return;
		}
		
		// Cache:		
		// Try using cache, its most likely that all layers are present already.
		if(!CachedLayers()) {
			// Destroy all layers again		
			for(int i = 0; i < furShells.Count; i++) {
				// These are the cached shells a partial match picked up; they are destroyed so the
				// rebuild starts from an empty list.
				var obj = furShells[i];
				DestroyImmediate(obj);
			}
			
			furShells.Clear();
			for(int i = 0; i < layers; i++) {
				GenerateShells(i);
			}
		}
		
		// RealtimeProbe Fixer :(
		if(furShells.Count > 0 && realTimeProbes) {
			for(int i = 0; i < furShells.Count; i++) {
				GameObject child = furShells[i];
				
				// Any missing shell or renderer stops the loop and returns early, which also skips
				// the layer assignment below.
				if(child) {
					if(!isAnimatedMesh) {
						var render = child.transform.GetComponent<MeshRenderer>();
						if(render) {
							render.useLightProbes = true;
						} else {
							return;
						}
					} else {
						var skin = child.transform.GetComponent<SkinnedMeshRenderer>();
						if(skin) {
							skin.useLightProbes = true;
						} else {
							return;
						}
					}
				} else {
					return;
				}
			}
		}
		
		// Shells are given this object's layer; GenerateShells sets "Default", so this is what
		// finally applies.
		for(int b = 0; b < furShells.Count; b++) {
			furShells[b].layer = curObjectLayer;
		}
	}

	/// <summary>
	/// Builds one shell for a zero-based layer index; if no mesh is found it does nothing and adds
	/// no shell.
	/// </summary>
	public void GenerateShells(int layer) 
	{
		// Setup shells
		if(isAnimatedMesh == false) {
			
			// Source components are looked up once and kept for the remaining layers.
			if(curFurMesh == null || curFurMeshFilter == null || curMeshRenderer == null) {
				curMeshRenderer = transform.GetComponent<MeshRenderer>();
				curFurMeshFilter = transform.GetComponent<MeshFilter>();
				
				if(curFurMeshFilter != null) {
					curFurMesh = curFurMeshFilter.sharedMesh;
				} else {
					return; // No Mesh to generate shells for.
				}
			}
		} else {
			if(curSkinnedMesh == null) {
				curSkinnedMesh = transform.GetComponent<SkinnedMeshRenderer>();
				
				if(curSkinnedMesh == null) {
					return; // No Mesh to generate shells for.
				}
			}
		}
		
		// Static Mesh
		if(isAnimatedMesh == false) {
			
			Mesh newMesh = new Mesh();
						
			Vector3[] verts = new Vector3[curFurMesh.vertexCount];
			Color[] vertColorArray = new Color[curFurMesh.vertexCount];		
			Vector3[] normals = new Vector3[curFurMesh.normals.Length];
			int[] triangles = new int[curFurMesh.triangles.Length];
		
			Vector2[] uvs = new Vector2[curFurMesh.uv.Length];
			Vector2[] uvs1 = new Vector2[curFurMesh.uv2.Length];
			
			verts = curFurMesh.vertices;
			normals = curFurMesh.normals;
			triangles = curFurMesh.triangles;
			
			// It's possible to have 4 uvs channels, lightmapping(uv1,uv2) and other games(uv3,uv4)
			uvs = curFurMesh.uv;
			uvAmount = curFurMesh.uv.Length;
			uv1Amount = curFurMesh.uv2.Length;
			uv2Amount = curFurMesh.uv2.Length;
			
			if(curFurMesh.uv2.Length > 0) {
				uvs1 = curFurMesh.uv2;
			}
			
			// Setup Vertex Colors
			for(int i = 0; i < vertColorArray.Length; i++) {
				// Red channel holds the shell's height from 0 to 1; with 12 layers, index 2 gives
				// 3/12 = 0.25.
				float i_layer = ((float)(layer+1) / (float)layers);
				Color col = new Color(i_layer, 0f, 0f, 1f);
			
				vertColorArray[i] = col;			
			}
			
			// Push the shell out along the normals.
			for(int i = 0;i < verts.Length;i++) {
					// Offset grows linearly with the layer; length 1 with 12 layers puts index 2
					// at 0.25 units out.
					verts[i] += normals[i] * ((length / layers) * (layer+1));		
			}
			
			newMesh.MarkDynamic();
			newMesh.Optimize();
			newMesh.vertices = verts;
			newMesh.normals = normals;
			
			newMesh.triangles = triangles;
			newMesh.tangents = curFurMesh.tangents;
			
			newMesh.colors = vertColorArray;
			newMesh.uv = uvs;
			newMesh.uv2 = uvs1;
			
			// Name doubles as the cache key read by CachedLayers.
			newMesh.name = m_furLayerPrefix + "_" + (layer+1).ToString();
			GameObject fur = new GameObject(newMesh.name);

			fur.transform.parent = transform;
			fur.transform.position = Vector3.zero;
			fur.transform.localPosition = Vector3.zero;			
			fur.transform.localScale = new Vector3(1f, 1f, 1f);			
			
			fur.layer = LayerMask.NameToLayer("Default");
			
			MeshRenderer rendFur = fur.AddComponent<MeshRenderer>();
			rendFur.material = furMaterial;

			MeshFilter filter = fur.AddComponent<MeshFilter>() as MeshFilter;
			filter.sharedMesh = newMesh;

			
			FurRenderQueue renderqueue = fur.AddComponent<FurRenderQueue>() ;
			
			if(renderqueue) {
				// Each outer shell gets a higher render queue than the ones inside it, so they
				// draw inside-out: 3010, 3011, and so on.
				renderqueue.queue += layer;
			}
			
			furShells.Add(fur);
			
			// Has no effect unless m_cacheFur is set and an ObjectCache exists.
			CacheLayer(newMesh.name, fur);
			
		} else { // Animated Mesh
			
			Mesh newMesh = new Mesh();
						
			if(curSkinnedMesh != null) {
				Vector3[] verts = curSkinnedMesh.sharedMesh.vertices;
				Vector3[] normals = curSkinnedMesh.sharedMesh.normals;
				Vector4[] tangents = curSkinnedMesh.sharedMesh.tangents;
				Vector2[] uvs = curSkinnedMesh.sharedMesh.uv;
				Vector2[] uvs1 = curSkinnedMesh.sharedMesh.uv2;
				int[] triangles = curSkinnedMesh.sharedMesh.triangles;
				Color[] vertColorArray = new Color[verts.Length];
				
				Matrix4x4[] bindPose = curSkinnedMesh.sharedMesh.bindposes;
				BoneWeight[] boneWeights = curSkinnedMesh.sharedMesh.boneWeights;
				
				
				
				// Apply different UV Maps:
				uvAmount = curSkinnedMesh.sharedMesh.uv.Length;
				uv1Amount = curSkinnedMesh.sharedMesh.uv2.Length;
				uv2Amount = curSkinnedMesh.sharedMesh.uv2.Length;
				
				
				// Setup Vertex Colors
				for(int i = 0; i < vertColorArray.Length; i++) {
					float i_layer = ((float)(layer+1) / (float)layers);
					Color col = new Color(i_layer, 0f, 0f, 1f);
				
					vertColorArray[i] = col;			
				}
				
				// Push the shell out along the normals.
				for(int i = 0;i < verts.Length;i++) {
						verts[i] += normals[i] * ((length / layers) * (layer+1));						
				}
				
				newMesh.MarkDynamic();
				newMesh.Optimize();
				newMesh.vertices = verts;
				newMesh.normals = normals;
				newMesh.triangles = triangles;
				newMesh.tangents = tangents;
				
				newMesh.colors = vertColorArray;
				newMesh.uv = uvs;
				newMesh.uv2 = uvs1;
				
				// Bind poses and bone weights are copied so the shell deforms with the same bones
				// as the source mesh.
				newMesh.bindposes = bindPose;
				newMesh.boneWeights = boneWeights;

				newMesh.name = m_furLayerPrefix + "_" + (layer+1).ToString();
				// Bounds are recomputed because the extruded vertices lie outside the source
				// mesh's bounds.
				newMesh.RecalculateBounds();
				// This overwrites the copied normals with ones computed from the extruded surface.
				newMesh.RecalculateNormals();				
				GameObject fur = new GameObject(newMesh.name);
				
				fur.transform.parent = transform;
				fur.transform.position = Vector3.zero;
				fur.transform.localPosition = Vector3.zero;			
				fur.transform.localScale = new Vector3(1f, 1f, 1f);
				
				SkinnedMeshRenderer rendFur = fur.AddComponent<SkinnedMeshRenderer>();
				rendFur.material = furMaterial;
				// Sharing the source's bones keeps every shell skinned to the same skeleton.
				rendFur.bones = curSkinnedMesh.bones;
				rendFur.rootBone = curSkinnedMesh.rootBone;
				rendFur.sharedMesh = newMesh;
				
				FurRenderQueue renderqueue = fur.AddComponent<FurRenderQueue>() ;
			
				if(renderqueue) {
					renderqueue.queue += layer;
				}
				
				furShells.Add(fur);
				
				
				CacheLayer(newMesh.name, fur);
			}
		}
	}

	/*
	 * We need to handle somethings like Editor Recompiles the fur is lost
	 * after scene change for example, so we need to kill the other objects
	 * too
	 * */
	void OnDestroy() 
	{
		foreach(GameObject go in furShells) {
			// Once the game state manager or its container is gone the shells are only forgotten
			// here, not destroyed.
			if(!GameObjectSingleton<GamestateManager>.HasInstance()) {
				furShells.Clear();
				return;
			} // Already destroyed
	
			if(GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer == null) {
				furShells.Clear();
				return;
			} // Already destroyed
			
			if(m_cacheFur == true) {
				try {
					if(go != null && go.transform != null 
					&& GameObjectSingleton<GamestateManager>.HasInstance() 
					&& GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer != null
					&& GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer.transform != null) {
						// With caching on, shells are moved to the shared container and
						// deactivated rather than destroyed, so CachedLayers can reactivate them.
						go.transform.parent = GameObjectSingleton<GamestateManager>.Instance.DynamicObjectsContainer.transform;
						
						// Disable it, so we can reuse it later
						go.SetActive(false);
					}
				} catch(System.Exception) {
					// Ignore
				}
			} else {				
				// Without caching, each shell is destroyed along with its owner.
				Destroy(go);
			}
		}
		
		furShells.Clear();
	}
	
	/*
	 * Get information from the static mesh
	 * this functions doesn't work with skinned meshes yet.
	 * */
	void OnDrawGizmos() 
	{
		// Setup shells
		if(curFurMesh == null || curFurMeshFilter == null) {
			if(isAnimatedMesh == false) {
				curFurMeshFilter = transform.GetComponent<MeshFilter>();
				
				if(curFurMeshFilter != null) {
					curFurMesh = curFurMeshFilter.sharedMesh;
				} else {
					return; // No Mesh to generate shells for.
				}
			}
		}
		// Only sets the gizmo matrix to object space; nothing is drawn here.
		if(showDebug) {
			Gizmos.matrix = transform.localToWorldMatrix;
		}
	}
}
