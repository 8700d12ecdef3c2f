/*
 * Gives each MonoBehaviour subclass T one shared instance: the instance getter finds an existing
 * component or creates a GameObject that carries one, and that component's Awake registers it.
 * Later duplicates are destroyed, and OnDestroy or OnApplicationQuit clear the registration.
 */
using System;

using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
	protected MonoSingleton() { }

	private static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				Type type = typeof(T);
				T found = FindObjectOfType(type) as T;

				if (found == null) {
					string typeName = type.ToString();

					// Adding the component runs its Awake, which registers it, so _instance is
					// already set when the getter returns.
					new GameObject(typeName, new Type[] { type });
				} else {
					Initialize(found);
				}
			}
			return _instance;
		}
	}

	private static void Initialize(T instance) {
		if (_instance == null) {
			_instance = instance;
			_instance.OnInitialize();
		} else if (_instance != instance) {
			DestroyImmediate(instance.gameObject);
		}
	}

	private static void Destroyed(T instance) {
		if (_instance == instance) {
			_instance.OnFinalize();
			_instance = null;
		}
	}

	public virtual void OnInitialize() {}
	public virtual void OnFinalize() {}

	void Awake() {
		Initialize(this as T);
	}

	void OnDestroy() {
		Destroyed(this as T);
	}
    
	void OnApplicationQuit() {
		Destroyed(this as T);
	}
}
