/*
 * Builds the plan selection step of the DTH flow, showing one detail card per package returned by
 * the plan-types request. create reads labels from the contratacionDTH screen model, adds a title
 * and then lays the package cards out two per row, each row becoming a page of a circle pager. The
 * operation type decides whether the progress circle appears and is handed, with the shared form
 * data and current package, to every card. The navigation overrides keep the top bar icon visible
 * for users who are not logged in.
 */
namespace Scripts.Pages
{
	using DataModels;
	using Gui3D.Controls;
	using MyLibs;
	using MyLibs.MyStyle;
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class CybenoTvStage01Page : MyPage
	{
		/// <summary>
		/// Within this page only CambioPlan changes the layout; every value is passed unchanged to
		/// each package card.
		/// </summary>
		public enum OpType
		{
			Contratacion,
			CambioPlan,
			NuevoPlan,
			CambioDireccion,
		}

		/// <summary>
		/// Must be set before create to affect the cards, since its value is copied into each card
		/// as it is built; empty by default.
		/// </summary>
		public string paqueteActual = string.Empty;

		public CybenoTvStage01Page()
			: base()
		{
		}

		/// <summary>
		/// Same as the other overrides: base behaviour first, then the top bar icon is activated
		/// while Session.logueado is false.
		/// </summary>
		public override void navigatedToPage()
		{
			base.navigatedToPage();

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		public override void navigatedBackToPage()
		{
			base.navigatedBackToPage();

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		public override void navigatedBackFromPage(bool destroy)
		{
			base.navigatedBackFromPage(destroy);

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		public override void navigatedFromPage()
		{
			base.navigatedFromPage();

			if (!Session.logueado)
			{
				Controls.TopBar.icono.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// formData is passed by reference to every package card, so all cards work on the caller's
		/// same form data variable.
		/// </summary>
		public void create(ref FormsDataRegistroDTH formData, JsonModels.Operacion.RequestObtenerTiposPlanDTH.RootObject rootObject, OpType opType = OpType.Contratacion)
		{
			PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);
			var title = pantalla.getEtiqueta("tituloPagina").valor.Trim();
			init(title);
			VerticalStack mainStack = MyGameObject.Instantiate<VerticalStack>();
			mainStack.ActualDimentions = this.ActualDimentions;
			mainStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
			this.AddChildren(mainStack);

			// Plan changes skip the spacer and progress circle; the title gets a top margin
			// instead so it does not sit at the page edge.
			if (opType != OpType.CambioPlan)
			{
				EmptySpace topSpace = MyGameObject.Instantiate<EmptySpace>();
	            topSpace.ActualDimentions = new Vector3(mainStack.ActualDimentions.x, 0.4f);
	            mainStack.AddChildren(topSpace);

	            Controls.CircleNavigationControl circle = MyGameObject.Instantiate<Controls.CircleNavigationControl>();
	            circle.create(5, 1);
	            circle.transform.localScale = Vector3.one * 0.75f;
	            topSpace.AddChildren(circle);
			}

            title = pantalla.getEtiqueta("tituloSeleccionPlan").valor;
            CybenoBoldWhiteTextBox labelPlan = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            labelPlan.create(title, 0.073f);
            labelPlan.AligmentMode = CCText.AlignmentMode.Right;
            labelPlan.ActualDimentions = new Vector3(mainStack.ActualDimentions.x * 0.85f, 0.073f);
            labelPlan.FontColor = MyColors.blueInput;
            labelPlan.MarginProperty.Bottom = 0.11f;
            if (opType == OpType.CambioPlan)
            {
            	labelPlan.MarginProperty.Top = 0.10f;
            }
            mainStack.AddChildren(labelPlan);

            float fontSize = 0.066f;
            UnityEngine.Color tituloPaqueteColor = MyColors.grayInput;
            string buttonTitle = pantalla.getEtiqueta("botonSeleccionarPlan").valor;
            string buttonTitleVer = pantalla.getEtiqueta("botonEsquinaVerCanalesPlan").valor;
            // Each entry becomes one pager page; the first row is added before the loop, so the
            // pager always has at least one page.
            List<MyGameObject> stackList = new List<MyGameObject>();

            int iPaquete = 0;
            var actualHorizontalStack = MyGameObject.Instantiate<HorizontalStack>();
            stackList.Add(actualHorizontalStack);
            // With null packages the pager gets a single empty row.
            if (rootObject.paquetes != null)
            {
	            foreach (var paquete in rootObject.paquetes)
	            {
	                var paqueteDetalle = MyGameObject.Instantiate<Controls.PaqueteDetalleDth>();
	                // The description gains a line where @valor is replaced by the channel count,
	                // and the price uses two decimals, so a price of 45.5 in currency S/ shows as
	                // "S/ 45.50".
	                paqueteDetalle.create(
	                	fontSize,
	                	tituloPaqueteColor,
	                	paquete.titulo,
	                	paquete.descripcion + "\n" + pantalla.getEtiqueta("totalCanalesDescripcion").valor.Replace("@valor", paquete.cantidad_canales.ToString()),
	                	paquete.moneda + " " + paquete.precio_paquete.ToString("0.00"),
	                	String.Empty,
	                	buttonTitle,
	                	buttonTitleVer,
	                	paquete,
	                	ref formData,
	                	opType,
	                	paqueteActual
	                );

	                // A new row starts at every even index after zero, so indexes 0–1 share row
	                // one, 2–3 row two and 4 row three; five packages give rows of 2, 2 and 1.
	                if (iPaquete > 0 && iPaquete % 2 == 0)
	                {
		                	actualHorizontalStack = MyGameObject.Instantiate<HorizontalStack>();
		                	stackList.Add(actualHorizontalStack);
	                }
	                
	                actualHorizontalStack.AddChildren(paqueteDetalle);

	                paqueteDetalle.MarginProperty = new MyGameObject.Margin(0.025f);

	                iPaquete++;
	            }
	        }

            // The pager receives the rows in build order, so packages appear in the order the
            // request returned them.
            Controls.CirclePager cPager = MyGameObject.Instantiate<Controls.CirclePager>().create(stackList.ToArray());
                
            mainStack.AddChildren(cPager);
			this.correctCenter(false);
		}
	}
}
