/*
 * Part of the main menu page: it fetches payment cards and recurring charges for the popups and
 * the payment-methods page, expands invoice details, draws the consumption donut charts, and
 * refreshes data when the page is shown again. Country code 507 uses one card-lookup service and
 * every other country uses the PGP service. Either way the card list arrives in a request
 * callback, which then starts the next request or opens the popup or page. Both consumption
 * coroutines share the consumosActivo flag, so only one of them rebuilds menuConsumos at a time.
 * The Bootstrap.Script reload flags decide which data navigatedBackToPage refreshes, and each flag
 * is cleared once its reload has started.
 */
using Gui3D.Base;
using Gui3D.Controls;
using LitJson;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
namespace Scripts.Pages
{
    public partial class MenuPrincipalMain : MyPage
    {
        /// <summary>
        /// Opens the recurring-payment popup after two chained requests: first the user's cards,
        /// then the recurring charges. The second request starts only from inside the first one's
        /// completion callback, so the popup always has both results. The same post object is used
        /// for both requests and is serialized to JSON when each request is built.
        /// </summary>
        void MostrarPopup()
        {

            // Request body built from the session: the fixed channel name, the country code turned
            // into a string, the email, the phone, the token and the app version.
            RequestConsultarTarjetasAfiliadas.PostRootObject postRegistradas = new RequestConsultarTarjetasAfiliadas.PostRootObject();
            postRegistradas.canal = "ELREVAN";
            postRegistradas.codArea = "" + DataModels.Session.codPais;
            postRegistradas.correoElectronico = DataModels.Session.email;
            postRegistradas.numTelefono = DataModels.Session.telefono;
            postRegistradas.token = DataModels.Session.token;
            postRegistradas.version = DataModels.Session.versionApps;

            // Country 507 reads cards from the ConsultarTarjetasAfiliadas service, and the popup
            // gets that service's raw root object. Every other country uses the PGP service, and
            // its cards are first mapped into TarjetaTokenizadaModel.
            if (DataModels.Session.codPais == 507)
            {


                // The variable is declared and set to null before it is assigned, because C#
                // definite assignment will not let the callback lambda read
                // tarjetasRegistradasRequest.rootObject otherwise.
                RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), () =>
                {
                    // The token is copied again from the session before the second body is
                    // serialized. The recurring-charge request then carries the session's current
                    // token, not the value captured before the first call. The first body was
                    // already serialized when the outer request was built.
                    postRegistradas.token = DataModels.Session.token;
                    RequestConsultarPagoRecurrente request = null;
                    request = new RequestConsultarPagoRecurrente(Urls.getUrlConsultarCobroRecurrente(), () =>
                    {
                        // Both results are cast to their concrete root types here, which assumes
                        // each request's rootObject has that type.
                        PopupModificarRecurrentes i = PopupModificarRecurrentes.Instantiate<PopupModificarRecurrentes>();
                        i.create((RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject, (RequestConsultarPagoRecurrente.RootObject)request.rootObject);
                    }, JsonMapper.ToJson(postRegistradas), new EtiquetasModel(CodPantalla.suscripcionesPagoRecurrente, "mensajeCargando").valor);

                }, JsonMapper.ToJson(postRegistradas), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);

            }
            else
            {
                // Declared as null before assignment for the same definite-assignment reason,
                // because the callback reads requestTarjetasPGP.rootObject.
                RequestConsultarTarjetasAfiliadasPGP requestTarjetasPGP = null;
                requestTarjetasPGP = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                {
                    postRegistradas.token = DataModels.Session.token;
                    RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasRegistradasRequest = requestTarjetasPGP.rootObject as RequestConsultarTarjetasAfiliadasPGP.RootObject;
                    List<TarjetaTokenizadaModel> tarjetasPGP = new List<TarjetaTokenizadaModel>();
                    // A null or empty card list gives an empty tarjetasPGP, and the
                    // recurring-charge request and the popup still go ahead.
                    if (tarjetasRegistradasRequest.tarjetaRegistrada != null && tarjetasRegistradasRequest.tarjetaRegistrada.Count > 0)
                    {
                        // Cards whose estado is null are left out of the popup's list.
                        foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada item in tarjetasRegistradasRequest.tarjetaRegistrada.Where(x => x.estado != null))
                        {
                            TarjetaTokenizadaModel tarjeta = new TarjetaTokenizadaModel()
                            {
                                estado = item.estado,
                                mascara = item.destoken,
                                numeroTarjeta = item.num_tarjeta,
                                tcppusuariotokenid = item.tcppusuariotokenid,
                                tipoTarjeta = item.emisor,
                                token = item.token
                            };
                            tarjetasPGP.Add(tarjeta);
                        }
                    }
                    postRegistradas.token = DataModels.Session.token;
                    RequestConsultarPagoRecurrente request = null;
                    request = new RequestConsultarPagoRecurrente(Urls.getUrlConsultarCobroRecurrente(), () =>
                    {
                        PopupModificarRecurrentes i = PopupModificarRecurrentes.Instantiate<PopupModificarRecurrentes>();
                        // This create overload receives the mapped card list, not the raw root
                        // used in the 507 branch.
                        i.create(tarjetasPGP, (RequestConsultarPagoRecurrente.RootObject)request.rootObject);
                    }, JsonMapper.ToJson(postRegistradas), new EtiquetasModel(CodPantalla.suscripcionesPagoRecurrente, "mensajeCargando").valor);

                }, JsonMapper.ToJson(postRegistradas), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }
        }

        /// <summary>
        /// Opens the payment-methods page. A user who signed in through the MC session without an
        /// ELREVAN account is instead offered account registration.
        /// </summary>
        void irMisFormasPago()
        {
            // Both conditions must hold for the registration prompt. Any other user goes straight
            // to the card lookup.
            if (!DataModels.Session.tieneCuentaEnELREVAN && Scripts.DataModels.Session.SesionConMC)
            {
                MyMessageBox mmb = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                // Only a positive answer opens RegistroUsuario, prefilled with the session phone.
                // A negative answer just closes the question and does not navigate anywhere.
                mmb.Callback += (bool response) =>
                {
                    if (response)
                    {
                        RegistroUsuario p = RegistroUsuario.Instantiate<RegistroUsuario>();
                        p.create(DataModels.Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
                        Navigation.navigateForwardTo(p, Navigation.Effect.HorizontalSlide);
                    }
                };
            }
            else
            {
                RequestConsultarTarjetasAfiliadas.PostRootObject postConsultarTarjetasAfiliadas = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                postConsultarTarjetasAfiliadas.canal = "ELREVAN";
                postConsultarTarjetasAfiliadas.codArea = "" + DataModels.Session.codPais;
                postConsultarTarjetasAfiliadas.correoElectronico = DataModels.Session.email;
                postConsultarTarjetasAfiliadas.numTelefono = DataModels.Session.telefono;
                postConsultarTarjetasAfiliadas.token = DataModels.Session.token;
                postConsultarTarjetasAfiliadas.version = DataModels.Session.versionApps;
                // The body is serialized once here and reused by whichever country branch runs.
                string postBodyJson = LitJson.JsonMapper.ToJson(postConsultarTarjetasAfiliadas);

                // The list is created outside the callbacks and filled inside them. The page
                // receives it only after the request completes.
                List<TarjetaTokenizadaModel> tarjetasNuevas = new List<TarjetaTokenizadaModel>();
                if (DataModels.Session.codPais == 507)
                {
                    RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), () =>
                    {
                        // rootObject is cast without a null check, so the callback expects the
                        // request to have produced a root of this type.
                        RequestConsultarTarjetasAfiliadas.RootObject raiz = (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;
                        // With no cards the list stays empty and the payment-methods page still
                        // opens, showing no cards.
                        if (raiz.tarjetas != null && raiz.tarjetas.Count > 0)
                        {
                            foreach (RequestConsultarTarjetasAfiliadas.Tarjeta item in raiz.tarjetas)
                            {
                                TarjetaTokenizadaModel tarjeta = new TarjetaTokenizadaModel()
                                {
                                    estado = item.estado,
                                    mascara = item.mascaraTarjeta,
                                    nombreTitular = item.nombreTitular,
                                    numeroTarjeta = item.numeroTarjeta,
                                    tipoTarjeta = item.tipoTarjeta,
                                    token = item.tokenTarjeta
                                };
                                tarjetasNuevas.Add(tarjeta);
                            }
                        }
                        // Navigation happens inside the Loading box's callback, so the page is
                        // pushed only after the loading message has run.
                        MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, (t) =>
                        {
                            MisFormasPagoPage p = MisFormasPagoPage.Instantiate<MisFormasPagoPage>();
                            // The second create argument is null on this path in both country
                            // branches.
                            p.create(tarjetasNuevas, null);
                            Navigation.navigateForwardTo(p, Navigation.Effect.HorizontalSlide);
                        });

                    }, postBodyJson, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);


                }
                else
                {

                    RequestConsultarTarjetasAfiliadasPGP requestPGP = null;
                    // PGP branch for non-507 countries. Unlike MostrarPopup, it maps every entry,
                    // including those whose estado is null.
                    requestPGP = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                    {
                        RequestConsultarTarjetasAfiliadasPGP.RootObject raiz = (RequestConsultarTarjetasAfiliadasPGP.RootObject)requestPGP.rootObject;
                        if (raiz.tarjetaRegistrada != null && raiz.tarjetaRegistrada.Count > 0)
                        {
                            foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada item in raiz.tarjetaRegistrada)
                            {
                                // PGP fields are renamed into the shared model (destoken to
                                // mascara, num_tarjeta to numeroTarjeta, emisor to tipoTarjeta).
                                // Card holder name is not filled here.
                                TarjetaTokenizadaModel tarjeta = new TarjetaTokenizadaModel()
                                {
                                    tcppusuariotokenid = item.tcppusuariotokenid,
                                    estado = item.estado,
                                    mascara = item.destoken,
                                    numeroTarjeta = item.num_tarjeta,
                                    tipoTarjeta = item.emisor,
                                    token = item.token
                                };
                                tarjetasNuevas.Add(tarjeta);
                            }
                        }
                        MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, (t) =>
                        {
                            MisFormasPagoPage p = MisFormasPagoPage.Instantiate<MisFormasPagoPage>();
                            p.create(tarjetasNuevas, null);
                            Navigation.navigateForwardTo(p, Navigation.Effect.HorizontalSlide);
                        });

                    }, postBodyJson, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);

                }

            }
        }

        /// <summary>
        /// Tap handler for an invoice row. The sender's menuPlaceHolder must hold the invoice's
        /// FacturaDetalleRootObject, and the sender itself must be an OpcionPaquete.
        /// </summary>
        void ExpandirFactura(MyGameObject sender, EventArgs e)
        {
            SaldoPostpago.FacturaDetalleRootObject root = (SaldoPostpago.FacturaDetalleRootObject)(((MyGameObject)sender).menuPlaceHolder);

            // Charges are fetched only the first time. The result is stored on the invoice object,
            // so later taps on the same invoice open the popup without a new request.
            if (root.cargos == null)
            {
                RequestConsultaCargos request = null;
                request = new RequestConsultaCargos(Urls.getUrlConsultaCargos(root.factura.numProceso), () =>
                {
                    // If the request produced no root object, cargos stays null, no popup appears,
                    // and the next tap tries the request again.
                    if (request != null && request.rootObject != null)
                    {
                        root.cargos = (RequestConsultaCargos.RootObject)request.rootObject;
                        ShowPopup(root, (OpcionPaquete)((MyGameObject)sender));

                    }
                }, new EtiquetasModel(CodPantalla.saldoPostpago, "labelCargandoDetalleFactura").valor);
            }
            else
            {
                ShowPopup(root, (OpcionPaquete)((MyGameObject)sender));
            }
        }

        /// <summary>
        /// Calls changeState on the row once when the popup opens and once more from the popup's
        /// close callback, so the two calls always come in pairs for each popup shown.
        /// </summary>
        void ShowPopup(SaldoPostpago.FacturaDetalleRootObject rootObject, OpcionPaquete op)
        {
            op.changeState();
            PopupSaldoPostpago p = PopupSaldoPostpago.Instantiate<PopupSaldoPostpago>();
            p.create(rootObject, () =>
            {
                op.changeState();
            });
        }

        /// <summary>
        /// Coroutine that redraws menuConsumos with DTH subscription data through
        /// MenuTabMisConsumos.createToMenu. Started with forcedDraw true, it shows a waiting menu
        /// while misSuscripcionesRootObject is still null.
        /// </summary>
        System.Collections.IEnumerator updateConsumosDTH(bool forcedDraw)
        {
            // Waits frame by frame while another consumption redraw holds consumosActivo, so two
            // coroutines never clear and fill menuConsumos at the same time.
            while (consumosActivo)
            {
                yield return null;
            }
            consumosActivo = true;
            MyHelpers.clearMenuChildren(menuConsumos);
            bool forceRedrawConsumos = false;
            // Unity treats a yielded value that is not a yield instruction as a wait of one frame,
            // so the menu stays cleared for a frame before it is rebuilt.
            yield return true;
            if (misSuscripcionesRootObject == null)
            {
                if (forcedDraw)
                {
                    createWaitingMenu(menuConsumos);
                    StopCoroutine(updateConsumosDTH(false));
                    // The flag is released before yield break. Otherwise every later redraw would
                    // wait in the loop above forever.
                    consumosActivo = false;
                    yield break;
                }
            }
            if (forceRedrawConsumos)
            {
                MyHelpers.clearMenuChildren(menuConsumos);
            }
            MenuTabMisConsumos.createToMenu(menuConsumos, misSuscripcionesRootObject, this);
            menuConsumos.correctCenter(false);
            menuConsumos.refresh();
            // Releases the shared flag once the menu has been rebuilt and refreshed.
            consumosActivo = false;
            yield return true;

        }
        /// <summary>
        /// Coroutine that rebuilds menuConsumos from misConsumosRootObject as donut charts, one for
        /// each displayable consumption. With no displayable entries it shows an empty state with a
        /// logo donut and an optional buy button. It uses the same consumosActivo handshake as
        /// updateConsumosDTH.
        /// </summary>
        System.Collections.IEnumerator updateConsumos(bool forcedDraw)
        {
            while (consumosActivo)
            {
                yield return null;
            }
            consumosActivo = true;
            MyHelpers.clearMenuChildren(menuConsumos);
            bool forceRedrawConsumos = false;
            yield return true;
            if (misConsumosRootObject == null)
            {
                if (forcedDraw)
                {
                    createWaitingMenu(menuConsumos);
                    StopCoroutine(updateConsumos(false));
                    consumosActivo = false;
                    yield break;
                }
            }
            // tieneConsumos is decided in two passes. First, at least one entry must have a
            // non-blank etiqueta. Second, at least one entry must have a positive initial amount,
            // zero initial with a positive excess, or an infinite or free flag of "1".
            bool tieneConsumos = false;
            if (forceRedrawConsumos)
            {
                children = new List<MyGameObject>();
                foreach (MyGameObject go in menuConsumos.getStackChildren())
                {
                    children.Add(go);
                }
                foreach (MyGameObject child in children)
                {
                    menuConsumos.remove(child);
                    UnityEngine.Object.DestroyImmediate(child.gameObject);
                }
            }
            if (misConsumosRootObject != null && misConsumosRootObject.consumoGeneral != null)
            {
                foreach (RequestMisConsumos.ConsumoGeneral consumo in misConsumosRootObject.consumoGeneral)
                {
                    if (consumo.etiqueta != null && consumo.etiqueta.Trim().Length > 0)
                    {
                        tieneConsumos = true;
                    }
                }
            }



            if (tieneConsumos)
            {
                // Reset so the second pass alone decides. A list of labelled entries that all have
                // zero amounts and no flags falls through to the empty state.
                tieneConsumos = false;
                foreach (RequestMisConsumos.ConsumoGeneral consumo in misConsumosRootObject.consumoGeneral)
                {
                    if (consumo.cantidadInicial != null || consumo.flagInfinito != null || consumo.flagGratuito != null)
                    {

                        float cantidadInicial = 0;
                        float cantidadExcedente = 0;

                        // A failed TryParse leaves 0, so a missing or malformed amount counts as
                        // zero. Invariant culture with thousands allowed reads "1,024.5" as
                        // 1024.5.
                        float.TryParse(consumo.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadInicial);
                        float.TryParse(consumo.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cantidadExcedente);
                        if (cantidadInicial > 0 || ((cantidadInicial == 0) && cantidadExcedente > 0) ||
                            ((consumo.flagInfinito != null && consumo.flagInfinito.Equals("1")) || (consumo.flagGratuito != null && consumo.flagGratuito.Equals("1"))))
                        {
                            tieneConsumos = true;
                            break;
                        }
                    }
                }
            }


            // max is the longest trimmed formatoCantidadDisponible across all entries. It shrinks
            // the donut text so the widest value fits.
            int max = 0;
            if (tieneConsumos)
            {
                foreach (RequestMisConsumos.ConsumoGeneral consumo in misConsumosRootObject.consumoGeneral)
                {
                    if (consumo.formatoCantidadDisponible != null)
                    {
                        max = Mathf.Max(max, consumo.formatoCantidadDisponible.Trim().Length);
                    }
                }
            }
            // Font steps: 7 characters or fewer keep 0.1; exactly 8 gives 0.09, 9 or 10 give 0.08,
            // 11 or more give 0.07. For example, "12.5 GB" is 7 characters and keeps 0.1, while
            // "1,024 MB" is 8 and drops to 0.09.
            float donutFontSize = 0.1f;
            if (max == 8)
            {
                donutFontSize = 0.09f;
            }
            else if (max == 9 || max == 10)
            {
                donutFontSize = 0.08f;
            }
            else if (max >= 11)
            {
                donutFontSize = 0.07f;
            }


            PantallaModel p = new PantallaModel(CodPantalla.misConsumos);
            // Empty state: a centered "noCoincidencias" label, a blue donut created with value 0
            // and its animation stopped, and a logo placed inside the donut.
            if (!tieneConsumos)
            {
                HorizontalStack hs = HorizontalStack.Instantiate<HorizontalStack>();
                CybenoWhiteTextBox label = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();
                label.create(p.getEtiqueta("noCoincidencias").valor, menuConsumos.ActualDimentions.x, 0.04f, 0.03f);
                label.AligmentMode = CCText.AlignmentMode.Center;
                label.FontColor = MyColors.grayInput;
                label.FontSize = 0.065f;
                label.MarginProperty.Top = 0.02f;
                label.MarginProperty.Bottom = 0.02f;
                hs.AddChildren(label);
                hs.ActualDimentions = new Vector3(label.ActualDimentions.x, 0.4f);
                menuConsumos.Add(hs);

                DonutChart donut = DonutChart.Instantiate<DonutChart>();
                donut.create(0, null, null, "Textures/ElrevanTextures/Gradients/gradGreen");
                donut.changeMaterial(Resources.Load("Materials/blue") as Material);

                donut.MarginProperty.Top = 0.12f;
                donut.anim.stop();
                EmptySpace imgLogoCybeno = EmptySpace.Instantiate<EmptySpace>();
                imgLogoCybeno.ActualDimentions = new Vector3(0.185f, 0.185f, 10f);
                imgLogoCybeno.MarginProperty.Bottom = 0.073f;
                imgLogoCybeno.setBackground("Textures/logoCybenoAzul", true);
                donut.AddChildren(imgLogoCybeno);
                menuConsumos.Add(donut);


                EtiquetasModel etBoton = new EtiquetasModel(CodPantalla.paquetes, "botonCompra");
                // The buy button appears only when the "botonCompra" label has text and the
                // company has the "paquetes" permission. Tapping it goes to the page that label
                // points to.
                if (!string.IsNullOrEmpty(etBoton.valor.Trim()) && PermisosEmpresas.tienePermisoEtiqueta("paquetes"))
                {
                    MyColorButton botonComprar = MyColorButton.Instantiate<MyColorButton>();
                    botonComprar.create(etBoton.valor.Trim(), MyColorButton.ButtonColor.Green, 0.5f);
                    botonComprar.transform.localScale = Vector3.one * 0.8f;
                    botonComprar.createColiderBackground();
                    botonComprar.TapEvent += (MyGameObject sender, EventArgs e) =>
                    {
                        new Scripts.DataModels.EtiquetasModel(CodPantalla.paquetes, "botonCompra").GoToPage();
                    };
                    menuConsumos.Add(botonComprar);
                }
            }
            else
            {
                // One Margin object with 0.05 on all sides, then top 0 and left 0.08, assigned to
                // every donut in this loop.
                MyGameObject.Margin margin = new MyGameObject.Margin(0.05f);
                margin.Top = 0;
                margin.Left = 0.08f;
                foreach (RequestMisConsumos.ConsumoGeneral consumo in misConsumosRootObject.consumoGeneral)
                {
                    // Entries without a label are skipped entirely. Among labelled entries the
                    // infinite flag is checked first, then the free flag, then type INTEGRAL, and
                    // any other entry gets a percentage donut.
                    if (consumo.etiqueta != null && consumo.etiqueta.Trim().Length > 0)
                    {
                        if (consumo.flagInfinito != null && consumo.flagInfinito.Equals("1"))
                        {
                            DonutChart donut = DonutChart.Instantiate<DonutChart>();
                            // Unlimited consumption is drawn with float.PositiveInfinity as its
                            // value, and the formatted amount is passed as the display text.
                            donut.create(float.PositiveInfinity, consumo.etiqueta, consumo.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", donutFontSize, null, consumo);
                            donut.menuPlaceHolder = consumo;
                            donut.MarginProperty = margin;
                            donut.TapEvent += resizeGraphTapEvent;
                            ConsumosItem chartWrapper = ConsumosItem.Instantiate<ConsumosItem>();
                            chartWrapper.ActualDimentions = new Vector3(chartWrapper.ActualDimentions.x, 0.56f, menuConsumos.ActualDimentions.z);
                            chartWrapper.create(donut);
                            menuConsumos.Add(chartWrapper);
                        }
                        else if (consumo.flagGratuito != null && consumo.flagGratuito.Equals("1"))
                        {

                            DonutChart donut = DonutChart.Instantiate<DonutChart>();
                            // Free consumption passes the label both as title and as text, and no
                            // amounts are read.
                            donut.createFree(consumo.etiqueta, consumo.etiqueta, "Textures/ElrevanTextures/Gradients/gradGreen", donutFontSize, consumo);
                            donut.MarginProperty = margin;
                            donut.TapEvent += resizeGraphTapEvent;
                            ConsumosItem chartWrapper = ConsumosItem.Instantiate<ConsumosItem>();
                            chartWrapper.ActualDimentions = new Vector3(chartWrapper.ActualDimentions.x, 0.56f, menuConsumos.ActualDimentions.z);
                            chartWrapper.create(donut);
                            menuConsumos.Add(chartWrapper);
                        }
                        else if (consumo.tipoConsumo != null && consumo.tipoConsumo.Equals("INTEGRAL"))
                        {
                            // INTEGRAL entries only need their amounts to decide whether they are
                            // shown. The donut itself is text only.
                            float consumido = 0;
                            float disponible = 0;
                            float excedente = 0;
                            float.TryParse(consumo.cantidadDisponible, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out consumido);
                            float.TryParse(consumo.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out disponible);
                            float.TryParse(consumo.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out excedente);

                            // An entry with zero initial and zero excess amounts, including both
                            // unparseable, is dropped from the menu.
                            if (disponible == 0 && excedente == 0)
                            {

                                continue;
                            }

                            DonutChart donut = DonutChart.Instantiate<DonutChart>();
                            donut.createOnlyText(consumo.etiqueta, consumo);
                            donut.menuPlaceHolder = consumo;
                            donut.MarginProperty = margin;
                            donut.TapEvent += resizeGraphTapEvent;
                            ConsumosItem chartWrapper = ConsumosItem.Instantiate<ConsumosItem>();
                            chartWrapper.ActualDimentions = new Vector3(chartWrapper.ActualDimentions.x, 0.56f, menuConsumos.ActualDimentions.z);
                            chartWrapper.create(donut);
                            menuConsumos.Add(chartWrapper);
                        }
                        else
                        {
                            float consumido = 0;
                            float disponible = 0;
                            float porcentaje = 0;
                            float excedente = 0;


                            // Shared pools (DATOS, VOZ, DINERO or SMS COMPARTIDOS, compared in
                            // upper case) with INDIVIDUAL distribution take their amounts from the
                            // PRINCIPAL secondary line instead of the entry itself. excedente
                            // stays 0 on this path.
                            if (consumo.tipoConsumo != null && Regex.IsMatch(consumo.tipoConsumo.ToUpperInvariant(), "^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$") &&
                                !string.IsNullOrEmpty(consumo.tipoDistribucion) && consumo.tipoDistribucion.ToUpperInvariant().Equals("INDIVIDUAL"))
                            {
                                // With no secondary lines both amounts stay 0, so the entry is
                                // dropped by the check below.
                                if (consumo.lineasSecundarias != null && consumo.lineasSecundarias.Count > 0)
                                {
                                    // FirstOrDefault returns null when no line is PRINCIPAL, and
                                    // the following TryParse calls are skipped in that case.
                                    RequestMisConsumos.LineasSecundaria linea = consumo.lineasSecundarias.FirstOrDefault(x => x.tipoLinea.ToUpperInvariant().Equals("PRINCIPAL"));


                                    if (linea != null)
                                    {
                                        float.TryParse(linea.cantidadConsumida, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out consumido);
                                        float.TryParse(linea.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out disponible);
                                    }
                                }

                            }
                            else
                            {
                                // Default path: the value named consumido is read from
                                // cantidadDisponible, and disponible from cantidadInicial.
                                float.TryParse(consumo.cantidadDisponible, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out consumido);
                                float.TryParse(consumo.cantidadInicial, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out disponible);
                                float.TryParse(consumo.cantidadExcedente, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out excedente);
                            }
                            // Same drop rule as for INTEGRAL: nothing to show when both the base
                            // and the excess amounts are zero.
                            if (disponible == 0 && excedente == 0)
                            {

                                continue;
                            }
                            // The percentage is cantidadDisponible divided by cantidadInicial,
                            // times 100. For example, 250 of 1000 gives 25. Zero initial with a
                            // positive excess keeps porcentaje at 0 and avoids dividing by zero.
                            if (disponible != 0)
                            {
                                porcentaje = ((consumido / disponible) * 100);

                            }

                            DonutChart donut = DonutChart.Instantiate<DonutChart>();


                            donut.create(porcentaje, consumo.etiqueta, consumo.formatoCantidadDisponible, "Textures/ElrevanTextures/Gradients/gradGreen", donutFontSize,
                                (consumo.tipoConsumo != null && Regex.IsMatch(consumo.tipoConsumo.ToUpperInvariant(), "^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$") &&
                                !string.IsNullOrEmpty(consumo.tipoDistribucion) && consumo.tipoDistribucion.ToUpperInvariant().Equals("INDIVIDUAL") ?
                                new EtiquetasModel(CodPantalla.planesFamilia, "asignadosLbl").valor : null), consumo);
                            donut.menuPlaceHolder = consumo;

                            donut.MarginProperty = margin;
                            donut.TapEvent += resizeGraphTapEvent;
                            ConsumosItem chartWrapper = ConsumosItem.Instantiate<ConsumosItem>();
                            chartWrapper.ActualDimentions = new Vector3(chartWrapper.ActualDimentions.x, 0.56f, menuConsumos.ActualDimentions.z);
                            chartWrapper.create(donut);
                            menuConsumos.Add(chartWrapper);
                            // Any COMPARTIDOS type gets the extra top spacing, whatever its
                            // distribution.
                            if (consumo.tipoConsumo != null && Regex.IsMatch(consumo.tipoConsumo.ToUpperInvariant(), "^((DATOS)|(VOZ)|(DINERO)|(SMS)) COMPARTIDOS$"))
                            {
                                chartWrapper.MarginProperty.Top = 0.03f;
                            }

                        }
                    }
                }
            }




            menuConsumos.correctCenter(false);
            menuConsumos.refresh();
            // Releases the shared flag so a waiting redraw can run next.
            consumosActivo = false;
            yield return true;

        }

        /// <summary>
        /// Each time the page is navigated to, the menu is registered with AppEvents and the top
        /// bar gets its logo background.
        /// </summary>
        public override void navigatedToPage()
        {
            base.navigatedToPage();

            AppEvents.registarMenu();
            Bootstrap.Script.topBar.setBackgroundCybenoLogo();

        }

        public override void activateAll()
        {
            base.activateAll();

            // The top bar is refreshed, and the logo is then set again after the refresh.
            refreshTopBar();
            Bootstrap.Script.topBar.setBackgroundCybenoLogo();


        }


        /// <summary>
        /// Going back from this page refreshes the top bar and restores the logo.
        /// </summary>
        public override void navigatedBackFromPage(bool destroy)
        {
            base.navigatedBackFromPage(destroy);
            refreshTopBar();
            Bootstrap.Script.topBar.setBackgroundCybenoLogo();

        }

        /// <summary>
        /// Leaving this page forward also refreshes the top bar and restores the logo.
        /// </summary>
        public override void navigatedFromPage()
        {
            base.navigatedFromPage();
            refreshTopBar();
            Bootstrap.Script.topBar.setBackgroundCybenoLogo();

        }

        /// <summary>
        /// Reloads at most one kind of data when returning to the page, in priority order:
        /// consumption, then invoices, then prepaid balance. A later flag stays set until a return
        /// on which no earlier flag is set.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            Bootstrap.Script.topBar.setBackgroundCybenoLogo();
            AppEvents.registarMenu();

            Bootstrap.Script.topBar.setBackgroundCybenoLogo();
            if (Bootstrap.Script.recargarConsumos)
            {
                // DTH logins skip the consumption redraw, but the flag below is still cleared.
                if(DataModels.Session.esCybenoTv != esCybenoTvState.loginDTH)
                {
                    // forcedDraw is true, so a waiting menu appears if the consumption data is
                    // still missing.
                    Coroutiner.StartCoroutine(updateConsumos(true));
                    actualizarConsumosFooter();
                }
                Bootstrap.Script.recargarConsumos = false;
            }
            else if (Bootstrap.Script.recargarFacturas)
            {
                // Only postpaid-prepaid users who are not TV users use the prepaid invoice
                // endpoint. Everyone else gets the uncached postpaid invoice.
                if (Session.esPostpagoPrepagado && Session.esCybenoTv == esCybenoTvState.noCybenoTv)
                {
                    RequestSaldoPostpagoPrepagadoBackground request = null;
                    request = new RequestSaldoPostpagoPrepagadoBackground(Urls.getUrlSaldoPostpagoPrepagado(), () =>
                    {
                        actualizarFacturaPrepagadaFooter((RequestSaldoPostpagoPrepagado.RootObject)request.rootObject);
                    }, null);
                }
                else
                {
                    RequestSaldoPostpagoBackground request = null;
                    request = new RequestSaldoPostpagoBackground(Urls.getUrlSaldoPostpagoSinCache(), () =>
                    {
                        actualizarFacturaFooter((RequestSaldoPostpago.RootObject)request.rootObject);
                    }, null);
                }
                Bootstrap.Script.recargarFacturas = false;
            }
            else if (Bootstrap.Script.recargarSaldos)
            {
                RequestSaldoPrepagoBackground request = null;
                request = new RequestSaldoPrepagoBackground(Urls.getUrlSaldoPrepagoSinCache(), () =>
                {
                     // The callback can arrive when the balance menu does not exist, and then it
                     // does nothing.
                     if (menuSaldos == null)
                     {
                        return;
                     }
                    // The new balance is stored in saldoPrepagoRoot even when the code check below
                    // fails.
                    saldoPrepagoRoot = (RequestSaldoPrepago.RootObject)request.rootObject;
                    int codResultado;
                    // Success means codResultado parses as an integer that is zero or greater. A
                    // missing, non-numeric or negative code leaves the footer unchanged.
                    if (saldoPrepagoRoot != null && saldoPrepagoRoot.mensaje != null &&
                        saldoPrepagoRoot.mensaje.codResultado != null && int.TryParse(saldoPrepagoRoot.mensaje.codResultado, out codResultado) && codResultado >= 0)
                    {
                        // Besides a successful result, the footer update also needs desFooter1 to
                        // exist, the session codEquipo to be 3, and showFooter to be true.
                        if (desFooter1 != null && Session.codEquipo == 3 && showFooter)
                        actualizarSaldoFooter(saldoPrepagoRoot);
                    }

                }, null);
                // The flag is cleared as soon as the request is created, before its callback runs.
                Bootstrap.Script.recargarSaldos = false;
            }
        }
    }
}
