using UnityEngine;
using System.Collections.Generic;
using System;
using NeverAlone;

/// <summary>
/// Deactivates tracked objects, makes tracked rigidbodies kinematic, and disables character
/// components when they are farther than the padded camera view from its centre; distances use only
/// x and y.
/// </summary>
public class GameObjectDisabler : MonoBehaviour {
	private bool bLogActivations = false;

	/// <summary>
	/// Extra world units added to the view radius so objects switch on before they scroll into
	/// sight; the OptimizePadding console variable replaces it when positive.
	/// </summary>
	private float m_fudgeDistance = 12f;
	private Transform[] aObjs = new Transform[0];
	private float[] aObjSize = new float[0];
	private Rigidbody[] aComponents = new Rigidbody[0];
	private float[] aComponentsSize = new float[0];
	private CharacterOptimizePackage[] aCharacters = new CharacterOptimizePackage[0];
	private float[] aCharactersSize = new float[0];
	private GameObject goPlayer;

	private bool bInited = false;
	/// <summary>
	/// Shared cursor for the throttled passes over aObjs; both UpdateDisableAll and
	/// UpdateForCameraFrustum advance it.
	/// </summary>
	private int nStartUpdateAt = 0;

	private ConsoleVariable m_optimizeSledgehammer;
	private ConsoleVariable m_optimizePadding;

	private void Awake() {
		m_optimizeSledgehammer = new ConsoleVariable( "OptimizeBySledgehammer" );
		m_optimizePadding = new ConsoleVariable( "OptimizePadding" );
	}

	private void Start() {
		if ( m_optimizePadding.Integer > 0 ) {
			m_fudgeDistance = m_optimizePadding.Integer;
		}
	}

	private void UpdateDisableAll()
	{
		// NOTE: Changed this to "throttled" so that a few objects are disabled per frame
		// instead of all at once, to prevent hiccups as all objects are disabled at once

		int from = nStartUpdateAt;
		// Covers a tenth of the objects per call, rounded up, so a full sweep takes ten calls;
		// e.g. 25 objects give batches of 3.
		int to = nStartUpdateAt + ( aObjs.Length + 9 ) / 10;
		if ( to >= aObjs.Length ) {
			to = aObjs.Length;
			nStartUpdateAt = 0;
		} else {
			nStartUpdateAt = to;
		}

		for( int i = from; i < to; i++ ) {
			if ( aObjs[i] != null && aObjs[i].gameObject.activeSelf ) {
				aObjs[i].gameObject.SetActive( false );
			}
		}

		for(int i = 0; i < aComponents.Length; i++) {
			if ( aComponents[i] != null ) {
				GameObject go = aComponents[i].gameObject;
				if (!go)
					continue;

				if ( !aComponents[i].isKinematic ) {
					aComponents[i].isKinematic = true;
				}
			}
		}

		for( int i = 0; i < aCharacters.Length; i++ ) {
			EnableCharacterComponents( aCharacters[i], false );
		}
	}

	protected virtual void Update() {
		DoUpdate();
	}

	/// <summary>
	/// Rescans the scene whenever the player object is newly found or replaced, and returns false
	/// until the player exists.
	/// </summary>
	protected bool EnsureInit() {
		if( !goPlayer ) {
			goPlayer = PlayerManager.GetPlayer(ActorType.Girl);
			if ( !goPlayer )
				return false;

			if (bLogActivations)
				DevConsole.Log("Optimizer: Finding player");

			bInited = false;
		}

		if( !bInited ) {
			bInited = true;
			FindGameObjectsOfInterest();

			// disable all tracked objects at startup
			for ( int i=0; i<aObjs.Length; i++ ) {
				if (bLogActivations)
					DevConsole.Log("Optimizer: Disabling " +  aObjs[i].name);
				// Everything tracked starts inactive; the throttled frustum pass then switches the
				// nearby ones back on over the next few frames.
				aObjs[i].gameObject.SetActive( false );
			}
		}

		return true;
	}

	private void DoUpdate() {
		if(!EnsureInit() ) {
			return;
		}

		UpdateForCameraFrustum( NeverAlone.CameraFrustumAtDepth.FrustumBoundsAtDepthOfFocalObject(Camera.main, goPlayer.transform, 1f ) );
	}

	public void UpdateForCameraFrustum( Bounds frustrumBounds )
	{
		if(!EnsureInit() ) {
			return;
		}

		float width = frustrumBounds.size.y;
		float height = frustrumBounds.size.x;

		// Half the diagonal of the view rectangle, i.e. the radius of a circle around its corners;
		// e.g. a 16 by 9 view gives about 9.18, plus 12 of padding.
		float frustDim = Mathf.Sqrt( width*0.5f*(width*0.5f) + height*0.5f*(height*0.5f) );

		// pad by the fudge distance
		frustDim += m_fudgeDistance;

		Vector3 cameraPosition = frustrumBounds.center;


		int from = nStartUpdateAt;
		// Only a quarter of the objects, rounded up, are tested per frame, so a tracked object can
		// lag up to four frames behind the camera.
		int to = nStartUpdateAt + ( aObjs.Length + 3 ) / 4;
		if ( to >= aObjs.Length ) {
			to = aObjs.Length;
			nStartUpdateAt = 0;
		} else {
			nStartUpdateAt = to;
		}

		for( int i = from; i < to; i++ ) {

			if ( aObjs[i] != null ) {
				Vector3 diff = aObjs[i].position - cameraPosition;
				// Subtracting the object's radius measures to its near edge, so large objects
				// activate earlier.
				float diffMag =  Mathf.Sqrt( diff.x*diff.x + diff.y*diff.y ) - aObjSize[i];

				if ( diffMag < frustDim ) {
					if ( !aObjs[i].gameObject.activeSelf ) {
						if (bLogActivations)
							DevConsole.Log("Optimizer: Activating obj " +  aObjs[i].name);
						aObjs[i].gameObject.SetActive( true );
					}

				} else if ( aObjs[i].gameObject.activeSelf ) {
					if (bLogActivations)
						DevConsole.Log("Optimizer: Deactivating obj " +  aObjs[i].name);
					aObjs[i].gameObject.SetActive( false );

				}
			}
		}

		// Rigidbodies and characters are all tested every frame; only plain objects are throttled.
		for(int i=0; i<aComponents.Length; i++) {
			if ( aComponents[i] != null ) {
				Transform t = aComponents[i].transform;
				if (!t)
					continue;

				Vector3 diff = t.position - cameraPosition;
				float diffMag = Mathf.Sqrt(diff.x * diff.x + diff.y * diff.y) - aComponentsSize[i];

				if (diffMag < frustDim) {
					if ( aComponents[i].isKinematic ) {
						if (bLogActivations)
							DevConsole.Log("Optimizer: Activating components " + aComponents[i].name);
						aComponents[i].isKinematic = false;
					}
				} else if ( !aComponents[i].isKinematic ) {
					if (bLogActivations)
						DevConsole.Log("Optimizer: Deactivating components " + aComponents[i].name);
					aComponents[i].isKinematic = true;

				}
			}
		}


		for( int i = 0; i < aCharacters.Length; i++ ) {
			Transform t = aCharacters[i].obj;
			if (!t)
				continue;

			Vector3 diff = t.position - cameraPosition;
			float diffMag = Mathf.Sqrt( diff.x*diff.x + diff.y*diff.y ) - aCharactersSize[i];

			// Characters are set every frame whether or not their state changed, unlike objects
			// and rigidbodies.
			if (diffMag < frustDim) {
				if (bLogActivations) DevConsole.Log("Optimizer: Activating character parts " + aCharacters[i].obj.name);
				EnableCharacterComponents( aCharacters[i], true );
			} else {
				if (bLogActivations) DevConsole.Log("Optimizer: Disabling character parts " + aCharacters[i].obj.name);
				EnableCharacterComponents( aCharacters[i], false );
			}
		}
	}

	void EnableCharacterComponents( CharacterOptimizePackage pkg, bool enable )
	{
		// check NULLness in case the 'character' isn't really a character - go look at the optimization code below
		// for more detail on this.
		if( pkg.obj == null )
			return;

		if ( pkg.actorCtrl != null )
			pkg.actorCtrl.enabled = enable;

		if ( pkg.pathCtrl != null )
			pkg.pathCtrl.enabled = enable;

		if ( pkg.ai != null ) {
			// SkyPeopleAI is special as it's awake actions may disable it for optimization, but it can pick
			// itself back up when it's awake. That's bad for performance, but is a quick-fix for a friday night.
			if( enable == false && pkg.skyAI != null && !pkg.skyAI.IsAbsconding ) {
				pkg.skyAI.enabled = false;
			} else {
				pkg.ai.enabled = enable;
			}
		}

		if ( pkg.animCtrl != null )
			pkg.animCtrl.enabled = enable;

		if ( pkg.animator != null )
			pkg.animator.enabled = enable;

		if ( pkg.effects != null )
			pkg.effects.enabled = enable;

		if ( pkg.audio != null )
			pkg.audio.enabled = enable;

		if ( pkg.renderers != null ) {
			for( int i = 0; i < pkg.renderers.Length; i++ ) {
				pkg.renderers[ i ].enabled = enable;
			}
		}
	}

	/// <summary>
	/// Struct copies of cached references; any field may be null when the component is absent or
	/// exempt.
	/// </summary>
	struct CharacterOptimizePackage {
		public Transform obj;
		public Animator animator;
		public ActorController actorCtrl;
		public BasicAnimation	animCtrl;
		public PathController pathCtrl;
		public BaseAI ai;
		public MIVIRO.AnimationEffectsController effects;
		public AudioController audio;
		public Renderer[] renderers;
		public SkyPeopleAI skyAI;
	}

	protected virtual Transform[] FindAllObjectsInDomain() {

		Transform[] all = UnityEngine.Object.FindObjectsOfType( typeof(Transform) ) as Transform[];

		List<Transform> roots = new List<Transform>();
		List<Transform> tmpRes = new List<Transform>();

		// Loop through all Transforms, find their roots, create a list of all roots
		for ( int i=0; i<all.Length; i++ ) {
			Transform root = all[i].root;
			if (roots.Contains(root))
				continue;

			roots.Add( root );
			FindUnmanagedObjectsUnderRoot( root, tmpRes );
		}

		return tmpRes.ToArray();
	}

	protected void FindUnmanagedObjectsUnderRoot( Transform root, List<Transform> results ) {
		if ( !root.IsLive() ) {
			return;
		}

		// If the found root uses the default implementation, then we know it's
		// been manually managed to not contain the 'wrong' branches/leaves
		GameObjectDisabler disabler = root.GetComponent<GameObjectDisabler>();
		// A root carrying a different disabler belongs to that disabler, which prevents two
		// disablers toggling the same objects.
		if (disabler != null && disabler != this)
			return;

		if (root.GetComponent<OptimizeBranchExemption> () != null)
			return;

		results.Add( root );

		foreach( Transform child in root ) {
			FindUnmanagedObjectsUnderRoot( child, results );
		}
	}

	/// <summary>
	/// Returns null when the exemption lists type T, so that component is never stored and never
	/// toggled.
	/// </summary>
	private T GetNonExempt<T>( Transform go, OptimizeComponentExemption e ) where T : Component {
		if ( e == null ) {
			return go.GetComponent<T>();
		}

		if ( e.TypeIsExempt<T>() ) {
			return null;
		} else {
			return go.GetComponent<T>();
		}
	}

	private void FindGameObjectsOfInterest()
	{
		/////////////////////////////////////////////////
		// Activate all objects so we can find them
		for(int i=0; i<aObjs.Length; i++) {
			if ( aObjs[i] != null) {
				aObjs[i].gameObject.SetActive(true);
			}
		}



		/////////////////////////////////////////////////
		// figure out which GameObjects are at the world origin
		int hiddenLayer = LayerMask.NameToLayer("Triggers");
		int enemyLayer = LayerMask.NameToLayer("Enemies");
		GameObject goPlayer = PlayerManager.GetPlayer( ActorType.Girl );
		GameObject goCompanion = PlayerManager.GetPlayer( ActorType.Companion );

		UnityEngine.Transform[] allGameObjects = FindAllObjectsInDomain();

		List<Transform> goList = new List<Transform>();
		List<float> goSizeList = new List<float>();
		List<Rigidbody> compList = new List<Rigidbody>();
		List<float> compSizeList = new List<float>();
		List<CharacterOptimizePackage> characterList = new List<CharacterOptimizePackage>();
		List<float> characterSizeList = new List<float>();

		for( int i = 0; i < allGameObjects.Length; i++ ) {
			Transform t = allGameObjects[i];

			bool bObjAdded = false;
			Rigidbody comp = null;
			bool bIsCharacter = false;

			// With OptimizeBySledgehammer on, SkyPeopleAI objects, enemy UniqueObjects and the pet
			// are also added, characters are not packaged, and OptimizeExemption is checked on the
			// object only rather than its parents.
			if ( m_optimizeSledgehammer.Integer > 0 ) {

				if ( t.GetComponent<OptimizeByMultiplexing>() ) {
					bObjAdded = true;
				}

				// enemy and unique are anchors, can't disable unless from multiplex
				if ( t.gameObject.layer == enemyLayer && t.GetComponent( "UniqueObject" ) ) {
					bObjAdded = true;
				}

				if ( t.gameObject.layer == hiddenLayer ) {
					bObjAdded = true;
				}

				if ( t.GetComponent( "WaveMaterial" ) ){
					bObjAdded = true;
				}

				if ( t.GetComponent( "SpiritPlatform" ) ){
					bObjAdded = true;
				}

				if ( t.GetComponent( "SpiritObject" ) ){
					bObjAdded = true;
				}

				if ( t.GetComponent( "SkyPeopleAI" ) ){
					bObjAdded = true;
				}

				if ( t.GetComponent( "ParticleSystem" ) ){
					bObjAdded = true;
				}

				if ( t.name == "Ukpik" ){			// pet
					bObjAdded = true;
				}

				if ( t.GetComponent( "UltimateRopeLink" ) ){
					comp = t.GetComponent<Rigidbody>();
				}
				// Later checks override earlier ones: these names and components always keep an
				// object out of the plain list.
				if ( t.name == "SnowLight01" || t.name == "SnowLight" ){
					bObjAdded = false;
				}
				if ( t.name == "PolarBear" || t.name == "T_TurnOffBlocker" ){
					bObjAdded = false;
				}
				if ( t.GetComponent<CauseAndEffectSystem>() ){
					bObjAdded = false;
				}
				if ( t.GetComponent<QuickFix>() ){
					bObjAdded = false;
				}

				if ( t.GetComponent<OptimizeExemption>() ) {
					bObjAdded = false;
				}

				if( t.GetComponent<DamageTrigger>() ) {
					bObjAdded = false;
				}

				if( t.GetComponent<SwimTrigger>() ) {
					bObjAdded = false;
				}

				if( t.GetComponent<CheckpointTrigger>() ) {
					bObjAdded = false;
				}

				if ( bObjAdded && OptimizeByMultiplexing.IsMultiplexed ( t ) ) {
					bObjAdded = false;
				}

			} else {

				if ( t.GetComponent<OptimizeByMultiplexing>() ) {
					bObjAdded = true;
				}

				// NEW: Disable layers "Triggers" thats out of range
				if ( t.gameObject.layer == hiddenLayer ) {
					bObjAdded = true;
				}

				if ( t.GetComponent<WaveMaterial>() ){
					bObjAdded = true;
				}

				if ( t.GetComponent<ParticleSystem>() ){
					bObjAdded = true;
				}

				if ( t.GetComponent<UltimateRopeLink>() ){
					comp = t.GetComponent<Rigidbody>();
				}

				// Agents can be optimized (effectively) if they exit the NAV MESH and exist in the "Optimize by multiplex"
				// channel or support it. This shouldn't be added for the player, companion, or sky people, but will trigger for
				// all other cases. Note that we can also add new behaviors here such as toggling PathController and other
				// components as appropriate.
				CharacterAnimBase animController = t.GetComponent<CharacterAnimBase>();
				FloatingThreatAnimController threatController = t.GetComponent<FloatingThreatAnimController>();
				if ( animController != null || threatController != null ) {
					// Requires both the player and the companion to exist; a missing one would
					// throw here.
					if ( t != goPlayer.transform && t != goCompanion.transform ) {
						bIsCharacter = true;
					}
				}

				if ( t.name == "SnowLight01" || t.name == "SnowLight" ){
					bObjAdded = false;
				}
				if ( t.name == "PolarBear" || t.name == "T_TurnOffBlocker" ){
					bObjAdded = false;
				}
				if ( t.GetComponent<CauseAndEffectSystem>() != null ){
					bObjAdded = false;
				}
				if ( t.GetComponent<QuickFix>() != null ){
					bObjAdded = false;
				}

				if ( t.GetComponentInParent<OptimizeExemption>() != null ) {
					bObjAdded = false;
				}

				if( t.GetComponent<DamageTrigger>() != null ) {
					bObjAdded = false;
				}

				if( t.GetComponent<SwimTrigger>() != null ) {
					bObjAdded = false;
				}

				if( t.GetComponent<CheckpointTrigger>() != null ) {
					bObjAdded = false;
				}

				if ( bObjAdded && OptimizeByMultiplexing.IsMultiplexed ( t ) ) {
					bObjAdded = false;
				}
			}

			// Each object lands in only one list, with character first, then plain object, then
			// rigidbody, keeping each size list aligned with its object list.
			if ( bObjAdded || comp || bIsCharacter ) {
				// The object should be disabled. Let the developer know what the radius of this object
				// is with respect to the root
				Bounds totalBounds = CalcTotalBounds( t );
				float radius = 0;
				// Radius is the farther bounds corner from the pivot; bounds with almost no extent
				// give 0, so the object is treated as a point.
				if ( totalBounds.extents.magnitude > 0.1f ) {
					radius = Mathf.Max( (totalBounds.min - t.transform.position).magnitude, (totalBounds.max - t.transform.position).magnitude );
				}

				if (bLogActivations)
					DevConsole.Log("Optimizer Adding: "  + t.name + "  radius=" + radius );

				// Generate a data structure that reflects the toggles
				if( bIsCharacter ) {
					CharacterOptimizePackage pkg = new CharacterOptimizePackage();
					pkg.obj = t;
					OptimizeComponentExemption compEx = t.GetComponent<OptimizeComponentExemption>();

					pkg.actorCtrl = GetNonExempt<ActorController>( t, compEx );
					pkg.animator = GetNonExempt<Animator>( t, compEx );
					pkg.animCtrl =  GetNonExempt<BasicAnimation>( t, compEx );
					pkg.ai = GetNonExempt<BaseAI>( t, compEx );
					pkg.audio = GetNonExempt<AudioController>( t, compEx );
					pkg.effects = GetNonExempt<MIVIRO.AnimationEffectsController>( t, compEx );
					pkg.pathCtrl = GetNonExempt<PathController>( t, compEx );
					pkg.skyAI = GetNonExempt<SkyPeopleAI>( t, compEx );

					// Renderers are collected from children too, so a whole character's visuals
					// toggle together.
					if ( compEx == null || !compEx.ExemptRenderers ) {
						pkg.renderers = t.GetComponentsInChildren<Renderer>();
					}

					// Cache it off so we can do dirty/fast toggles in the future
					characterList.Add( pkg );
					characterSizeList.Add( radius );
				} else if ( bObjAdded ) {
					goList.Add( t );
					goSizeList.Add( radius );
				} else if ( comp ) {
					compList.Add( comp );
					compSizeList.Add( radius );
				}
			}

		}
		aObjs = goList.ToArray();
		aObjSize = goSizeList.ToArray();
		aComponents = compList.ToArray();
		aComponentsSize = compSizeList.ToArray();
		aCharacters = characterList.ToArray();
		aCharactersSize = characterSizeList.ToArray();

		// The lists were rebuilt, so the throttle cursor is reset to keep it within the new array.
		nStartUpdateAt = 0;
	}

	private Bounds CalcTotalBounds( Transform go ) {
		Bounds totalBounds = new Bounds();

		// It's possible that the Activity root doesn't have a renderer, but it's children do.
		// First we do root children, then we move into the grandchildren.
		if (go.GetComponent<Renderer>()) {
			// Root renderer first, else the first renderer in any child; with none, empty bounds
			// at the origin are returned.
			totalBounds = go.GetComponent<Renderer>().bounds;
		} else if (go.GetComponentInChildren<Renderer>()) {
			totalBounds = go.GetComponentInChildren<Renderer>().bounds;
		} else {
			return totalBounds;			// early exit if you don't want to worry about this case.
		}

		AddChildrenToBounds( ref totalBounds, go );
		return totalBounds;
	}

	private void AddChildrenToBounds( ref Bounds totalBounds, Transform child ) {
		foreach (Transform childSubTransform in child)
		{
			if (childSubTransform.GetComponent<Renderer>())
			{
				Bounds candidateBounds = childSubTransform.GetComponent<Renderer>().bounds;

				// Ignore micro-cards for Tundra Slide because they destroy our AABB calculations.
				if( candidateBounds.extents.sqrMagnitude > 0.0f )
				{
					totalBounds.Encapsulate(childSubTransform.GetComponent<Renderer>().bounds.min);
					totalBounds.Encapsulate(childSubTransform.GetComponent<Renderer>().bounds.max);
				}
			}
			AddChildrenToBounds( ref totalBounds, childSubTransform );
		}
	}

};
