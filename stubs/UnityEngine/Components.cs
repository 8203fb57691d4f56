// Stand-in of the Unity engine API: engine components (Animator, audio, particles, physics 2D, renderers, camera, canvas group).
using System;
using System.Linq;

namespace UnityEngine
{
	// ---- Animation ----

	/// <summary>Keeps the state last played; no clips are run.</summary>
	public class Animator : Behaviour
	{
		private int _stateHash;

		public float speed { get; set; } = 1f;

		public static int StringToHash(string name) => name == null ? 0 : (int)Crc32(name);

		private static uint Crc32(string s)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(s))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return ~crc;
		}

		public void Play(string stateName) => Play(stateName, -1, 0f);
		public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
		public void Play(int stateNameHash, int layer, float normalizedTime) => _stateHash = stateNameHash;

		/// <summary>
		/// These three ignore their arguments in this stub, whereas Unity stores the parameter on
		/// the controller, where it can drive transitions between states.
		/// </summary>
		public void SetBool(string name, bool value) { }
		public void SetInteger(string name, int value) { }
		public void SetTrigger(string name) { }

		/// <summary>States have no clips here: each lasts one second, as an empty Unity state does.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_stateHash, 1f);
	}

	public struct AnimatorStateInfo
	{
		private readonly int _hash;
		private readonly float _length;
		internal AnimatorStateInfo(int hash, float length) { _hash = hash; _length = length; }
		public int fullPathHash => _hash;
		public float length => _length;
	}

	// ---- Audio ----

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }

		/// <summary>
		/// No sound plays in this stub, and PlayOneShot ignores its clip; Unity plays the clip
		/// through the source.
		/// </summary>
		public void Play() { }
		public void Stop() { }
		public void PlayOneShot(AudioClip clip) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// ---- Particles ----

	/// <summary>Keeps its settings; nothing is simulated or emitted.</summary>
	public class ParticleSystem : Component
	{
		private readonly MainData _main = new MainData();
		private readonly EmissionData _emission = new EmissionData();

		public MainModule main => new MainModule(_main);
		public EmissionModule emission => new EmissionModule(_emission);

		public float emissionRate { get => _emission.rateOverTime.constant; set => _emission.rateOverTime = value; }
		public float startLifetime { get => _main.startLifetime.constant; set => _main.startLifetime = value; }

		public void Play() { }
		public void Stop() { }
		public void Emit(int count) { }

		[Serializable]
		internal class MainData
		{
			public MinMaxCurve startLifetime = 5f;
			public MinMaxGradient startColor = Color.white;
		}
		[Serializable]
		internal class EmissionData
		{
			public MinMaxCurve rateOverTime = 10f;
		}

		public struct MainModule
		{
			private readonly MainData _d;
			internal MainModule(MainData d) { _d = d; }
			public MinMaxCurve startLifetime { get => _d.startLifetime; set => _d.startLifetime = value; }
			public MinMaxGradient startColor { get => _d.startColor; set => _d.startColor = value; }
		}

		public struct EmissionModule
		{
			private readonly EmissionData _d;
			internal EmissionModule(EmissionData d) { _d = d; }
			public MinMaxCurve rateOverTime { get => _d.rateOverTime; set => _d.rateOverTime = value; }
		}

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}
	}

	// ---- Physics 2D (no simulation) ----

	public enum ForceMode2D { Force = 0 }

	/// <summary>Keeps its values; forces change the velocity at once, nothing moves it.</summary>
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool simulated { get; set; } = true;
		public bool freezeRotation { get; set; }
		public bool fixedAngle { get => freezeRotation; set => freezeRotation = value; }
		public Vector2 centerOfMass { get; set; }

		public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (isKinematic) return;
			// Mass is not read here, so every body acts as if it weighed 1, whereas Unity divides
			// the force by the body's mass. Example: a force of (10, 0) with the default
			// fixedDeltaTime of 0.02 adds (0.2, 0) to the velocity.
			velocity += force * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
		}
		public void AddTorque(float torque) => AddTorque(torque, ForceMode2D.Force);
		public void AddTorque(float torque, ForceMode2D mode)
		{
			if (isKinematic || freezeRotation) return;
			// As with AddForce, the rotational inertia is taken as 1 here, while Unity divides the
			// torque by the body's inertia.
			angularVelocity += torque * Mathf.Rad2Deg * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D { }

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
	}

	public class PolygonCollider2D : Collider2D { }

	/// <summary>What a collision hands to OnCollisionEnter2D: the other object's collider and the contacts (a test or host fills it).</summary>
	public class Collision2D
	{
		public Collision2D(Collider2D collider, params ContactPoint2D[] contacts) { this.collider = collider; this.contacts = contacts; }
		public Collider2D collider { get; }
		public ContactPoint2D[] contacts { get; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
	}

	public struct ContactPoint2D
	{
		public ContactPoint2D(Vector2 point, Vector2 normal) { this.point = point; this.normal = normal; }
		public Vector2 point { get; }
		public Vector2 normal { get; }
	}

	// ---- Rendering ----

	public class Renderer : Component
	{
		private bool _enabled = true;
		private Material _material;
		public bool enabled { get => _enabled; set => _enabled = value; }
		/// <summary>The renderer's own material (created on first read, as Unity's instance copy).</summary>
		public Material material { get => _material ?? (_material = new Material { name = "Default-Material" }); set => _material = value; }
		/// <summary>No camera renders here: visible while enabled on an active object.</summary>
		public bool isVisible => _enabled && gameObject.activeInHierarchy;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
	}

	// ---- Camera ----

	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }
		/// <summary>No renderer: the target texture keeps its blank content.</summary>
		public void Render() { }
	}

	// ---- UI ----

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}
}
