/*
 * Draws a percentage donut: a two-slice pie mesh, green for the value and white for the rest. A
 * small sphere with the "Depth Mask" shader sits in the centre to hide the middle. Its reported
 * size is fixed at 0.6 × 0.6 × 0.1, whatever it draws. The tap collider is built when it is
 * centred.
 */
using System;
using UnityEngine;
using Gui3D;
using Gui3D.Controls;
namespace Scripts.Controls
{
		public class Donut : MyGameObject
		{
				private PieChartMesh pieChartMesh;
				private MeshRenderer pieChartRenderer;
				private readonly Material[] materials = new Material[2];

				public Donut ()
				{
						
				}

				public PieChartMesh PieChartMesh {
						get {
								return pieChartMesh;
						}
				}

				/// <summary>
				/// The setter only reassigns the renderer's materials, so the getter keeps
				/// returning the array loaded in `create`. Before `create`, the setter does
				/// nothing.
				/// </summary>
				public Material[] Materials {
						get {
								return materials;
						}
						set {
								if (pieChartRenderer != null) {
										pieChartRenderer.materials = value;
								}
						}
				}

				public override Vector3 ActualDimentions {
						get {
								return new Vector3 (0.6f, 0.6f, 0.1f);
						}
				}

				/// <summary>
				/// The collider background is rebuilt after centering, so the tap area matches the
				/// final position.
				/// </summary>
				public override void correctCenter (bool animated = false)
				{
						base.correctCenter (animated);
						this.createColiderBackground ();
				}

				/// <summary>
				/// `percentage` is on a 0–100 scale. For example, 30 draws slices of 30 and 70.
				/// </summary>
				public void create (float percentage)
				{
						//create the pie chart mesh filter
						this.gameObject.AddComponent<MeshFilter> ();
						pieChartRenderer = this.gameObject.AddComponent<MeshRenderer> ();
						pieChartMesh = this.gameObject.AddComponent<PieChartMesh> ();

						materials [0] = Resources.Load ("Materials/green") as Material;
						materials [1] = Resources.Load ("Materials/white") as Material;
						pieChartRenderer.materials = materials;
						if (pieChartMesh != null) {
								//inicializo con la cantidad de slices a dibujar y el tamaño de cada uno de ellos
								pieChartMesh.Init (null, 20, 90f, 0.3f, materials);
								float[] _data = new float[]{percentage, 100f - percentage};//valores que pasobos como porciento
								pieChartMesh.Data = _data;
								pieChartMesh.Draw (_data);
						}
						var circle = GameObject.CreatePrimitive (PrimitiveType.Sphere);
						// The sphere's own collider is removed, so it adds no collider of its own.
						UnityEngine.Object.DestroyImmediate (circle.GetComponent<Collider>());
						circle.transform.parent = this.transform;
						circle.transform.localScale = new Vector3 (0.45f, 0.45f, 0.1f);
						MeshRenderer circleMeshRenderer = (MeshRenderer)circle.GetComponent (typeof(MeshRenderer));
						circleMeshRenderer.material.shader = Shader.Find("Depth Mask");
						// A 1×1 green texture is built and applied, then assigned along with a
						// green colour to the sphere's material.
						Texture2D greenTexture = new Texture2D (1, 1);
						greenTexture.SetPixel (0, 0, Color.green);
						greenTexture.Apply ();
						circleMeshRenderer.material.mainTexture = greenTexture;
						circleMeshRenderer.material.color = Color.green;
				}
		}
}
