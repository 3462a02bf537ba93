// Stand-in for X-WeaponTrail (namespace Xft; the project's modified copy), written for this project's callers: a trail holds its state, nothing is drawn.
using UnityEngine;

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		public Transform PointStart;
		public Transform PointEnd;
		public Color MyColor = Color.white;
		public Material MyMaterial;

		Transform m_WorldOrigin;
		bool m_Created;

		void Awake() { EnsurePoints(); }

		// The two ends of the blade, children of the trail when the prefab gave none.
		void EnsurePoints()
		{
			if (PointStart == null) PointStart = Point("PointStart");
			if (PointEnd == null) PointEnd = Point("PointEnd");
		}

		Transform Point(string pointName)
		{
			Transform t = transform.Find(pointName);
			if (t != null) return t;
			t = new GameObject(pointName).transform;
			t.parent = transform;
			t.localPosition = Vector3.zero;
			return t;
		}

		public void Init(Transform worldOrigin)
		{
			m_WorldOrigin = worldOrigin;
			EnsurePoints();
		}

		public void Create(bool b) { m_Created = b; }

		public void Activate()
		{
			EnsurePoints();
			gameObject.SetActive(true);
		}

		public void Deactivate()
		{
			gameObject.SetActive(false);
		}

		// Fades out over fadeTime, then stops.
		public void StopSmoothly(float fadeTime)
		{
		}

		public void ChangeMaterial(Material m) { MyMaterial = m; }
	}

	// A shared mesh that trails of one material draw into.
	public class VertexPool
	{
		readonly GameObject m_GameObject;
		readonly Mesh m_Mesh;
		readonly Material m_Material;
		readonly int m_Size;
		int m_VertexUsed;

		public VertexPool(GameObject go, Mesh mesh, Material material, int size)
		{
			m_GameObject = go;
			m_Mesh = mesh;
			m_Material = material;
			m_Size = size;
		}

		public Mesh Mesh { get { return m_Mesh; } }
		public Material Material { get { return m_Material; } }

		public int GetVertexUsed() { return m_VertexUsed; }

		/// <summary>
		/// Empty in this stub, so no vertices reach the mesh, unlike X-WeaponTrail's pool, which
		/// updates the mesh here.
		/// </summary>
		public void LateUpdate() { }
	}
}
