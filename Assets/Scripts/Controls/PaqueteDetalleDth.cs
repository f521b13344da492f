/*
 * Builds a bordered card that shows one DTH package (image, title, description, price, sub-price,
 * an action button and an optional corner link) and decides what happens when the button is
 * tapped. For CambioPlan the tap runs a chain of dialogs and requests that fill one shared
 * RequestCambiarPlanDTH.PostData and post it once payment is settled: charged to a card here,
 * charged on the generic payment page, deferred, or in cash. For other operation types it loads
 * regions, and in some cases identification types, then moves forward to CybenoTvStage02Page with
 * the package recorded in the form data. Each step runs only inside the callback of the dialog or
 * request before it, so the order lives in nested delegates that capture the locals of create.
 * ActualDimentions reports a fixed default until create has built the container.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using MyStyle = Scripts.MyLibs.MyStyle;
using Scripts.Pages;
namespace Scripts.Controls
{
    public class PaqueteDetalleDth : MyGameObject
    {
        /// <summary>
        /// Root vertical stack of the card. It is null until create runs, and that is what switches
        /// ActualDimentions from its default to the stack's size.
        /// </summary>
        private VerticalStack itemDataContainer;
        /// <summary>
        /// Form state passed in by create and later handed by ref to CybenoTvStage02Page, after
        /// registrarPaquete has recorded the chosen package in it.
        /// </summary>
        private FormsDataRegistroDTH formData;
        /// <summary>
        /// Package shown by this card. createGenericPage reads moneda from this field, while its
        /// price arrives as a parameter.
        /// </summary>
        private RequestObtenerTiposPlanDTH.Paquete paquete;

        public PaqueteDetalleDth()
            : base()
        {
        }
        /// <summary>
        /// Only the getter is overridden, so the assignment in create goes to the base setter.
        /// Reads return (0.6, 1) until itemDataContainer exists, then the container's size.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get
            {
                if (this.itemDataContainer == null)
                {
                    return new Vector3(0.6f, 1f);    
                }
                else
                {
                    return this.itemDataContainer.ActualDimentions;    
                }                
            }
        }
        /// <summary>
        /// Lays out the card from top to bottom and wires the button. opType picks the tap
        /// behaviour, and codPaqueteActual is read only in the CambioPlan path, as the plan being
        /// replaced. The label strings are shown as given, while paquete.precio_paquete is the
        /// amount that gets charged and sent.
        /// </summary>
        public void create(float fontSize,Color fontColor,string txtLabelTittle,string txtLabelDescription,string txtLabelPrice,string txtLabelSubPrice,string txtLabelBoton,string txtLabelEsquina,RequestObtenerTiposPlanDTH.Paquete paquete, ref FormsDataRegistroDTH formData,Scripts.Pages.CybenoTvStage01Page.OpType opType = Scripts.Pages.CybenoTvStage01Page.OpType.Contratacion,string codPaqueteActual="")
        {
            this.formData = formData;
            this.ActualDimentions = new Vector3(0.6f,1);
            this.paquete = paquete;

            EmptySpace emptyContainer = EmptySpace.Instantiate<EmptySpace>();
            emptyContainer.MarginProperty.Top = 0;
            // itemDataContainer is still null at this point, so this.ActualDimentions returns the
            // default (0.6, 1). The outer space and the stack both get that size.
            emptyContainer.ActualDimentions = this.ActualDimentions;

            this.itemDataContainer = VerticalStack.Instantiate<VerticalStack>();
            this.itemDataContainer.ActualDimentions = emptyContainer.ActualDimentions;
            this.itemDataContainer.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            this.itemDataContainer.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;

            EmptySpace imgTVDTH = EmptySpace.Instantiate<EmptySpace>();
            imgTVDTH.ActualDimentions = new Vector3(1.55f, 1f) * 0.16f;
            imgTVDTH.setBackground("Textures/ElrevanTextures/Other/tvImage");
            imgTVDTH.ActualDimentions = new Vector3(this.itemDataContainer.ActualDimentions.x, 0.17f);
            imgTVDTH.MarginProperty.Top = 0.08f;
            itemDataContainer.AddChildren(imgTVDTH);

            //Titulo
            HorizontalStack titulo = HorizontalStack.Instantiate<HorizontalStack>();
            // Row heights scale with fontSize. With fontSize 0.04 the title row is 0.092, the
            // description 0.172 and the price block 0.144, and each is 95% of the container width
            // (0.57 for a 0.6 card).
            titulo.ActualDimentions = new Vector3(this.itemDataContainer.ActualDimentions.x * 0.95f, fontSize * 2.3f);
            titulo.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
            this.itemDataContainer.AddChildren(titulo);
                CybenoBoldWhiteTextBox tituloText = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
                tituloText.create(txtLabelTittle, fontSize);
                tituloText.AligmentMode = CCText.AlignmentMode.Center;
                tituloText.ActualDimentions = titulo.ActualDimentions;
                tituloText.FontColor = fontColor;
                titulo.AddChildren(tituloText);

            //Descripcion Paquete
            HorizontalStack descripcion = HorizontalStack.Instantiate<HorizontalStack>();
            descripcion.ActualDimentions = new Vector3(this.itemDataContainer.ActualDimentions.x * 0.95f, fontSize * 4.3f);
            descripcion.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
            this.itemDataContainer.AddChildren(descripcion);
                CybenoWhiteTextBox descripcionText = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();
                descripcionText.create(txtLabelDescription, fontSize);
                descripcionText.AligmentMode = CCText.AlignmentMode.Center;
                descripcionText.ActualDimentions = descripcion.ActualDimentions;
                descripcionText.FontColor = fontColor;
                descripcion.AddChildren(descripcionText);

            //Precio y SubPrecio
            VerticalStack priceStack = VerticalStack.Instantiate<VerticalStack>();
            priceStack.ActualDimentions = new Vector3(this.itemDataContainer.ActualDimentions.x * 0.95f, fontSize * 3.6f);
            priceStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            this.itemDataContainer.AddChildren(priceStack);
                CybenoBoldWhiteTextBox priceFontText = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
                // The price text is 1.35 times the base size and the sub-price 0.6 times. Both
                // boxes take the full priceStack size and are stacked inside it.
                priceFontText.create(txtLabelPrice, fontSize * 1.35f);
                priceFontText.AligmentMode = CCText.AlignmentMode.Center;
                priceFontText.ActualDimentions = priceStack.ActualDimentions;
                priceFontText.FontColor = fontColor;
                priceStack.AddChildren(priceFontText);

                CybenoWhiteTextBox subPriceFontText = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();
                subPriceFontText.create(txtLabelSubPrice, fontSize * 0.6f);
                subPriceFontText.AligmentMode = CCText.AlignmentMode.Center;
                subPriceFontText.ActualDimentions = priceStack.ActualDimentions;
                subPriceFontText.FontColor = fontColor;
                priceStack.AddChildren(subPriceFontText);    

            MyColorButton boton = MyColorButton.Instantiate<MyColorButton>();
            // The button width is 84% of the container width, which is 0.504 for the default 0.6.
            boton.create(txtLabelBoton, MyColorButton.ButtonColor.EmptyBlue, this.itemDataContainer.ActualDimentions.x * 0.84f);
            this.itemDataContainer.AddChildren(boton);
            // The handler captures opType, paquete, codPaqueteActual and the label strings, so
            // every nested callback below sees the values that were passed to create.
            boton.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                // Plan-change path. Nothing is sent until the user confirms the price and picks a
                // payment method, and for card payment until the charge completes.
                if (opType == Scripts.Pages.CybenoTvStage01Page.OpType.CambioPlan)
                {
                    // The @valor placeholder in the confirmation text is replaced with the price
                    // in two decimals, so 19.9 becomes "19.90".
                    Controls.MyMessageBox msg = Controls.MyMessageBox.Question(new EtiquetasModel(CodPantalla.contratacionDTH, "msgConfimacionDePago").valor.Replace("@valor", paquete.precio_paquete.ToString("0.00")));
                    // A false response ends the flow and no request is sent.
                    msg.Callback += delegate(bool responseConfirmacion) 
                    {
                        if (responseConfirmacion)
                        {
                            // This single PostData object is captured by every callback below and
                            // filled step by step. Each branch sets tipoCambio and its charge
                            // fields before the object is serialized with LitJson.
                            RequestCambiarPlanDTH.PostData requestCambioPlan = new RequestCambiarPlanDTH.PostData();
                            requestCambioPlan.canal = "ELREVAN";
                            requestCambioPlan.codPais = Session.codPais.ToString();
                            requestCambioPlan.codPlanActual = codPaqueteActual;
                            requestCambioPlan.codPlanNuevo = paquete.cod_paquete;
                            requestCambioPlan.token = Session.token;
                            requestCambioPlan.numTelefono = Session.telefono;
                            requestCambioPlan.numVirtual = Session.telefono;
                            requestCambioPlan.usuario = Session.email;
                            requestCambioPlan.version = Session.versionApps;
                            // The amount uses format "0", which drops the decimals by rounding:
                            // 19.99 is sent as "20", while the dialog showed "19.99".
                            requestCambioPlan.montoPlanNuevo = paquete.precio_paquete.ToString("0");
                            requestCambioPlan.notificaCobro = new RequestCambiarPlanDTH.NotificaCobro();
                            requestCambioPlan.notificaCobro.codCliente = Session.codCliente;
                            // The timestamp is twelve digits in local time: two-digit year, month,
                            // day, 24-hour hour, minutes and seconds.
                            requestCambioPlan.notificaCobro.fechaPro = System.DateTime.Now.ToString("yyMMddHHmmss");

                            // Offers three labelled choices. The callback below branches on the
                            // integer that comes back.
                            Controls.MyMessageBox msgConfirmacionPago = Controls.MyMessageBox.ThreeButtonAlert(new EtiquetasModel(CodPantalla.contratacionDTH, "msgSeleccionMetodoPago").valor,
                                new EtiquetasModel(CodPantalla.contratacionDTH, "msgPagoInmediato").valor,
                                new EtiquetasModel(CodPantalla.contratacionDTH, "msgPagoProximaFactura").valor,
                                new EtiquetasModel(CodPantalla.contratacionDTH, "msgPagoEfectivo").valor);
                            msgConfirmacionPago.ThreeButtonCallback += delegate(int response)
                            {
                                // 1 leads to card payment and 2 to the deferred path. Every other
                                // value, not only 3, falls through to the last branch.
                                if (response == 1)
                                {
                                    //Solo Tarjetas del Cliente
                                    requestCambioPlan.notificaCobro.tipoCobro = "C";
                                    requestCambioPlan.tipoCambio = "I";
                                    RequestConsultarTarjetasAfiliadas.PostRootObject postTarjetas = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                                    postTarjetas.canal = "ELREVAN";
                                    postTarjetas.codArea = Session.codPais.ToString();
                                    // When no session is logged in, email and phone come from the
                                    // FormsDataRegistroDTH singleton obtained through getInstance,
                                    // not from the formData field.
                                    postTarjetas.correoElectronico = Session.logueado ? Session.email : FormsDataRegistroDTH.getInstance().cuentaCorreo;
                                    postTarjetas.numTelefono = Session.logueado ? Session.telefono : FormsDataRegistroDTH.getInstance().cuentaNumeroContacto;
                                    postTarjetas.token = Session.token;
                                    postTarjetas.version = Session.versionApps;

                                    // Declared before it is assigned so the completion delegate
                                    // can read rootObject from the same request. The delegate
                                    // captures the variable, not its value at this point.
                                    RequestConsultarTarjetasAfiliadasPGP requestTarjetasPGP = null;

                                    // The same loading text is reused for the card lookup, the
                                    // charge and the plan-change request in this path.
                                    string txtLoading = new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoCambioPlan").valor;
                                    requestTarjetasPGP = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), delegate()
                                    {
                                        RequestConsultarTarjetasAfiliadasPGP.RootObject rootTarjetasPGP = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestTarjetasPGP.rootObject;
                                        // A null response, a null list or an empty list all lead
                                        // straight to the generic payment page.
                                        if (rootTarjetasPGP != null && rootTarjetasPGP.tarjetaRegistrada != null && rootTarjetasPGP.tarjetaRegistrada.Count > 0)
                                        {
                                            // The status match ignores case through
                                            // ToUpperInvariant, so "activa" counts. An entry whose
                                            // estado is null would throw here.
                                            List<RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada> tarjetasActivas = rootTarjetasPGP.tarjetaRegistrada.Where(x => x.estado.ToUpperInvariant().Equals("ACTIVA")).ToList();
                                            // The direct debit is offered only when exactly one
                                            // card is active. Zero active cards, or two or more,
                                            // go to the generic page, which receives the full
                                            // unfiltered response.
                                            if (tarjetasActivas.Count == 1)
                                            {
                                                // Reuses the msgConfirmacionPago variable for the
                                                // next dialog, since the three-button box has
                                                // already given its answer.
                                                msgConfirmacionPago = Controls.MyMessageBox.Question(new EtiquetasModel(CodPantalla.contratacionDTH, "msgDebitoTarjetaActual").valor, new EtiquetasModel(CodPantalla.contratacionDTH, "msgAceptar").valor, new EtiquetasModel(CodPantalla.contratacionDTH, "msgCancelar").valor);
                                                msgConfirmacionPago.Callback += delegate(bool response2)
                                                {
                                                    if (response2)
                                                    {
                                                        RequestPagoTarjetaAfiliadaDTH requestPagoDTH = null;
                                                        // Charges the one active card, by its token, for the
                                                        // price in two decimals and the session email. The
                                                        // plan change is posted only from this request's
                                                        // completion delegate.
                                                        requestPagoDTH = new RequestPagoTarjetaAfiliadaDTH(Urls.getUrlPagoTarjetaRegistradaDTH(paquete.precio_paquete.ToString("0.00"), Session.email, tarjetasActivas[0].token), delegate()
                                                        {
                                                            RequestPagoTarjetaAfiliadaDTH.RootObject jsonDTH = (RequestPagoTarjetaAfiliadaDTH.RootObject)requestPagoDTH.rootObject;
                                                            // The resolution code and description come from
                                                            // respAcreditacion, while the authorization number
                                                            // is read from numAutorizacion at the top level of
                                                            // the response.
                                                            requestCambioPlan.notificaCobro.codResolucion = jsonDTH.respAcreditacion.codResolucion;
                                                            requestCambioPlan.notificaCobro.desResolucion = jsonDTH.respAcreditacion.desResolucion;
                                                            requestCambioPlan.notificaCobro.numAut = jsonDTH.numAutorizacion;
                                                            string num_tarjeta = tarjetasActivas[0].num_tarjeta;
                                                            // Keeps only the last four characters of the card
                                                            // number, so "1234567890123456" gives "3456". A
                                                            // value shorter than four characters makes Substring
                                                            // throw.
                                                            requestCambioPlan.notificaCobro.pan = num_tarjeta.Substring(num_tarjeta.Length - 4);
                                                            new RequestCambiarPlanDTH(Urls.getUrlCambioPlanDTH(), delegate()
                                                            {
                                                                // On success a notification is shown. Whichever way
                                                                // it is closed, navigation returns to the page index
                                                                // stored in Bootstrap.Script.
                                                                msgConfirmacionPago = Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "msgExitoCambioPlan").valor);
                                                                msgConfirmacionPago.Callback += delegate(bool response5)
                                                                {
                                                                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                                                };
                                                            }, LitJson.JsonMapper.ToJson(requestCambioPlan), txtLoading);
                                                        }, txtLoading);
                                                    }
                                                    else
                                                    {
                                                        // Declining the single-card debit does not cancel
                                                        // the flow; it still leads to the generic payment
                                                        // page.
                                                        createGenericPage(rootTarjetasPGP, paquete.precio_paquete, requestCambioPlan);
                                                    }
                                                };
                                            }
                                            else
                                            {
                                                createGenericPage(rootTarjetasPGP, paquete.precio_paquete, requestCambioPlan);
                                            }
                                        }
                                        else
                                        {
                                            createGenericPage(rootTarjetasPGP, paquete.precio_paquete, requestCambioPlan);
                                        }
                                    }, LitJson.JsonMapper.ToJson(postTarjetas), txtLoading);
                                }
                                else if (response == 2)
                                {
                                    // The deferred path sets only tipoCambio. notificaCobro keeps
                                    // just the codCliente and fechaPro set earlier and carries no
                                    // charge result.
                                    requestCambioPlan.tipoCambio = "P";
                                    Controls.MyMessageBox msgPagoProximaFactura = Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "msgNotificacionPagoProximaFactura").valor);
                                    // The request is sent when the notice closes, whatever its
                                    // bool value, so the notice works as an acknowledgement, not a
                                    // choice.
                                    msgPagoProximaFactura.Callback += delegate(bool response3)
                                    {
                                        new RequestCambiarPlanDTH(Urls.getUrlCambioPlanDTH(), delegate()
                                        {
                                            Controls.MyMessageBox msgExito = Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "msgExitoCambioPlan").valor);
                                            msgExito.Callback += delegate(bool response4)
                                            {
                                                Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                            };
                                        }, LitJson.JsonMapper.ToJson(requestCambioPlan), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoCambioPlan").valor);
                                    };
                                }
                                else
                                {
                                    // The fields set after the notice is shown are still in place
                                    // at send time, because serialization happens only inside the
                                    // notice's callback, after the user closes it.
                                    Controls.MyMessageBox msgPagoEfectivo = Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "msgNotificacionPagoEfectivo").valor);
                                    requestCambioPlan.tipoCambio = "I";
                                    requestCambioPlan.notificaCobro.tipoCobro = "E";
                                    msgPagoEfectivo.Callback += delegate(bool response3)
                                    {
                                        new RequestCambiarPlanDTH(Urls.getUrlCambioPlanDTH(), delegate()
                                        {
                                            Controls.MyMessageBox msgExito = Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "msgExitoCambioPlan").valor);
                                            msgExito.Callback += delegate(bool response4)
                                            {
                                                Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                            };
                                        }, LitJson.JsonMapper.ToJson(requestCambioPlan), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoCambioPlan").valor);
                                    };
                                }
                            };
                        }
                            
                    };
                    
                    
                }
                else
                {
                    // Non-plan-change path (Contratacion, NuevoPlan or any other value). Regions
                    // are always loaded first and passed on to the next page.
                    RequestObtenerRegionesDTH regionesRequest = null;
                    regionesRequest = new RequestObtenerRegionesDTH(Urls.getUrlRegionDTH(true), delegate()
                    {
                        RequestObtenerRegionesDTH.RootObject rootObject = regionesRequest.rootObject as RequestObtenerRegionesDTH.RootObject;
                        // Identification types are also fetched for a logged-in Contratacion and
                        // for every NuevoPlan. Any other case builds the page with null in their
                        // place.
                        if ((Session.logueado && opType == Scripts.Pages.CybenoTvStage01Page.OpType.Contratacion) || opType == Scripts.Pages.CybenoTvStage01Page.OpType.NuevoPlan)
                        {
                            RequestObtenerTiposIdDTH idsRequest = null;
                            idsRequest = new RequestObtenerTiposIdDTH(Urls.getUrlTiposId(true), delegate()
                            {
                                RequestObtenerTiposIdDTH.RootObject lt = idsRequest.rootObject as RequestObtenerTiposIdDTH.RootObject;
                                CybenoTvStage02Page page = CybenoTvStage02Page.Instantiate<CybenoTvStage02Page>();
                                // The package title, price label and object are stored in the
                                // shared form data before the page is created with it.
                                this.formData.registrarPaquete(txtLabelTittle, txtLabelPrice, paquete);
                                page.create(ref this.formData, rootObject, lt, opType);
                                Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                            }, new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoIdentificaciones").valor);
                        }
                        else
                        {
                            // In this branch the page is created with the form data first, and
                            // registrarPaquete then records the package in it.
                            CybenoTvStage02Page page = CybenoTvStage02Page.Instantiate<CybenoTvStage02Page>();
                            page.create(ref this.formData, rootObject, null, opType);
                            this.formData.registrarPaquete(txtLabelTittle, txtLabelPrice, paquete);
                            Navigation.navigateForwardTo(page, Navigation.Effect.Default);
                        }
                    }, new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoRegiones").valor);
                }
            };

                

            //Icono CanalPlus
            EmptySpace canalPlusStack = EmptySpace.Instantiate<EmptySpace>();
            // The corner row is always added, 1.2 times fontSize high, so the card's height does
            // not depend on whether the package has a url_canales.
            canalPlusStack.ActualDimentions = new Vector3(this.itemDataContainer.ActualDimentions.x, fontSize * 1.2f);
            canalPlusStack.ChildHorizontalAlignmentProperty = EmptySpace.HorizontalAligment.Right;
            canalPlusStack.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Bottom;
            this.itemDataContainer.AddChildren(canalPlusStack);
            // The icon, label and tap handler are added only when url_canales has text. Otherwise
            // the row stays empty and has no tap handler.
            if (!string.IsNullOrEmpty(paquete.url_canales))
            {
                EmptySpace iconCanalPlus = EmptySpace.Instantiate<EmptySpace>();
                // The square icon is 0.7 times fontSize. The label fills the remaining width (0.6
                // − 0.028 = 0.572 with fontSize 0.04), and its right margin equals the icon width.
                iconCanalPlus.ActualDimentions = Vector3.one * fontSize * 0.7f;
                iconCanalPlus.setBackground("Textures/ElrevanTextures/Icons/esquinaVerde");
                canalPlusStack.AddChildren(iconCanalPlus);

                CybenoWhiteTextBox descargaCruisemap = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();
                descargaCruisemap.create(txtLabelEsquina, fontSize * 0.5f);
                descargaCruisemap.MarginProperty.Right = iconCanalPlus.ActualDimentions.x;
                descargaCruisemap.AligmentMode = CCText.AlignmentMode.Right;
                descargaCruisemap.ActualDimentions = new Vector3(canalPlusStack.ActualDimentions.x - iconCanalPlus.ActualDimentions.x, fontSize * 0.7f);
                descargaCruisemap.FontColor = fontColor;
                canalPlusStack.AddChildren(descargaCruisemap);

                canalPlusStack.createColiderBackground();
                canalPlusStack.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
                {
                    MyHelpers.OpenBrowser(paquete.url_canales, false);
                };
            }

            // The stack is attached to the outer space only after all rows are built. A light gray
            // border of width 0.004 is then drawn around the outer space, which becomes this
            // object's child.
            emptyContainer.AddChildren(this.itemDataContainer);
            MyHelpers.createBorder(emptyContainer, MyStyle.MyColors.lightGray, 0.004f);

            this.AddChildren(emptyContainer);
        }

        /// <summary>
        /// Opens PagoGenericoPage for a plan change and completes the plan-change request from that
        /// page's success callback. It is reached when the card lookup gave no cards, when the
        /// number of active cards is not exactly one, or when the user declined the single-card
        /// debit. requestCambioPlan arrives already holding tipoCambio "I" and the plan and session
        /// fields.
        /// </summary>
        private void createGenericPage(RequestConsultarTarjetasAfiliadasPGP.RootObject rootTarjetasPGP, double precio_paquete,RequestCambiarPlanDTH.PostData requestCambioPlan)
        {
            PagoGenericoPage pagoGenericoPage = PagoGenericoPage.Instantiate<PagoGenericoPage>();
            // The callback handles two result shapes: a card-charge response together with the
            // card used, or a string log id. Any other result does nothing.
            pagoGenericoPage.pagoCorrectoCallback += delegate(object resultado, object args)
            {
                RequestPagoTarjetaAfiliadaDTH.RootObject jsonDTH = resultado as RequestPagoTarjetaAfiliadaDTH.RootObject;
                TarjetaTokenizadaModel tarjetaUsada = args as TarjetaTokenizadaModel;
                string idLog = null;
                // tipoCobro is set to "C" before either branch runs, so it is also set when
                // neither shape matches and no request is sent.
                requestCambioPlan.notificaCobro.tipoCobro = "C";
                if (jsonDTH != null && tarjetaUsada != null)
                {
                    // codCliente and fechaPro are written again here, so the timestamp reflects
                    // the moment of payment, not the first confirmation.
                    requestCambioPlan.notificaCobro.codCliente = Session.codCliente;
                    requestCambioPlan.notificaCobro.codResolucion = jsonDTH.respAcreditacion.codResolucion;
                    requestCambioPlan.notificaCobro.desResolucion = jsonDTH.respAcreditacion.desResolucion;
                    requestCambioPlan.notificaCobro.fechaPro = System.DateTime.Now.ToString("yyMMddHHmmss");
                    // Here the authorization number is read from respAcreditacion.autorizacion.
                    requestCambioPlan.notificaCobro.numAut = jsonDTH.respAcreditacion.autorizacion;
                    // Keeps the last four characters of the used card's number, with the same
                    // throw on strings shorter than four characters.
                    requestCambioPlan.notificaCobro.pan = tarjetaUsada.numeroTarjeta.Substring(tarjetaUsada.numeroTarjeta.Length - 4);
                    new RequestCambiarPlanDTH(Urls.getUrlCambioPlanDTH(), delegate()
                    {
                        Controls.MyMessageBox msgExito = Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "msgExitoCambioPlan").valor);
                        msgExito.Callback += delegate(bool response)
                        {
                            Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                        };
                    }, LitJson.JsonMapper.ToJson(requestCambioPlan), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoCambioPlan").valor);
                }
                else if ((idLog = resultado as string) != null)
                {
                    // getLogId derives an order id from the log string. An empty id or "-1" stops
                    // the flow without posting anything.
                    string pedido = MyHelpers.getLogId(idLog);
                    if (!string.IsNullOrEmpty(pedido) && !pedido.Equals("-1"))
                    {
                        RequestInfoPagoPGP requestInfoPago = null;
                        // The payment details are looked up by order id, and their code,
                        // description, authorization and pan are copied as received.
                        requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(pedido), delegate()
                        {
                            RequestInfoPagoPGP.RootObject infoPago = requestInfoPago.rootObject as RequestInfoPagoPGP.RootObject;
                            requestCambioPlan.notificaCobro.codResolucion = infoPago.respuestaCobroPGP.codResolucion;
                            requestCambioPlan.notificaCobro.desResolucion = infoPago.respuestaCobroPGP.desResolucion;
                            requestCambioPlan.notificaCobro.numAut = infoPago.respuestaCobroPGP.numAut;
                            requestCambioPlan.notificaCobro.pan = infoPago.respuestaCobroPGP.pan;
                            new RequestCambiarPlanDTH(Urls.getUrlCambioPlanDTH(), delegate()
                            {
                                Controls.MyMessageBox msgExito = Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "msgExitoCambioPlan").valor);
                                msgExito.Callback += delegate(bool response)
                                {
                                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, true);
                                };
                            }, LitJson.JsonMapper.ToJson(requestCambioPlan), new EtiquetasModel(CodPantalla.contratacionDTH, "cargandoCambioPlan").valor);

                        }, new EtiquetasModel(CodPantalla.contratacionDTH, "etiquetaRealizandoCobro").valor);
                    }
                }

            };
            // The currency comes from the paquete field and the amount from the parameter.
            // rootTarjetasPGP can be null when the lookup returned nothing. The success callback
            // is subscribed before createForDTH and navigation run.
            pagoGenericoPage.createForDTH(rootTarjetasPGP, paquete.moneda, precio_paquete);
            Navigation.navigateForwardTo(pagoGenericoPage, Navigation.Effect.HorizontalSlide);
        }
    }
}
