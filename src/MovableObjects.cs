using UnityEngine;

/// <summary>
/// Common parent, so that objects attached here can be destroyed one at a time instead of with
/// their old parent.
/// </summary>
public class MovableObjects : MonoBehaviour {
	private static MovableObjects _instance;

	public static MovableObjects Instance {
		get {
			if (_instance == null)
			{
				// Found lazily. The first instance enabled is kept, and later ones do not replace
				// it.
				_instance = FindObjectOfType<MovableObjects> ();
			}
			return _instance;
		}
	}

	void OnEnable()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	//Przy niszczonych GO, jesli maja cos wlasnego na hierarchii to te obiekty potomne zostaja utworzone niezaleznie od rodzica 
	//i powstaje futrzany statek, wiec aby niszczyc tylko rodzicow pojedynczo to trzeba przeorganizowac hierarchie
	//trzeba podpinac obiekty pod MovableObjects

	public static void AttachTransform(Transform transform)
	{
		// SetParent keeps the world position by default.
		transform.SetParent(Instance.transform);
	}
	
	public static void AttachTransform(GameObject gameObject)
	{
		gameObject.transform.SetParent(Instance.transform);
	}

	public static void AttachTransform(MonoBehaviour monoBehaviour)
	{
		monoBehaviour.transform.SetParent(Instance.transform);
	}

}
