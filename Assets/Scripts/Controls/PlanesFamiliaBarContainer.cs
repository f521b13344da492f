/*
 * Builds one row around a discrete slider: a colored strip and caption on the left, a
 * consumed-amount legend above a MySlider with a fixed number of parts, and an assigned-amount
 * text with a caption on the right. createDiscrete must run first, because it creates every child
 * and records the initial parts and percentage; the other members forward to the slider or to
 * those children. Slider changes are raised again through OnChange, with this control as sender
 * and the slider's current part count.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using UnityEngine;

namespace Scripts.Controls{
	public class PlanesFamiliaBarContainer : MyGameObject{
		
		private HorizontalStack container;
		private VerticalStack rightVs;
		private MySlider bar;
		private HorizontalStack textoArriba;
		public bool editable{get;private set;}
		public string asignadoInicial{get;set;}
		
		
		public event OnChangeEventHandler OnChange;
		public delegate void OnChangeEventHandler(PlanesFamiliaBarContainer sender,int newVal);
		
		public void createDiscrete(Color lftColor, Color barCol, Color emptyBarCol, bool editable,  string infoLinea, string consumido, string asignado, float width, float height, float fontSize, int actualParts, int parts){

			this.container = HorizontalStack.Instantiate<HorizontalStack>();
			
			this.editable = editable;
			
			// Clamped before anything is stored, so the initial values never exceed the total.
			if(actualParts > parts){
				actualParts = parts;
			}
			asignadoInicial = asignado;
			
			initParts = parts;
			initActualParts = actualParts;
			// Rounded half away from zero: 1 of 8 parts is 12.5 and gives 13, and 1 of 3 gives 33.
			initPercentage = (int)Math.Round(actualParts * 100d / parts, MidpointRounding.AwayFromZero);
			if(initPercentage < 0){
				initPercentage = 0;
			}else if (initPercentage > 100){
				initPercentage = 100;
			}
			
			this.width = width;
			
			discrete = true;
			EmptySpace lft = EmptySpace.Instantiate<EmptySpace>();
			lft.ActualDimentions = new Vector3(0.0085f,0.15f);
			
			lft.setBackground(lftColor,"Mobile/Particles/Alpha Blended");
			
			this.container.AddChildren(lft);
			
			CybenoBoldWhiteTextBox leftText = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
			leftText.create(infoLinea,0.21f,0.0f,0);
			leftText.FontColor = MyLibs.MyStyle.MyColors.darkGrayText;
			leftText.FontSize = fontSize;
			leftText.MarginProperty.Left = 0.01f;
			this.container.AddChildren(leftText);
			
			VerticalStack vsBar = VerticalStack.Instantiate<VerticalStack>();
			
			
			textoArriba = HorizontalStack.Instantiate<HorizontalStack>();
			CybenoBoldWhiteTextBox t1 = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
			t1.create(consumido,fontSize);
			t1.FontColor = lftColor;
			textoArriba.AddChildren(t1);
			
			CybenoWhiteTextBox t2 = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();
			t2.create(new Scripts.DataModels.EtiquetasModel(Scripts.DataModels.CodPantalla.planesFamilia,"msgConsumido").valor,fontSize);
			t2.MarginProperty.Left = 0.01f;
			t2.FontColor = MyLibs.MyStyle.MyColors.barGray;
			textoArriba.AddChildren(t2);
			
			textoArriba.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
			// The legend is indented by a quarter of the slider's control size, scaled by the bar
			// height.
			textoArriba.MarginProperty.Left = MySlider.controlDim * height/4f;
			
			// The consumed legend shows only while the row is not editable; setEditable keeps the
			// two in step.
			if(this.editable){
				textoArriba.Hidden = true;
			}
			
			vsBar.AddChildren(textoArriba);
			
			this.bar = MySlider.Instantiate<MySlider>();
			
			this.bar.createDiscrete(barCol,emptyBarCol,width,height, 0.033f, actualParts, editable,parts," "," "," ");
			
			
			vsBar.AddChildren(this.bar);
			
			vsBar.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
			vsBar.MarginProperty.Left = 0.01f;
			
			// The handler captures this container, so subscribers get it as sender instead of the
			// slider.
			this.bar.OnChange += delegate(MySlider sender)
			{
				if(OnChange != null){
					OnChange(this,sender.getActualParts());
				}
			};
			this.container.AddChildren(vsBar);
			
			this.rightVs = VerticalStack.Instantiate<VerticalStack>();
			
			this.asignados = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
			this.asignados.create(asignado, 0.15f, 0.0f, 0.0f);
			this.asignados.FontSize = fontSize;
			this.asignados.FontColor = MyLibs.MyStyle.MyColors.green;
			this.rightVs.AddChildren(this.asignados);
			
			CybenoWhiteTextBox t3 = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();
			t3.create(new Scripts.DataModels.EtiquetasModel(Scripts.DataModels.CodPantalla.planesFamilia,"msgAsignados").valor,  0.21f, 0.0f, 0.0f);
			t3.FontSize = fontSize;
			t3.FontColor = MyLibs.MyStyle.MyColors.barGray;
			this.rightVs.AddChildren(t3);
			
			this.rightVs.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
			
			this.rightVs.MarginProperty.Left = 0.02f;
			this.container.AddChildren(this.rightVs);
			
			this.AddChildren(this.container);
		}
		
		/// <summary>
		/// Snapshot taken in createDiscrete; setInitialActualParts can change initActualParts later
		/// without recomputing initPercentage.
		/// </summary>
		private int initPercentage;
		private int initActualParts;
		private int initParts;
		/// <summary>
		/// True only after createDiscrete; while it is false, the initial-parts getters return -1.
		/// </summary>
		private bool discrete;
		
		private CybenoBoldWhiteTextBox asignados;
		
		public void setEditable(bool valor){
			this.editable = valor;
			this.bar.setEditable(valor);
			// The top legend is hidden exactly when editing is on.
			this.textoArriba.Hidden = valor;
		}
		
		public bool isEditable(){
			return this.editable;
		}
		
		public void setBarColor(Color color){
			this.bar.setBarColor(color);
		}
		
		public void setBarBackground(Color color){
			this.bar.setBarBackground(color);
		}
		
		public void setBarParts(int parts){
			this.bar.setParts(parts);
		}
		public void setBarActualParts(int parts){
			this.bar.setActualParts(parts);
		}
		
		public int getActualBarParts(){
			return this.bar.getActualParts();
		}
		
		public void setAsignadosText(string s, bool enControl){
			
			// Null text is ignored; with enControl the same text also becomes the slider's actual
			// label.
			if(this.asignados != null && s != null){
				this.asignados.Text = s;
				if(enControl == true){
					this.bar.setActualLabel(s);
				}
			}
		}
		
		public void setMinText(string s){
			this.bar.setMinLabel(s);
		}
		
		public void setMaxText(string s){
			this.bar.setMaxLabel(s);
		}
		
		private float width;
		public override Vector3 ActualDimentions {
			get {

				// The size is that of the inner row, so reading or setting it needs createDiscrete
				// to have run.
				return this.container.ActualDimentions;
			}
			set {
						this.container.ActualDimentions = value;
			}
		}
//Returns the initial number of slots
		public int getInitialParts(){
			int res = -1;
			if(discrete == true){
				res = this.initParts;
			}
			return res;
		}
//Changes the number of actual slots
		public void setInitialActualParts(int parts){
			if(discrete == true){
				this.initActualParts = parts;
			}
		}
//Returns the number of actua slots in
		public int getInitialActualParts(){
			
			int res = -1;
			if(discrete == true){
				res = this.initActualParts;
			}
			return res;
		}
//Returns the percentaje of the slider which is shown at the beginning
		public int getInitialPercentage(){
			return initPercentage;
		}
//showTopLegend - true will enable the top legend of the linesBar, false will disable it
		public void showTopLegend(bool val){
			this.textoArriba.Hidden = !val;
		}
//showRigh - true will enable the right legend of the linesBar, false will disable it
		public void showRight(bool val){
			// Hiding the right legend widens the slider by that legend's width; correctCenter then
			// lays the children out again.
			this.bar.setNewWidth(val?this.width:this.width+this.rightVs.ActualDimentions.x);
			this.rightVs.Hidden = !val;
			this.correctCenter();
		}
	}
}
