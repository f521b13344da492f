/*
 * Acts as a drop target that holds at most one child and takes its size from that child, or zero
 * with none. Draggable.droppedOn calls onDrop, which raises DroppedEvent with this target and the
 * dropped Draggable.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Gui3D.Controls
{
	public class Droppable : MyGameObject
	{
		public delegate void DroppedEventHandler(Droppable droppable, Draggable itemDroppedHere, EventArgs e);
		

		DroppedEventHandler _droppedEvent;
		public Droppable() : base()
		{
		}

		public override void AddChildren(MyGameObject child)
		{
			// The base add happens first, so a second child is already attached when the exception
			// is thrown.
			base.AddChildren(child);
			
			if (GetChildren ().Count > 1) {
				throw new UnityException ("Este objeto solo puede tener como maximo 1 hijo, Actualmente tiene " + GetChildren ().Count);
			}
		}
		public override void AddChildrenFirst(MyGameObject child)
		{
			base.AddChildrenFirst(child);
			
			if (GetChildren ().Count > 1) {
				throw new UnityException ("Este objeto solo puede tener como maximo 1 hijo, Actualmente tiene " + GetChildren ().Count);
			}
		}

		public override void AwakeContent() {
			this.name = "Droppable";
		}
		public override Vector3 ActualDimentions {
			get {
				List<MyGameObject> list = GetChildren();
				if (list.Count == 0) {
					return Vector3.zero;
				}
				
				MyGameObject tempChild = list[0];

				return tempChild.ActualDimentions;
			}
		}

		public event DroppedEventHandler DroppedEvent {
			add { _droppedEvent += value; }
			remove { _droppedEvent -= value; }
		}
		
		public void onDrop(Draggable draggable){
			// Without subscribers a drop does nothing.
			if(_droppedEvent != null){
				_droppedEvent(this, draggable, EventArgs.Empty);		
			}
		}
	}
}
