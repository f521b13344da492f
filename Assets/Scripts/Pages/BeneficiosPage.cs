/*
 * Shows the benefit offered for the session's type of line and sends a request to claim it. The
 * title, offer text and confirmation message are each chosen from Session.codEquipo. A value of 2
 * picks the "Postpago" labels, 3 picks the "Prepago" labels, and any other value picks the
 * "Hibrido" labels. The tap handler sends the offer text to the service. It then branches on the
 * response's codResultado, either showing a confirmation or error and navigating back, or handing
 * an error object to the request's genericHandler.
 */
using Gui3D;
using Gui3D.Controls;
using static Bootstrap;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using UnityEngine;

namespace Scripts.Pages
{
    /// <summary>
    /// Página para solicitud de beneficios
    /// </summary>
    public class BeneficiosPage : MyPage
    {
        public BeneficiosPage()
            : base()
        {

        }

        public void create()
        {
            PantallaModel p = new PantallaModel(CodPantalla.beneficiosPage);

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            VerticalStack vsContainer = MyGameObject.Instantiate<VerticalStack>();
            vsContainer.ActualDimentions = menu.ActualDimentions;
            vsContainer.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            vsContainer.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;

            // The page title comes from the main-menu label "misBeneficios" for the session's
            // country, not from this screen's own labels.
            init(new EtiquetasModel(CodPantalla.menuPrincipal, Session.codPais, "misBeneficios").valor);

            CybenoBlackBoldTextBox labelOferta = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            // The nested conditional checks codEquipo 2 first, then 3, and falls through to the
            // "tituloHibrido" label for every other value, including 0.
            labelOferta.create(Session.codEquipo == 2 ? p.getEtiqueta("tituloPostpago").valor : Session.codEquipo == 3 ? p.getEtiqueta("tituloPrepago").valor : p.getEtiqueta("tituloHibrido").valor, 0.08f);
            labelOferta.FontColor = MyColors.grayText;
            labelOferta.AligmentMode = CCText.AlignmentMode.Left;
            labelOferta.MarginProperty.Left = Margins.SEPARACION_CAMPOS_FORMULARIOS * 3;
            labelOferta.MarginProperty.Top = Margins.MARGIN_TOP_FORMS_FIRST;
            vsContainer.AddChildren(labelOferta);

            CybenoBlackTextBox labelOfertaIndicada = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // The offer text wraps at 95% of the menu width, and its shown Text is later used as
            // the request parameter.
            labelOfertaIndicada.create(Session.codEquipo == 2 ? p.getEtiqueta("ofertaPostpago").valor : Session.codEquipo == 3 ? p.getEtiqueta("ofertaPrepago").valor : p.getEtiqueta("ofertaHibrido").valor, menu.ActualDimentions.x * 0.95f, Margins.SEPARACION_CAMPOS_FORMULARIOS * 3, 0);
            labelOfertaIndicada.FontSize = 0.08f;
            labelOfertaIndicada.AligmentMode = CCText.AlignmentMode.Left;
            labelOfertaIndicada.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 3;
            labelOfertaIndicada.FontColor = MyColors.grayText;
            vsContainer.AddChildren(labelOfertaIndicada);

            // Boton
            MyColorButton myColorButton = MyGameObject.Instantiate<MyColorButton>();
            myColorButton.create(p.getEtiqueta("botonSolicitar").valor, MyColorButton.ButtonColor.Green, 0.74f);
            myColorButton.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            myColorButton.TapEvent += (MyGameObject sender, EventArgs e) =>
            {
                // The variable is set to null first and assigned on the next line so that the
                // completion lambda can refer to the request it belongs to. The lambda reads
                // request only when it runs, after the assignment.
                RequestSolicitarBeneficio request = null;
                // The benefit is identified by the offer text shown on screen, so changing the
                // offer labels changes what is sent to the service.
                request = new RequestSolicitarBeneficio(Urls.getUrlBeneficio(labelOfertaIndicada.Text), () =>
                {
                    // A missing request or response object, and a response of another type, fall
                    // through to genericHandler with a null message.
                    if (request != null && request.rootObject != null)
                    {
                        RequestSolicitarBeneficio.RootObject rootObject = request.rootObject as RequestSolicitarBeneficio.RootObject;

                        if (rootObject != null)
                        {
                            // codResultado 0 shows the confirmation label for the line type, and
                            // -1 shows mensajeError. Both navigate back once the notification is
                            // dismissed.
                            if (rootObject.codResultado == 0)
                            {
                                // exitoso
                                MyMessageBox.Notification(
                                Session.codEquipo == 2 ? p.getEtiqueta("mensajeConfirmacionPostpago").valor :
                                Session.codEquipo == 3 ? p.getEtiqueta("mensajeConfirmacionPrepago").valor :
                                p.getEtiqueta("mensajeConfirmacionHibrido").valor, "Aceptar", "Cybeno").Callback += (bool response) =>
                                {
                                    Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex);
                                };
                            }
                            else if (rootObject.codResultado == -1)
                            {
                                // error
                                MyMessageBox.Notification(p.getEtiqueta("mensajeError").valor, "Aceptar", "Cybeno").Callback += (bool response) =>
                                {
                                    Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex);
                                };
                            }
                            else
                            {
                                //error general reponse
                                RequestSolicitarBeneficio r = new RequestSolicitarBeneficio();
                                // Any other code is wrapped in a GenericRootObject so
                                // genericHandler can show the default "errorDef" text with that
                                // code, then navigate back.
                                Scripts.Data.RequestActualizacion.GenericRootObject g = new Data.RequestActualizacion.GenericRootObject();
                                g.mensaje = new Data.RequestActualizacion.GenericMensaje();
                                g.mensaje.codResultado = rootObject.codResultado.ToString();
                                g.mensaje.descripcion = new EtiquetasModel(CodPantalla.errores, "errorDef").valor;
                                // mostrar is set to "1" and codResultado is stored as text,
                                // because the generic message fields are strings.
                                g.mensaje.mostrar = "1";
                                r.genericHandler(g, () =>
                                {
                                    Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex);
                                });
                            }
                        }
                        else
                        {
                            //error general
                            RequestSolicitarBeneficio r = new RequestSolicitarBeneficio();
                            Scripts.Data.RequestActualizacion.GenericRootObject g = new Data.RequestActualizacion.GenericRootObject();
                            // Here mensaje and token are null and no continuation is passed, so
                            // what is shown and whether the page stays open depends entirely on
                            // genericHandler.
                            g.mensaje = null;
                            g.token = null;
                            r.genericHandler(g, null);
                        }
                    }
                    else
                    {
                        //error general
                        RequestSolicitarBeneficio r = new RequestSolicitarBeneficio();
                        Scripts.Data.RequestActualizacion.GenericRootObject g = new Data.RequestActualizacion.GenericRootObject();
                        g.mensaje = null;
                        g.token = null;
                        r.genericHandler(g, null);
                    }
                }, p.getEtiqueta("mensajeCargando").valor);
            };

            HorizontalStack hsHorizontal = MyGameObject.Instantiate<HorizontalStack>();
            // The button is wrapped in a full-width row, as tall as the button, to center it
            // horizontally.
            hsHorizontal.ActualDimentions = new Vector3(menu.ActualDimentions.x, myColorButton.ActualDimentions.y, 0.01f);
            hsHorizontal.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
            hsHorizontal.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            hsHorizontal.AddChildren(myColorButton);
            vsContainer.AddChildren(hsHorizontal);
            menu.Add(vsContainer);

            // refresh runs after all children are added, before the menu is attached to the page.
            menu.refresh();
            this.AddChildren(menu);
            this.correctCenter();
        }
    }
}
