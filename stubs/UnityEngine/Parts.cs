// Stand-in for the game engine's built-in components and assets (GUI, camera, audio, animation, renderer,
// particles, plain colliders): not the engine, only the members the game, the example and the tests call.
// Nothing is drawn or heard; Engine.Show() lists what a frame would show.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public Texture(string name) { this.name = name; }
	}

	/// <summary>Blank placeholder art, known by its name.</summary>
	public class Texture2D : Texture
	{
		public Texture2D(string name) : base(name) { }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class GUIElement : Behaviour { }

	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Rect pixelInset;
		internal static readonly Color grey = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Color color = grey;

		/// <summary>Inside pixelInset moved by the position's x and y times the screen size.</summary>
		public bool HitTest(Vector3 screenPosition, Camera camera) { return HitTest(screenPosition); }

		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position;
			Rect r = new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
			return r.Contains(screenPosition);
		}
	}

	public sealed class GUIText : GUIElement
	{
		public string text = "";
	}

	public static class GUI
	{
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void Label(Rect position, string text) { Engine.guiLabels.Add(text); }
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam) return cam;
				}
				return null;
			}
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;

		/// <summary>Nothing is heard.</summary>
		public void Play() { }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class AnimationState
	{
		public string name;
		public float length;
	}

	/// <summary>Plays named clips that the scene gives it; a clip it lacks is not played.</summary>
	public sealed class Animation : Behaviour
	{
		public WrapMode wrapMode = WrapMode.Default;
		Dictionary<string, AnimationState> clips = new Dictionary<string, AnimationState>();
		string playing;
		float playedAt;

		public void AddClip(string name, float length)
		{
			AnimationState state = new AnimationState();
			state.name = name;
			state.length = length;
			clips[name] = state;
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				return clips.TryGetValue(name, out state) ? state : null;
			}
		}

		public bool Play(string name, PlayMode mode)
		{
			if (!clips.ContainsKey(name)) return false;
			playing = name;
			playedAt = Time.time;
			return true;
		}

		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

		public bool Play()
		{
			foreach (string name in clips.Keys) return Play(name);
			return false;
		}

		public void CrossFade(string name) { Play(name); }

		public bool IsPlaying(string name)
		{
			if (playing != name) return false;
			return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || Time.time - playedAt < clips[name].length;
		}

		internal override void Cloned() { clips = new Dictionary<string, AnimationState>(clips); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public sealed class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	/// <summary>A sphere of radius around the transform's position; no physics is simulated.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public float radius = 0.5f;
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	/// <summary>Moves its transform; the ground is the plane y = 0.</summary>
	public sealed class CharacterController : Collider
	{
		public bool isGrounded { get; private set; }

		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			isGrounded = p.y <= 0;
			if (isGrounded) p.y = 0;
			transform.position = p;
			return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}
}
