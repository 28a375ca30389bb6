/*
 * Keeps one instance of a prefab as a child, taken from the object pool when one is available and
 * instantiated otherwise. On release the instance goes back to the pool, or is destroyed if the
 * pool refuses it. Start subscribes to the spawner's own pool events, so the child is spawned and
 * released along with the spawner. In edit mode Update keeps an existing instance on the spawner's
 * transform.
 */
using UnityEngine;


[ExecuteInEditMode]
public class FSpawner : MonoBehaviour
{
    public GameObject Prefab;
    public GameObject Instance;

    void Start()
    {
        if( Application.isPlaying )
        {
            // An instance left over from before play is released first, then replaced with a fresh
            // one.
            Release();
            Spawn();
        }

	    FObjectManagerEventHandler eventHandler = FObjectManager.GetEventHandler( gameObject );

        eventHandler.GetObject += OnGetObject;
        eventHandler.ReleaseObject += OnReleaseObject;
    }

    public void OnGetObject()
    {
        Spawn();
    }

    public void OnReleaseObject()
    {
        Release();
    }

    void Update()
    {
        if( Instance && !Application.isPlaying )
        {
            Instance.transform.position = gameObject.transform.position;
            Instance.transform.rotation = gameObject.transform.rotation;
        }
    }

    public void Spawn()
    {
        if( Instance == null )
        {
            // The pool is looked up by the prefab's name.
            Instance = FObjectManager.GetObject( Prefab.name );
            if( Instance == null )
            {
                Instance = GameObject.Instantiate( Prefab, transform.position, transform.rotation ) as GameObject;
            }
            else
            {
                Instance.transform.position = transform.position;
                Instance.transform.rotation = transform.rotation;
            }

            // Parented so the instance moves with the spawner.
            Instance.transform.parent = gameObject.transform;
        }
    }

    public void Release()
    {
        if( Instance == null )
        {
            return;
        }

	    FCollectable collectable = Instance.GetComponent<FCollectable>();
        if( collectable != null )
        {
            // Coroutines are stopped so none keep running on an object sitting in the pool.
            collectable.StopAllCoroutines();
        }

        // A false result means the pool did not take the object, so it is destroyed instead.
        if( !FObjectManager.ReleaseObject( Instance ) )
        {
            GameObject.Destroy( Instance );
        }
        Instance = null;
    }
}
