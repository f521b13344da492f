/*
 * Builds the DTH customer's account section inside a menu passed in, from a background client-info
 * response. A failed or incomplete response produces a single error label and nothing else.
 * Otherwise it stores the sale id in Session, then adds controls in order: a title row with the
 * customer name and an optional edit button, the active plan description, optional new-plan and
 * change-plan buttons, and a block for each contracted decoder. The edit button chains two
 * requests, regions and then change-of-address price, before opening the address-change page. The
 * plan buttons open the plan-selection page with the response's plan list.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.JsonModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.Pages;
using System;
using UnityEngine;

namespace Scripts.Controls
{
  /// <summary>
  /// The static builder adds its controls to the menu it is given, not to an instance of this
  /// class, and the constructor does nothing.
  /// </summary>
  public class MenuTabMiCuentaDTH : Menu
  {
    public MenuTabMiCuentaDTH()
    {
    }
    /// <summary>
    /// Widths are derived from menu.ActualDimentions.x, so the menu must already be sized.
    /// Session.tipoClienteDTH is dereferenced unconditionally at the plan-button step, so it must
    /// be set before calling.
    /// </summary>
    static public void createToMenu(RequestObtenerInfoClienteBackgroundDTH.RootObject rootObject, Menu menu)
    {
      // All visible label texts come from this screen model, looked up by key.
      PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);
      // A null response, null mensaje, null codResultado or any code other than "0" counts as
      // failure. It shows only the error label and returns, so the code below can rely on
      // rootObject and its mensaje being present.
      if (rootObject == null || rootObject.mensaje == null || rootObject.mensaje.codResultado == null || !rootObject.mensaje.codResultado.Equals("0"))
      {
        CybenoWhiteTextBox title = MyGameObject.Instantiate<CybenoWhiteTextBox>();
        string mensajeError = pantalla.getEtiqueta("miCuentaMensajeErrorServicio").valor;
        // The error text wraps at 90% of the menu width; for a menu 2.0 wide that is 1.8.
        title.create(mensajeError, (menu.ActualDimentions.x) * 0.9f);
        title.FontColor = MyColors.barGray;
        title.FontSize = 0.1f;
        title.MarginProperty.Top = Margins.LARGE;
        title.AligmentMode = CCText.AlignmentMode.Center;
        menu.Add(title);
        return;
      }

      if (rootObject != null && rootObject.infoNumVirtual != null)
      {
        // Stored in Session so that later flows can read the current sale id.
        Session.ventaId = rootObject.infoNumVirtual.ventaId.ToString();
      }

      float factor = 0.90f;
      HorizontalStack titleHs = MyGameObject.Instantiate<HorizontalStack>();
      titleHs.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
      EmptySpace editBt = null;
      // The edit button exists only for a logged-in prepaid customer who is not in ordenServicio
      // mode. Otherwise editBt stays null, which the width calculation and row building below
      // check for.
      if ((Session.logueado) && (Session.esCybenoTv != esCybenoTvState.ordenServicio) &&  Session.tipoClienteDTH.Equals("PREPAGADO"))
      {
        editBt = MyGameObject.Instantiate<EmptySpace>();
        editBt.ActualDimentions = new Vector3(0.065f, 0.065f, 0f);
        editBt.MarginProperty.Right = 0.24f;
        editBt.setBackground("Textures/ElrevanTextures/Icons/iconEditarConFondo");
        editBt.createColiderBackground();
        // Each tap creates a fresh form. It starts the regions request, and the price request is
        // started only from the regions completion callback, so the page is built only after both
        // have answered.
        editBt.TapEvent += delegate(MyGameObject sender, EventArgs e)
        {
          FormsDataRegistroDTH form = FormsDataRegistroDTH.getNewForm();
          RequestObtenerRegionesDTH regionesRequest = null;
          // regionesRequest is declared before it is assigned so the completion delegate can read
          // the request's rootObject through it. This works only if the callback runs after the
          // constructor has returned and the assignment is done.
          regionesRequest = new RequestObtenerRegionesDTH(Urls.getUrlRegionDTH(true), delegate()
          {
            RequestObtenerPrecioCambioViviendaPrepagadoDTH rqPrecioCambio = null;
            rqPrecioCambio = new RequestObtenerPrecioCambioViviendaPrepagadoDTH(Urls.getUrlPrecioCambioViviendaPrepagadoDTH(), delegate()
            {
              // The "as" cast yields null on a type mismatch, while the direct cast two lines
              // below throws instead.
              RequestObtenerRegionesDTH.RootObject rootObj = regionesRequest.rootObject as RequestObtenerRegionesDTH.RootObject;
              CybenoTvStage02Page page = MyGameObject.Instantiate<CybenoTvStage02Page>();
              var rootObject2 = (RequestObtenerPrecioCambioViviendaPrepagadoDTH.RootObject)rqPrecioCambio.rootObject;
              page.precioCambio = rootObject2.costoCambioVivienda;
              // The regions data and the fetched change price feed the stage-two page in
              // CambioDireccion mode; the third argument is passed as null.
              page.create(ref form, rootObj, null, CybenoTvStage01Page.OpType.CambioDireccion);
              Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
            }, new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoRegiones").valor);
          }, new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoRegiones").valor);
        };
      }

      CybenoWhiteTextBox nombreTitle = MyGameObject.Instantiate<CybenoWhiteTextBox>();
      string nombreTitleStr = Session.nombre;
      // The name gets the row's width minus the space taken by the edit button. Example: menu 2.0
      // gives 1.8 − (0.065 + 0.24) = 1.495 with the button, or 1.8 without it.
      nombreTitle.create(nombreTitleStr, (menu.ActualDimentions.x)*factor - (editBt != null ? editBt.ActualDimentions.x + editBt.MarginProperty.Right : 0));
      nombreTitle.FontColor = MyColors.barGray;
      nombreTitle.FontSize = 0.1f;
      nombreTitle.MarginProperty.Top = Margins.LARGE;
      titleHs.AddChildren(nombreTitle);
      if (editBt != null)
        titleHs.AddChildren(editBt);

      // The title row is added to the menu before titleHs is reused for the button row below.
      menu.Add(titleHs);

      // Falls back to two spaces when there is no active plan or its description is empty, so the
      // second line is still created.
      nombreTitleStr = (rootObject != null && rootObject.planActivo != null && !String.IsNullOrEmpty(rootObject.planActivo.descPaquete))? rootObject.planActivo.descPaquete : "  ";
      nombreTitle = MyGameObject.Instantiate<CybenoWhiteTextBox>();
      nombreTitle.create(nombreTitleStr, (menu.ActualDimentions.x)*factor, 0);
      nombreTitle.FontColor = MyColors.barGray;
      nombreTitle.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;
      menu.Add(nombreTitle);

      // Plan buttons appear only for prepaid customers whose response lists at least one plan.
      if (Session.tipoClienteDTH.Equals("PREPAGADO") && rootObject != null && rootObject.planes != null && rootObject.planes.Count > 0) 
      {
        // Each button is shown only when its label text is non-blank after trimming, so emptying a
        // label in the screen configuration hides that button.
        bool showbotonNuevoPlan = pantalla.getEtiqueta("botonContratarNuevoPlanDTH").valor.Trim().Length > 0;
        bool showbotonCambiarPlan = pantalla.getEtiqueta("botonCambiarPlanDTH").valor.Trim().Length > 0;

        if (showbotonNuevoPlan || showbotonCambiarPlan) 
        {
          titleHs = MyGameObject.Instantiate<HorizontalStack>();

          MyColorButton botonNuevoPlan = null;
          MyColorButton botonCambiarPlan = null;

          if (showbotonNuevoPlan) {
            botonNuevoPlan = MyGameObject.Instantiate<MyColorButton>();
            botonNuevoPlan.create(pantalla.getEtiqueta("botonContratarNuevoPlanDTH").valor, MyColorButton.ButtonColor.Green, 0.47f);
            botonNuevoPlan.setFontSize(0.06f);
            // Wraps the response's plan list in a plan-type RootObject so the stage-one page
            // receives the shape it takes from a plan-type request. rootObject is captured and
            // read when the button is tapped.
            botonNuevoPlan.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
              RequestObtenerTiposPlanDTH.RootObject rtObject = new RequestObtenerTiposPlanDTH.RootObject();
              rtObject.paquetes = rootObject.planes;
              FormsDataRegistroDTH form = FormsDataRegistroDTH.getNewForm();
              CybenoTvStage01Page page = MyGameObject.Instantiate<CybenoTvStage01Page>();
              page.create(ref form, rtObject, CybenoTvStage01Page.OpType.NuevoPlan);
              Navigation.navigateForwardTo(page);
            };

            titleHs.AddChildren(botonNuevoPlan);
          }

          if (showbotonCambiarPlan) {
            botonCambiarPlan = MyGameObject.Instantiate<MyColorButton>();
            botonCambiarPlan.create(pantalla.getEtiqueta("botonCambiarPlanDTH").valor, MyColorButton.ButtonColor.Green, 0.47f);
            botonCambiarPlan.setFontSize(0.06f);
            botonCambiarPlan.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
              RequestObtenerTiposPlanDTH.RootObject rtObject = new RequestObtenerTiposPlanDTH.RootObject();
              rtObject.paquetes = rootObject.planes;
              FormsDataRegistroDTH form = FormsDataRegistroDTH.getNewForm();
              CybenoTvStage01Page page = MyGameObject.Instantiate<CybenoTvStage01Page>();
              // The current package code is passed only when an active plan exists, so the page
              // can tell which plan is current during a change.
              if (rootObject.planActivo != null)
                page.paqueteActual = rootObject.planActivo.codigoPaquete;
              page.create(ref form, rtObject, CybenoTvStage01Page.OpType.CambioPlan);
              Navigation.navigateForwardTo(page);
            };

            titleHs.AddChildren(botonCambiarPlan);
          }

          // The margins are set only when both buttons are present, leaving a 0.06 gap between two
          // buttons of width 0.47. A single button gets no extra margin.
          if (showbotonNuevoPlan && showbotonCambiarPlan) 
          {
            botonNuevoPlan.MarginProperty.Right = 0.03f;
            botonCambiarPlan.MarginProperty.Left = 0.03f;
          }

          titleHs.MarginProperty.Top = 0.08f;
          titleHs.MarginProperty.Bottom = 0.04f;
          menu.Add(titleHs);
        }
      }

      float fontSize = 0.067f;
      // The sort reorders the response's own list in place, so any other holder of rootObject sees
      // the new order afterwards.
      if (rootObject.decosContratados != null) {
        // Puts decoders whose tipoEquipo is "P" ahead of the rest so the main unit is listed
        // first. Any pair where either side is null or has a null tipoEquipo compares as equal, and List.Sort
        // is not stable, so the order among equal entries is not preserved.
        rootObject.decosContratados.Sort(delegate(RequestObtenerInfoClienteBackgroundDTH.DecoContratado x, RequestObtenerInfoClienteBackgroundDTH.DecoContratado y)
        {
          if (x == null || y == null || x.tipoEquipo==null || y.tipoEquipo == null)
            return 0;
          else if (x.tipoEquipo.Equals("P") && !y.tipoEquipo.Equals("P"))
            return -1;
          else if (y.tipoEquipo.Equals("P") && !x.tipoEquipo.Equals("P"))
            return 1;
          else 
            return 0;
        }
        );

        // Null entries are skipped, so they produce no row.
        foreach (var dec in rootObject.decosContratados) {
          if (dec == null)
            continue;

          // Example: menu 2.0 gives a column width of 1.8. Descriptions then wrap at 1.44, and
          // each label and value box is 0.72 wide.
          var width = menu.ActualDimentions.x - 0.2f;
          HorizontalStack PlanRegge = null;

          // Every decoder row has a fixed height of 0.22 and is added to the menu before its
          // contents are filled in.
          HorizontalStack decoHs = MyGameObject.Instantiate<HorizontalStack>();
          decoHs.ActualDimentions = new Vector3(menu.ActualDimentions.x, 0.22f);
          menu.Add(decoHs);

          VerticalStack decoLeft = MyGameObject.Instantiate<VerticalStack>();
          decoLeft.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
          decoLeft.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
          decoHs.AddChildren(decoLeft);
          decoLeft.ActualDimentions = new Vector3(width, decoHs.ActualDimentions.y);

          // Each detail below is rendered only when its string is non-empty, so a decoder with no
          // data shows just the separator and bar.
          if (!String.IsNullOrEmpty(dec.descripcion))
          {
            CybenoBlackBoldTextBox descripcionText = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            descripcionText.create(dec.descripcion, width * 0.8f);
            descripcionText.FontColor = MyColors.grayInput;
            descripcionText.FontSize = fontSize;
            decoLeft.AddChildren(descripcionText);
          }

          if (!String.IsNullOrEmpty(dec.estado))
          {
            // Each present field gets its own label/value row. PlanRegge only holds the most
            // recently created row.
            PlanRegge = MyGameObject.Instantiate<HorizontalStack>();
            decoLeft.AddChildren(PlanRegge);
            CybenoBlackBoldTextBox estadoLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            estadoLabel.create(pantalla.getEtiqueta("detalleDecosEstado").valor, width * 0.4f);
            estadoLabel.FontColor = MyColors.grayInput;
            estadoLabel.FontSize = fontSize;
            PlanRegge.AddChildren(estadoLabel);
            CybenoBlackTextBox estadoValue = MyGameObject.Instantiate<CybenoBlackTextBox>();
            estadoValue.create(dec.estado, width * 0.4f);
            estadoValue.FontColor = MyColors.grayText;
            estadoValue.FontSize = fontSize;
            PlanRegge.AddChildren(estadoValue);
          }

          // The installation date string is shown exactly as received, without parsing or
          // reformatting.
          if (!String.IsNullOrEmpty(dec.fechaInstalacion))
          {
            PlanRegge = MyGameObject.Instantiate<HorizontalStack>();
            decoLeft.AddChildren(PlanRegge);
            CybenoBlackBoldTextBox fechaLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            fechaLabel.create(pantalla.getEtiqueta("detalleDecosFechaInstalacion").valor, width * 0.4f);
            fechaLabel.FontColor = MyColors.grayInput;
            fechaLabel.FontSize = fontSize;
            PlanRegge.AddChildren(fechaLabel);
            CybenoBlackTextBox fechaValue = MyGameObject.Instantiate<CybenoBlackTextBox>();
            fechaValue.create(dec.fechaInstalacion, width * 0.4f);
            fechaValue.FontColor = MyColors.grayText;
            fechaValue.FontSize = fontSize;
            PlanRegge.AddChildren(fechaValue);
          }

          // The label texts for this field and the next two also come from the screen model by
          // key.
          if (!String.IsNullOrEmpty(dec.numeroSC))
          {
            PlanRegge = MyGameObject.Instantiate<HorizontalStack>();
            decoLeft.AddChildren(PlanRegge);
            CybenoBlackBoldTextBox numScLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            numScLabel.create(pantalla.getEtiqueta("detalleDecosNumSc").valor, width * 0.4f);
            numScLabel.FontColor = MyColors.grayInput;
            numScLabel.FontSize = fontSize;
            PlanRegge.AddChildren(numScLabel);
            CybenoBlackTextBox numScValue = MyGameObject.Instantiate<CybenoBlackTextBox>();
            numScValue.create(dec.numeroSC, width * 0.4f);
            numScValue.FontColor = MyColors.grayText;
            numScValue.FontSize = fontSize;
            PlanRegge.AddChildren(numScValue);
          }

          if (!String.IsNullOrEmpty(dec.numeroStb))
          {
            PlanRegge = MyGameObject.Instantiate<HorizontalStack>();
            decoLeft.AddChildren(PlanRegge);
            CybenoBlackBoldTextBox numStbLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            numStbLabel.create(pantalla.getEtiqueta("detalleDecosNumStb").valor, width * 0.4f);
            numStbLabel.FontColor = MyColors.grayInput;
            numStbLabel.FontSize = fontSize;
            PlanRegge.AddChildren(numStbLabel);
            CybenoBlackTextBox numStbValue = MyGameObject.Instantiate<CybenoBlackTextBox>();
            numStbValue.create(dec.numeroStb, width * 0.4f);
            numStbValue.FontColor = MyColors.grayText;
            numStbValue.FontSize = fontSize;
            PlanRegge.AddChildren(numStbValue);
          }

          if (!String.IsNullOrEmpty(dec.numAbonado))
          {
            PlanRegge = MyGameObject.Instantiate<HorizontalStack>();
            decoLeft.AddChildren(PlanRegge);
            CybenoBlackBoldTextBox numAbonadoLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            numAbonadoLabel.create(pantalla.getEtiqueta("detalleDecosNumAbonado").valor, width * 0.4f);
            numAbonadoLabel.FontColor = MyColors.grayInput;
            numAbonadoLabel.FontSize = fontSize;
            PlanRegge.AddChildren(numAbonadoLabel);
            CybenoBlackTextBox numAbonadoValue = MyGameObject.Instantiate<CybenoBlackTextBox>();
            numAbonadoValue.create(dec.numAbonado, width * 0.4f);
            numAbonadoValue.FontColor = MyColors.grayText;
            numAbonadoValue.FontSize = fontSize;
            PlanRegge.AddChildren(numAbonadoValue);
          }

          // The separator spans 90% of the details column and is 0.003 high, with equal top and
          // bottom margins.
          EmptySpace lineaSeparacion = MyGameObject.Instantiate<EmptySpace>();
          lineaSeparacion.ActualDimentions = new Vector3(decoLeft.ActualDimentions.x * 0.9f, 0.003f, 0.1f);
          lineaSeparacion.setBackground(Helpers.RGBColor(233, 233, 231), "Mobile/Particles/Alpha Blended");
          lineaSeparacion.MarginProperty.Top = Margins.MARGIN_TOP;
          lineaSeparacion.MarginProperty.Bottom = Margins.MARGIN_TOP;
          decoLeft.AddChildren(lineaSeparacion);

          // The bar takes the row height and is inserted ahead of the details column rather than
          // appended after it.
          LollipopBar bbc = MyGameObject.Instantiate<LollipopBar>();
          bbc.create(decoHs.ActualDimentions.y, -0.03f);
          bbc.MarginProperty.Right = 0.04f;
          decoHs.AddChildrenFirst(bbc);
        }
      }  
    }

  }
}
