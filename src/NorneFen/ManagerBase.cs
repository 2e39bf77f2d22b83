/*
 * Locates manager singletons: a live instance in play mode, an object still flagged as prefab in
 * the editor, and ManagerLauncher as a fallback in both cases. isPrefab stays true until Awake
 * runs, which is how GetPrefab tells an asset or not-yet-awakened object from a running one.
 * ManagerBase caches both the prefab and the instance per type in static fields.
 */
namespace NorneFen {
public class Manager : DataContainer, IPrefab {

    private bool mIsPrefab = true;
    public bool isPrefab { get { return mIsPrefab; } }

    public static T GetPrefab<T>(T[] objects) where T : UnityEngine.MonoBehaviour, IPrefab {
        foreach(T obj in objects) {
            if(obj.isPrefab) {
                return obj;
            }
        }
        return null;
    }
    public static T GetPrefab<T>(ref T prefab) where T : UnityEngine.MonoBehaviour, IPrefab {
        if(!prefab) {
            prefab = GetPrefab<T>(UnityEngine.Resources.FindObjectsOfTypeAll(typeof(T)) as T[]);
        }
        return prefab;
    }

    public static T GetInstance<T>(ref T instance) where T : UnityEngine.MonoBehaviour, IPrefab {

        // Outside play mode, an inactive cached instance is dropped so the lookup runs again.
        if( instance && !UnityEngine.Application.isPlaying && !instance.gameObject.activeSelf) {
            instance = null;
        }
        if(!instance) {
            if(!UnityEngine.Application.isPlaying) {
                // In the editor, all loaded objects, assets included, are searched for one still
                // flagged as prefab.
                instance = GetPrefab<T>(UnityEngine.Resources.FindObjectsOfTypeAll(typeof(T)) as T[]);
                if(!instance) {
                    instance = ManagerLauncher.instance.GetManager<T>(false);
                }
                return instance;
            }
            instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
            if( !instance && ManagerLauncher.instance) {
                instance = ManagerLauncher.instance.GetManager<T>(false);
            }
        }
        return instance;
    }

    protected virtual void Awake() {
        mIsPrefab = false;
    }
}

public class ManagerBase< T > : Manager where T : DataContainer, IPrefab {

    private static T mPrefab = null;
    public static T prefab { get { return GetPrefab<T>(ref mPrefab); } }

    private static T mInstance = null;
    public static T instance { get { return GetInstance<T>(ref mInstance); } }

    protected override void Awake() {
        base.Awake();
        // Registers this instance with DataManager in place of the prefab.
        DataManager.instance.ReplaceDataContainer(ManagerBase<T>.prefab, this);
    }
}

}
