// Replacement for Easy Save 2 (ES2): a path is a file name under Application.persistentDataPath with
// an optional "?tag=name"; each file keeps its tagged values as JSON.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
	static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	static string Parse(string path, out string tag)
	{
		string[] parts = path.Split("?tag=");
		tag = parts.Length > 1 ? parts[1] : null;
		return parts[0] == "" ? null : Path.Combine(Application.persistentDataPath, parts[0]);
	}

	static Dictionary<string, JsonElement> Read(string file)
	{
		return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
			: new Dictionary<string, JsonElement>();
	}

	static void Write(string file, Dictionary<string, JsonElement> values)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		// Each file holds its tagged values as JSON text, written out whole on every save or
		// delete, whereas Easy Save 2 keeps its data in its own binary format.
		File.WriteAllText(file, JsonSerializer.Serialize(values, Plain));
	}

	public static bool Exists(string path)
	{
		string file = Parse(path, out string tag);
		return File.Exists(file) && (tag == null || Read(file).ContainsKey(tag));
	}

	public static void Save<T>(T value, string path)
	{
		string file = Parse(path, out string tag);
		Dictionary<string, JsonElement> values = Read(file);
		values[tag] = JsonSerializer.SerializeToElement(value);
		Write(file, values);
	}

	/// <summary>Throws KeyNotFoundException when the tag isn't saved.</summary>
	public static T Load<T>(string path)
	{
		string file = Parse(path, out string tag);
		return Read(file)[tag].Deserialize<T>();
	}

	public static void Delete(string path)
	{
		string file = Parse(path, out string tag);
		if (!File.Exists(file)) return;
		if (tag == null) {
			File.Delete(file);
			return;
		}
		Dictionary<string, JsonElement> values = Read(file);
		values.Remove(tag);
		Write(file, values);
	}

	public static void DeleteDefaultFolder()
	{
		if (Directory.Exists(Application.persistentDataPath)) Directory.Delete(Application.persistentDataPath, true);
	}
}
