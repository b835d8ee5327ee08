// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Purchasing): only the
// members that the scripts and the example call. example/ does the engine's part of running them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine.Purchasing { }

namespace UnityEngine.UI
{
	public class Text : Behaviour { public string text; }
	public class Button : Behaviour { public bool interactable = true; }
	public class Image : Behaviour { public Sprite sprite; }
}

namespace UnityEngine
{
	public class Object { public string name; }

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		public readonly List<GameObject> children = new List<GameObject>();
		public bool activeSelf { get; private set; } = true;

		public GameObject(string name) { this.name = name; }

		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			// Unity sends Awake and OnEnable as soon as a component is added to an active object.
			// Here no message is sent; the example sends Awake and Start later.
			T component = new T { gameObject = this };
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>() where T : Component
		{
			// Unity's GetComponentInChildren skips inactive objects by default. This one ignores
			// activeSelf.
			return GetComponent<T>() ?? children.Select(child => child.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum KeyCode { Escape }

	public static class Application
	{
		static NetworkReachability? reachability;

		/// <summary>Raised by Quit; the example ends the game on it.</summary>
		public static event Action quitting;

		/// <summary>
		/// This only raises quitting. Unity also shuts the player down after it.
		/// </summary>
		public static void Quit() { quitting?.Invoke(); }

		public static NetworkReachability internetReachability
		{
			get
			{
				// Unity's internetReachability has no setter. Here a set value overrides the
				// check. Without one, any non-loopback interface that is up counts as a local
				// network, and never as carrier data.
				return reachability ?? (NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
					&& n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
			}
			set { reachability = value; }
		}

		public static string persistentDataPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuizGame");
	}

	public static class Input
	{
		/// <summary>The key that the example pressed in this frame, if any.</summary>
		public static KeyCode? keyPressedThisFrame;

		public static bool GetKeyDown(KeyCode key) { return keyPressedThisFrame == key; }
	}

	public static class Resources
	{
		public static T[] LoadAll<T>(string path) where T : Object, new()
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			return Directory.GetFiles(folder).Select(file => new T { name = Path.GetFileNameWithoutExtension(file) }).ToArray();
		}
	}

	public static class Random
	{
		public static int Range(int min, int max) { return System.Random.Shared.Next(min, max); }
	}

	public class WaitForEndOfFrame { }

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Debug.Log("Sound: " + clip.name); }
	}

	public class AudioClip : Object { }

	public class Sprite : Object { }
}
