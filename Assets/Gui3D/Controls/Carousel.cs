using UnityEngine;
using System;
using System.Collections.Generic;
using Gui3D.Controls;

namespace Gui3D.Controls
{
	public class Carousel : MyGameObject
	{
		private float perimeter;
		private float margin;
		private bool isCreated;
		private GameObject control;

		public float tangencialAceleration = -1000;
		public float minSpeed = 200;
		public float maxSpeed = 3500;
		
		private bool mouseUp = true;
		private Vector3 previousMousePosition = Vector3.zero;
		private Vector3 calculatedWorldLinearSpeed = Vector3.zero;
		private Vector3 lastInputPixelSpeedDirection = Vector3.zero;
		private bool rotationEnabled = true;

		public float INSERT_EFFECT_DELAY_PER_OBJECT = .25f;
		public float INSERT_EFFECT_DURATION = 1f;
		public float REMOVE_EFFECT_DELAY_PER_OBJECT = .25f;
		public float REMOVE_EFFECT_DURATION = 1f;
		public float CORRECT_CENTER_DURATION = 1f;

		public override void OnMouseUpHandler (Vector3 mousePixelPosition)
		{
			base.OnMouseUpHandler (mousePixelPosition);
			mouseUp = true;
		}

		public void update (List<MyGameObject> elements)
		{	
			// Stops Update from spinning while children are being swapped. It is set true again
			// only after the perimeter is recomputed.
			isCreated = false;
			List<MyGameObject> existingChildren = GetChildren ();

			//animación para agregar elementos al item
			foreach (MyGameObject child in elements) {
				if (!existingChildren.Contains (child)) {

					//por ahora simplemente los deja en el gráfico perspectiva detrás de la cámara.
					Vector3 childPosition = child.transform.position;
					// Raises the start point by 1.5 heights, so new items enter from above and
					// behind.
					childPosition.y = child.transform.position.y + child.ActualDimentions.y * 1.5f;
					Vector3 relativePosition = ((childPosition - control.transform.position)).normalized;
					// A unit direction scaled by 20 puts the start point 20 units out along that
					// direction.
					Vector3 initialPosition = 20 * relativePosition;
					child.transform.position = initialPosition;
					child.correctCenter();
				}
			}
			UpdateChildrenPreservingOrder (elements);
			
			//Seteo como parent al control los menus que se crearon
			elements.ForEach(child=>{child.gameObject.transform.parent = control.gameObject.transform;});
			
			//if elements was updated doens't has some children in children, that means 
			//we need to remove the animated the elements that have been deleted.
			List<MyGameObject> childrenToRemove = new List<MyGameObject> ();
			foreach (MyGameObject child in existingChildren) {
				if (!elements.Contains (child)) {
					//por ahora simplemente los manda para atrás y los abandona
					childrenToRemove.Add (child);
				}
			}

			// Counted before the removals happen, so it includes the children that are about to be
			// removed.
			int childrenToRemoveCount = GetChildren ().Count;
			float delayCount = 0;
			foreach (MyGameObject child in childrenToRemove) {
				//por ahora simplemente los manda para atrás y los abandona
				child.transform.parent = null;
				//after we send them back (animated) we need to delete them from the logical children collection 
				RemoveChildren (child);

				Vector3 childPosition = child.transform.localPosition;
				childPosition.y = childPosition.y - 200;

				Vector3 relativePosition = ((childPosition - control.transform.localPosition)).normalized;
				// A removed child is sent 30 units out along a direction biased 200 units
				// downward, then left unparented.
				Vector3 finalPosition = 30 * relativePosition;

				iTween.MoveTo (child.gameObject, iTween.Hash (
						"name", iTween.GenerateID (),
						"position", finalPosition, 
						"islocal", true, 
						"time", REMOVE_EFFECT_DURATION, 
						"delay", delayCount, 
						"easetype", iTween.EaseType.easeInOutCirc));
				// Integer division: 8 / childrenToRemoveCount is 0 once more than 8 children
				// exist, so every removal then starts at the same delay. The count is taken after
				// the loop above, before any RemoveChildren call, so it still includes the removed
				// ones; with zero children it would divide by zero.
				delayCount += REMOVE_EFFECT_DELAY_PER_OBJECT * (8 / childrenToRemoveCount);
			}


			UpdatePerimeter ();
			isCreated = true;

			correctCenterEffect (delayCount);
		}
		
		private void UpdatePerimeter ()
		{
			perimeter = 0;
			foreach (MyGameObject elem in GetChildren()) {
				// Each child adds its width plus margin, so the radius below is that sum divided
				// by 2*pi.
				perimeter += elem.ActualDimentions.x + margin;
			}
		}

		public void create (List<MyGameObject> elmements, float margin = 5)
		{
			this.margin = margin;
			perimeter = 0;
			gameObject.name = "Carousel";
			control = new GameObject ();
			control.name = "Control";
			control.transform.position = gameObject.transform.position;
			control.transform.parent = gameObject.transform;
			//rotamos para que estén enfrentados los items del carousel con la camara del juego con perspectiva.
			//una vez que agreguemos rotacion nuevamente tenemos que rotar el control para que empiecen enfrentados los 
			//items con la camara del juego
			control.transform.RotateAround (control.transform.position, Vector3.up, 90);

			foreach (MyGameObject elem in elmements) {				
				//elem posiciones a 0, mantiene local position
				AddChildren (elem);
			}

			UpdatePerimeter ();
		
			//agregamos detector de eventos
			gameObject.AddComponent<BoxCollider> ();
			BoxCollider collider = (BoxCollider)gameObject.GetComponent<BoxCollider> ();
			//el collider es un rectangulo plano 
			collider.size = new Vector3 (Radio * 6f, Radio * 6f, 0.1f);
			//extendemos el ancho y lo ubicamos en posicion perpendicular a la execio x
			collider.center = new Vector3 (0, 0, Radio * 2f);

			if (GetChildren().Count > 0) {
				// Update stays inert until at least one child exists.
				isCreated = true;
			}
		}

		float Radio {
			get {
				int cantElementos = GetChildren ().Count;
				float radio = 0;
				if (cantElementos > 0) {
					radio = perimeter / (2 * Mathf.PI);
				}
				return radio;
			}
		}

		float DeltaAnglePerChild {
			get {
				// Infinite with no children. Callers only loop over children, so it is never used
				// then.
				return (2 * Mathf.PI) / GetChildren ().Count;
			}
		}

		public override void showInPerspective ()
		{
			Vector3 pos = BaseConfiguration.Script.perspectiveCamera.transform.position;
			pos.z = pos.z + 13;
			gameObject.transform.position = pos;

			//Layer testing
			correctCenter (false);
			Helpers.setLayerRecursively (gameObject, "PerspectiveObjects");
		}
		
		public void correctCenterEffect (float delay)
		{
			List<MyGameObject> children = GetChildren ();
			// Two or fewer children are laid side by side instead of in a ring, and dragging no
			// longer rotates.
			if (children.Count <= 2) {
				rotationEnabled = false;
				//Ubicacion en la parte central
				//por ahora solo mostramos los dos primeros elementos
				float xPos;
				if (children.Count == 2) {
					// Starts at minus half the total width including the 1-unit gap, so the pair
					// is centred. Example: widths 4 and 6 give -5.5, then centres at -3.5 and 2.5.
					xPos = -(children [0].ActualDimentions.x + children [1].ActualDimentions.x + 1) / 2;
				} else {
					// With no children there is nothing to lay out, so the start is 0.
					xPos = children.Count == 0 ? 0 : -children [0].ActualDimentions.x / 2;
				}
				foreach (MyGameObject elem in GetChildren()) {
					Vector3 size = elem.ActualDimentions;
					xPos += size.x / 2;
					Vector3 newPosition = new Vector3 (xPos, 0, 0);
					iTween.MoveTo (elem.gameObject, iTween.Hash ("name", iTween.GenerateID (), "islocal", true, "position", newPosition, 
						"delay", delay, "time", CORRECT_CENTER_DURATION, "easetype", iTween.EaseType.linear));
				
					xPos += size.x / 2;
					xPos += 1; //separacion
				} 
				//si hay mas de un elemento tengo que ubicar el control en el centro de la pantalla
				iTween.MoveTo (control.gameObject, iTween.Hash ("name", iTween.GenerateID (), "islocal", true, "position", new Vector3 (0, 0, 0), 
					"delay", delay, "time", CORRECT_CENTER_DURATION, "easetype", iTween.EaseType.linear));
				//reinciamos valores del control del carousel para que enfrente a la camara al estar en el medio
				control.transform.rotation = Quaternion.identity;
				
				//Layer testing from PerspectiveObjects to Dlg
				Helpers.setLayerRecursively (gameObject, "PerspectiveObjects");
				makeChildrenFaceFront();
			} else {
				rotationEnabled = true;
				//Ubicacion en la parte perimetral
				float radio = Radio;
				// Only the ring layout drops the caller's delay. Inserted items are staggered from
				// 0 instead.
				delay = 0;
				for (int i = 0; i < GetChildren().Count; i++) {
					MyGameObject elem = GetChildren () [i];
					//hago el ajuste del centro de forma inmediata
					elem.correctCenter ();
					//angulo de inicio
					float angle = DeltaAnglePerChild * i;
					//calculo de x, y positivos
					float x = radio * (float)Math.Cos (angle);
					float z = radio * (float)Math.Sin (angle);
					Vector3 newPosition = new Vector3 (x, 0, z);
				
					//con las instrucciones se le pasa la posicion final del objeto y el tiempo que va a tardar en
					//llegar a ella, si no hubiera animacion se setearia como localposicion del objeto
					//si esta llegando a la posicion 0(x, y, z) es porque recien ha sido creado y esta ubicado 
					//centrado detras de la camara, y ocultado. por lo tanto es el momento de animarlo.
					if (elem.transform.localPosition.y != 0) {
						iTween.MoveTo (elem.gameObject, iTween.Hash ("name", iTween.GenerateID (), "islocal", true, "position", newPosition, 
							"time", INSERT_EFFECT_DURATION, "delay", delay));
						delay += INSERT_EFFECT_DELAY_PER_OBJECT;
					} else {
						iTween.MoveTo (elem.gameObject, iTween.Hash ("name", iTween.GenerateID (), "islocal", true, "position", newPosition, 
							"time", INSERT_EFFECT_DURATION));
					}
				}
				//si hay mas de un elemento tengo que moverlo hacia atras para poder llevarlo al final.
				iTween.MoveTo (control.gameObject, iTween.Hash ("name", iTween.GenerateID (), "islocal", true, "position", 
                    new Vector3(control.transform.localPosition.x, control.transform.localPosition.y, Radio), 
                    "time", INSERT_EFFECT_DURATION, "easetype", iTween.EaseType.linear));
			
				//Layer testing from PerspectiveObjects to Dlg
				Helpers.setLayerRecursively (gameObject, "PerspectiveObjects");
				makeChildrenFaceFront();
			}
		}
		
		public override void correctCenter (bool animated = false)
		{
			base.correctCenter (animated);
			float radio = Radio;
			for (int i = 0; i < GetChildren().Count; i++) {
				MyGameObject elem = GetChildren () [i];
				//angulo de inicio
				float angle = DeltaAnglePerChild * i;
				//calculo de x, y positivos
				float x = radio * (float)Math.Cos (angle);
				float z = radio * (float)Math.Sin (angle);
				Vector3 newPosition = new Vector3 (x, 0, z);
				//por defecto no animated ya que solo lo cambianos watafac y recibimos eventos
				elem.transform.localPosition = newPosition;
			}
            //si hay mas de un elemento tengo que moverlo hacia atras para poder llevarlo al final.
            control.transform.localPosition = new Vector3(control.transform.localPosition.x, control.transform.localPosition.y, Radio);
			//Layer testing from PerspectiveObjects to Dlg
			Helpers.setLayerRecursively (gameObject, "PerspectiveObjects");
			makeChildrenFaceFront();
		}
		
		public override void AddChildren (MyGameObject child)
		{
			base.AddChildren (child);
			child.gameObject.transform.parent = control.gameObject.transform;
		}

		private void rotate (float angulo)
		{
			// Control spins about its own position, and each child is counter-rotated by the same
			// angle so it keeps its orientation.
			control.transform.RotateAround (control.transform.position, Vector3.up, angulo);
			foreach (Transform elem in control.transform) {
				elem.RotateAround (elem.transform.position, Vector3.up, -angulo);
			}
		}

		private void makeChildrenFaceFront() {
			//evitamos inclinación en los cuadrados y pequeñas rotaciones no deseadas (18/10)
			GameObject finalDestination = new GameObject();
			foreach (MyGameObject child in GetChildren())
			{
                Vector3 pointToFace = BaseConfiguration.Script.orthographicCamera.transform.position;
                pointToFace.x = child.transform.position.x;
                finalDestination.transform.position = pointToFace;
                child.transform.LookAt(finalDestination.transform);
                child.transform.Rotate(new Vector3(0, 180, 0));
            }
			UnityEngine.Object.Destroy(finalDestination);
		}

		public bool isCarouselSetOnChild ()
		{
			// With no children angleDelta is infinite and result is 0, so this reports true.
			float angleDelta = 360f / GetChildren ().Count;
			//90 offset del angulo inicial
			float result = (control.transform.localEulerAngles.y - 90) / angleDelta;
			float floor = Mathf.Floor (result);
			float remain = Mathf.Abs (floor - result);
			// Snaps when within 2% of one slot. For 4 children that is 1.8 degrees.
			return remain < 0.02f;
		}

		public bool isNearestChildRight ()
		{
			float angleDelta = 360f / GetChildren ().Count;
			//90 offset del angulo inicial
			float result = (control.transform.localEulerAngles.y - 90) / angleDelta;
			float floor = Mathf.Floor (result);
			float remain = Mathf.Abs (floor - result);
			// A remainder above half a slot means the next child up is nearer, so the spin
			// direction is set toward it.
			return remain > 0.5f;
		}
		
		public override void OnMouseDownHandler (Vector3 initialPosition)
		{
			base.OnMouseDownHandler (initialPosition);		
			
			calculatedWorldLinearSpeed = Vector3.zero;
			previousMousePosition = InputHandler.MainInputPosition;
			mouseUp = false;
		}

        public void Update ()
		{
			Vector3 currentMousePosition = InputHandler.MainInputPosition;
			// The input position is read before this check, but previousMousePosition is only
			// updated once the carousel is created.
			if (!isCreated) {
				return;
			}
			// This runs every frame, since rotate and the tweens can change the facing.
			makeChildrenFaceFront();

			float deltaTime = Time.deltaTime;
			Vector3 speed;
			if (mouseUp) {
				//voy disminuyendo la velocidad a medida que mis dedos se fueron apagando "suavemente"
				calculatedWorldLinearSpeed.x = Mathf.Abs (calculatedWorldLinearSpeed.x);
				// Both Max calls reduce to the larger of |speed| and |minSpeed|, so on release the
				// speed is raised to at least minSpeed before decelerating. Example: speed 50,
				// minSpeed 200 gives 200.
				calculatedWorldLinearSpeed.x = Mathf.Max (Mathf.Max (Mathf.Abs (calculatedWorldLinearSpeed.x), Mathf.Abs (minSpeed)), Mathf.Abs (calculatedWorldLinearSpeed.x));
				calculatedWorldLinearSpeed.x = Helpers.newDeceleratedSpeed (calculatedWorldLinearSpeed.x, deltaTime, tangencialAceleration);
				// The magnitude is clamped into [minSpeed, maxSpeed], so it never falls below
				// minSpeed and keeps spinning until the snap check below zeroes it.
				calculatedWorldLinearSpeed.x = Mathf.Clamp (Mathf.Abs (calculatedWorldLinearSpeed.x), minSpeed, maxSpeed);
				//la velocidad siempre debería tener el mismo sentido que at_elementPosition
				calculatedWorldLinearSpeed.x = -lastInputPixelSpeedDirection.x * calculatedWorldLinearSpeed.x;

				//if the absolute speed is like a minSpeed and the camera isn't totally front of any element
				if (Mathf.Abs (Mathf.Abs (calculatedWorldLinearSpeed.x) - minSpeed) <= 100) {
					//if camera is totally front of any element, the speed must be 0
					if (isCarouselSetOnChild ()) {
						// Zeroing is the only way the spin stops after release, since the clamp
						// above keeps |speed| at minSpeed or more.
						calculatedWorldLinearSpeed = Vector3.zero;
					} else if (isNearestChildRight ()) {
						calculatedWorldLinearSpeed.x = Mathf.Abs (calculatedWorldLinearSpeed.x);
					} else {
						calculatedWorldLinearSpeed.x = -Mathf.Abs (calculatedWorldLinearSpeed.x);
					}
				}
				speed = calculatedWorldLinearSpeed;
			} else {
				//voy aumentando la velocidad a medida que mis dedos se fueron aumentando en velocidad
				Vector3 mouseDelta = new Vector3 (currentMousePosition.x - previousMousePosition.x, currentMousePosition.y - previousMousePosition.y, currentMousePosition.z - previousMousePosition.z);
				// Pixel delta per second is converted into world units per second at the
				// carousel's depth.
				calculatedWorldLinearSpeed = Helpers.FromPixelsToWorldUnits (new Vector3 (mouseDelta.x / deltaTime, mouseDelta.y / deltaTime, gameObject.transform.localPosition.z), BaseConfiguration.Script.perspectiveCamera);
				lastInputPixelSpeedDirection = InputHandler.LastInputPixelSpeedDirection;
				speed = calculatedWorldLinearSpeed;
			}
			previousMousePosition = currentMousePosition;
			if (rotationEnabled) {
				// Linear speed divided by radius gives the angular step. This is unsafe with no
				// children, where the radius is 0, but rotation is turned off for two or fewer.
				rotate(speed.x / Radio * Time.deltaTime);
			}
		}
	}
}
