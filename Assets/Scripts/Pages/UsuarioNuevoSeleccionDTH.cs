/*
 * Builds a page from the contratacionDTH screen's labels: a title, a logo, an optional green
 * contract button and a white button for other services, stacked top-aligned on a full-screen
 * VerticalStack. The green button exists only when its label is non-blank and its label permission
 * passes. Tapping it fetches identification types and, when the request completes, opens a
 * UsuarioNuevoRegistroDTH page with the response. The white button opens the URL held in a label.
 * Bars are shown before moving forward and hidden again on return.
 */
using UnityEngine;
using Scripts.MyLibs;
using Scripts.Controls;
using Scripts.DataModels;
using Gui3D.Controls;
using Scripts.JsonModels.Operacion;


namespace Scripts.Pages
{
    public class UsuarioNuevoSeleccionDTH : Page
    {

        public UsuarioNuevoSeleccionDTH ()
        {
        }

        /// <summary>
        /// Runs the base behaviour first, then hideBars(true) undoes the hideBars(false) made
        /// before navigating forward from this page.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            Bootstrap.Script.hideBars(true);
        }


        public override void AwakeContent()
        {
            PantallaModel pantalla = new PantallaModel(CodPantalla.contratacionDTH);

            // Only the title and the other-services label are trimmed; the contract label is
            // trimmed just for the blank check.
            string valor = pantalla.getEtiqueta("tituloPagina").valor.Trim();
            this.init(valor);


            VerticalStack content = MyGameObject.Instantiate<VerticalStack>();
            content.ActualDimentions = Helpers.getScreenWorldDimentions();
            content.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;


            EmptySpace iconoTitulo = MyGameObject.Instantiate<EmptySpace>();
            iconoTitulo.ActualDimentions = Vector3.one * 0.29f;
            iconoTitulo.setBackground("Textures/logoCybenoVerde");
            iconoTitulo.MarginProperty.Top = 0.3f;
            content.AddChildren(iconoTitulo);


            valor = pantalla.getEtiqueta("botonContratarCybenoTv").valor;

            MyColorButton botonCybenoTV = null;
            // When the label is blank or permission fails, botonCybenoTV stays null, which later
            // picks the white button's margin and skips attaching the contract tap handler.
            if( valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("botonContratarCybenoTv") )
            {
                botonCybenoTV = MyGameObject.Instantiate<MyColorButton>();
                botonCybenoTV.create(valor , MyColorButton.ButtonColor.Green , 0.74f);
                botonCybenoTV.MarginProperty.Top = 0.55f;
                content.AddChildren(botonCybenoTV);
            }


            valor = pantalla.getEtiqueta("botonContratarOtrosServicios").valor.Trim();

            MyColorButton botonOtrosServicios = MyGameObject.Instantiate<MyColorButton>();
            botonOtrosServicios.create(valor , MyColorButton.ButtonColor.White , 0.74f);
            botonOtrosServicios.setFontColor(Scripts.MyLibs.MyStyle.MyColors.blueInput);
            // With the green button present the white one sits 0.07 below it; otherwise it takes
            // the 0.55 top gap the green one would have had.
            botonOtrosServicios.MarginProperty.Top = botonCybenoTV != null? 0.07f : 0.55f;
            content.AddChildren(botonOtrosServicios);

            this.AddChildren(content);

            // Called after every child is added, so it works on the finished layout.
            this.correctCenter();


            if( botonCybenoTV != null )
            {
                botonCybenoTV.TapEvent += (MyGameObject sender, System.EventArgs e) => {

                    // Declared before assignment so the completion lambda can refer to its own
                    // request and read its rootObject.
                    RequestObtenerTiposIdDTH idRequest = null;

                    idRequest = new RequestObtenerTiposIdDTH( Urls.getUrlTiposId(false) , () => {

                        RequestObtenerTiposIdDTH.RootObject respuesta = idRequest.rootObject as RequestObtenerTiposIdDTH.RootObject;

                        Scripts.Pages.UsuarioNuevoRegistroDTH p = MyGameObject.Instantiate<UsuarioNuevoRegistroDTH>();
                        // Bars, back icon and top-bar logo are made visible before the
                        // registration page is pushed.
                        Bootstrap.Script.hideBars(false);

                        p.create(respuesta);
                        Bootstrap.Script.topBar.setBackIconVisible(true);
                        TopBar.icono.gameObject.SetActive(true);
                        TopBar.icono.Hidden = false;
                        Navigation.navigateForwardTo(p);

                    } , new EtiquetasModel(CodPantalla.contratacionDTH , "cargandoIdentificaciones").valor );

                };
            }

            botonOtrosServicios.TapEvent += (MyGameObject sender, System.EventArgs e) => {

                // The link is read from its label on every tap, not cached.
                string url = new EtiquetasModel(CodPantalla.contratacionDTH , "linkOtrosServicios").valor;
                MyHelpers.OpenBrowser(url , false);
            };
        }

    }
}
