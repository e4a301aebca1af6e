/*
 * Jitters the x and z of every vertex of the shared mesh by random offsets scaled by
 * World.distortion. The jitter is redrawn on each World.SignalUpdate while the renderer is
 * visible.
 */
using UnityEngine;

public class MeshDistortion : MonoBehaviour
{
	MeshFilter _mesh;
	Vector3[] _vertices;
	Vector3[] _tmpVertices;
	float _lastDistortion;

	void Awake()
	{
		_mesh = GetComponent<MeshFilter>();
		_vertices = _mesh.sharedMesh.vertices;
		_tmpVertices = new Vector3[_vertices.Length];
	}

	void OnDisable()
	{
		World.SignalUpdate -= VerticesUpdate;
	}

	void OnBecameVisible()
	{
		World.SignalUpdate += VerticesUpdate;
	}

	void OnBecameInvisible()
	{
		World.SignalUpdate -= VerticesUpdate;
	}


	public void Release()
	{
		VerticesUpdate();

		_vertices = null;
		_mesh = null;
		enabled = false;
	}
	void VerticesUpdate()
	{
		var distortion = World.distortion;
		// Below 0.1 the original vertices are written back once; a _lastDistortion of zero marks
		// them as already restored.
		if (distortion < 0.1f)
		{
			if (_lastDistortion == 0.0f){
				return;
			}

			_lastDistortion = 0.0f;
			_mesh.sharedMesh.vertices = _vertices;
		} else {
			_lastDistortion = distortion;

			for (var i=0; i < _vertices.Length; i++)
			{
				// (Random.value − 0.5) lies in [−0.5, 0.5], so a distortion of 0.4 moves x and z
				// by up to 0.2.
				_tmpVertices[i].x = _vertices[i].x + (Random.value - 0.5f) * distortion;
				_tmpVertices[i].y = _vertices[i].y;
				_tmpVertices[i].z = _vertices[i].z + (Random.value - 0.5f) * distortion;
			}
			
			_mesh.sharedMesh.vertices = _tmpVertices;
		}
	}
}
