// Replacement for UnityMainThreadDispatcher: a component of the scene that runs, in its Update,
// the actions queued from any thread.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
	static UnityMainThreadDispatcher instance;
	readonly Queue<Action> queue = new Queue<Action>();

	void Awake() { instance = this; }

	public static UnityMainThreadDispatcher Instance() { return instance; }

	public void Enqueue(Action action)
	{
		lock (queue) queue.Enqueue(action);
	}

	void Update()
	{
		lock (queue) {
			while (queue.Count > 0) queue.Dequeue()();
		}
	}
}
