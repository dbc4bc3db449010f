/*
 * On Awake, when OnlyFreemium is set, removes the whole game object or only this component,
 * depending on DestroyGameObject.
 */
using UnityEngine;

public class FreemiumObject : MonoBehaviour {

	public bool OnlyFreemium = true;
	public bool DestroyGameObject = true;

	// Use this for initialization
	void Awake () {
	
		if (OnlyFreemium)
		{
			if (DestroyGameObject)
				Destroy(gameObject);
			else
				Destroy(this);
		}
	}
}
