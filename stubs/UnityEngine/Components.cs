// Stand-in for UnityEngine's built-in components and assets (Camera, Renderer, MeshRenderer, MeshFilter, Mesh, Material, Texture, ParticleSystem, Animator, Collider, AudioSource, AudioClip, AudioListener), written for this project's callers: they hold their values, nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	// An orthographic camera looking along its forward axis; screen (pixels) <-> world through its transform.
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask { get; set; } = -1;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }

		// The first enabled camera on an active object of the scene.
		public static Camera main
		{
			get
			{
				// Unlike Unity, which looks for the MainCamera tag, this stub takes the first
				// enabled camera in creation order.
				foreach (GameObject go in EngineHost.s_Objects)
				{
					if (go.m_Destroyed || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float PixelWidth { get { return Screen.width * rect.width; } }
		float PixelHeight { get { return Screen.height * rect.height; } }
		float HalfHeight { get { return orthographicSize; } }
		float HalfWidth { get { return orthographicSize * (PixelHeight > 0f ? PixelWidth / PixelHeight : 1f); } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float vx = PixelWidth > 0f ? (position.x - rect.x * Screen.width) / PixelWidth : 0f;
			float vy = PixelHeight > 0f ? (position.y - rect.y * Screen.height) / PixelHeight : 0f;
			// The projection is always orthographic here, even when orthographic is false, where
			// Unity would use a perspective projection.
			Vector3 local = new Vector3((vx * 2f - 1f) * HalfWidth, (vy * 2f - 1f) * HalfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float vx = HalfWidth != 0f ? (local.x / HalfWidth + 1f) * 0.5f : 0f;
			float vy = HalfHeight != 0f ? (local.y / HalfHeight + 1f) * 0.5f : 0f;
			return new Vector3(rect.x * Screen.width + vx * PixelWidth, rect.y * Screen.height + vy * PixelHeight, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; }
		public bool receiveShadows { get; set; }
		public Material sharedMaterial { get; set; }
		/// <summary>
		/// Unity gives each renderer its own copy of the material on first read; here the shared
		/// material itself is returned.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Mesh : Object
	{
	}

	public class Material : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1f;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();

		public bool GetBool(string name) { return m_Bools.TryGetValue(name, out bool v) && v; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class AudioListener : Behaviour
	{
	}

	// A clip "plays" for its length (forever when looping); nothing is heard.
	public class AudioSource : Behaviour
	{
		float m_EndTime = -1f;
		bool m_Playing;

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float volume { get; set; } = 1f;

		/// <summary>
		/// Playback ends by scaled Time.time here, while Unity's audio ignores Time.timeScale.
		/// </summary>
		public bool isPlaying { get { return m_Playing && clip != null && (loop || Time.time < m_EndTime); } }

		public void Play()
		{
			m_Playing = clip != null;
			m_EndTime = Time.time + (clip != null ? clip.length : 0f);
		}

		public void Pause() { m_Playing = false; }
		public void Stop() { m_Playing = false; }
	}
}
