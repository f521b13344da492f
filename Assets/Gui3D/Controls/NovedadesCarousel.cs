/*
 * Shows a three-slot 3D carousel of images (left, centre and right) and lets the user swipe to
 * cycle them or tap the centre image to open its link. create copies the paths and links, builds
 * three Images objects and tweens them into their slots. Update classifies the drag direction
 * while the pointer is down. OnMouseUpHandler then starts three iTween moves and reorders
 * listadoGameObjectsImagenes so that indices 0, 1 and 2 stay left, centre and right. With more
 * than three images it also calls colocarImagenes to rotate the path and link lists.
 * rotationComplete counts tween completions to unlock the next swipe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Gui3D.Base;
using UnityEngine;

namespace Gui3D.Controls
{
	public class NovedadesCarousel : MyGameObject 
	{
		
		/// <summary>
		/// These three image objects are reused for the whole carousel; with more than three
		/// images, new textures are loaded onto them instead of creating new objects.
		/// </summary>
		protected Images img1;
		protected Images img2;
		protected Images img3;

		
		/// <summary>
		/// Target pose of the right slot, set in create: position (25,0,38) with an 80 degree turn
		/// around y. The left slot mirrors it at (-25,0,38) and -80 degrees.
		/// </summary>
		protected Vector3 vecRightPos;
		protected Vector3 vecRightRot;
		
		protected Vector3 vecLeftPos;
		protected Vector3 vecLeftRot;
		
		/// <summary>
		/// vecCenterRot is never assigned in this class, so unless a subclass sets it, the centre
		/// image tweens to rotation (0,0,0).
		/// </summary>
		protected Vector3 vecCenterPos;
		protected Vector3 vecCenterRot;

		/// <summary>
		/// Targets for the image that leaves one side during a swipe and becomes the image on the
		/// other side. They are captured at the end of create from the local positions of img3 and
		/// img1, pushed 6 units outward on x and 33 deeper on z.
		/// </summary>
		protected Vector3 vecRightInitPos;
		protected Vector3 vecLeftInitPos;

		//Listados de todos los links y las imagenes.
		public List<String> listadoImagenes = new List<String>();
		/// <summary>
		/// colocarImagenes rotates this list together with listadoImagenes, which keeps each link
		/// next to its image when the two lists have the same length.
		/// </summary>
		public List<String> listadoLinks = new List<String>();

		
		//Lista de los objetos para poder moverlos.
		public List<Images> listadoGameObjectsImagenes = new List<Images>();
		/// <summary>
		/// A scratch list used only inside OnMouseUpHandler to rebuild listadoGameObjectsImagenes
		/// in its new order. It is cleared again before the handler returns.
		/// </summary>
		public List<Images> copiaListadoGameObjectsImagenes = new List<Images>();
		
		/// <summary>
		/// Each use rebuilds this as "file:" + Application.persistentDataPath + a stored relative
		/// path. For example, "/a.png" becomes file:&lt;persistent data path&gt;/a.png.
		/// </summary>
		protected string ruta = "";
		//Ruta por default de la imagen.
		protected string rutadefault = "/pubdef.png";
		
		protected Vector3 initialMousePosition;
		/// <summary>
		/// False only between OnMouseDownHandler and OnMouseUpHandler, which is the window in which
		/// Update classifies the drag.
		/// </summary>
		private bool mouseUp = true;
		/// <summary>
		/// Set on press. It is cleared by the release that handles it or by the third tween
		/// completion; a release acts only while it is still set.
		/// </summary>
		private bool canAnimate;
		
		/// <summary>
		/// Counts completions reported to rotationComplete. create and each swipe start exactly
		/// three tweens with a completion callback, so the count returns to 0 after the third.
		/// </summary>
		private int contFinishedAnim;
		private bool swipeRunning;
		/// <summary>
		/// Drag result: 1 for a leftward drag of more than 100 units, 0 for a rightward one, and -1
		/// for anything shorter, which the release treats as a tap.
		/// </summary>
		private int isAnimationLeft = -1;


		/// <summary>
		/// Duration in seconds of every move and rotate tween.
		/// </summary>
		private readonly float tiempoAnim = 1.0f;
		
		/// <summary>
		/// Recomputed every frame while the pointer is pressed and no completions are pending, so
		/// the last frame before release decides. For example, pressed at x=500, a pointer at 380
		/// is 120 to the left, over 100, which gives 1; at 450 it is only 50, which gives -1.
		/// </summary>
		private void Update()
		{	//Si despliegue izq , derecha manejar isAnimationLeft
			if(!mouseUp && contFinishedAnim == 0){
				
				Vector3 curPos = InputHandler.MainInputPosition;
				
				if(curPos.x < initialMousePosition.x){
					if((initialMousePosition.x - curPos.x) > 100){
						isAnimationLeft = 1;
						
					}else{
						isAnimationLeft = -1;
					}
				}else{
					if((curPos.x - initialMousePosition.x) > 100){
						isAnimationLeft = 0;
					}else{
						isAnimationLeft = -1;
					}
				}
				
			}
		}

		/// <summary>
		/// images holds paths relative to Application.persistentDataPath. links needs an entry at
		/// each index read here, the first min(3, images.Count); otherwise indexing throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void create(List<String> images, List<String> links)
		{

			HorizontalStack all = MyGameObject.Instantiate<HorizontalStack>();

			// Copies are taken so that later rotations by colocarImagenes never reorder the
			// caller's lists.
			listadoImagenes.Clear();
			
			for( int i = 0; i<images.Count; i++){
				listadoImagenes.Add(images[i]);
			}
			
			listadoLinks.Clear();
			
			for( int j = 0; j<links.Count; j++){
				listadoLinks.Add(links[j]);
			}
		
			img1 		= MyGameObject.Instantiate<Images>();
			img2 		= MyGameObject.Instantiate<Images>();
			img3 		= MyGameObject.Instantiate<Images>();
			
			img1.ActualDimentions 		= new Vector3(14,7,10);
			img2.ActualDimentions 		= new Vector3(14,7,10);
			img3.ActualDimentions 		= new Vector3(14,7,10);
			
			vecRightPos = new Vector3(25,0,38);
			vecRightRot	= new Vector3(0f,80,0f);
			
			vecLeftPos 	= new Vector3(-25,0,38);
			vecLeftRot 	= new Vector3(0f,-80,0f);
			
			vecCenterPos = new Vector3(0,0,17);
			
			// Fills the three slots according to the image count. With 0 images the logo goes on
			// all three; with 1, the only image is repeated; with 2, the slots show A, B, A; with
			// 3 or more, the first three appear in order.
			switch(listadoImagenes.Count){
			
			case 0:
				img1.setBackground("Textures/logoCybeno", true);
				// Only the logo branch sets the layer through Helpers; the other branches pass the
				// layer name to setBackground.
				Helpers.setChildrenLayer(img1.gameObject, LayerMask.NameToLayer("PerspectiveObjects"));
				
				img2.setBackground("Textures/logoCybeno", true);		
				Helpers.setChildrenLayer(img2.gameObject, LayerMask.NameToLayer("PerspectiveObjects"));
				
				img3.setBackground("Textures/logoCybeno", true);
				Helpers.setChildrenLayer(img3.gameObject, LayerMask.NameToLayer("PerspectiveObjects"));
				break;
			
			case 1:
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
				img1.setBackground(ruta, "PerspectiveObjects");
				img1.menuPlaceHolder = listadoLinks[0];
				
				img2.setBackground(ruta, "PerspectiveObjects");		
				img2.menuPlaceHolder = listadoLinks[0];
				
				img3.setBackground(ruta, "PerspectiveObjects");
				img3.menuPlaceHolder = listadoLinks[0];
				break;
			
			case 2:
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
				img1.setBackground(ruta, "PerspectiveObjects");
				img1.menuPlaceHolder = listadoLinks[0];
				
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[1];
				img2.setBackground(ruta, "PerspectiveObjects");		
				img2.menuPlaceHolder = listadoLinks[1];
				
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
				img3.setBackground(ruta, "PerspectiveObjects");
				img3.menuPlaceHolder = listadoLinks[0];
				
				break;
			
			default:
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
				img1.setBackground(ruta, "PerspectiveObjects");
				img1.menuPlaceHolder = listadoLinks[0];
				
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[1];
				img2.setBackground(ruta, "PerspectiveObjects");		
				img2.menuPlaceHolder = listadoLinks[1];
				
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[2];
				img3.setBackground(ruta, "PerspectiveObjects");
				img3.menuPlaceHolder = listadoLinks[2];				
				
				break;
			}
			
			
			
			all.AddChildren( img1 );
			all.AddChildren( img2 );
			all.AddChildren( img3 );
			
			
			AddChildren(all);
			gameObject.AddComponent<BoxCollider>();
				
			// x is 50 + 50 = 100, because ActualDimentions below always returns 50s; y adds 30 to
			// img2's height.
			gameObject.GetComponent<BoxCollider>().size = new Vector3(ActualDimentions.x + 50, 
			                                                          img2.ActualDimentions.y + 30, 
			                                                          1);

			
			gameObject.GetComponent<BoxCollider>().center = new Vector3(0,0,-10);

			correctCenter(false);

			// img1 goes to the left slot, img3 to the right and img2 to the centre. This matches
			// the order 0, 1, 2 in which they are added to listadoGameObjectsImagenes below.
			positionLeft(img1);	
			positionRight(img3);		
			positionCenter(img2);	

			listadoGameObjectsImagenes.Add(img1);
			listadoGameObjectsImagenes.Add(img2);
			listadoGameObjectsImagenes.Add(img3);

			// These are the entry points used by positionLeftToRight and positionRightToLeft,
			// taken from the outer images' local positions at this moment.
			vecRightInitPos = new Vector3(img3.transform.localPosition.x + 6, img3.transform.localPosition.y, img3.transform.localPosition.z +33);
			vecLeftInitPos = new Vector3(img1.transform.localPosition.x - 6, img1.transform.localPosition.y, img1.transform.localPosition.z + 33);
		}

		/// <summary>
		/// Always 50x50x50, whatever the images are; create uses this value to size the collider.
		/// </summary>
		public override Vector3 ActualDimentions 
		{
			get
			{
				return new Vector3(50,50,50);
			}
		}
		
		/// <summary>
		/// Rotates the path and link lists to match the slot shift and retextures mygobj, the
		/// object moving to the far side. For example, with A,B,C,D shown as A,B,C: a leftward
		/// swipe rotates to B,C,D,A and loads D onto the object headed right. A rightward swipe
		/// rotates count-1 = 3 times to D,A,B,C and loads D onto the object headed left. In both
		/// cases indices 0, 1 and 2 again name the left, centre and right slots.
		/// </summary>
		private void colocarImagenes(Images mygobj)
		{
			string rutatemp = "";
			
			if(isAnimationLeft == 1)
			{
				rutatemp = listadoImagenes[0];

				listadoImagenes.RemoveAt(0);
				listadoImagenes.Add(rutatemp);
				
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[2];
				mygobj.setBackground(ruta, "PerspectiveObjects");
				
				rutatemp = listadoLinks[0];
				
				listadoLinks.RemoveAt(0);
				listadoLinks.Add(rutatemp);
				
			}else if(isAnimationLeft == 0){
			
			
			for( int i = 0; i<( listadoImagenes.Count - 1); i++){
				rutatemp = listadoImagenes[0];
				
				listadoImagenes.RemoveAt(0);
				listadoImagenes.Add(rutatemp);
			}	
				
				ruta = "file:" + Application.persistentDataPath + listadoImagenes[0];
				mygobj.setBackground(ruta, "PerspectiveObjects");
				
			
			for( int j = 0; j< (listadoLinks.Count - 1); j++){
				rutatemp = listadoLinks[0];
				
				listadoLinks.RemoveAt(0);
				listadoLinks.Add(rutatemp);
			}
		}
			
			// Every slot gets the centre link, index 1 after rotation; only the centre object
			// reacts to taps.
			img1.menuPlaceHolder = listadoLinks[1];
			img2.menuPlaceHolder = listadoLinks[1];
			img3.menuPlaceHolder = listadoLinks[1];
		}
		
		/// <summary>
		/// Tweens an object to the left slot pose in world space. Only the move tween reports
		/// completion, tagged cual 1, so each call adds one to contFinishedAnim; rotationComplete
		/// does not read the tag.
		/// </summary>
		private void positionLeft( MyGameObject mygobj)
		{
			GameObject gobj = mygobj.gameObject;
			
			iTween.RotateTo(gobj,
			                new Hashtable()
			                {
				{"x",vecLeftRot.x},
				{"y",vecLeftRot.y},
				{"z",(vecLeftRot.z)},		
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad}		
				
			                }			    
			                );
			
			
			iTween.MoveTo(gobj,
			              new Hashtable()
			              {
				{"x",vecLeftPos.x},
				{"y",vecLeftPos.y},
				{"z",(vecLeftPos.z)},		
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad},
				{"oncomplete","rotationComplete"},
				{"oncompletetarget", gameObject},
				{"oncompleteparams", new Hashtable()
					{
						{"myobj",mygobj},
						{"cual",1}				
					}
				}
				
			              }			    
			              );	
			
		}
		
		/// <summary>
		/// Mirror of positionLeft for the right slot, tagged cual 2.
		/// </summary>
		private void positionRight( MyGameObject mygobj)
		{
			GameObject gobj = mygobj.gameObject;
			
			iTween.RotateTo(gobj,
			                new Hashtable()
			                {
				{"x",(vecRightRot.x)},
				{"y",(vecRightRot.y)},
				{"z",(vecRightRot.z)},	
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad}			
				
			                }			    
			                );
			
			
			iTween.MoveTo(gobj,
			              new Hashtable()
			              {
				{"x",vecRightPos.x},
				{"y",vecRightPos.y},
				{"z",vecRightPos.z},	
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad},
				{"oncomplete","rotationComplete"},
				{"oncompletetarget", gameObject},
				{"oncompleteparams", new Hashtable()
					{
						{"myobj",mygobj},
						{"cual",2}				
					}
				}
				
			              }			    
			              );	
			
		}

		/// <summary>
		/// Here the rotate tween carries the callback instead of the move, which still gives one
		/// completion per call.
		/// </summary>
		private void positionCenter( MyGameObject mygobj)
		{
			GameObject gobj = mygobj.gameObject;
			
			
			
			iTween.MoveTo(gobj,
			              new Hashtable()
			              {
				{"x",vecCenterPos.x},
				{"y",vecCenterPos.y},
				{"z",(vecCenterPos.z)},
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad}		
				
			              }			    
			              );
			
			iTween.RotateTo(gobj,
			                new Hashtable()
			                {
				{"x",vecCenterRot.x},
				{"y",vecCenterRot.y},
				{"z",vecCenterRot.z},		
				{"space", Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad},
				{"oncomplete","rotationComplete"},
				{"oncompletetarget", gameObject},
				{"oncompleteparams", new Hashtable()
					{
						{"myobj",mygobj},
						{"cual",3}				
					}
				}
				
			                }			    
			                );			
		}

		//Iniciales izq a der
		
		private void positionLeftToRight( MyGameObject mygobj)
		{
			// Sends the object leaving the left slot over to vecRightInitPos with the right slot's
			// rotation. It stays there as the right-hand image until the next swipe moves it.
			GameObject gobj = mygobj.gameObject;
			
			iTween.RotateTo(gobj,
			                new Hashtable()
			                {
				{"x",(vecRightRot.x)},
				{"y",(vecRightRot.y)},
				{"z",(vecRightRot.z)},	
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad}			
				
			                }			    
			                );
			
			
			iTween.MoveTo(gobj,
			              new Hashtable()
			              {
				{"x",vecRightInitPos.x},
				{"y",vecRightInitPos.y},
				{"z",vecRightInitPos.z},	
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad},
				{"oncomplete","rotationComplete"},
				{"oncompletetarget", gameObject},
				{"oncompleteparams", new Hashtable()
					{
						{"myobj",mygobj},
						{"cual",4}				
					}
				}
				
			              }			    
			              );	
		}

		//De der a izq iniciales
		private void positionRightToLeft( MyGameObject mygobj)
		{
			// Mirror for a rightward swipe: the object leaving the right slot goes to
			// vecLeftInitPos with the left slot's rotation and stays there as the left-hand image.
			GameObject gobj = mygobj.gameObject;
			
			iTween.RotateTo(gobj,
			                new Hashtable()
			                {
				{"x",vecLeftRot.x},
				{"y",vecLeftRot.y},
				{"z",(vecLeftRot.z)},	
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad}		
				
			                }			    
			                );
			
			
			iTween.MoveTo(gobj,
			              new Hashtable()
			              {
				{"x",vecLeftInitPos.x},
				{"y",vecLeftInitPos.y},
				{"z",(vecLeftInitPos.z)},
				{"space",Space.World},
				{"time",tiempoAnim},
				{"easetype", iTween.EaseType.easeInOutQuad},
				{"oncomplete","rotationComplete"},
				{"oncompletetarget", gameObject},
				{"oncompleteparams", new Hashtable()
					{
						{"myobj",mygobj},
						{"cual",5}				
					}
				}
				
			              }			    
			              );	
		}

		
		
		/// <summary>
		/// Callback target of every tween; the table is not read. After the third completion it
		/// clears canAnimate and swipeRunning and resets the counter, so Update and the next
		/// release may act again.
		/// </summary>
		public void rotationComplete(Hashtable table)
		{
			
			contFinishedAnim++;
			if(contFinishedAnim == 3)
			{
				canAnimate = false;
				contFinishedAnim = 0;
				swipeRunning = false;
				
			}
		}
		
		public override void OnMouseDownHandler(Vector3 initialPosition) 
		{
			mouseUp = false;
			// Update measures the drag from this point.
			initialMousePosition = initialPosition;
			canAnimate = true;
		}
		
		public override void OnMouseUpHandler(Vector3 mousePixelPosition) 
		{
			mouseUp = true;
			
			// A release is ignored while a previous swipe is still running, because
			// swipeRunning stays set until all three tweens complete.
			if(canAnimate && contFinishedAnim == 0 && !swipeRunning)
			{
				// Cleared first so the same press cannot start a second swipe.
				canAnimate = false;
				
				
				// Leftward swipe: the left object goes to the right entry point, the centre object
				// moves left and the right object moves to the centre. The list is then rebuilt as
				// old 1, 2, 0 so its indices again mean left, centre, right.
				if(isAnimationLeft == 1 )
				{
					
					swipeRunning = true;
					positionLeftToRight(listadoGameObjectsImagenes[0]);		
					
					// With three or fewer images the textures simply travel with their objects, so
					// no list rotation is needed.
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
					
				}else if(isAnimationLeft == 0) {

					swipeRunning = true;
					// The rightward swipe mirrors this: right goes to the left entry point, centre
					// to right and left to centre, and the list becomes old 2, 0, 1.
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
				}else{

					
                    // A release without a long enough drag counts as a tap. It casts a ray through
                    // the perspective camera at Input.mousePosition rather than
                    // mousePixelPosition, and acts only when a hit Images is the current centre
                    // object.
                    Ray ray = BaseConfiguration.Script.perspectiveCamera.ScreenPointToRay(Input.mousePosition);

					RaycastHit[] hit = (Physics.RaycastAll(ray,Mathf.Infinity));
					
					foreach(RaycastHit rayhit in hit)
					{
						if(rayhit.collider.gameObject.GetComponent<Images>() && rayhit.collider.gameObject.GetComponent<Images>().Equals(listadoGameObjectsImagenes[1]))
						{
							Images myg = rayhit.collider.gameObject.GetComponent<Images>();
							if(myg.menuPlaceHolder != null )
							{
								// A non-null menuPlaceHolder must be a string, or the cast throws
								// InvalidCastException.
								Application.OpenURL((String)myg.menuPlaceHolder);
							}
							
						}	
					}
				}
			}
		}
	}
}
