/*
 * Shows a swipeable carousel of three images loaded from files under the app's persistent data
 * path, each carrying a link string, and passes any tapped image to imageCallback. create copies
 * the image and link lists, builds three Images and tweens them into left, center and right slots.
 * While the pointer is down, Update reads the drag; on release, OnMouseUpHandler starts a batch of
 * three iTween moves, and rotationComplete counts their callbacks to unlock the next swipe.
 * listadoGameObjectsImagenes keeps the images in left, center, right order, and colocarImagenes
 * rotates the path and link lists so the image crossing sides shows the next picture.
 */
#pragma warning disable 618
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Gui3D.Controls{

	public class CarouselNovedadesELREVAN : MyGameObject {
		protected Images img1;
		protected Images img2;
		protected Images img3;
		
		/// <summary>
		/// Slot poses set in create: the side images stand back at z 31, turned 80 degrees toward
		/// the middle, and the center image sits nearer at z 14.
		/// </summary>
		protected Vector3 vecRightPos;
		protected Vector3 vecRightRot;
		protected Vector3 vecLeftPos;
		protected Vector3 vecLeftRot;
		protected Vector3 vecCenterPos;
		protected Vector3 vecCenterRot;

		/// <summary>
		/// Targets for the image that crosses from one side to the other during a swipe, computed
		/// once in create.
		/// </summary>
		protected Vector3 vecRightInitPos;
		protected Vector3 vecLeftInitPos;

		protected string ruta = "";
		protected string rutadefault = "/pubdef.png";
		
		/// <summary>
		/// Picture paths relative to Application.persistentDataPath and their links, index-aligned.
		/// When more than three pictures are loaded, colocarImagenes rotates both lists by the same
		/// step, so index 1 stays the center picture.
		/// </summary>
		public List<string> listadoImagenes = new List<string>();
		public List<string> listadoLinks = new List<string>();
		/// <summary>
		/// The three Images in left, center, right order. OnMouseUpHandler reorders this list after
		/// each swipe and uses copiaListadoGameObjectsImagenes only as a scratch list that it
		/// empties again.
		/// </summary>
		public List<Images> listadoGameObjectsImagenes = new List<Images>();
		public List<Images> copiaListadoGameObjectsImagenes = new List<Images>();
		
		protected Vector3 initialMousePosition;

		private bool canAnimate;
		/// <summary>
		/// Counts tween-completion callbacks of the running batch; each batch reports three, and
		/// rotationComplete resets the count to 0 at the third.
		/// </summary>
		private int contFinishedAnim;
		/// <summary>
		/// True from the start of a batch until its third callback; OnMouseUpHandler starts no
		/// swipe while it is set.
		/// </summary>
		private bool batchRunning;
		/// <summary>
		/// Duration in seconds of every move and rotate tween.
		/// </summary>
		private readonly float tiempoAnim = 1f;
		
		private bool mouseUp = true;
		// -1: nada   0: left to right  1: right to left
		private int isAnimationLeft = -1;
		
		/// <summary>
		/// Receives the tapped image; while it is null, taps are dropped.
		/// </summary>
		public Action<MyGameObject> imageCallback { get; set; }
		
		/// <summary>
		/// While the pointer is held and no callback of a batch has arrived, classifies the drag by
		/// its horizontal distance from the press point. Example: press at x 300 and now at 220
		/// gives a gap of 80, over 50, so 1; at 260 the gap of 40 gives -1. The value is not reset
		/// on release, so the last one set here decides the slide in OnMouseUpHandler.
		/// </summary>
		void Update () {
			if(!mouseUp && contFinishedAnim == 0)
			{
				Vector3 newMousePosition = InputHandler.MainInputPosition;
				if(newMousePosition.x < initialMousePosition.x)
				{
					if(initialMousePosition.x - newMousePosition.x > 50)
					{
						isAnimationLeft = 1;
						
					}
					else
					{
						isAnimationLeft = -1;
					}
				}
				else
				{
					if(newMousePosition.x - initialMousePosition.x > 50)
					{
						isAnimationLeft = 0;
					}
					else
					{
						isAnimationLeft = -1;
					}
				}
			}
		}
		
		/// <summary>
		/// Links are read at the same indices as images, so the link list must have an entry for
		/// every image index used below or the indexing throws.
		/// </summary>
		public void create(List<string> images, List<string> links)
		{
			HorizontalStack contenedor = MyGameObject.Instantiate<HorizontalStack>();
			
			listadoImagenes.Clear();

			for(int r = 0; r < images.Count; r++)
			{
				listadoImagenes.Add(images[r]);
			}

			listadoLinks.Clear();

			for(int r = 0; r < links.Count; r++)
			{
				listadoLinks.Add(links[r]);
			}

			// All three images get the same 7 by 14 size.
			img1 = MyGameObject.Instantiate<Images>();
            img2 = MyGameObject.Instantiate<Images>();
            img3 = MyGameObject.Instantiate<Images>();

			img1.ActualDimentions = new Vector3(7,14,10);
			img2.ActualDimentions = new Vector3(7,14,10);
			img3.ActualDimentions = new Vector3(7,14,10);

			vecRightPos = new Vector3(10,-2,31);
			vecRightRot = new Vector3(0,80,0);

			vecLeftPos = new Vector3(-10,-2,31);
			vecLeftRot = new Vector3(0,-80,0);

			vecCenterPos = new Vector3(0,-2,14);

			// Fewer than three pictures are repeated across the slots. One picture fills all
			// three; two show the first on both sides and the second in the middle; none shows a
			// bundled texture and sets no menuPlaceHolder.
			switch (listadoImagenes.Count)
			{
				case 0:
					img1.setBackground("Textures/logoCybeno",true);
					Helpers.setChildrenLayer(img1.gameObject,LayerMask.NameToLayer("PerspectiveObjects"));
					img2.setBackground("Textures/logoCybeno",true);
					Helpers.setChildrenLayer(img2.gameObject,LayerMask.NameToLayer("PerspectiveObjects"));
   				    img3.setBackground("Textures/logoCybeno",true);
					Helpers.setChildrenLayer(img3.gameObject,LayerMask.NameToLayer("PerspectiveObjects"));
					break;

				case 1:

					// The persistent data path has no trailing separator, so each image entry is
					// expected to begin with one.
					ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
					img1.setBackground(ruta,"PerspectiveObjects");
                    img1.menuPlaceHolder = listadoLinks[0];
					
					img2.setBackground(ruta,"PerspectiveObjects");
                    img2.menuPlaceHolder = listadoLinks[0];
					
					img3.setBackground(ruta,"PerspectiveObjects");
                    img3.menuPlaceHolder = listadoLinks[0];
					break;

				case 2:

					ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
					img1.setBackground(ruta,"PerspectiveObjects");
                    img1.menuPlaceHolder = listadoLinks[0];
					
					ruta = "file:" + Application.persistentDataPath + listadoImagenes[1];
					img2.setBackground(ruta,"PerspectiveObjects");
                    img2.menuPlaceHolder = listadoLinks[1];
					
					ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
					img3.setBackground(ruta,"PerspectiveObjects");
                    img3.menuPlaceHolder = listadoLinks[0];
					break;

				default:

					ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
					img1.setBackground(ruta,"PerspectiveObjects");
                    img1.menuPlaceHolder = listadoLinks[0];
					
					ruta = "file:" + Application.persistentDataPath + listadoImagenes[1];
					img2.setBackground(ruta,"PerspectiveObjects");
                    img2.menuPlaceHolder = listadoLinks[1];
					
					ruta = "file:" + Application.persistentDataPath + listadoImagenes[2];
					img3.setBackground(ruta,"PerspectiveObjects");
                    img3.menuPlaceHolder = listadoLinks[2];
					break;
			}

			contenedor.AddChildren(img1);
			contenedor.AddChildren(img2);
			contenedor.AddChildren(img3);

			this.AddChildren(contenedor);
			
			this.createColiderBackground();

			this.correctCenter();
			
			// Set before the intro tweens so a release during them is ignored until their three
			// callbacks clear it. img1 goes left, img3 right and img2 center, matching the list
			// order added below.
			batchRunning = true;
			positionLeft(img1);
			positionRight(img3);
			positionCenter(img2);
			
			listadoGameObjectsImagenes.Add(img1);
			listadoGameObjectsImagenes.Add(img2);
			listadoGameObjectsImagenes.Add(img3);	
			
			// Targets for an image leaving the ring: the side images still stand where correctCenter
			// laid them out (the tweens above have not moved them yet), so x 7, y 0, z -0.5 plus the
			// offset gives (10,-2,30.5), the opposite side slot the leaving image ends in.
			vecRightInitPos = new Vector3(img3.transform.localPosition.x + 3,img3.transform.localPosition.y - 2,img3.transform.localPosition.z + 31);
			vecLeftInitPos = new Vector3(img1.transform.localPosition.x - 3,img1.transform.localPosition.y - 2,img1.transform.localPosition.z + 31);

			// Each image forwards its taps through imageTapEvent to imageCallback.
			img1.clearTapEvents();
			img2.clearTapEvents();
			img3.clearTapEvents();
			
			img1.TapEvent += new MyGameObject.TapEventHandler(imageTapEvent);
			img2.TapEvent += new MyGameObject.TapEventHandler(imageTapEvent);
			img3.TapEvent += new MyGameObject.TapEventHandler(imageTapEvent);
		}
		
		/// <summary>
		/// Reports a fixed 5 by 5 by 5 size, whatever the children are.
		/// </summary>
		public override Vector3 ActualDimentions
		{
			get{
				return new Vector3(5f,5f,5f);	
			}
		}
		
		/// <summary>
		/// Called with the image that is crossing sides, and only when more than three pictures
		/// exist. With A,B,C,D showing A,B,C, a leftward swipe turns the list into B,C,D,A and
		/// loads D (index 2) into the crossing image, so B,C,D show. A rightward swipe turns it
		/// into D,A,B,C and loads D (index 0), so D,A,B show.
		/// </summary>
		private void colocarImagenes(Images mygobj)
		{
			string temp = "";
			
			if(isAnimationLeft == 1)
			{
				temp = listadoImagenes[0];
				listadoImagenes.RemoveAt(0);
				listadoImagenes.Add(temp);
				
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[2];
				mygobj.setBackground(ruta,"PerspectiveObjects");

				temp = listadoLinks[0];
				listadoLinks.RemoveAt(0);
				listadoLinks.Add(temp);
			}
			
			else if(isAnimationLeft == 0)
			{
				// Count - 1 single forward steps equal one step backward, moving the last entry to
				// the front.
				for(int c = 0; c < listadoImagenes.Count - 1 ; c++) 
				{
					temp = listadoImagenes[0];
					listadoImagenes.RemoveAt(0);
					listadoImagenes.Add(temp);
				}

				ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
				mygobj.setBackground(ruta,"PerspectiveObjects");
				
				for(int c = 0; c < listadoLinks.Count - 1 ; c++) 
				{
					temp = listadoLinks[0];
					listadoLinks.RemoveAt(0);
					listadoLinks.Add(temp);
				}

			}
			img1.clearTapEvents();
			img2.clearTapEvents();
			img3.clearTapEvents();

            // After the rotation, index 1 holds the center picture's link, and every image gets
            // that link rather than its own.
            img1.menuPlaceHolder = listadoLinks[1];
            img2.menuPlaceHolder = listadoLinks[1];
            img3.menuPlaceHolder = listadoLinks[1];

			img1.TapEvent += new MyGameObject.TapEventHandler(imageTapEvent);
			img2.TapEvent += new MyGameObject.TapEventHandler(imageTapEvent);
			img3.TapEvent += new MyGameObject.TapEventHandler(imageTapEvent);
		}

		private void imageTapEvent(MyGameObject sender, EventArgs e)
		{
			if (imageCallback != null) {
				imageCallback(sender);
				}
		}
		
		/// <summary>
		/// Turns and moves the image to the left slot in world space. Only the move tween reports
		/// to rotationComplete, so this image adds one callback; rotationComplete does not read the
		/// cual value.
		/// </summary>
		private void positionLeft(MyGameObject mygobj){
			GameObject go = mygobj.gameObject;	
				
			//Rotamos la textura en el eje y hasta que el contenedor quede en su posición definitiva
			iTween.RotateTo(go, iTween.Hash(
						"x", vecLeftRot.x,
						"y", vecLeftRot.y,
						"z", vecLeftRot.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad
				));
				
			iTween.MoveTo(go, iTween.Hash(
						"x", vecLeftPos.x,
						"y", vecLeftPos.y,
						"z", vecLeftPos.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad,
						"oncomplete","rotationComplete",
              			"oncompletetarget",this.gameObject,
						"oncompleteparams",new Hashtable{
							{"myobj",mygobj},
							{"cual",1}
						}
				));
		}
		
		/// <summary>
		/// Mirror of positionLeft for the right slot; again only the move tween reports.
		/// </summary>
		private void positionRight(MyGameObject mygobj){
			GameObject go = mygobj.gameObject;	

			//Rotamos la textura en el eje y hasta que el contenedor quede en su posición definitiva
			iTween.RotateTo(go, iTween.Hash(
						"x", vecRightRot.x,
						"y", vecRightRot.y,
						"z", vecRightRot.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad
				));
				
			iTween.MoveTo(go, iTween.Hash(
						"x", vecRightPos.x,
						"y", vecRightPos.y,
						"z", vecRightPos.z,
						"space",Space.World,
		    			"time",tiempoAnim,
						"easetype",iTween.EaseType.easeInOutQuad,
						"oncomplete","rotationComplete",
              			"oncompletetarget",this.gameObject,
						"oncompleteparams",new Hashtable{
							{"myobj",mygobj},
							{"cual",2}
						}
				));
			}
		
		
		
		/// <summary>
		/// Here the rotate tween reports completion instead of the move. Its target is
		/// vecCenterRot, which create leaves at zero.
		/// </summary>
		private void positionCenter(MyGameObject mygobj){
			GameObject go = mygobj.gameObject;	

			//Movemos la textura hasta que el contenedor llegue a su posición dentro de la escena
			iTween.MoveTo(go, iTween.Hash(
						"x", vecCenterPos.x,
						"y", vecCenterPos.y,
						"z", vecCenterPos.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad
				));
			
			iTween.RotateTo(go, iTween.Hash(
						"x", vecCenterRot.x,
						"y", vecCenterRot.y,
						"z", vecCenterRot.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad,
						"oncomplete","rotationComplete",
              			"oncompletetarget",this.gameObject,
						"oncompleteparams",new Hashtable{
							{"myobj",mygobj},
							{"cual",3}
						}
				));
			}
		
		/// <summary>
		/// Sends the left image across to vecRightInitPos while turning it to the right slot's
		/// angle; used when isAnimationLeft is 1.
		/// </summary>
		private void positionLeftToRight(MyGameObject mygobj){
			GameObject go = mygobj.gameObject;	

				//Rotamos la textura en el eje y hasta que el contenedor quede en su posición definitiva
				iTween.RotateTo(go, iTween.Hash(
						"x", vecRightRot.x,
						"y", vecRightRot.y,
						"z", vecRightRot.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad
				));
				
			//Movemos la textura hasta que el contenedor llegue a su posición dentro de la escena
			iTween.MoveTo(go, iTween.Hash(
						"x", vecRightInitPos.x,
						"y", vecRightInitPos.y,
						"z", vecRightInitPos.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad,
						"oncomplete","rotationComplete",
              			"oncompletetarget",this.gameObject,
						"oncompleteparams",new Hashtable{
							{"myobj",mygobj},
							{"cual",4}
						}
				));
			}
		
		/// <summary>
		/// Mirror for isAnimationLeft 0: the right image crosses to vecLeftInitPos with the left
		/// slot's angle.
		/// </summary>
		private void positionRightToLeft(MyGameObject mygobj){
			GameObject go = mygobj.gameObject;	

				//Rotamos la textura en el eje y hasta que el contenedor quede en su posición definitiva
				iTween.RotateTo(go, iTween.Hash(
						"x", vecLeftRot.x,
						"y", vecLeftRot.y,
						"z", vecLeftRot.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad
				));

			//Movemos la textura hasta que el contenedor llegue a su posición dentro de la escena
			iTween.MoveTo(go, iTween.Hash(
						"x", vecLeftInitPos.x,
						"y", vecLeftInitPos.y,
						"z", vecLeftInitPos.z,
						"space",Space.World,
		    			"time",tiempoAnim,
		    			"easetype",iTween.EaseType.easeInOutQuad,
						"oncomplete","rotationComplete",
              			"oncompletetarget",this.gameObject,
						"oncompleteparams",new Hashtable{
							{"myobj",mygobj},
							{"cual",5}
						}
				));
			}
		
		/// <summary>
		/// Called by iTween once per reporting tween, and the table is not read. The third call
		/// ends the batch, resets the counter and allows the next swipe.
		/// </summary>
		public void rotationComplete(Hashtable table){
			contFinishedAnim++;
			if(contFinishedAnim == 3)
			{
				canAnimate = false;
				contFinishedAnim = 0;
				batchRunning = false;
			}
		}

		#region MyGameObject methods override
		/// <summary>
		/// A press arms one swipe attempt and sets the start point that Update measures from.
		/// </summary>
		public override void OnMouseDownHandler(Vector3 initialPosition)
		{
			mouseUp = false;
			initialMousePosition = initialPosition;
			canAnimate = true;
		}

		public override void OnMouseUpHandler(Vector3 mousePixelPosition)
		{
			mouseUp = true;
			// Ignored while a batch is still running, until all three of its tweens have
			// completed.
			if(canAnimate && contFinishedAnim == 0 && !batchRunning)
			{
				// Cleared at once, so a release without a drag past 50 pixels still uses up the
				// press.
				canAnimate = false;
				// For [left, center, right] = [L, C, R], L crosses to the right, C goes left and R
				// comes to the center, so the list becomes [C, R, L]. colocarImagenes changes only
				// L's picture.
				if(isAnimationLeft == 1)
				{
					batchRunning = true;
					positionLeftToRight(listadoGameObjectsImagenes[0]);
					if(listadoImagenes.Count > 3)
					{
						colocarImagenes(listadoGameObjectsImagenes[0]);
					}
					positionLeft(listadoGameObjectsImagenes[1]);
					positionCenter(listadoGameObjectsImagenes[2]);
					copiaListadoGameObjectsImagenes.Add(listadoGameObjectsImagenes[1]);
					copiaListadoGameObjectsImagenes.Add(listadoGameObjectsImagenes[2]);
					copiaListadoGameObjectsImagenes.Add(listadoGameObjectsImagenes[0]);
					listadoGameObjectsImagenes.Clear();
					listadoGameObjectsImagenes.Add(copiaListadoGameObjectsImagenes[0]);
					listadoGameObjectsImagenes.Add(copiaListadoGameObjectsImagenes[1]);
					listadoGameObjectsImagenes.Add(copiaListadoGameObjectsImagenes[2]);
					copiaListadoGameObjectsImagenes.Clear();
				
				}
				else if(isAnimationLeft == 0)
				{
					// Here R crosses to the left, C goes right and L comes to the center, so [L,
					// C, R] becomes [R, L, C].
					batchRunning = true;
					positionRightToLeft(listadoGameObjectsImagenes[2]);
					if(listadoImagenes.Count > 3)
					{
						colocarImagenes(listadoGameObjectsImagenes[2]);
					}
					positionRight(listadoGameObjectsImagenes[1]);
					positionCenter(listadoGameObjectsImagenes[0]);
					copiaListadoGameObjectsImagenes.Add(listadoGameObjectsImagenes[2]);
					copiaListadoGameObjectsImagenes.Add(listadoGameObjectsImagenes[0]);
					copiaListadoGameObjectsImagenes.Add(listadoGameObjectsImagenes[1]);
					listadoGameObjectsImagenes.Clear();
					listadoGameObjectsImagenes.Add(copiaListadoGameObjectsImagenes[0]);
					listadoGameObjectsImagenes.Add(copiaListadoGameObjectsImagenes[1]);
					listadoGameObjectsImagenes.Add(copiaListadoGameObjectsImagenes[2]);
					copiaListadoGameObjectsImagenes.Clear();
				}
			}
		}
		#endregion
	}
}
