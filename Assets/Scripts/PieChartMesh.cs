 /*
  * Draws a flat pie chart as one mesh whose triangles are split into one submesh per data value,
  * so each value renders with the material at the same index. Init stores the values, slice count,
  * rotation, radius and materials and makes sure a MeshRenderer exists. Draw rebuilds the mesh
  * from Data and needs a MeshFilter on the same object.
  */
 using UnityEngine;

public class PieChartMesh : MonoBehaviour {
	
	private readonly Vector3 defaultNormal=new Vector3 (0,0,-1);
	
	public float[] Data
	{
		get;
		set;
	}
	
	
	public int Slices 
	{
		get;
		 set;
	}

	public float RotationAngle 
	{
		get;
		 set;
	}

	public float Radius 
	{
		get;
		 set;
	}

	public Material[] Materials
	{
		get;
		set;
	}
	public void Init (float[] data, int slices, float rotationAngle, float radius, Material[] materials)
		//established the data which sets up the numbers of pie chart shape	
	{
		this.Data = data;
		this.Slices = slices;
		this.RotationAngle = rotationAngle;
		this.Radius = radius;		
		if(!gameObject.GetComponent("MeshRenderer")) { gameObject.AddComponent<MeshRenderer>(); }
		this.Materials = materials;
		gameObject.GetComponent<MeshRenderer>().materials = this.Materials;
	}

	public void Draw (float[] data)
		// This is where the PieChart is drawn 
	{
		this.Data = data;
		this.Draw();
	}
	
	public void Draw ()
	{
		if (this.Data == null)
		{
			return;
		}
		
		for (int i = 0; i < this.Data.Length; ++i)
		{
			// A null array, any negative value or a non-positive total leaves the existing mesh
			// untouched.
			if (this.Data[i] < 0)
			{
				return;
			}
		}
		
		float sum = 0;
		foreach(float f in this.Data) { sum += f; }
		
		if (sum <= 0) { return; }
		
		int[] sectionSlices = new int[this.Data.Length];
		int slice = 0;
		int sectionSlicesIndex = 0;
		int sectionSlicesSum = 0;
		
		for (int i = 0; i < this.Data.Length; ++i)
		{ 
			// Each share is truncated: data {1,1,1} with 10 slices gives 3,3,3; the missing slice
			// goes to index 0, the first largest, giving 4,3,3.
			slice = (int) ((this.Data[i] / sum) * Slices);
			sectionSlices[sectionSlicesIndex++] = slice;
			sectionSlicesSum += slice;
		}	
		
		// make sure that all slices are drawn. rounding issues might occur when casting to int
		int maxIndex = 0;
		int maxValue = 0;
		for (int i = 0; i < this.Data.Length; ++i)
		{
			if (maxValue < sectionSlices[i]) 
			{
				maxIndex = i;
				maxValue = sectionSlices[i];
			}
		}
		
		// With too few slices every share truncates to 0, and nothing is drawn.
		if (sectionSlicesSum == 0) { return; }
		sectionSlices[maxIndex] += Slices - sectionSlicesSum;
		if (sectionSlices[maxIndex] <= 0) { return; }
		
		// generate the mesh
		Vector3[] vertices = new Vector3[Slices * 3];
		Vector3[] normals = new Vector3[Slices * 3];
		Vector2[] uv = new Vector2[Slices * 3];
		int[] triangles = new int[Slices * 3];
		
		Mesh mesh = ((MeshFilter)GetComponent("MeshFilter")).mesh;
		mesh.Clear();
		mesh.name = "Pie Chart Mesh";
		
		// Converts degrees to radians; this is added to every edge angle on a circle of Radius.
		float r = this.RotationAngle / 360 * 2 * Mathf.PI;
		float a;
		float[] cA = new float[Slices];
		float[] sA = new float[Slices];
		
		for (int i = 0; i < Slices; i++) 
		{
			a = i * 2 * Mathf.PI / Slices;
			cA[i] = Mathf.Cos(a+r) * Radius;
			sA[i] = Mathf.Sin(a+r) * Radius;
		}
		
		for (int i = 0; i < Slices; i++) 
		{
			vertices[i*3+0] = new Vector3(0, 0, 0);
			vertices[i*3+1] = new Vector3(cA[i], sA[i], 0);
			vertices[i*3+2] = new Vector3(cA[(i+1) % Slices], sA[(i+1) % Slices], 0);
			
			normals[i*3+0] = this.defaultNormal;
			normals[i*3+1] = this.defaultNormal;
			normals[i*3+2] = this.defaultNormal;
			
			uv[i*3+0] = new Vector2(0, 0);
			// UVs reuse the x and y positions, so they range from -Radius to Radius.
			uv[i*3+1] = new Vector2(cA[i], sA[i]);
			uv[i*3+2] = new Vector2(cA[(i+1) % Slices], sA[(i+1) % Slices]);
			
			triangles[i*3+0] = i*3+0;
			triangles[i*3+1] = i*3+1;
			triangles[i*3+2] = i*3+2;
		}
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.uv = uv;
		mesh.subMeshCount = this.Data.Length;
		
		int[][] subTriangles = new int[this.Data.Length][];
		// Reused as a running triangle cursor, so each submesh takes the next consecutive slices
		// and the sections form adjacent wedges in order of increasing angle.
		sectionSlicesSum = 0;
		
		for (int i = 0; i < this.Data.Length; ++i)
		{
			subTriangles[i] = new int[sectionSlices[i] * 3];
			
			for (int j = 0; j < sectionSlices[i]; ++j)
			{
				subTriangles[i][j * 3] = triangles[sectionSlicesSum * 3];
				subTriangles[i][j * 3 + 1] = triangles[sectionSlicesSum * 3 + 1];
				subTriangles[i][j * 3 + 2] = triangles[sectionSlicesSum * 3 + 2];
				++sectionSlicesSum;
			}
			mesh.SetTriangles(subTriangles[i], i);
		}
	}
}
