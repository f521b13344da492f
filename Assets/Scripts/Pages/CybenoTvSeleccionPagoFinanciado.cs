/*
 * Lets the user pay the monthly fee and the equipment kit separately, choosing cash or financing
 * for the kit. Each of the three menu items opens a payment page and passes it a completion
 * callback. The callback sets `kitPagado` or `mensualidadPagada`. When both are set it calls
 * `realizarRegistro`. Otherwise it navigates back, disables the paid item by clearing its taps and
 * showing a check icon, and for a kit payment removes and destroys the other kit option so only
 * one kit method can be used. The financed kit first fetches financing periods and only then opens
 * its payment page.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;

namespace Scripts.Pages
{
    public class CybenoTvSeleccionPagoFinanciado : MyPage
    {
        /// <summary>
        /// Paid flags start false on each new page instance. Registration runs only once both are
        /// true, whichever order the payments complete in.
        /// </summary>
        private bool kitPagado = false,
                    mensualidadPagada = false;

        /// <summary>
        /// Kept as fields because the payment callbacks run after `create` returns and must change
        /// or remove these items.
        /// </summary>
        private SubMenuItem subMenuKitFinanciado,
                            subMenuKitContado,
                            subMenuMensualidad;
        /// <summary>
        /// Kept so a kit callback can remove the other kit item from the list.
        /// </summary>
        private Menu dataContainer;

        public CybenoTvSeleccionPagoFinanciado()
        {
        }

        /// <summary>
        /// For a logged-out session the top bar icon is re-enabled after each base navigation step.
        /// The same applies in all four overrides.
        /// </summary>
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

        public CybenoTvSeleccionPagoFinanciado create()
        {
            DataModels.PantallaModel pantalla = new DataModels.PantallaModel(DataModels.CodPantalla.contratacionDTH);
            string pageTitle = pantalla.getEtiqueta("tituloPagina").valor.Trim();

            this.init(pageTitle);
            
            string label;

            VerticalStack container = MyGameObject.Instantiate<VerticalStack>();
            container.ActualDimentions = ActualDimentions;
            container.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            this.AddChildren(container);

            EmptySpace emptySpace = MyGameObject.Instantiate<EmptySpace>();
            emptySpace.ActualDimentions = new UnityEngine.Vector3(container.ActualDimentions.x, 0.4f);
            container.AddChildren(emptySpace);

            CircleNavigationControl circles = MyGameObject.Instantiate<CircleNavigationControl>();
            circles.create(5, 5);
            circles.transform.localScale = UnityEngine.Vector3.one * 0.75f;
            emptySpace.AddChildren(circles);

            dataContainer = MyGameObject.Instantiate<Menu>();
            // The list fills the container below the 0.4 band. For example, a container 3.0 high
            // leaves 2.6 for the list.
            dataContainer.ActualDimentions = new UnityEngine.Vector3(container.ActualDimentions.x, container.ActualDimentions.y - emptySpace.ActualDimentions.y);
            container.AddChildren(dataContainer);

            //Pago Financiado Mensualidad
            label = pantalla.getEtiqueta("subMenuPagoFinaciadoMensualidad").valor;
            subMenuMensualidad = MyGameObject.Instantiate<SubMenuItem>();
            subMenuMensualidad.create(label, null, SubMenuItem.SubMenuItemColor.White);
            subMenuMensualidad.createColiderBackground();
            // Each item's handler is detached later with `clearTapEvents` once that item has been
            // paid.
            subMenuMensualidad.TapEvent += (sender, e) => pagarMensualidad();
            dataContainer.Add(subMenuMensualidad);

            //Pago Financiado Kit Contado
            label = pantalla.getEtiqueta("subMenuPagoFinaciadoKitContado").valor;
            subMenuKitContado = MyGameObject.Instantiate<SubMenuItem>();
            subMenuKitContado.create(label, null, SubMenuItem.SubMenuItemColor.White);
            subMenuKitContado.createColiderBackground();
            subMenuKitContado.TapEvent += (sender, e) => pagarContado();
            dataContainer.Add(subMenuKitContado);

            //Pago Financiado Kit Financiado
            label = pantalla.getEtiqueta("subMenuPagoFinaciadoKitFinanciado").valor;
            subMenuKitFinanciado = MyGameObject.Instantiate<SubMenuItem>();
            subMenuKitFinanciado.create(label, null, SubMenuItem.SubMenuItemColor.White);
            subMenuKitFinanciado.createColiderBackground();
            subMenuKitFinanciado.TapEvent += (sender, e) => pagarFinanciado();
            dataContainer.Add(subMenuKitFinanciado);

            this.correctCenter();
            
            
            return this;
        }

        private void pagarMensualidad()
        {
            CybenoTvSeleccionTipoPago02Page tipoPago02Page = MyGameObject.Instantiate<CybenoTvSeleccionTipoPago02Page>().create(0d, () =>
              {
                  mensualidadPagada = true;
                  // If the kit was paid earlier, this payment completes the pair, and registration
                  // runs instead of going back to this list.
                  if (kitPagado)
                      realizarRegistro();
                  else
                  {
                      Navigation.navigateBackward(Navigation.Effect.HorizontalSlide);
                      // Clearing the handlers stops a second monthly payment being started from
                      // this item; the check icon marks it done.
                      subMenuMensualidad.clearTapEvents();
                      subMenuMensualidad.changeForwardIcon("Textures/ElrevanTextures/Navigation/Blue-check");
                  }
              });
            Navigation.navigateForwardTo(tipoPago02Page);
        }

        private void pagarContado()
        {
            CybenoTvSeleccionTipoPago02Page tipoPago02Page = MyGameObject.Instantiate<CybenoTvSeleccionTipoPago02Page>().create(0d, () =>
            {
                kitPagado = true;
                // The monthly fee is already paid, so registration runs and the steps that would
                // remove the financed option are skipped.
                if (mensualidadPagada)
                {
                    realizarRegistro();
                    return;
                }

                Navigation.navigateBackward(Navigation.Effect.HorizontalSlide);
                subMenuKitContado.clearTapEvents();
                subMenuKitContado.changeForwardIcon("Textures/ElrevanTextures/Navigation/Blue-check");

                //Remove financiado kit
                dataContainer.remove(subMenuKitFinanciado);
                UnityEngine.Object.Destroy(subMenuKitFinanciado.gameObject);
                correctCenter();
            });
            Navigation.navigateForwardTo(tipoPago02Page);
        }

        private void pagarFinanciado()
        {
            RequestObtenerPeriodosFinanciamiento planesRequest = null;
            // Declared as null first so the completion lambda can read the request's `rootObject`.
            planesRequest = new RequestObtenerPeriodosFinanciamiento(Urls.getUrlPeriodosFinanciamiento(true), () =>
            {
                // `as` yields null rather than throwing if the response is another type, and that
                // null is passed on to the kit page.
                var planesResponse = planesRequest.rootObject as RequestObtenerPeriodosFinanciamiento.RootObject;

                //Navegar a la pantalla de proceso de pago del kit financiado
                var pagoKitFinanciado = MyGameObject.Instantiate<CybenoTvPagoKitFinanciado>().create(0d, planesResponse, () =>
                {
                    kitPagado = true;
                    if (mensualidadPagada)
                    {
                        realizarRegistro();
                        return;
                    }
                    else
                    {
                        Navigation.navigateBackward(Navigation.Effect.HorizontalSlide);
                        subMenuKitFinanciado.clearTapEvents();
                        subMenuKitFinanciado.changeForwardIcon("Textures/ElrevanTextures/Navigation/Blue-check");

                        //Remove contado kit
                        dataContainer.remove(subMenuKitContado);
                        UnityEngine.Object.Destroy(subMenuKitContado.gameObject);
                        correctCenter();
                    }

                });
                Navigation.navigateForwardTo(pagoKitFinanciado);
            }, new DataModels.EtiquetasModel(DataModels.CodPantalla.contratacionDTH, "cargandoPeriodos").valor);
        }

        /// <summary>
        /// Reached only from a payment callback once both flags are true. It returns to the
        /// navigation stack index that `Navigation` reports as current.
        /// </summary>
        private void realizarRegistro()
        {
            Navigation.navigateBackwardToPageIndex(Navigation.CurrentNavigationStackIndex);
        }
    }
}
