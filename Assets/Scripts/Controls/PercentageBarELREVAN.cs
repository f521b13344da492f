/*
 * Builds a horizontal bar that fills to a given percentage and animates the fill the first time
 * the bar comes into the orthographic camera's view. create, createInfinite or createFree lays out
 * a border, a bar sized to the percentage, and a pivot object that the colored bar plane hangs
 * from. correctCenter must run afterwards: it anchors the pivot, collapses it to zero width when a
 * collider exists, and captures the camera frustum. Update polls the collider against that frustum
 * and, once it is visible, starts an iTween scale of the pivot from 0 to 1, with updateLabel
 * counting the label up, fading the particles and finally attaching a looping flare.
 */
using System;
using Gui3D.Controls;
using UnityEngine;
using Gui3D.Base;

namespace Scripts.Controls{
	public class PercentageBarELREVAN : MyGameObject {
		/// <summary>
		/// Parent of the colored plane, particle effect and light; its x scale, from 0 to 1, is the
		/// visible fill fraction, so the plane grows from the pivot's position.
		/// </summary>
		private GameObject pivot;
		private GameObject horizontalBar;
		/// <summary>
		/// Target value; create caps it at 100, and infinite and free bars use 0.
		/// </summary>
		private int percentage;
		private readonly float animationTime = 1.5f;
		private readonly float delayTime = 0.25f;
		private bool draw = false;
		/// <summary>
		/// Latches after the first trigger so the fill animation starts only once per instance.
		/// </summary>
		private bool done = false;
		private Collider anObjCollider;
		/// <summary>
		/// Frustum planes captured in correctCenter; Update does nothing while this is null.
		/// </summary>
		private Plane[] planes;
		private GameObject particleSystem;
		
		private Images infiniteLogo;
		/// <summary>
		/// Set by createInfinite and createFree before create runs, so create skips the particles,
		/// light and number label, and updateLabel never adds the flare.
		/// </summary>
		private bool isInfinite;
		
		public CybenoBlackTextBox label { get;set;}
		
		private EmptySpace bar;
		private Color barColor;
		public PercentageBarELREVAN() {
			
		}

		public override void AwakeContent(){
			base.gameObject.name = "PercentageBar";
		}
		
		public override void correctCenter (bool animated = false)
		{
			base.correctCenter(animated);
			// Read after the base relayout, so the visibility test uses the placed bounds and the
			// camera as it is at this moment.
			this.anObjCollider = base.GetComponentInChildren<Collider>();
			this.planes = GeometryUtility.CalculateFrustumPlanes(BaseConfiguration.Script.orthographicCamera);
			// On the first call this is the white plane from create, so create must already have
			// run.
			MeshFilter mesh = horizontalBar.gameObject.GetComponent<MeshFilter>();
			if (mesh != null)
			{
				Mesh theMesh = mesh.mesh;
				if (theMesh != null && theMesh.vertices.Length > 0)
				{
					// Putting the pivot on the plane mesh's first vertex makes that vertex the
					// fixed end the fill grows from.
					pivot.transform.localPosition = theMesh.vertices[0];
					if(particleSystem != null){
						particleSystem.transform.localPosition = new Vector3(theMesh.vertices[0].x * -1,
							particleSystem.transform.localPosition.y,
							particleSystem.transform.localPosition.z);	
					}
					
					// The background is rebuilt in barColor and the new plane is reparented under
					// the pivot, so scaling the pivot scales the visible bar.
					bar.setBackground(barColor,"Mobile/Particles/Alpha Blended");
					horizontalBar = this.bar.backgroundPlaneGo;
					horizontalBar.transform.parent = this.pivot.transform;
				}
				
				if (this.anObjCollider != null)
				{
					// Collapses the fill so that Update's ScaleAdd, which adds 1 to x, ends at
					// full width; the label restarts at 0%.
					this.pivot.transform.localScale = new Vector3(0f, 1f, 1f);
					if(label != null){
						label.Text = "0%";
					}
				}
			}
			
			if(this.infiniteLogo != null){
				this.infiniteLogo.transform.localPosition = new Vector3(this.infiniteLogo.transform.localPosition.x, 0f, -3f);
			}
		}
		
		/// <summary>
		/// Runs every frame but triggers at most once. It waits until correctCenter has supplied
		/// planes and a collider, then starts the effect and the tween when the bounds intersect
		/// the frustum; after that, done makes later frames return early.
		/// </summary>
		void Update ()
		{
			if (this.planes == null || this.anObjCollider == null)
			{
				return;
			}
			
			if (GeometryUtility.TestPlanesAABB(this.planes, this.anObjCollider.bounds))
			{
				this.draw=true;
			}
			
			if (!this.draw)
			{
				return;
			}
			
			if (this.done)
			{
				return;
			}
			
			if (this.draw)
			{
				this.draw=false;
				if (!this.done)
				{
					this.done = true;
					if (this.particleSystem != null)
					{
						// The particle object was deactivated in create, which is why inactive
						// children are included; only the first emitter is switched on.
						ParticleEmitter[] theEmitter = this.particleSystem.GetComponentsInChildren<ParticleEmitter>(true);
						
						if (theEmitter.Length > 0) 
						{
							theEmitter[0].emit = true;
						}
						this.particleSystem.SetActive(true);
					}
					// Scale x grows by 1 over animationTime after delayTime; updateLabel runs on
					// every step and again on completion.
					iTween.ScaleAdd(this.pivot, iTween.Hash("x",1f,
						"time", animationTime,
						"delay", delayTime,
						"easetype", iTween.EaseType.easeInOutQuad,
						"onupdate", "updateLabel",
						"onupdatetarget", this.gameObject,
						"oncomplete", "updateLabel",
						"oncompletetarget", this.gameObject));
				}
			}
		}
		
		private void updateLabel()
		{
			int percentageToShow = this.percentage;
			// Integer math truncates twice: with percentage 80 at scale 0.537, (int)53.7 gives 53,
			// and 80*53/100 gives 4240/100 = 42.
			int animatedPercentage = percentageToShow * (int)(this.pivot.transform.localScale.x*100)/100;
			if(label != null){
				label.Text = "" + animatedPercentage  + "%";
			}
			
			if(particleSystem != null){
				ParticleEmitter p = particleSystem.GetComponentInChildren<ParticleEmitter>();
				if(p != null){
					// Multiplied by the remaining fraction on every step, so the cut compounds and
					// emission dwindles as the fill nears 1.
					p.maxEmission = p.maxEmission * (1f-pivot.transform.localScale.x);
				}
			}
			
			if(pivot.transform.localScale.x >= 1 && particleSystem != null){
				MonoBehaviour.Destroy(this.particleSystem, 1.5f);	
			}
			
			// The flare is added only to a finished, nonzero, non-infinite bar; it sits under the
			// pivot at y 0.078 and starts hidden.
			if(pivot.transform.localScale.x >= 1 && percentage > 0 && !isInfinite){
				EmptySpace flare = EmptySpace.Instantiate<EmptySpace>();
				flare.ActualDimentions = new Vector3(0.04f, 0.04f,0.04f);	
				flare.setBackground(Resources.Load("Materials/graphFlare") as Material);
				flare.correctCenter(false);
				flare.transform.parent = pivot.transform;
				flare.transform.localPosition = new Vector3(0,0.078f,-2f);
				
				MyGameObject.deactivateGO(flare.backgroundPlaneGo);
				MyGameObject g = flare;
				// Slides the flare along x by the bar width in a loop, after a random 1–15 s
				// delay; flareStart shows its plane and flareStop hides it.
				iTween.MoveAdd(g.gameObject, iTween.Hash(
						"x",bar.ActualDimentions.x,
					"looptype", iTween.LoopType.loop,
					"time", animationTime,
					"easetype", iTween.EaseType.easeInOutQuad,
					"delay",UnityEngine.Random.Range(1f,15f),
					"onstart","flareStart",
					"onstarttarget",this.gameObject,
					"onstartparams",g,
					"oncomplete","flareStop",
					"oncompletetarget",this.gameObject,
					"oncompleteparams",g
					
				));
			}
		}
		
		private void flareStart(MyGameObject sender){
			MyGameObject.activateGO(sender.backgroundPlaneGo);
		}
		
		/// <summary>
		/// Hides the flare after each pass and writes a new random 1–15 s delay to its iTween
		/// component, so the passes are spaced irregularly.
		/// </summary>
		private void flareStop(MyGameObject sender){
			MyGameObject.deactivateGO(sender.backgroundPlaneGo);
			iTween t = sender.GetComponent<iTween>();
			
				t.delay = UnityEngine.Random.Range(1f,15f);
		}
		
		
		public void createInfinite(Color barColor, Color barBackground, string infinteTexture = null,  bool withParticleSystem = true, bool withPointLight = true, bool wide = true){
			isInfinite = true;
			create(0, barColor, barBackground, withParticleSystem, withPointLight, wide);
			
			if(infinteTexture != null){
				infiniteLogo = Images.Instantiate<Images>();
				infiniteLogo.ActualDimentions = new Vector3(0.15f, 0.15f,0.1f);
				infiniteLogo.setBackground(infinteTexture, true);
				this.AddChildren(infiniteLogo);
			}
		}
		public void createFree(Color barColor, Color barBackgound, TextBox label = null, bool withParticleSystem = true, bool withPointLight = true, bool wide = true){
			isInfinite = true;
			create(0, barColor, barBackgound, withParticleSystem, withPointLight, wide);
			this.AddChildren(label);
		}
		/// <summary>
		/// Only values above 100 are clamped.
		/// </summary>
		public void create(int percentage, Color barColor, Color barBackground, bool withParticleSystem = true, bool withPointLight = true, bool wide = true, bool showNumber = false){
			if(percentage > 100){
				percentage = 100;	
			}
			this.percentage = percentage;
			this.barColor = barColor;
			Vector3 barDim;
			// The bar spans 85% of the screen's world width when wide and 80% otherwise; its
			// height is fixed at 0.08.
			if (wide){
				barDim = Helpers.getScreenWorldDimentions() * 0.85f;
			}else{
				barDim = Helpers.getScreenWorldDimentions() * 0.8f;	
			}
			float barHeight = 0.08f;

			VerticalStack vsBar = VerticalStack.Instantiate<VerticalStack>();
			VerticalStack parentVs = VerticalStack.Instantiate<VerticalStack>();
			parentVs.ActualDimentions = new Vector3(barDim.x,barHeight,0.1f);

			EmptySpace border = EmptySpace.Instantiate<EmptySpace>();
			border.name = "Border";
			border.ActualDimentions = new Vector3(parentVs.ActualDimentions.x,parentVs.ActualDimentions.y,parentVs.ActualDimentions.z);
			border.setBackground(barBackground,"Mobile/Particles/Alpha Blended");
			border.transform.parent = parentVs.transform;
			border.correctCenter(false);
			
			bar = EmptySpace.Instantiate<EmptySpace>();
			// Width plus right margin always equals the border width: for percentage 40 and a
			// width of 2, the bar is 0.8 wide with a 1.2 margin.
			bar.ActualDimentions = new Vector3(parentVs.ActualDimentions.x * (percentage/100f),barHeight,parentVs.ActualDimentions.z);
			bar.MarginProperty.Right = barDim.x * (1 - (float)percentage/100);

			horizontalBar = bar.setBackground(UnityEngine.Color.white);
			

			pivot = new UnityEngine.GameObject("pivot");
			pivot.transform.parent = bar.transform;
			
			// Everything added here hangs under the pivot, so it moves and scales with the fill;
			// particles are created only when there is something to fill.
			if(!isInfinite){
				if (withParticleSystem&&percentage>0)
				{
					particleSystem = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/graphEffect")) as GameObject;
					particleSystem.transform.parent = pivot.transform;
					particleSystem.SetActive(false);
				}
				
				if(withPointLight)
				{
					GameObject light = new GameObject("PointLight");
					Light li = light.AddComponent<Light>();
					li.type=LightType.Point;
					li.range=0.57f;
					li.intensity=1f;
					light.transform.parent=this.pivot.transform;
					light.transform.localPosition=new Vector3(0.4f,0.13f,1.6f);
				}
				
				if(showNumber){
					label = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
					// Starts at the final value; correctCenter resets it to 0% and updateLabel
					// counts it back up.
					label.create("" + percentage + "%", border.ActualDimentions.x, 0f, 0f);
					label.FontColor = Color.white;	
					label.AligmentMode = CCText.AlignmentMode.Right;
					border.AddChildren(label);
				}
			}
			
			parentVs.AddChildren(bar);
			vsBar.AddChildren(parentVs);
			this.AddChildren(vsBar);
			vsBar.correctCenter(false);
			// This control takes the centered stack's size; the small bottom margin spaces stacked
			// bars.
			this.ActualDimentions = vsBar.ActualDimentions;
			this.MarginProperty.Bottom = 0.01f;
		}
	}
}
