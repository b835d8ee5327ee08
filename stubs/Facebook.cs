// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): reaches no server, prints the app
// activation that it would send.
using System;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(Action onInitComplete)
		{
			IsInitialized = true;
			onInitComplete();
		}

		public static void ActivateApp() { Debug.Log("Facebook: app activated"); }
	}
}
