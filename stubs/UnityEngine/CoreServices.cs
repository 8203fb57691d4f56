// Stand-in of the Unity engine API: PlayerPrefs, Resources, JsonUtility, Debug, Application, Screen, Input and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	/// <summary>A real key-value store, kept in memory and written to a file on Save().</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> Store
		{
			get
			{
				if (_store != null) return _store;
				_store = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
						_store[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
							: p.Value.Type == JTokenType.Float ? (object)p.Value.Value<float>() : p.Value.Value<string>();
				return _store;
			}
		}

		public static void SetInt(string key, int value) => Store[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => Store.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static void SetFloat(string key, float value) => Store[key] = value;
		public static void SetString(string key, string value) => Store[key] = value ?? "";
		public static string GetString(string key, string defaultValue = "") => Store.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Store.ContainsKey(key);
		public static void DeleteKey(string key) => Store.Remove(key);
		public static void DeleteAll() => Store.Clear();

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Store));
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

		/// <summary>The game's Resources folder, copied beside the program.</summary>
		internal static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type type)
		{
			if (Loaded.TryGetValue(path, out var cached) && cached != null && type.IsInstanceOfType(cached)) return cached;
			// Assets come from "<path>.json" files in the folder beside the program, or
			// "<path>.txt" for a TextAsset, not from Unity's built asset data. Each result is then
			// cached by path.
			var file = Path.Combine(Folder, path + ".json");
			if (type == typeof(TextAsset) && File.Exists(Path.Combine(Folder, path + ".txt")))
				return Loaded[path] = new TextAsset(File.ReadAllText(Path.Combine(Folder, path + ".txt"))) { name = Path.GetFileName(path) };
			if (!File.Exists(file)) return null;
			var asset = JsonUtility.CreateAsset(type, ReadJson(path), Path.GetFileName(path));
			Loaded[path] = asset;
			return asset;
		}

		internal static JObject ReadJson(string path) => JObject.Parse(File.ReadAllText(Path.Combine(Folder, path + ".json")));

		public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
			EngineLoop.FindObjects(typeof(T), true).Cast<T>().Concat(Loaded.Values.OfType<T>()).ToArray();

		/// <summary>
		/// Nothing is unloaded: the Loaded cache keeps every asset and the returned operation does
		/// no work. Unity frees the assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	/// <summary>
	/// Unity's serialization rules over Json.NET: public fields and [SerializeField] private ones, no properties.
	/// A field that holds a Component gets a prefab stand-in: a new GameObject (an asset, no lifecycle) with that
	/// component filled from the nested object, with the components and children the object lists; a GameObject field
	/// gets such an object, or the prefab of that name in Resources; { "ref": path } points at a part of the prefab being read. Sprites, clips, materials and
	/// textures are blank placeholders named by the string the asset gives.
	/// </summary>
	public static class JsonUtility
	{
		static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new UnityContractResolver(),
			Converters = { new UnityObjectConverter() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		});

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type)
		{
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			var obj = Activator.CreateInstance(type, true);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite) => Populate(JObject.Parse(json), objectToOverwrite);

		static void Populate(JObject json, object target)
		{
			using (var reader = json.CreateReader()) Serializer.Populate(reader, target);
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}

		internal static Object CreateAsset(Type type, JObject json, string name)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = name;
				Populate(json, so);
				Messages.Call(so, "Awake");
				Messages.Call(so, "OnEnable");
				return so;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var parts = new List<KeyValuePair<JObject, Component>>();
				if (json["prefab"] != null) // a prefab variant: the Resources prefab it names, with the values it gives
				{
					var basePrefab = Resources.ReadJson(json.Value<string>("prefab"));
					basePrefab.Merge(json);
					json = basePrefab;
				}
				var go = Build(json, name, null, parts);
				var c = type == typeof(GameObject) ? null : type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type, false);
				if (c != null) parts.Add(new KeyValuePair<JObject, Component>(json, c));
				var outer = _prefabRoot;
				_prefabRoot = go;
				try { foreach (var part in parts) Populate(part.Key, part.Value); }
				finally { _prefabRoot = outer; }
				return (Object)c ?? go;
			}
			var placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = json.Value<string>("name") ?? name;
			Populate(json, placeholder);
			return placeholder;
		}

		/// <summary>The prefab whose fields are being read: { "ref": "Child/Grandchild" } points at a part of it ("" is its root).</summary>
		static GameObject _prefabRoot;

		/// <summary>A prefab's objects, as saved: { "name", "layer", "active", "position" (local), "components": { "LockedChestScript": { ...fields } }, "children": [ ... ] }.</summary>
		static GameObject Build(JObject json, string name, Transform parent, List<KeyValuePair<JObject, Component>> parts)
		{
			var go = new GameObject(json.Value<string>("name") ?? name) { IsAsset = parent == null, layer = json.Value<int?>("layer") ?? 0 };
			go.transform.SetParent(parent, false);
			go.ActiveSelfFlag = json.Value<bool?>("active") ?? true;
			if (json["position"] != null) go.transform.localPosition = json["position"].ToObject<Vector3>(Serializer);
			foreach (var p in (json["components"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
				parts.Add(new KeyValuePair<JObject, Component>((JObject)p.Value, go.AddComponent(ComponentType(p.Name), false)));
			foreach (JObject child in json["children"] ?? new JArray())
				Build(child, "GameObject", go.transform, parts);
			return go;
		}

		static Object Part(Type type, string path)
		{
			var t = _prefabRoot.transform;
			foreach (var step in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
				t = t.Children.First(child => child.name == step);
			return type == typeof(GameObject) ? t.gameObject : (Object)t.GetComponent(type);
		}

		static Type ComponentType(string name) => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
			.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
			.First(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);

		class UnityContractResolver : DefaultContractResolver
		{
			protected override JsonContract CreateContract(Type objectType)
			{
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType) || typeof(Object).IsAssignableFrom(objectType))
					return CreateObjectContract(objectType);
				return base.CreateContract(objectType);
			}

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				// Types from System namespaces keep Json.NET's default members. Json.NET therefore
				// also reads Dictionary fields, which Unity's serializer skips.
				if (objectType.Namespace != null && objectType.Namespace.StartsWith("System")) return base.GetSerializableMembers(objectType);
				var members = new List<MemberInfo>();
				for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
							members.Add(f);
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		class UnityObjectConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var token = JToken.Load(reader);
				switch (token.Type)
				{
					case JTokenType.Null: return null;
					case JTokenType.String:
						var named = token.Value<string>();
						return (objectType == typeof(GameObject) || typeof(Component).IsAssignableFrom(objectType) ? Resources.Load(named, objectType) : null)
							?? CreateAsset(objectType, new JObject { ["name"] = named }, named);
					case JTokenType.Object when token["ref"] != null: return Part(objectType, token.Value<string>("ref"));
					case JTokenType.Object: return CreateAsset(objectType, (JObject)token, objectType.Name);
					default: throw new JsonSerializationException("Cannot read " + objectType.Name + " from " + token.Type);
				}
			}

			public override bool CanWrite => false;

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	/// <summary>The engine log, printed on the console.</summary>
	public static class Debug
	{
		static void Write(LogType type, object message) => Console.WriteLine(type == LogType.Log ? $"{message}" : $"{type}: {message}");

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);
	}

	public static class Application
	{
		public static string version => "1.3.1"; // the newest version that the save migrations name
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always English here; Unity reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static string persistentDataPath => Path.Combine(AppContext.BaseDirectory, "PersistentData");

		/// <summary>
		/// Only logs the address; Unity opens it in the browser or in the app that handles it.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

		public static void Quit()
		{
			// Saves and logs but does not end the program. Unity quits the player, saving
			// PlayerPrefs as it quits.
			PlayerPrefs.Save();
			Debug.Log("Application.Quit");
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height stay 1080 by 1920 whatever orientation is set, unless the host changes
		/// them. In Unity they follow the device screen and swap when it turns.
		/// </summary>
		public static int width { get; internal set; } = 1080;
		public static int height { get; internal set; } = 1920;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	/// <summary>Input as the device reports it; the host (a test) feeds touches and keys for the next frame.</summary>
	public static class Input
	{
		static readonly List<Touch> Touches = new List<Touch>();
		static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

		public static int touchCount => Touches.Count;
		public static Touch GetTouch(int index) => Touches[index];
		public static bool touchPressureSupported => false;
		public static Vector3 mousePosition => Touches.Count > 0 ? (Vector3)Touches[0].position : Vector3.zero;
		public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);

		/// <summary>Host side: a touch seen by the next frame.</summary>
		public static void SimulateTouch(Touch touch) => Touches.Add(touch);
		/// <summary>Host side: a key pressed in the next frame (the Android back button is Escape).</summary>
		public static void SimulateKeyDown(KeyCode key) => KeysDown.Add(key);
		public static void ClearTouches()
		{
			Touches.Clear();
			KeysDown.Clear();
		}

		internal static void EndFrame() => ClearTouches();
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static Scene _active = new Scene { name = "launcher" };

		public static Scene GetActiveScene() => _active;

		/// <summary>Records the scene as the active one; Unity scenes are engine data, so nothing of it is built.
		/// A single load destroys the objects that were not kept with DontDestroyOnLoad.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Debug.Log($"SceneManager: loading scene '{sceneName}' ({mode})");
			if (mode == LoadSceneMode.Single)
				foreach (var go in UnityEngine.EngineLoop.AllGameObjects())
					if (go.transform.parent == null && !go.DontDestroy && !go.InAsset) Object.Destroy(go);
			// An additive load also becomes the active scene here. Unity leaves the active scene
			// unchanged on an additive load, and it finishes any load only on a later frame.
			_active = new Scene { name = sceneName };
			return new AsyncOperation();
		}

		internal static void ResetScenes() => _active = new Scene { name = "launcher" };
	}
}
