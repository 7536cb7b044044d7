// Engine stand-in: built-in components (GUI textures and texts, textures, audio, animation, rigidbody, colliders, lights, renderers, camera).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
		readonly int m_Width, m_Height;
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color[width * height];
		}

		public override int width { get { return m_Width; } }
		public override int height { get { return m_Height; } }

		/// <summary>A block of pixels, rows from the bottom (y counts up).</summary>
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			if (x < 0 || y < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height)
			{
				throw new ArgumentException("Texture rectangle is out of bounds");
			}
			Color[] block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; ++row)
			{
				Array.Copy(m_Pixels, (y + row) * m_Width + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length != m_Pixels.Length) throw new ArgumentException("SetPixels called with invalid number of pixels");
			m_Pixels = (Color[])colors.Clone();
		}

		/// <summary>
		/// Apply does nothing here, and GetPixels reads straight from the array that SetPixels
		/// fills. In Unity, Apply uploads the pixel changes to the graphics card.
		/// </summary>
		public void Apply() { }
	}

	public sealed class Material : Object
	{
		public Texture mainTexture;
	}

	public class GUISkin : Object { }

	public sealed class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		/// <summary>Inside the rect centred on position × screen, sized localScale × screen (pixels, y up).</summary>
		public bool HitTest(Vector3 screenPosition)
		{
			// The hit rectangle comes only from the transform's position and scale. Unity's
			// GUITexture also adds its pixelInset rectangle.
			Vector3 p = transform.position, s = transform.localScale;
			float cx = p.x * Screen.width, cy = p.y * Screen.height;
			float hw = s.x * Screen.width * 0.5f, hh = s.y * Screen.height * 0.5f;
			return screenPosition.x >= cx - hw && screenPosition.x <= cx + hw && screenPosition.y >= cy - hh && screenPosition.y <= cy + hh;
		}
	}

	public sealed class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public sealed class Light : Behaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>
		/// This returns the first enabled camera on an active object, in the order components were
		/// added, with no tag check. Unity returns the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Component c in Runtime.s_Components)
				{
					Camera cam = c as Camera;
					if (cam != null && cam.enabled && cam.gameObject.m_Active) return cam;
				}
				return null;
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>
		/// Each Renderer gets its own Material through this plain field. Unity's material property
		/// instead copies the shared material when it is first read.
		/// </summary>
		public Material material = new Material();

		internal override Component CloneComponent()
		{
			Renderer r = (Renderer)MemberwiseClone();
			r.material = new Material();
			r.material.mainTexture = material.mainTexture;
			return r;
		}
	}

	public sealed class TrailRenderer : Renderer { }

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		/// <summary>Placeholder clip of the given length in seconds.</summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float time;

		bool m_Playing;
		float m_Delay;

		public bool isPlaying { get { return m_Playing; } }

		public void Play() { Play(0UL); }

		/// <summary>The delay is in samples at 44.1 kHz.</summary>
		public void Play(ulong delay)
		{
			if (clip == null) return;
			m_Playing = true;
			m_Delay = delay / 44100f;
		}

		public void Stop() { m_Playing = false; time = 0f; m_Delay = 0f; }
		public void Pause() { m_Playing = false; }

		/// <summary>
		/// No sound is made: only the playhead, the delay and isPlaying are simulated from the
		/// frame time.
		/// </summary>
		internal override void EngineTick(float dt)
		{
			if (!m_Playing) return;
			if (m_Delay > 0f) { m_Delay -= dt; return; }
			time += dt;
			if (time >= clip.length)
			{
				if (loop && clip.length > 0f) time -= clip.length;
				else Stop();
			}
		}
	}

	public enum WrapMode { Default = 0, Loop = 2, ClampForever = 8 }

	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public sealed class AnimationClip : Object
	{
		public float length { get; private set; }

		/// <summary>Placeholder clip of the given length in seconds.</summary>
		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public sealed class AnimationState
	{
		public string name;
		public float speed = 1f;
		public float time;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public AnimationClip clip;
		internal bool m_Playing;

		public float length { get { return clip.length; } }
	}

	public sealed class Animation : Behaviour
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name]
		{
			get { return m_States.Find(s => s.name == name); }
		}

		public bool isPlaying { get { return m_States.Exists(s => s.m_Playing); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState state = new AnimationState();
			state.name = newName;
			state.clip = clip;
			m_States.Add(state);
		}

		public bool Play() { return clip != null && Play(clip.name); }

		/// <summary>Plays one state from its current time and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in m_States) s.m_Playing = false;
			state.m_Playing = true;
			return true;
		}

		/// <summary>
		/// This switches at once and ignores fadeLength. Unity blends from the current states to
		/// the new one over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		internal override void EngineAwake()
		{
			if (playAutomatically && clip != null && this[clip.name] != null)
			{
				this[clip.name].time = 0f;
				Play(clip.name);
			}
		}

		/// <summary>
		/// Only state times and playing flags advance. Blend mode is ignored and no pose is applied
		/// to the transforms, unlike Unity.
		/// </summary>
		internal override void EngineTick(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in m_States)
			{
				if (!s.m_Playing) continue;
				s.time += dt * s.speed;
				if (s.wrapMode == WrapMode.Loop)
				{
					if (s.length > 0f) { while (s.time > s.length) s.time -= s.length; while (s.time < 0f) s.time += s.length; }
				}
				// ClampForever holds the last frame and keeps playing, its time running on past the end.
				else if (s.wrapMode != WrapMode.ClampForever && (s.time > s.length || s.time < 0f))
				{
					s.time = s.time < 0f ? 0f : s.length;
					s.m_Playing = false;
				}
			}
		}

		internal override Component CloneComponent()
		{
			Animation a = (Animation)MemberwiseClone();
			a.m_States = new List<AnimationState>();
			foreach (AnimationState s in m_States)
			{
				a.AddClip(s.clip, s.name);
				a[s.name].speed = s.speed;
				a[s.name].wrapMode = s.wrapMode;
			}
			return a;
		}
	}

	public sealed class Rigidbody : Component
	{
		/// <summary>
		/// The velocity is only stored. Nothing moves the object by it, whereas Unity's physics
		/// integrates velocity every physics step.
		/// </summary>
		public Vector3 velocity;
	}

	public class Collider : Component
	{
		public bool isTrigger;

		internal virtual bool Bounds(out Vector3 min, out Vector3 max)
		{
			min = max = transform.position;
			return false;
		}
	}

	/// <summary>Axis-aligned box around position + center; rotation and scale are ignored.</summary>
	public sealed class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.position + center;
			min = c - size * 0.5f;
			max = c + size * 0.5f;
			return true;
		}
	}
}
