// The start: does Unity's part for the game's one scene. It builds the scene, sends Awake and Start,
// then carries out one typed line a frame (see README) and prints the screen.
using System.Collections;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// UTF-8 output lets non-ASCII game texts, such as the Russian dialog strings the tests check,
// print as they are.
Console.OutputEncoding = Encoding.UTF8;
Scene scene = new Scene();
scene.Launch();
Console.WriteLine(scene.Screen());
string line;
// The loop ends when a quit has set scene.quit or when input runs out. Application.quitting sets
// the flag through Scene.Quit.
while (!scene.quit && (line = Console.ReadLine()) != null) {
	try {
		scene.Frame(line.Trim());
	} catch (Exception e) {
		// Command methods run through MethodInfo.Invoke, which wraps a script's exception in
		// TargetInvocationException. The inner exception carries the script's own message. A bad
		// line prints a "! " line and the loop goes on.
		Console.WriteLine("! " + (e.InnerException ?? e).Message);
	}
	// After a quit the final screen is not printed.
	if (!scene.quit) Console.WriteLine(scene.Screen());
}

/// <summary>What the game's scene holds, wired as in the editor, and the engine's messages to it.</summary>
public class Scene
{
	const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// This is the scene that quitting reaches. Each new Scene replaces it, so when the tests build
	/// several scenes in a row, only the newest one gets the quit.
	/// </summary>
	static Scene current;
	public readonly GameManager game;
	public readonly Navigation nav;
	readonly MonoBehaviour[] behaviours;
	readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
	public bool quit;

	/// <summary>
	/// A static constructor runs once per type, so the handler is subscribed once and looks up
	/// current at call time instead of capturing a scene.
	/// </summary>
	static Scene() { Application.quitting += () => current.Quit(); }

	public Scene()
	{
		current = this;
		// The dialog state lives in statics, so a new scene must start with no open message or
		// rate dialog left over from a scene built earlier.
		MobileNativeMessage.open.Clear();
		MobileNativeRateUs.open = null;
		GameObject root = Make("Game");
		game = root.AddComponent<GameManager>();
		nav = root.AddComponent<Navigation>();
		// This array fixes the order in which Send delivers every message. Only these seven
		// components receive Awake, Start, Update and the quit messages.
		behaviours = new MonoBehaviour[] { game, nav, root.AddComponent<AdToAppAdvertisments>(), root.AddComponent<HackDetecting>(),
			root.AddComponent<Leaderbords>(), root.AddComponent<Multiplayer>(), root.AddComponent<UnityMainThreadDispatcher>() };

		// Every GameObject field of Navigation gets its own page object, named after the field.
		// Only questionsPage starts active.
		Wire(nav, name => {
			GameObject page = Make(name);
			page.SetActive(name == "questionsPage");
			return page;
		});
		// Pages are taken from the same public GameObject fields that Wire just filled. Screen
		// lists them in this order.
		nav.pages = typeof(Navigation).GetFields().Where(f => f.FieldType == typeof(GameObject)).Select(f => (GameObject)f.GetValue(nav)).ToArray();

		game.adToApp = root.GetComponent<AdToAppAdvertisments>();
		// The file name comes from the field name, with "Questions" replaced by ".txt". For
		// example, a field named easyQuestions reads Questions/easy.txt under the program's
		// folder.
		Wire(game, name => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Questions", name.Replace("Questions", ".txt")))));
		// Each UI field gets its own object, registered under the field name in objects. This lets
		// Call pass it by that name.
		Wire(game, name => Make(name).AddComponent<Text>());
		Wire(game, name => Make(name).AddComponent<Button>());
		Wire(game, name => Make(name).AddComponent<Image>());
		// Clips are named after their fields, so PlayOneShot prints the field name, as in "Sound:
		// rightAnswerSound".
		Wire(game, name => new AudioClip { name = name });
		game.audio = root.AddComponent<AudioSource>();
		// The buttons are named answer1 to answer4. Each one's Text sits on a child named "label",
		// which is not registered in objects. GetComponentInChildren reaches it because the button
		// itself has no Text.
		game.answerButtons = Enumerable.Range(1, 4).Select(i => {
			GameObject button = Make("answer" + i), label = new GameObject("label");
			label.AddComponent<Text>();
			button.children.Add(label);
			return button.AddComponent<Button>();
		}).ToArray();
		// These are the editor values. The 3600 shows up as the notification delay, "in 3600 s".
		game.leaderboards_enabled = true;
		game.pushDelayTime = 3600;
	}

	/// <summary>
	/// A second object with the same name replaces the first one in objects, but it does not
	/// replace the first one in any field it was wired to.
	/// </summary>
	GameObject Make(string name) { return objects[name] = new GameObject(name); }

	/// <summary>Sets each public field of type T on the component to make(field name).</summary>
	static void Wire<T>(object component, Func<string, T> make)
	{
		// Only public fields whose type is exactly T are filled. Fields of a subclass or interface
		// type are left alone.
		foreach (FieldInfo field in component.GetType().GetFields().Where(f => f.FieldType == typeof(T))) {
			field.SetValue(component, make(field.Name));
		}
	}

	/// <summary>Sends a message to every component that has it; a coroutine runs to its end.</summary>
	public void Send(string message, params object[] args)
	{
		foreach (MonoBehaviour behaviour in behaviours) {
			// Private methods are found too, as Unity finds them. A component without the method
			// is skipped. The args must match the method's parameters, or Invoke throws.
			object result = behaviour.GetType().GetMethod(message, AnyInstance)?.Invoke(behaviour, args);
			// A coroutine is drained at once and what it yields is ignored. A yield of
			// WaitForEndOfFrame therefore resumes in the same call.
			if (result is IEnumerator routine) while (routine.MoveNext()) { }
		}
	}

	public void Launch()
	{
		// As in Unity, every component gets Awake before any component gets Start.
		Send("Awake");
		Send("Start");
	}

	void Quit()
	{
		Send("OnApplicationQuit");
		Send("OnDestroy");
		// The flag is set only after both messages have run, so they can still save.
		quit = true;
	}

	/// <summary>One frame: carries out the line, then sends Update.</summary>
	public void Frame(string line)
	{
		// Only the first space splits the line. For example, "GameManager.AnswerClick answer2"
		// gives the target "GameManager.AnswerClick" and the argument "answer2".
		string[] words = line.Split(' ', 2);
		// "ok" closes only the newest message, and that message's OnComplete handlers run.
		if (line == "ok") MobileNativeMessage.open.LastOrDefault()?.Close();
		else if (Enum.TryParse(line, out MNDialogResult result)) MobileNativeRateUs.open?.Answer(result);
		else if (words[0] == "key") Input.keyPressedThisFrame = Enum.Parse<KeyCode>(words[1]);
		else Call(words[0], words.Length > 1 ? words[1] : null);
		// Update runs after the command, so a command's queued work and the pressed key are seen
		// in the same frame.
		Send("Update");
		// The key is cleared after Update, so GetKeyDown is true for exactly one frame.
		Input.keyPressedThisFrame = null;
	}

	/// <summary>Calls Type.Method on the scene's component of that type, as a button's On Click does.</summary>
	void Call(string target, string arg)
	{
		string[] names = target.Split('.');
		// The type is matched by its simple name, and the method is the last dotted part. An
		// unknown type or method gives "unknown command".
		MonoBehaviour component = behaviours.FirstOrDefault(b => b.GetType().Name == names[0]);
		MethodInfo method = component?.GetType().GetMethod(names.Last(), AnyInstance)
			?? throw new ArgumentException("unknown command: " + target);
		// Every parameter receives the same single argument. A GameObject parameter looks the
		// argument up in objects and throws if it is not there. Other parameters convert with the
		// invariant culture, so "true" becomes a bool and "3" becomes an int. A missing argument
		// fails for a value-type parameter.
		object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(GameObject) ? objects[arg]
			: Convert.ChangeType(arg, p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		method.Invoke(component, args);
	}

	public string Screen()
	{
		StringBuilder screen = new StringBuilder("----\npages: ");
		screen.AppendJoin(", ", nav.pages.Where(page => page.activeSelf).Select(page => page.name));
		screen.Append($"\nlevel {game.levelText.text} | coins {game.gameCoinText.text} | points {game.menuPageCupPointsText.text}");
		screen.Append($"\nquestion: {game.questionText.text}\n");
		foreach (Button button in game.answerButtons) {
			Text label = button.GetComponentInChildren<Text>();
			// "(hidden)" marks a label whose Text is disabled. "(disabled)" marks a button that is
			// not interactable.
			screen.Append($"  {button.gameObject.name}: {label.text}{(label.enabled ? "" : " (hidden)")}{(button.interactable ? "" : " (disabled)")}\n");
		}
		screen.Append($"hints: hintRemove1 {(game.hintRemove1.interactable ? "on" : "off")}, hintRemove2 {(game.hintRemove2.interactable ? "on" : "off")}");
		screen.Append($"\ncorrect page: {game.correctPageCoinsText.text} coins, {game.correctPagePointsText.text} points");
		// Only one dialog is shown: the rate dialog if one is open, otherwise the newest message.
		object dialog = (object)MobileNativeRateUs.open ?? MobileNativeMessage.open.LastOrDefault();
		if (dialog != null) screen.Append("\ndialog: " + dialog);
		return screen.ToString();
	}
}
