using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * Every pie is built like a radius that rotates around its point of origin.
 * This is the basic formulation of a circular path:
 * p = p0 + r (cos(phi), sin(phi))
 * Where 'p' is a point, 'r' is the radius, 'phi' is the angular coordinate and 'p0' the point of origin.
 */
[RequireComponent(typeof(CanvasRenderer))]
public class PieGauge : MonoBehaviour
{
	private CanvasRenderer _renderer;
	public bool forceUpdate;

	private const int sides = 16;
	private Mesh _mesh;
	public Material Material;
	public string TextureDataName;
	public Texture Texture;

	/// <summary>
	/// Sentinels that differ from the public defaults, so the first Update sees a change and
	/// rebuilds with the real values.
	/// </summary>
	private float _value = -666, _radius = -666, _UVScale = -666;
	public float Value = 1.0f, Radius = 100.0f, UVScale = 1.0f;
	public bool ReverseX = true;

	void Awake()
	{
		if (Texture == null)
		{
			// Fallback texture when none is set in the inspector.
			Texture = OptimizedTextureLoader.GetCachedTexture("timer_front_img", 512, 512);
		}
	}

	// Use this for initialization
	void Start()
	{
		//assign renderer
		_renderer = GetComponent<CanvasRenderer>();
		//assign material count
		_renderer.materialCount = 1;
		//assign positive color
		_renderer.SetColor(Color.white);
		//resulting sequence of actions
		UpdateGeometry();
	}

	void UpdateGeometry()
	{
		//assign mesh
		if (_mesh == null)
			_mesh = new Mesh();
		//clear mesh
		_mesh.Clear();

		//calculate slice of pie
		float slice = Mathf.PI / 8.0f;
		// Value 0–1 maps to 0–2π. For example, 0.25 gives π/2: the loop adds rim points at π/8,
		// π/4 and 3π/8, then the closing step ends at π/2, four triangles in all.
		float angleTo = (float)(Math.PI * 2.0f * _value);

		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();

		//assign first vertices that expresed the centroid of the pie (0, 0)
		vertices.Add(new Vector3(0, 0));
		//first uv that expresed the centroid of the pie
		uvs.Add(new Vector2(0.5f, 0.5f));

		//find which vertices position have to be assigned
		//add the first vertex of the sequence
		vertices.Add(PositionForAngle(0));
		//first uv that expresed the first vertice
		uvs.Add(UvsForAngle(0));

		//iterate the variation since the point of origin 0 until the final angle
		for (float angle = slice; angle < angleTo; angle += slice)
		{
			//add those vertices indicated according to the formula
			vertices.Add(PositionForAngle(angle));
			uvs.Add(UvsForAngle(angle));

			//target that one of the triangles will use them
			triangles.Add(0);
			// Fan triangle: centre, previous rim point, new rim point.
			triangles.Add(vertices.Count - 2);
			triangles.Add(vertices.Count - 1);
		}

		//add final vertice for the position of the end vertices
		vertices.Add(PositionForAngle(angleTo));
		//add the uv for the final vertice
		uvs.Add(UvsForAngle(angleTo));
		//triangulation for the pie path (full triangle)
		triangles.Add(0);
		// Closing triangle ends exactly at angleTo, even when it falls between steps.
		triangles.Add(vertices.Count - 2);
		triangles.Add(vertices.Count - 1);


		//asign values to the mesh
		_mesh.SetVertices(vertices);
		_mesh.SetUVs(0, uvs);
		_mesh.SetTriangles(triangles, 0);

		//assign mesh to the canvas renderer
		_renderer.SetMesh(_mesh);
		_renderer.SetMaterial(Material, 0);
		_renderer.SetTexture(Texture);
	}

	void Update()
	{
		// Only Value, Radius and UVScale are watched; set forceUpdate after changing Material,
		// Texture or ReverseX.
		if (forceUpdate || _value != Value || _radius != Radius || _UVScale != UVScale)
		{
			forceUpdate = false;
			_value = Value;
			_radius = Radius;
			_UVScale = UVScale;
			UpdateGeometry();
		}
	}

	//set position vectors to the mesh
	Vector3 PositionForAngle(float angle)
	{
		// Sine on x and cosine on y start the slice at twelve o'clock and sweep clockwise;
		// ReverseX flips x so it sweeps counter-clockwise.
		float x = Mathf.Sin(angle);
		float y = Mathf.Cos(angle);

		return new Vector3(x * _radius * (ReverseX ? -1f : 1f), y * _radius);
	}

	//set uv position of the texture value
	Vector2 UvsForAngle(float angle)
	{
		float x = Mathf.Sin(angle);
		float y = Mathf.Cos(angle);

		// Same angle mapping as the mesh, centred on the texture; UVScale 1 reaches the texture
		// edges, so the image stays aligned with the slice.
		return new Vector2(0.5f + x * _UVScale * 0.5f * (ReverseX ? -1f : 1f), 0.5f + y * _UVScale * 0.5f);
	}

	private void OnDisable()
	{
		// Leave an empty mesh so a disabled gauge draws nothing.
		Clear();
	}

	private void OnDestroy()
	{
		// The mesh is made here, so it is freed here too.
		if (_mesh != null)
			Destroy(_mesh);
	}
	public void Clear()
	{
		if (_mesh == null)
			_mesh = new Mesh();

		_mesh.Clear();

		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> triangles = new List<int>();
		_mesh.SetVertices(vertices);
		_mesh.SetUVs(0, uvs);
		_mesh.SetTriangles(triangles, 0);

		// Disabled before Start (e.g. deactivated in the frame it was made): assign renderer here.
		if (_renderer == null)
			_renderer = GetComponent<CanvasRenderer>();
		_renderer.SetMesh(_mesh);
		_renderer.SetMaterial(Material, 0);
		_renderer.SetTexture(Texture);
	}
}
