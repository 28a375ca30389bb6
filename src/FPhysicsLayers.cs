using UnityEngine;

/// <summary>
/// Layers enumeration that maps to physics layers in Unity.  
/// This is for CODE only.  DO NOT TOUCH THIS or rearrange it unless you know what you are 
/// doing.  The names in this enumeration need to match exactly the layers in 
/// Unity defined under the "Layers" tab which is in the Inspector window, and the values
/// must run in order from 0 since they index the mapped layer table.
///
/// See the "GetLayerIndex" function for how this is used.
///
/// If you want to add new layers in Unity be sure to grab the next available value and
/// use it here.
///
/// See the following for more information:
///	http://docs.unity3d.com/Documentation/ScriptReference/Physics.IgnoreLayerCollision.html
///	http://docs.unity3d.com/Documentation/ScriptReference/LayerMask.NameToLayer.html
///
/// This is not a FMonoBehaviourSingleton because it could potentially be used during
/// startup.
/// </summary>
public enum Layers
{
	/// <summary>
	/// Default layer
	/// </summary>
	Default = 0,

	/// <summary>
	/// Transparent layer
	/// </summary>
	TransparentFX = 1,

	/// <summary>
	/// Ignore raycast layer (Unity's "Ignore Raycast": no enum name holds a space, so Init maps it)
	/// </summary>
	IgnoreRaycast = 2,

	/// <summary>
	/// Water layer
	/// </summary>
	Water = 3,
	
	/// <summary>
	/// UI layer for the GUI camera, light, and all its children
	/// </summary>
	UI = 4,

	/// <summary>
	/// Mirror the Collection index.
	/// </summary>
	Collection = 5,

	/// <summary>
	/// Projectiles layer
	/// </summary>
	Projectile = 6,

	/// <summary>
	/// Mob enemies layer
	/// </summary>
	Mob = 7,
	
	/// <summary>
	/// Hero layer
	/// </summary>
	Hero = 8,

	/// <summary>
	/// The background sky layer.
	/// </summary>
	BackgroundSky = 9,

	/// <summary>
	/// Hides the boss when its fade in is playing.
	/// </summary>
	NotificationCameraMask = 10,

	/// <summary>
	/// Debris pieces with physics
	/// </summary>
	Debris = 11,

	/// <summary>
	/// Hero collider but only for debris physics to collider with in order to prevent
	/// debris from getting caught under the Hero collider.
	/// </summary>
	DebrisPusher = 12,

	/// <summary>
	/// Specific layer for MobSoftCollider bounding boxes.
	/// </summary>
	MobCollider = 13,

	/// <summary>
	/// Additional colliders for Collection objects, for when the trigger is disabled
	/// and we still want to block your movement.
	/// </summary>
	Collector = 14,
	
	/// <summary>
	/// Mobs that the Stomp skill should be able to affect.
	/// </summary>
	StompAffected = 15,
}



/// <summary>
/// Utility class for physics layer functionality.  There is a new API added in Unity 4.x  
/// for handling layer functionality, but we still need to map to specific layers we
/// are using.  There isn't a way to get a layer index from a number or even the
/// name of the layer so its stored in a map and setup prior to game start from the
/// "Layers" enum.
///
/// See the following for more information:
///	http://docs.unity3d.com/Documentation/ScriptReference/Physics.IgnoreLayerCollision.html
///	http://docs.unity3d.com/Documentation/ScriptReference/LayerMask.NameToLayer.html
///
/// This is not a FMonoBehaviourSingleton because it could potentially be used during
/// startup.
/// </summary>
public class FPhysicsLayers
{
	#region Class constants
	/// <summary>
	/// Maxmimum number of layers.
	/// </summary>
	protected const int cLayerMax = 32;
	#endregion
	
	#region Class members
	/// <summary>
	/// Layer indices
	/// </summary>
	protected static int[] mLayerIndices = null;
	#endregion
	
	#region Properties
	/// <summary>
	/// Default physics layer.  Defined by Unity.
	/// </summary>
	/// <value>The 'Default' layer index value.</value>
	public static int DefaultIndex { get { return mLayerIndices[(int)Layers.Default]; } }
	
	/// <summary>
	/// Default physics layer.  Defined by Unity.
	/// </summary>
	/// <value>The 'TransparentFX' layer index value.</value>
	public static int TransparentFXIndex { get { return mLayerIndices[(int)Layers.TransparentFX]; } }
	
	/// <summary>
	/// Default physics layer.  Defined by Unity.
	/// </summary>
	/// <value>The 'Ignore Raycast' layer index value.</value>
	public static int IgnoreRaycastIndex { get { return mLayerIndices[(int)Layers.IgnoreRaycast]; } }
	
	/// <summary>
	/// Default physics layer.  Defined by Unity.
	/// </summary>
	/// <value>The 'Water' layer index value.</value>
	public static int WaterIndex { get { return mLayerIndices[(int)Layers.Water]; } }
	
	/// <summary>
	/// Default physics layer.  Defined by Unity.
	/// </summary>
	/// <value>The 'UI' layer index value.</value>
	public static int UIIndex { get { return mLayerIndices[(int)Layers.UI]; } }
	
	/// <summary>
	/// The index of the 'Collection' layer.
	/// </summary>
	/// <value>The index of the 'Collection' layer.</value>
	public static int CollectionIndex { get { return mLayerIndices[(int)Layers.Collection]; } }
	
	/// <summary>
	/// The 'Projectile' layer index.
	/// </summary>
	/// <value>The 'Projectile' layer index value.</value>
	public static int ProjectileIndex { get { return mLayerIndices[(int)Layers.Projectile]; } }

	/// <summary>
	/// The 'Mob' layer index.
	/// </summary>
	/// <value>The 'Mob' layer index value.</value>
	public static int MobIndex { get { return mLayerIndices[(int)Layers.Mob]; } }

	/// <summary>
	/// The 'Hero' layer index.
	/// </summary>
	/// <value>The 'Hero' layer index value.</value>
	public static int HeroIndex { get { return mLayerIndices[(int)Layers.Hero]; } }

	/// <summary>
	/// The 'Background Sky' layer index.
	/// </summary>
	/// <value>The 'Background Sky' layer index.</value>
	public static int BackgroundSkyIndex { get { return mLayerIndices[(int)Layers.BackgroundSky]; } }
	
	/// <summary>
	/// The 'NotificationCameraMask' layer index.
	/// </summary>
	/// <value>The 'NotificationCameraMask' layer index.</value>
	public static int NotificationIndex { get { return mLayerIndices[(int)Layers.NotificationCameraMask]; } }
	
	/// <summary>
	/// The 'Debris' layer index.
	/// </summary>
	/// <value>The 'Debris' layer index.</value>
	public static int DebrisIndex { get { return mLayerIndices[(int)Layers.Debris]; } }
	
	/// <summary>
	/// The 'DebrisPusher' layer index.
	/// </summary>
	/// <value>The 'DebrisPusher' layer index.</value>
	public static int DebrisPusherIndex { get { return mLayerIndices[(int)Layers.DebrisPusher]; } }
	
	/// <summary>
	/// The 'MobCollider' layer index.
	/// </summary>
	/// <value>The 'MobCollider' layer index.</value>
	public static int MobColliderIndex { get { return mLayerIndices[(int)Layers.MobCollider]; } }

	/// <summary>
	/// The 'Collector' layer index.
	/// </summary>
	/// <value>The 'Collector' layer index.</value>
	public static int CollectorIndex { get { return mLayerIndices[(int)Layers.Collector]; } }
	
	/// <summary>
	/// The 'Stomp Affected' layer index.
	/// </summary>
	/// <value>The 'Stomp Affected' layer index.</value>
	public static int StompAffectedIndex { get { return mLayerIndices[(int)Layers.StompAffected]; } }
	#endregion
	
	/// <summary>
	/// Set this up once -- primarily for exposing bitmasks for raycasts.
	/// </summary>
	protected static int[] mLayerCollisionMasks = null;
	
	/// <summary>
	/// Gets the layer Index mapping to physics layers available.  This exposes the mapping
	/// to other areas of the game.
	/// </summary>
	/// <returns>The layer index mapping to the physics layer from <see cref="Layers"/>.</returns>
	public static int GetLayerIndex(Layers layer)
	{
		return mLayerIndices[(int)layer];
	}
	
	/// <summary>
	/// Gets the layer mask.  Useful for setting the UICamera distance.
	/// </summary>
	/// <returns>The layer mask from the <see cref="Layers"/> enum mapping to the physics layer.</returns>
	public static int GetLayerMask(Layers layer)
	{
		return 1 << GetLayerIndex(layer);
	}
	
	/// <summary>
	/// Gets the layer collision mask.
	/// </summary>
	/// <returns>The layer collision mask.</returns>
	/// <param name="layer">Layer.</param>
	public static int GetLayerCollisionMask(Layers layer)
	{
		return GetLayerCollisionMaskByIndex(GetLayerIndex(layer));
	}
	
	/// <summary>
	/// Gets the layer collision mask by layer index.
	/// </summary>
	/// <returns>The layer collision mask.</returns>
	/// <param name="index">Layer index.</param>
	public static int GetLayerCollisionMaskByIndex(int index)
	{
		return mLayerCollisionMasks[index];
	}
	
	/// <summary>
	/// Fetch all the layers from the enum and map them once.
	/// </summary>
	public static void Init()
	{
		// The layers listed in the enum
		string[] layers = System.Enum.GetNames(typeof(Layers));
		int total = layers.Length;
		
		// Instantiate the array
		mLayerIndices = new int[total];
		
		// Fetch the layer mapping
		for (int i = 0; i < total; ++i)
		{
			mLayerIndices[i] = LayerMask.NameToLayer((Layers)i == Layers.IgnoreRaycast ? "Ignore Raycast" : layers[i]);
		}
		
		// Up to 32 layers according to documentation.
		mLayerCollisionMasks = new int[cLayerMax];

		for (int i = 0; i < cLayerMax; ++i)
		{
			int layerMask = 0;
			for (int j = 0; j < cLayerMax; ++j)
			{
				// If they are NOT ignored set the bit
				if (!Physics.GetIgnoreLayerCollision(i, j))
				{
					layerMask |= 1 << j;
				}
			}
			mLayerCollisionMasks[i] = layerMask;
		}
	}
}
