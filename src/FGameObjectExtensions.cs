/*
 * Extension helpers for GameObject hierarchies: walking up parents, finding descendants by name,
 * driving particle systems, trails and legacy Animation components, and copying materials back
 * from a prefab. The recursive helpers act on the object first and then on each child in transform
 * order. A call on a root therefore reaches its whole subtree.
 */
using UnityEngine;

public static class FGameObjectExtensions
{
    /// <summary>
    /// Returns null for a root object, which is the stop condition HasAncestor relies on when
    /// walking upward.
    /// </summary>
    public static GameObject GetParentGameObject(this GameObject gameObj)
    {
        if (gameObj.transform.parent == null)
        {
            return null;
        }
        return gameObj.transform.parent.gameObject;
    }

    /// <summary>
    /// Starts from the parent, so an object is never its own ancestor; a null ancestor never
    /// matches and yields false.
    /// </summary>
    public static bool HasAncestor(this GameObject gameObj, GameObject ancestor)
    {
        for (GameObject parentGameObject = gameObj.GetParentGameObject(); parentGameObject != null; parentGameObject = parentGameObject.GetParentGameObject())
        {
            if (parentGameObject == ancestor)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Only starts particle systems that are not already playing, so effects in progress are not
    /// restarted.
    /// </summary>
    public static void PlayParticleSystemsAndTrailsRecursive(this GameObject gameObj)
    {
        ParticleSystem particles = gameObj.GetComponent<ParticleSystem>();
        if (particles && !particles.isPlaying)
        {
            particles.Play();
        }
        TimedTrailRenderer trail = gameObj.GetComponent<TimedTrailRenderer>();
        if (trail)
        {
            trail.emit = true;
        }
        for (int i = 0; i < gameObj.transform.childCount; i++)
        {
            GameObject child = gameObj.transform.GetChild(i).gameObject;
            child.PlayParticleSystemsAndTrailsRecursive();
        }
    }

    /// <summary>
    /// Mirror of the play helper: stops only systems that are playing and turns trail emission off
    /// at every level.
    /// </summary>
    public static void StopParticleSystemsAndTrailsRecursive(this GameObject gameObj)
    {
        ParticleSystem particles = gameObj.GetComponent<ParticleSystem>();
        if (particles && particles.isPlaying)
        {
            particles.Stop();
        }
        TimedTrailRenderer trail = gameObj.GetComponent<TimedTrailRenderer>();
        if (trail)
        {
            trail.emit = false;
        }
        for (int i = 0; i < gameObj.transform.childCount; i++)
        {
            GameObject child = gameObj.transform.GetChild(i).gameObject;
            child.StopParticleSystemsAndTrailsRecursive();
        }
    }

    /// <summary>
    /// Clears existing particles whether or not the system is playing, without changing its play
    /// state.
    /// </summary>
    public static void ClearParticleSystemsRecursive(this GameObject gameObj)
    {
        ParticleSystem particles = gameObj.GetComponent<ParticleSystem>();
        if (particles)
        {
            particles.Clear();
        }
        for (int i = 0; i < gameObj.transform.childCount; i++)
        {
            GameObject child = gameObj.transform.GetChild(i).gameObject;
            child.ClearParticleSystemsRecursive();
        }
    }

    /// <summary>
    /// Counts as ended when there is no Animation component, no state with that name, the state is
    /// disabled, or it is within endTolerance of its end; for example normalizedTime 0.995 plus
    /// 0.01 gives 1.005, which is at least 1.
    /// </summary>
    public static bool HasAnimEnded(this GameObject gameObj, string animName, float endTolerance = 0.01f)
    {
        if (gameObj.GetComponent<Animation>() == null)
        {
            return true;
        }
        AnimationState animationState = gameObj.GetComponent<Animation>()[animName];
        return animationState == null || (!animationState.enabled || (animationState.normalizedTime + endTolerance >= 1f));
    }

    public static void PlayAnim(this GameObject gameObj, string animName, float speed = 1f, bool crossfade = true)
    {
        if (gameObj == null)
        {
            return;
        }
        if (animName == null || animName.Length <= 0)
        {
            return;
        }
        Animation animation = gameObj.GetComponent<Animation>();
        if (animation != null)
        {
            // Default crossfade length in seconds, shortened below for short clips.
            float fadeLength = 0.1f;
            AnimationState animationState = animation[animName];
            if (crossfade && animation.isPlaying && animationState != null)
            {
                // Caps the fade at half the clip's duration at the requested speed: a 0.12 s clip
                // at speed 1 gives 0.06, so the fade becomes 0.06 instead of 0.1.
                float halfLength = 0.5f * animationState.length / speed;
                if (halfLength < fadeLength)
                {
                    fadeLength = halfLength;
                }
                animation.CrossFade(animName, fadeLength);
            }
            else
            {
                animation.Play(animName);
            }
            // Speed is applied after starting playback and only written when it differs from the
            // current speed by more than FUtil.Epsilon.
            if (animationState != null && Mathf.Abs(speed - animationState.speed) > FUtil.Epsilon)
            {
                animationState.speed = speed;
            }
        }
    }

    /// <summary>
    /// Sets the same speed on every state of the object's Animation component, whether playing or
    /// not.
    /// </summary>
    public static void SetAnimSpeed(this GameObject gameObj, float speed)
    {
        if (gameObj.GetComponent<Animation>() != null)
        {
            foreach (AnimationState animationState in gameObj.GetComponent<Animation>())
            {
                animationState.speed = speed;
            }
        }
    }

    public static void PrimeAnimation(this GameObject gameObj)
    {
        // Sample applies each Animation's current state to the object right away, without waiting
        // for the next animation update.
        Animation[] animations = gameObj.GetComponents<Animation>();
        foreach (Animation animation in animations)
        {
            animation.Sample();
        }
    }

    /// <summary>
    /// Depth-first search that checks each child before descending into it, so the result is the
    /// first match in that order, not necessarily the shallowest; the parent itself is never
    /// compared.
    /// </summary>
    public static GameObject FindFirstRecursive(this GameObject parent, string name)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            GameObject child = parent.transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                return child;
            }
            GameObject found = child.FindFirstRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void ResetMaterialsRecursive(this GameObject gameObj, GameObject prefab)
    {
        // A null prefab logs the object's name with the object as context and stops this branch
        // only.
        if (prefab == null)
        {
            Debug.LogError(gameObj.name, gameObj);
            return;
        }
        Renderer renderer = gameObj.GetComponent<Renderer>();
        if (renderer != null)
        {
            // Assigning materials gives this renderer its own instances built from the prefab's
            // shared materials.
            renderer.materials = prefab.GetComponent<Renderer>().sharedMaterials;
        }
        // Children are paired by index up to the smaller child count; extra children on either
        // side are left untouched.
        for (int i = 0; i < gameObj.transform.childCount && i < prefab.transform.childCount; i++)
        {
            GameObject child = gameObj.transform.GetChild(i).gameObject;
            GameObject prefabChild = prefab.transform.GetChild(i).gameObject;
            child.ResetMaterialsRecursive(prefabChild);
        }
    }
}
