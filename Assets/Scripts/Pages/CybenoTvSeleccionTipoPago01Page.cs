/*
 * Shows a choice between cash and financed payment for the service. Cash payment looks up the
 * user's affiliated cards and opens the cash payment page. It charges the full purchase total, or
 * only the equipment total if the registration form says the monthly fee is paid. Financed payment
 * does nothing when `codPais` is 507. Otherwise, if the monthly fee is unpaid, it looks up cards
 * and opens the monthly payment page with the plan total. If the fee is paid, it fetches financing
 * periods and opens the financed kit page with the equipment total. The layout is a step-indicator
 * band, a left-aligned title and a menu filling the rest of the height.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;

namespace Scripts.Pages
{
    public class CybenoTvSeleccionTipoPago01Page : MyPage
    {
        public CybenoTvSeleccionTipoPago01Page()
        {
        }

        public override void navigatedToPage()
        {
            base.navigatedToPage();
            if (!DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            if (!DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        /// <summary>
        /// As in the other overrides, a logged-out session gets the top bar icon re-enabled after
        /// the base step.
        /// </summary>
        public override void navigatedBackFromPage(bool destroy)
        {
            base.navigatedBackFromPage(destroy);
            if (!DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedFromPage()
        {
            base.navigatedFromPage();
            if (!DataModels.Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        /// <summary>
        /// Returns `this` so callers can pass `Instantiate&lt;...&gt;().create()` straight to
        /// `navigateForwardTo`.
        /// </summary>
        public CybenoTvSeleccionTipoPago01Page create()
        {
            DataModels.PantallaModel pantalla = new DataModels.PantallaModel(DataModels.CodPantalla.contratacionDTH);
            string pageTitle = pantalla.getEtiqueta("tituloPagina").valor.Trim();

            this.init(pageTitle);

            VerticalStack mainVerticalStack = MyGameObject.Instantiate<VerticalStack>();
            mainVerticalStack.ActualDimentions = ActualDimentions;
            mainVerticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

            this.AddChildren(mainVerticalStack);

            EmptySpace EmptySpace = MyGameObject.Instantiate<EmptySpace>();
            EmptySpace.ActualDimentions = new UnityEngine.Vector3(mainVerticalStack.ActualDimentions.x, 0.4f);
            mainVerticalStack.AddChildren(EmptySpace);

            CircleNavigationControl circles = MyGameObject.Instantiate<CircleNavigationControl>();
            circles.create(5, 5);
            circles.transform.localScale = UnityEngine.Vector3.one * 0.75f;
            EmptySpace.AddChildren(circles);

            CybenoBoldWhiteTextBox tituloMenu = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            tituloMenu.create(pantalla.getEtiqueta("tituloMenuPagoDeServicio").valor, 0.093f);
            tituloMenu.AligmentMode = CCText.AlignmentMode.Left;
            // The title is 85% of the stack width and 0.073 high. Its height and bottom margin are
            // subtracted from the menu height below.
            tituloMenu.ActualDimentions = new UnityEngine.Vector3(mainVerticalStack.ActualDimentions.x * 0.85f, 0.073f);
            tituloMenu.FontColor = MyColors.blueInput;
            tituloMenu.MarginProperty.Bottom = 0.11f;

            mainVerticalStack.AddChildren(tituloMenu);

            Menu menuPago = MyGameObject.Instantiate<Menu>();
            // The menu height is the stack height minus the 0.4 band, the 0.073 title and its 0.11
            // margin. For example, a 3.0 stack leaves 3.0 − 0.583 = 2.417.
            menuPago.ActualDimentions = new UnityEngine.Vector3(mainVerticalStack.ActualDimentions.x,
                mainVerticalStack.ActualDimentions.y - EmptySpace.ActualDimentions.y - tituloMenu.ActualDimentions.y - tituloMenu.MarginProperty.Bottom);

            mainVerticalStack.AddChildren(menuPago);

            // The same font size is applied to both payment options.
            float fontSize = 0.056f;

            SubMenuItem subMenu;
            string label01 = pantalla.getEtiqueta("subMenuPagoContado").valor;

            subMenu = MyGameObject.Instantiate<SubMenuItem>();
            subMenu.create(label01, null, SubMenuItem.SubMenuItemColor.White);
            subMenu.fontSize = fontSize;
            subMenu.createColiderBackground();
            // The request body is rebuilt on each tap, so it reflects the session and form values
            // at tap time.
            subMenu.TapEvent += (sender, e) =>
            {
                var requestBody = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                requestBody.canal = "ELREVAN";
                requestBody.codArea = DataModels.Session.codPais.ToString();
                requestBody.correoElectronico = DataModels.Session.logueado ? DataModels.Session.email : DataModels.FormsDataRegistroDTH.getInstance().cuentaCorreo;
                requestBody.numTelefono = DataModels.Session.logueado ? DataModels.Session.telefono : DataModels.FormsDataRegistroDTH.getInstance().cuentaNumeroContacto;
                // The token is set only for a logged-in session; logged-out requests rely on the
                // form's email and phone.
                if (DataModels.Session.logueado)
                    requestBody.token = DataModels.Session.token;
                requestBody.version = DataModels.Session.versionApps;

                // Declared as null first so the completion lambda can read the response from
                // `requestTarjetas.rootObject`.
                RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;
                requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                {
                    var result = (JsonModels.Operacion.RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetas.rootObject;
                    CybenoTvPagoContadoPage resultPage = MyGameObject.Instantiate<CybenoTvPagoContadoPage>();
                    // The amount depends on the form flag. With `mensualidadPagada` false it is
                    // `getTotalCompra()`; with it true it is `getTotalEquipo()`, so the paid fee
                    // is not charged again.
                    resultPage.create(result, !DataModels.FormsDataRegistroDTH.getInstance().mensualidadPagada ? DataModels.FormsDataRegistroDTH.getInstance().getTotalCompra() : DataModels.FormsDataRegistroDTH.getInstance().getTotalEquipo(), true);
                    Navigation.navigateForwardTo(resultPage, Navigation.Effect.Default);
                    return;
                }, LitJson.JsonMapper.ToJson(requestBody), pantalla.getEtiqueta("cargandoTarjetas").valor);
            };
            menuPago.Add(subMenu);

            label01 = pantalla.getEtiqueta("subMenuPagoFinanciando").valor;
            subMenu = MyGameObject.Instantiate<SubMenuItem>();
            subMenu.create(label01, null, SubMenuItem.SubMenuItemColor.White);
            subMenu.fontSize = fontSize;
            menuPago.Add(subMenu);
            subMenu.createColiderBackground();
            subMenu.TapEvent += (sender, e) =>
            {
                // When `codPais` equals 507 the handler does nothing: no request is sent and no
                // page is opened.
                if (DataModels.Session.codPais != 507)
                {
                    // The monthly fee is handled first. The kit financing branch is reached only
                    // after the form marks the fee as paid.
                    if (!DataModels.FormsDataRegistroDTH.getInstance().mensualidadPagada)
                    {
                        //PASO 3 -> Navegar a pagar mensualidad
                        //Obtenemos el total que se debe pagar por la mensualidad

                        var requestBody = new RequestConsultarTarjetasAfiliadas.PostRootObject()
                        {
                            canal = "ELREVAN",
                            codArea = DataModels.Session.codPais.ToString(),
                            correoElectronico = DataModels.Session.logueado ? DataModels.Session.email : DataModels.FormsDataRegistroDTH.getInstance().cuentaCorreo,
                            numTelefono = DataModels.Session.logueado ? DataModels.Session.telefono : DataModels.FormsDataRegistroDTH.getInstance().cuentaNumeroContacto,
                            version = DataModels.Session.versionApps
                        };
                        if (DataModels.Session.logueado)
                            requestBody.token = DataModels.Session.token;

                        RequestConsultarTarjetasAfiliadasPGP requestTarjetas = null;
                        requestTarjetas = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                        {
                            var result = (JsonModels.Operacion.RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetas.rootObject;
                            // The monthly payment page is given the plan total and `false` as its
                            // third argument, whereas the cash page in this file is given `true`.
                            var totalPago = DataModels.FormsDataRegistroDTH.getInstance().getTotalPlan();
                            CybenoTvPagoMensualidad CybenoTvPagoMensualidad = MyGameObject.Instantiate<CybenoTvPagoMensualidad>();
                            CybenoTvPagoMensualidad.create(result, totalPago, false);
                            Navigation.navigateForwardTo(CybenoTvPagoMensualidad, Navigation.Effect.Default);
                            return;
                        }, LitJson.JsonMapper.ToJson(requestBody), pantalla.getEtiqueta("cargandoTarjetas").valor);
                    }
                    else
                    {
                        // With the fee already paid, financing periods are fetched before the
                        // financed kit page can be built.
                        RequestObtenerPeriodosFinanciamiento planesRequest = null;
                        planesRequest = new RequestObtenerPeriodosFinanciamiento(Urls.getUrlPeriodosFinanciamiento(true), () =>
                        {
                            var planesResponse = planesRequest.rootObject as RequestObtenerPeriodosFinanciamiento.RootObject;

                            //Navegar a la pantalla de proceso de pago del kit financiado
                            var pagoKitFinanciado = MyGameObject.Instantiate<CybenoTvPagoKitFinanciado>().create(FormsDataRegistroDTH.getInstance().getTotalEquipo(), planesResponse, null);
                            Navigation.navigateForwardTo(pagoKitFinanciado, Navigation.Effect.Default);
                        }, new DataModels.EtiquetasModel(DataModels.CodPantalla.contratacionDTH, "cargandoPeriodos").valor);
                    }
                }
            };

            // Re-centres once both items have been added to the menu.
            this.correctCenter();

            return this;
        }
    }
}
