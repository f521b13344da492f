/*
 * Builds and drives a page where the user either sets up or edits a recurring purchase of a
 * package, or sends a package to another phone number. The create overloads put every control into
 * one Menu. They choose between a gift form, with a phone field and a send button, and a schedule
 * form, with frequency, day or day count, hour, state when editing, and an optional card selector.
 * Tap handlers read the dropdown keys, build a service URL and chain requests whose callbacks open
 * further questions or a final notification from mostrarConfirmacionMensaje. navigatedBackToPage
 * refills the card dropdown when the user returns, so create must run first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Gui3D.Controls;
using static CCText;
using Scripts.Controls;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.DataModels;
using Scripts.JsonModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;

namespace Scripts.Pages
{
    /// <summary>
    /// The fields hold the controls built in create so that tap handlers, the frequency change
    /// handler, navigatedBackToPage and mostrarConfirmacionMensaje can read the user's current
    /// choices later. Several of them stay null depending on the path taken: the schedule dropdowns
    /// are never created on the gift path, and estadoComboBox exists only when editing.
    /// </summary>
    public class ConfigurarPaqueteRecurrentePage : MyPage
    {
        /// <summary>
        /// Vertical container that receives every control in display order; it is attached to the
        /// page only at the end of create and re-laid out by the frequency handler.
        /// </summary>
        private Menu menu;
        /// <summary>
        /// Label source for the package purchase screen; most visible texts and message templates
        /// are looked up through it by key.
        /// </summary>
        private PantallaModel pantalla;
        /// <summary>
        /// Package being bought or edited. navigatedBackToPage reads its credit card flag, so it
        /// must be set by create before the user can come back to this page.
        /// </summary>
        private PaquetesModel paquete;
        /// <summary>
        /// Set only from the user's answer to the retry question after the service returns result
        /// code -5555. mostrarConfirmacionMensaje reads it to decide whether to append the purchase
        /// outcome. It keeps its value for the life of the page and starts as false.
        /// </summary>
        private bool compraDirecta;
        /// <summary>
        /// Day selector. It holds weekdays keyed "1" to "7" for frequencies 0, 1 and 2, and days
        /// "1" to "30" for frequency 3; the frequency handler swaps between these lists.
        /// </summary>
        private SingleSpriteDropDown diaComboBox;
        /// <summary>
        /// Frequency selector with keys "0" to "3"; the chosen key is sent as is to the save
        /// service and decides whether the day or the day count is used.
        /// </summary>
        private SingleSpriteDropDown frecuenciaComboBox;
        /// <summary>
        /// Exists only when editing; holds "ALTA" or "BAJA" and changes both the confirmation texts
        /// and the state sent to the service.
        /// </summary>
        private SingleSpriteDropDown estadoComboBox;
        private SingleSpriteDropDown horaComboBox;
        /// <summary>
        /// Two-row grid with the card label and tarjetasComboBox; it is built near the top of
        /// create but added to the menu only near the end, below the hour row.
        /// </summary>
        private StaticGrid GridTarjetas;
        /// <summary>
        /// True when an existing subscription is being edited; mostrarConfirmacionMensaje reads
        /// this field because it has no access to create's parameter.
        /// </summary>
        private bool viaEditar = false;
        private MyCybenoTextInput telTercero;
        /// <summary>
        /// Card selector keyed by card token. It is null unless the package allows recurring
        /// purchase with a credit card; the save handlers send the literal text "null" in that
        /// case.
        /// </summary>
        private SingleSpriteDropDown tarjetasComboBox;
        /// <summary>
        /// Opens the payment methods page; created only together with GridTarjetas.
        /// </summary>
        private MyColorButton formasPagoButton;
		/// <summary>
		/// Day count selector with values "1" to "31", shown for the daily frequency in place of
		/// diaComboBox.
		/// </summary>
		private SingleSpriteDropDown dropCantidad;
        
        /// <summary>
        /// Does no setup of its own; the page is usable only after one of the create overloads has
        /// run.
        /// </summary>
        public ConfigurarPaqueteRecurrentePage()
        {
        }

        /// <summary>
        /// When the user returns from another page, for example after managing cards, the card list
        /// is reloaded and the first active card is selected. This happens only when the add-on
        /// allows credit cards and tarjetasComboBox was created.
        /// </summary>
        public override void navigatedBackToPage()
        {
            // The base call runs before the card reload. The guard also needs tarjetasComboBox
            // because it is never created on the gift path or when the package lacks the combined
            // recurring and card flag.
            base.navigatedBackToPage();
            if (paquete.aplicaTarjetaCredito == 1 && this.tarjetasComboBox != null)
            {
                // The request body identifies the signed-in user through the Session values. The
                // same JSON is sent to whichever of the two card services is chosen below.
                RequestConsultarTarjetasAfiliadas.PostRootObject postRootObject = new RequestConsultarTarjetasAfiliadas.PostRootObject();
                postRootObject.canal = "ELREVAN";
                postRootObject.codArea = Session.codPais.ToString();
                postRootObject.correoElectronico = Session.email;
                postRootObject.numTelefono = Session.telefono;
                postRootObject.token = Session.token;
                postRootObject.version = Session.versionApps;
                String jsonOutput = LitJson.JsonMapper.ToJson(postRootObject);
                // Country code 507 uses RequestConsultarTarjetasAfiliadas, which returns cards
                // under tarjetas with tokenTarjeta and mascaraTarjeta. Every other country uses
                // the PGP variant, whose cards come under tarjetaRegistrada with token and
                // destoken. Both branches end with the same dropdown refresh.
                if (Session.codPais == 507)
                {
                    // The variable is declared and set to null first so the completion lambda
                    // passed to the constructor can refer to the same request object and read its
                    // rootObject.
                    RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), () =>
                    {
                        RequestConsultarTarjetasAfiliadas.RootObject rootObject = (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;
                        List<BaseDropDown.DropDownOption> options = new List<BaseDropDown.DropDownOption>();
                        if (rootObject.tarjetas != null && rootObject.tarjetas.Count > 0)
                        {
                            // Only cards whose estado equals "ACTIVA" ignoring case are offered; a
                            // null estado is skipped rather than throwing. Each option uses the
                            // card token as key, the masked number as text and the card itself as
                            // payload.
                            foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in rootObject.tarjetas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                            {
                                options.Add(new BaseDropDown.DropDownOption(tarjeta.tokenTarjeta, tarjeta.mascaraTarjeta, tarjeta));
                            }
                        }
                        // With no active cards the list is empty and the key is the empty string,
                        // so the dropdown ends up with nothing selected. Otherwise the first
                        // active card is selected, even if another card was picked before the user
                        // left the page.
                        tarjetasComboBox.setOptions(options, options.Count > 0 ? options[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
                        tarjetasComboBox.setKey(options.Count > 0 ? options[0].key : string.Empty);
                    }, jsonOutput, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                }
                else
                {
                    RequestConsultarTarjetasAfiliadasPGP tarjetasRegistradasRequest = null;
                    tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                    {
                        // Same refresh as the branch above, with the PGP response's field names.
                        RequestConsultarTarjetasAfiliadasPGP.RootObject rootObject = (RequestConsultarTarjetasAfiliadasPGP.RootObject)tarjetasRegistradasRequest.rootObject;
                        List<BaseDropDown.DropDownOption> options = new List<BaseDropDown.DropDownOption>();
                        if (rootObject.tarjetaRegistrada != null && rootObject.tarjetaRegistrada.Count > 0)
                        {
                            foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in rootObject.tarjetaRegistrada.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                            {
                                options.Add(new BaseDropDown.DropDownOption(tarjeta.token, tarjeta.destoken, tarjeta));
                            }
                        }
                        tarjetasComboBox.setOptions(options, options.Count > 0 ? options[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
                        tarjetasComboBox.setKey(options.Count > 0 ? options[0].key : string.Empty);
                    }, jsonOutput, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
                }
            }
        }

        #region Compra Normal
        /// <summary>
        /// Entry point for callers that hold the raw card service response. It converts the active
        /// cards into TarjetaTokenizadaModel items and delegates to the main create overload. A
        /// null response or an empty card list gives an empty list, so the page is still built,
        /// only without card options.
        /// </summary>
        public void create(PaquetesModel paquete, Boolean viaEditar = false, RequestSuscripcionPaquetes.Retorno suscripcionPaquete = null, Boolean tercero = false, RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject = null)
        {
            List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetas != null && tarjetasAfiliadasRootObject.tarjetas.Count > 0)
            {
                // Only cards whose estado is "ACTIVA" ignoring case are converted; the main
                // overload filters the same way again, so passing inactive cards to it directly
                // has the same effect.
                foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in tarjetasAfiliadasRootObject.tarjetas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                {
                    TarjetaTokenizadaModel tarjetasTokenizada = new TarjetaTokenizadaModel
                    {
                        estado = tarjeta.estado,
                        mascara = tarjeta.mascaraTarjeta,
                        nombreTitular = tarjeta.nombreTitular,
                        numeroTarjeta = tarjeta.numeroTarjeta,
                        tipoTarjeta = tarjeta.tipoTarjeta,
                        token = tarjeta.tokenTarjeta
                    };
                    tarjetasTokenizadas.Add(tarjetasTokenizada);
                }
            }
            // All optional arguments are passed through unchanged, so both overloads build the
            // same page for the same input.
            this.create(paquete, tarjetasTokenizadas, viaEditar, suscripcionPaquete, tercero);
        }

        /// <summary>
        /// Builds the whole page. tercero selects the gift form; otherwise the schedule form is
        /// built, prefilled from suscripcionPaquete when viaEditar is true. When viaEditar is true,
        /// suscripcionPaquete is read without a null check, so callers must supply it. Calling
        /// create twice on one instance would add a second Menu, because nothing here removes an
        /// earlier one.
        /// </summary>
        public void create(PaquetesModel paquete, List<TarjetaTokenizadaModel> tarjetasTokenizadas, Boolean viaEditar = false, RequestSuscripcionPaquetes.Retorno suscripcionPaquete = null, Boolean tercero = false)
        {
            if (suscripcionPaquete != null)
            {
                // Remaining days are clamped so that a negative count becomes 0, and a cancelled
                // subscription (estado "BAJA") is also treated as having 0 days. For example,
                // dias_restantes of -3 becomes 0, and the day count dropdown later falls back to
                // "1".
                suscripcionPaquete.dias_restantes = suscripcionPaquete.dias_restantes < 0 ? 0 : suscripcionPaquete.dias_restantes;
                if (suscripcionPaquete.estado != null && suscripcionPaquete.estado.Equals("BAJA"))
                {
                    suscripcionPaquete.dias_restantes = 0;
                }
            }
            PaisesModel paisModel = new PaisesModel(Session.codPais);
            this.pantalla = new PantallaModel(CodPantalla.compraPaquetes);
            // The gift flow takes its title from the gift button label of the packages screen
            // instead of this screen's title.
            this.init(!tercero ? this.pantalla.getEtiqueta("titulo").valor : new EtiquetasModel(CodPantalla.paquetes, "botonRegalarPaquetes").valor);
            this.paquete = paquete;
            this.viaEditar = viaEditar;
            // The menu takes the page's size so that the width fractions used below, for example
            // 0.485 or 0.35 of the width, scale with the page. An empty space of the top form
            // margin is added first as padding.
            this.menu = MyGameObject.Instantiate<Menu>();
            this.menu.ActualDimentions = this.ActualDimentions;
            EmptySpace emptySpace = MyGameObject.Instantiate<EmptySpace>();
            emptySpace.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            this.menu.Add(emptySpace);
            // The card section exists only for a non-gift purchase of a package whose combined
            // recurring and credit card flag is 1. The grid is created and filled here, but the
            // menu receives it only after the hour and state rows.
            if (!tercero && this.paquete.aplicaCompraRecurrenteyTarjetaCredito == 1)
            {
                this.GridTarjetas = MyGameObject.Instantiate<Gui3D.Controls.StaticGrid>();
                this.GridTarjetas.create(2, 1);
                TabbedController tabbedController = MyGameObject.Instantiate<TabbedController>();
                // The tab control is added but immediately hidden. Its tab change callback only
                // re-shows the card grid and the payment methods button and re-centers the page,
                // whichever tab is chosen.
                tabbedController.create(this.pantalla.getEtiqueta("botonCompraConSaldo").valor, this.pantalla.getEtiqueta("misTarjetasRegistradas").valor, this.menu.ActualDimentions.x * 0.485f, TabbedController.ActiveTab.Right, delegate(TabbedController.ActiveTab activeTab)
                {
                    this.GridTarjetas.Hidden = false;
                    this.GridTarjetas.gameObject.SetActive(true);
                    this.formasPagoButton.Hidden = false;
                    this.formasPagoButton.gameObject.SetActive(true);
                    this.correctCenter(false);
                });
                this.menu.Add(tabbedController);
                tabbedController.Hidden = true;
                this.GridTarjetas.Hidden = false;
                this.GridTarjetas.gameObject.SetActive(true);
                #region Pago actual con tarjetas registradas
                List<BaseDropDown.DropDownOption> cardsListControl = new List<BaseDropDown.DropDownOption>();
                if (tarjetasTokenizadas != null && tarjetasTokenizadas.Count > 0)
                {
                    foreach (TarjetaTokenizadaModel tarjeta in tarjetasTokenizadas.Where(x => x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA")))
                    {
                        cardsListControl.Add(new BaseDropDown.DropDownOption(tarjeta.token, tarjeta.mascara, tarjeta));
                    }
                }
                // vacio holds the default card key: the first active card's token, or the empty
                // string when there are no active cards.
                String vacio = cardsListControl.Count > 0 ? cardsListControl[0].key : string.Empty;
                // When editing, the card already tied to the subscription is preselected if it is
                // still among the active cards. For example, with active tokens A and B and a
                // subscription token of B, B is selected instead of A.
                if (viaEditar && cardsListControl.Count > 0 && suscripcionPaquete.token_tarjeta_afiliada != null && cardsListControl.Any(x => x.key.Equals(suscripcionPaquete.token_tarjeta_afiliada)))
                {
                    vacio = cardsListControl.First(x => x.key.Equals(suscripcionPaquete.token_tarjeta_afiliada)).key;
                }
                // If the subscription's card is not among the active ones, a notification is
                // shown, and the selection stays on the first active card held in vacio. Nothing
                // is shown when there are no active cards at all or the subscription has no card
                // token.
                if (viaEditar && cardsListControl.Count > 0 && suscripcionPaquete.token_tarjeta_afiliada != null && !cardsListControl.Any(x => x.key.Equals(suscripcionPaquete.token_tarjeta_afiliada)))
                {
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.editarFormasPago, "errorTarjetaEstadoIncorrecto").valor, "Aceptar", "Cybeno");
                }
                // Both the create call and setKey get the same key: the first card for a new
                // subscription, vacio when editing. In both cases that is the empty string when
                // the list is empty.
                this.tarjetasComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(cardsListControl, !viaEditar ? cardsListControl.Count > 0 ? cardsListControl[0].key : vacio : vacio, null, BaseDropDown.ButtonConfiguration.SimpleBlue);
                this.tarjetasComboBox.setKey(!viaEditar ? cardsListControl.Count > 0 ? cardsListControl[0].key : vacio : vacio);
                this.tarjetasComboBox.labelColor = MyColors.grayInput;
                CybenoBlackBoldTextBox labelNumero = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                labelNumero.create(this.pantalla.getEtiqueta("labelTarjeta").valor, this.ActualDimentions.x * 0.35f, Margins.MARGIN_LEFT_FORMS, 0);
                labelNumero.FontSize = 0.08f;
                labelNumero.FontColor = MyColors.grayText;
                labelNumero.AligmentMode = AlignmentMode.Left;
                labelNumero.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                this.GridTarjetas.addChildren(0, 0, labelNumero);
                this.GridTarjetas.addChildren(1, 0, this.tarjetasComboBox);
                #endregion
            }
            #region Campos
            // For a monthly subscription being edited, the preselected day is taken from the next
            // execution date instead of the stored dia_recurrencia. An unparsable date falls back
            // to today's day. For example, a next execution on the 15th preselects day 15.
            if (viaEditar && suscripcionPaquete.tipo_recurrencia == 3)
            {
                DateTime fechaProxima;
                if (!DateTime.TryParse(suscripcionPaquete.fecha_proxima_ejecucion, out fechaProxima))
                {
                    fechaProxima = DateTime.Now;
                }
                suscripcionPaquete.dia_recurrencia = fechaProxima.Day;
            }
            #region Labels
            CybenoBlackBoldTextBox NombreLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            NombreLabel.create(paquete.nombre, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            NombreLabel.MarginProperty.Top = Margins.MARGIN_TOP;
            NombreLabel.FontColor = MyColors.grayText;
            this.menu.Add(NombreLabel);
            CybenoBlackTextBox DescripcionLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
            DescripcionLabel.create(paquete.descripcion, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            DescripcionLabel.MarginProperty.Top = Margins.MARGIN_TOP;
            DescripcionLabel.FontColor = MyColors.grayText;
            this.menu.Add(DescripcionLabel);
            CybenoBlackBoldTextBox PrecioLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            // The visible price uses preciof, while the balance check in the gift flow compares
            // against precio.
            PrecioLabel.create(string.Format("{0} {1}", (new EtiquetasModel(CodPantalla.paquetesDisponibles, "precioPaquete")).valor, paquete.preciof), this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            PrecioLabel.MarginProperty.Top = Margins.MARGIN_TOP;
            PrecioLabel.FontColor = MyColors.grayText;
            this.menu.Add(PrecioLabel);
            CybenoBlackTextBox avisoCompraLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
            avisoCompraLabel.create(this.pantalla.getEtiqueta("avisoCompra").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            avisoCompraLabel.FontSize = 0.07f;
            avisoCompraLabel.MarginProperty.Top = Margins.MARGIN_TOP;
            avisoCompraLabel.FontColor = MyColors.grayText;
            this.menu.Add(avisoCompraLabel);
            #endregion
            // Gift flow: only a phone number and a send button are built, so the schedule
            // dropdowns stay null on this page.
            if (tercero)
            {
                // The form collects the validators for the phone input so that the send handler
                // can check them together and report the first failing message.
                Form tercerForm = new Form();
                #region Telefono
                StaticGrid stack = MyGameObject.Instantiate<Gui3D.Controls.StaticGrid>();
                stack.create(2, 1);
                stack.MarginProperty.Top = 0.05f;
                CybenoBlackBoldTextBox numeroLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                numeroLabel.create(this.pantalla.getEtiqueta("labelTelefonoTercero").valor, this.ActualDimentions.x * 0.35f, Margins.MARGIN_LEFT_FORMS, 0);
                numeroLabel.FontSize = 0.08f;
                numeroLabel.AligmentMode = AlignmentMode.Left;
                numeroLabel.FontColor = MyColors.grayText;
                numeroLabel.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                stack.addChildren(0, 0, numeroLabel);

                this.telTercero = MyGameObject.Instantiate<MyCybenoTextInput>();
                this.telTercero.create(MyCybenoTextInput.BackgroundColor.Gray);
                this.telTercero.InputTypeProperty = MyCybenoTextInput.InputType.Numeric;
                stack.addChildren(1, 0, this.telTercero);
                tercerForm.addValidator(this.telTercero, new RequiredValidator(pantalla.getEtiqueta("errorTelefonoTerceroVacio").valor));
                tercerForm.addValidator(this.telTercero, new NumberValidator(pantalla.getEtiqueta("errorTelefonoTercero").valor));
                // Minimum and maximum are both the country's maxNumero, so the number must have
                // exactly that length. For example, with maxNumero 8, a 7-digit number is rejected
                // with the same message used for non-numeric input.
                tercerForm.addValidator(this.telTercero, new LengthValidator(paisModel.maxNumero, paisModel.maxNumero, pantalla.getEtiqueta("errorTelefonoTercero").valor));
                this.menu.Add(stack);
                #endregion
                MyColorButton botonGrande = MyGameObject.Instantiate<MyColorButton>();
                botonGrande.create(this.pantalla.getEtiqueta("botonEnviarPaqueteTercero").valor, MyColorButton.ButtonColor.Green, 0.74f);
                botonGrande.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
                botonGrande.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                {
                    // Nothing is sent until every validator passes and the user accepts the
                    // question, whose template has @paquete replaced by the package name and
                    // @numero by the typed phone number.
                    if (tercerForm.isValid())
                    {
                        String mensajeConfirmacion = this.pantalla.getEtiqueta("labelPreguntaPaqueteTercero").valor.Replace("@paquete", paquete.nombre).Replace("@numero", this.telTercero.Text);
                        MyMessageBox.Question(mensajeConfirmacion).Callback += (bool response) =>
                        {
                            if (response)
                            {
                                // Only devices with codEquipo 3 check the prepaid balance before
                                // sending the gift; every other value sends the gift request
                                // directly.
                                if (Session.codEquipo == 3)
                                {
                                    #region Request
                                    RequestSaldoPrepago requestSaldoPrepago = null;
                                    requestSaldoPrepago = new RequestSaldoPrepago(Urls.getUrlSaldoPrepago(), () =>
                                    {
                                        // The null check guards the captured variable, which is
                                        // assigned only once the constructor returns.
                                        if (requestSaldoPrepago != null)
                                        {
                                            RequestSaldoPrepago.RootObject rootObject = (RequestSaldoPrepago.RootObject)requestSaldoPrepago.rootObject;
                                            // The balance is the sum over all bags. A bag with a
                                            // blank or null saldo adds nothing, and one whose text
                                            // fails to parse adds 0 because the exception is
                                            // swallowed. For example, two bags that parse to 2.5
                                            // and 3 give a balance of 5.5, and a package with
                                            // precio 6 is then refused.
                                            float saldo = 0.0f;
                                            if (rootObject.bolsas != null)
                                            {
                                                foreach (RequestSaldoPrepago.Bolsa bolsa in rootObject.bolsas)
                                                {
                                                    float saldoTmp = 0.0f;
                                                    if (bolsa.saldo != null && bolsa.saldo.Trim().Length > 0)
                                                    {
                                                        try
                                                        {
                                                            // The text is first passed through
                                                            // MyHelpers.obtenerNumeroRegExp and then parsed with
                                                            // the invariant culture, so a dot is the decimal
                                                            // separator whatever the device locale.
                                                            saldoTmp = float.Parse(MyHelpers.obtenerNumeroRegExp(bolsa.saldo), System.Globalization.CultureInfo.InvariantCulture);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                        }
                                                        saldo += saldoTmp;
                                                    }
                                                }
                                            }
                                            MyHelpers.WriteLog("SALDO DISPONIBLE = " + saldo + " PRECIO PAQUETE = " + paquete.precio);
                                            // When the package costs more than the balance, the
                                            // purchase is not sent. Closing the notification opens
                                            // the balance purchase page, but only if its label
                                            // text is not blank and the company has the
                                            // compraSaldo permission.
                                            if (paquete.precio > saldo)
                                            {
                                                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraError").valor, "Aceptar", "Cybeno").Callback += (bool response2) =>
                                                {
                                                    EtiquetasModel etiquetaVerRecargaActivada = new EtiquetasModel(CodPantalla.recargas, "compraSaldo");
                                                    if (etiquetaVerRecargaActivada.valor.Trim().Length > 0 && PermisosEmpresas.tienePermisoEtiqueta("compraSaldo"))
                                                    {
                                                        etiquetaVerRecargaActivada.GoToPage();
                                                    }
                                                };
                                            }
                                            else
                                            {
                                                #region Request
                                                // The package code and the target phone go into the
                                                // URL. On success, navigation returns to the page
                                                // index kept in Bootstrap.Script.
                                                new RequestCompraTerceros(Urls.getUrlPaquetesTerceros(paquete.codPaquete.ToString(), this.telTercero.Text), () =>
                                                {
                                                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
                                                }, new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraLoading").valor);
                                                #endregion
                                            }
                                        }
                                    }, new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraLoading").valor, true);
                                    #endregion
                                }
                                else
                                {
                                    #region Request
                                    new RequestCompraTerceros(Urls.getUrlPaquetesTerceros(paquete.codPaquete.ToString(), this.telTercero.Text), () =>
                                    {
                                        Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
                                    }, new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraLoading").valor);
                                    #endregion
                                }
                            }
                        };
                    }
                    else
                    {
                        // A failed validation shows only the first error message, and nothing is
                        // shown if that message is blank.
                        String primerError = tercerForm.getFirstErrorMessage();
                        if (primerError.Trim().Length > 0)
                        {
                            MyMessageBox.Notification(primerError, "Aceptar", "Cybeno");
                        }
                    }
                };
                this.menu.Add(botonGrande);
            }
            else
            {
                // Schedule flow. These two labels are declared early and set to null so that the
                // frequency handler registered below can capture them; they are assigned before
                // create returns.
                CybenoBlackBoldTextBox diasLabel = null;
                CybenoBlackTextBox diasDerechoLabel = null;
                CybenoBlackTextBox recurrenteInfoLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
                recurrenteInfoLabel.create(this.pantalla.getEtiqueta("labelInstruccionesComprasRecurrentes").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                recurrenteInfoLabel.MarginProperty.Top = Margins.MARGIN_TOP;
                recurrenteInfoLabel.MarginProperty.Bottom = Margins.MARGIN_TOP;
                recurrenteInfoLabel.FontColor = MyColors.grayText;
                this.menu.Add(recurrenteInfoLabel);
                StaticGrid stackFrecuencia = MyGameObject.Instantiate<Gui3D.Controls.StaticGrid>();
                stackFrecuencia.create(2, 1);
                CybenoBlackBoldTextBox frecuenciaLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                frecuenciaLabel.create(this.pantalla.getEtiqueta("labelFrecuencia").valor, this.ActualDimentions.x * 0.35f, Margins.MARGIN_LEFT_FORMS, 0);
                frecuenciaLabel.FontSize = 0.08f;
                frecuenciaLabel.AligmentMode = AlignmentMode.Left;
                frecuenciaLabel.FontColor = MyColors.grayText;
                frecuenciaLabel.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                stackFrecuencia.addChildren(0, 0, frecuenciaLabel);
                List<BaseDropDown.DropDownOption> customer_frecuencia = new List<BaseDropDown.DropDownOption>();
                // Keys "0" to "3" follow the order daily, weekly, fortnightly and monthly given by
                // the label keys. A new subscription starts on "0", an edited one on its
                // tipo_recurrencia.
                customer_frecuencia.Add(new BaseDropDown.DropDownOption("0", this.pantalla.getEtiqueta("labelDiario").valor));
                customer_frecuencia.Add(new BaseDropDown.DropDownOption("1", this.pantalla.getEtiqueta("labelSemanal").valor));
                customer_frecuencia.Add(new BaseDropDown.DropDownOption("2", this.pantalla.getEtiqueta("labelQuincenal").valor));
                customer_frecuencia.Add(new BaseDropDown.DropDownOption("3", this.pantalla.getEtiqueta("labelMensual").valor));
                this.frecuenciaComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(customer_frecuencia, !viaEditar ? "0" : suscripcionPaquete.tipo_recurrencia + string.Empty, null, BaseDropDown.ButtonConfiguration.SimpleBlue);
                this.frecuenciaComboBox.setKey(!viaEditar ? "0" : suscripcionPaquete.tipo_recurrencia + string.Empty);
                this.frecuenciaComboBox.labelColor = MyColors.grayInput;
                this.frecuenciaComboBox.MarginProperty.Bottom = 0.02f;

                stackFrecuencia.addChildren(1, 0, this.frecuenciaComboBox);
                this.menu.Add(stackFrecuencia);

                VerticalStack diaVertical = MyGameObject.Instantiate<Gui3D.Controls.VerticalStack>();
                diaVertical.VerticalAligment = Gui3D.Controls.VerticalStack.VerticalAligmentOption.Bottom;
                diaVertical.HorizontalAligment = Gui3D.Controls.VerticalStack.HorizontalAligmentOption.Left;
                Gui3D.Controls.HorizontalStack diaStack = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack>();
                // The handler captures diaComboBox, dropCantidad and the two labels, which are
                // assigned further below. It rebuilds the day list on each change: weekdays for
                // keys "0", "1" and "2", days 1 to 30 for any other key, each time selecting "1".
                // So a day picked before the frequency change is lost.
                this.frecuenciaComboBox.ValueChangedEvent += (SingleSpriteDropDown sender) =>
                {
                    if (this.frecuenciaComboBox.chosenKey == "1" || this.frecuenciaComboBox.chosenKey == "2" || this.frecuenciaComboBox.chosenKey == "0")
                    {
                        Dictionary<string, string> opcionesDia = new Dictionary<string, string>();
                        opcionesDia.Add("1", this.pantalla.getEtiqueta("labelDomingo").valor);
                        opcionesDia.Add("2", this.pantalla.getEtiqueta("labelLunes").valor);
                        opcionesDia.Add("3", this.pantalla.getEtiqueta("labelMartes").valor);
                        opcionesDia.Add("4", this.pantalla.getEtiqueta("labelMiercoles").valor);
                        opcionesDia.Add("5", this.pantalla.getEtiqueta("labelJueves").valor);
                        opcionesDia.Add("6", this.pantalla.getEtiqueta("labelViernes").valor);
                        opcionesDia.Add("7", this.pantalla.getEtiqueta("labelSabado").valor);
                        this.diaComboBox.setOptions(opcionesDia, "1");
                    }
                    else
                    {
                        Dictionary<string, string> opcionesDia = new Dictionary<string, string>();
                        for (int i = 1; i <= 30; i++)
                        {
                            opcionesDia.Add(i + string.Empty, i.ToString("00"));
                        }
                        this.diaComboBox.setOptions(opcionesDia, "1");
                    }
                    this.frecuenciaComboBox.resetValues = false;
                    // Daily frequency hides the day selector and shows the day count. Its label
                    // reads as an expiration when editing and as a day count when creating, and
                    // the info text next to the count is shown only when editing. Any other
                    // frequency shows the day selector and hides the count and its info text.
                    if (sender.chosenKey == "0")
                    {
                        if (this.viaEditar)
                        {
                            diasLabel.Text = this.pantalla.getEtiqueta("labelVencimientoDiario").valor;
                        }
                        else
                        {
                            diasLabel.Text = this.pantalla.getEtiqueta("labelCantidadDias").valor;
                        }
                        this.diaComboBox.Hidden = true;
                        this.dropCantidad.Hidden = false;
                        if (this.viaEditar)
                        {
                            diasDerechoLabel.Hidden = false;
                        }
                    }
                    else
                    {
                        diasLabel.Text = this.pantalla.getEtiqueta("labelDia").valor;
                        this.diaComboBox.Hidden = false;
                        this.dropCantidad.Hidden = true;
                        diasDerechoLabel.Hidden = true;
                    }
                    // The menu is refreshed and re-centered because hiding and showing controls
                    // changes the height of the layout.
                    this.menu.refresh();
                    this.menu.correctCenter(false);
                };
                diaStack.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Left;
                diasLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                diasLabel.create(!viaEditar ? this.pantalla.getEtiqueta("labelDia").valor : this.pantalla.getEtiqueta("labelVencimientoDiario").valor, this.ActualDimentions.x * 0.35f, Margins.MARGIN_LEFT_FORMS, 0);
                diasLabel.FontSize = 0.08f;
                diasLabel.FontColor = MyColors.grayText;
                diasLabel.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                diaStack.AddChildren(diasLabel);
                List<BaseDropDown.DropDownOption> customer_dia = new List<BaseDropDown.DropDownOption>();
                // The initial day list must match the starting frequency. A new subscription gets
                // weekdays. An edit gets weekdays for types 1, 2 and 4, and days 1 to 30 for any
                // other type, including 0, whose day selector is hidden anyway.
                if (!viaEditar)
                {
                    customer_dia.Add(new BaseDropDown.DropDownOption("1", this.pantalla.getEtiqueta("labelDomingo").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("2", this.pantalla.getEtiqueta("labelLunes").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("3", this.pantalla.getEtiqueta("labelMartes").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("4", this.pantalla.getEtiqueta("labelMiercoles").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("5", this.pantalla.getEtiqueta("labelJueves").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("6", this.pantalla.getEtiqueta("labelViernes").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("7", this.pantalla.getEtiqueta("labelSabado").valor));
                }
                else if (suscripcionPaquete.tipo_recurrencia == 1 || suscripcionPaquete.tipo_recurrencia == 2 || suscripcionPaquete.tipo_recurrencia == 4)
                {
                    customer_dia.Add(new BaseDropDown.DropDownOption("1", this.pantalla.getEtiqueta("labelDomingo").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("2", this.pantalla.getEtiqueta("labelLunes").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("3", this.pantalla.getEtiqueta("labelMartes").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("4", this.pantalla.getEtiqueta("labelMiercoles").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("5", this.pantalla.getEtiqueta("labelJueves").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("6", this.pantalla.getEtiqueta("labelViernes").valor));
                    customer_dia.Add(new BaseDropDown.DropDownOption("7", this.pantalla.getEtiqueta("labelSabado").valor));
                }
                else
                {
                    for (int i = 0; i < 30; i++)
                    {
                        customer_dia.Add(new BaseDropDown.DropDownOption(i + 1 + string.Empty, (i + 1).ToString("00")));
                    }
                }
                // A new subscription starts on key "1"; an edit selects dia_recurrencia, which for
                // monthly edits was already replaced by the next execution day above.
                this.diaComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(customer_dia, !viaEditar ? "1" : suscripcionPaquete.dia_recurrencia + string.Empty, null, BaseDropDown.ButtonConfiguration.SimpleBlue);                
                this.diaComboBox.setKey(!viaEditar ? "1" : suscripcionPaquete.dia_recurrencia + string.Empty);
                this.diaComboBox.MarginProperty.Bottom = 0.02f;
                this.diaComboBox.labelColor = MyColors.grayInput;
                diaStack.AddChildren(this.diaComboBox);
                List<BaseDropDown.DropDownOption> numeroDiasList = new List<BaseDropDown.DropDownOption>();
                // The count runs from 1 to 31. When editing, it starts on the remaining days if
                // those are above 0, otherwise on "1"; for example, 12 remaining days select "12".
                for (int i = 1; i <= 31; i++)
                {
                    numeroDiasList.Add(new BaseDropDown.DropDownOption(i.ToString(), i.ToString()));
                }
                this.dropCantidad = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(numeroDiasList, "1", null, BaseDropDown.ButtonConfiguration.SmallWhite);
                this.dropCantidad.setKey(viaEditar ? suscripcionPaquete.dias_restantes > 0 ? suscripcionPaquete.dias_restantes.ToString() : "1" : "1");
                this.dropCantidad.MarginProperty.Bottom = this.diaComboBox.MarginProperty.Bottom;
                this.dropCantidad.MarginProperty.Left = 0.01f;
                this.dropCantidad.labelColor = MyColors.grayInput;
                diaStack.AddChildren(this.dropCantidad);
                diasDerechoLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
                diasDerechoLabel.Text = this.pantalla.getEtiqueta("infoDias").valor;
                diasDerechoLabel.FontSize = 0.08f;
                diasDerechoLabel.FontColor = MyColors.grayText;
                diasDerechoLabel.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                diaStack.AddChildren(diasDerechoLabel);
                // The day row gets the same width as the frequency row so that both rows line up.
                diaStack.ActualDimentions = new Vector3(stackFrecuencia.ActualDimentions.x, diaStack.ActualDimentions.y, diaStack.ActualDimentions.z);
                diaVertical.AddChildren(diaStack);
                this.menu.Add(diaVertical);
                // Sets the initial visibility without firing the frequency handler. A new
                // subscription starts daily, so it shows the count with the day count label. An
                // edit shows the count and info text for type 0 and the day selector for every
                // other type.
                if (!viaEditar)
                {
                    this.diaComboBox.Hidden = true;
                    diasLabel.Text = this.pantalla.getEtiqueta("labelCantidadDias").valor;
                    diasDerechoLabel.Hidden = true;
                }
                else if (suscripcionPaquete.tipo_recurrencia == 0)
                {
                    diasLabel.Text = this.pantalla.getEtiqueta("labelVencimientoDiario").valor;
                    this.diaComboBox.Hidden = true;
                    this.dropCantidad.Hidden = false;
                    diasDerechoLabel.Hidden = false;
                }
                else
                {
                    diasLabel.Text = this.pantalla.getEtiqueta("labelDia").valor;
                    this.diaComboBox.Hidden = false;
                    this.dropCantidad.Hidden = true;
                    diasDerechoLabel.Hidden = true;
                }
                // The grid has two rows when editing, hour and state, and one row with only the
                // hour otherwise.
                StaticGrid gridHoraEstado = MyGameObject.Instantiate<Gui3D.Controls.StaticGrid>();
                if (viaEditar)
                {
                    gridHoraEstado.create(2, 2);
                }
                else
                {
                    gridHoraEstado.create(2, 1);
                }
                #region Hora
                CybenoBlackBoldTextBox horaLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                horaLabel.create(this.pantalla.getEtiqueta("labelHora").valor, this.ActualDimentions.x * 0.35f, Margins.MARGIN_LEFT_FORMS, 0);
                horaLabel.FontSize = 0.08f;
                horaLabel.FontColor = MyColors.grayText;
                horaLabel.AligmentMode = AlignmentMode.Left;
                horaLabel.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                gridHoraEstado.addChildren(0, 0, horaLabel);
                List<BaseDropDown.DropDownOption> horaOption = new List<BaseDropDown.DropDownOption>();
                // Hour options come from the country's configured hours. Each key is the hour
                // padded to two digits, so hour 8 becomes "08", and each text is the hour's
                // formato. A new subscription starts at "08"; an edit formats hora_recurrencia the
                // same way, so the keys match.
                foreach (HorasPaquetesModel hora in HorasPaquetesModel.getHoras(Session.codPais))
                {
                    horaOption.Add(new BaseDropDown.DropDownOption(string.Format("{0:00}", hora.hora), hora.formato));
                }
                this.horaComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(horaOption, !viaEditar ? "08" : string.Format("{0:00}", suscripcionPaquete.hora_recurrencia), null, BaseDropDown.ButtonConfiguration.SimpleBlue);
                this.horaComboBox.setKey(!viaEditar ? "08" : string.Format("{0:00}", suscripcionPaquete.hora_recurrencia));
                this.horaComboBox.MarginProperty.Bottom = 0.02f;
                this.horaComboBox.labelColor = MyColors.grayInput;
                gridHoraEstado.addChildren(1, 0, this.horaComboBox);
                #endregion
                if (viaEditar)
                {
                    #region Estado Recurrencia
                    CybenoBlackBoldTextBox estadoLabel = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    estadoLabel.create(this.pantalla.getEtiqueta("labelEstado").valor, this.ActualDimentions.x * 0.35f, Margins.MARGIN_LEFT_FORMS, 0);
                    estadoLabel.FontSize = 0.08f;
                    estadoLabel.FontColor = MyColors.grayText;
                    estadoLabel.MarginProperty.Bottom = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                    gridHoraEstado.addChildren(0, 1, estadoLabel);
                    List<BaseDropDown.DropDownOption> estadoOptions = new List<BaseDropDown.DropDownOption>();
                    estadoOptions.Add(new BaseDropDown.DropDownOption("ALTA", this.pantalla.getEtiqueta("labelActivo").valor));
                    estadoOptions.Add(new BaseDropDown.DropDownOption("BAJA", this.pantalla.getEtiqueta("labelInactivo").valor));
                    // The stored estado is selected directly as the key, so it must be "ALTA" or
                    // "BAJA" to match an option.
                    this.estadoComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(estadoOptions, suscripcionPaquete.estado, null, BaseDropDown.ButtonConfiguration.SimpleBlue);
                    this.estadoComboBox.setKey(suscripcionPaquete.estado);
                    this.estadoComboBox.MarginProperty.Bottom = 0.02f;
                    this.estadoComboBox.labelColor = MyColors.grayInput;
                    gridHoraEstado.addChildren(1, 1, this.estadoComboBox);
                    #endregion
                }
                this.menu.Add(gridHoraEstado);

                //boton GUARDAR
                MyColorButton botonGuardar = MyGameObject.Instantiate<MyColorButton>();
                botonGuardar.create(this.pantalla.getEtiqueta("botonGuardar").valor, MyColorButton.ButtonColor.Blue, menu.ActualDimentions.x * 0.35f);
                botonGuardar.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
                botonGuardar.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                {
                    // The daily question is chosen by comparing the visible frequency text, not
                    // its key, with "DIARIO" ignoring case. The other template is used for every
                    // other frequency.
                    String mensajeConfirmacion = this.frecuenciaComboBox.ChosenValue.ToUpperInvariant().Equals("DIARIO") ? new EtiquetasModel(CodPantalla.compraPaquetes, "preguntaSuscripcionDiaria").valor : new EtiquetasModel(CodPantalla.compraPaquetes, "labelConfirmacionPaquete").valor;
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@paquete", paquete.nombre);
                    #region Validar estado
                    // @estado gets the activate text for a new subscription or an edit kept at
                    // ALTA, and the deactivate text for an edit set to BAJA.
                    if (viaEditar)
                    {
                        if (this.estadoComboBox.chosenKey.Equals("ALTA"))
                        {
                            mensajeConfirmacion = mensajeConfirmacion.Replace("@estado", new EtiquetasModel(CodPantalla.compraPaquetes, "labelActivar").valor);
                        }
                        else
                        {
                            mensajeConfirmacion = mensajeConfirmacion.Replace("@estado", new EtiquetasModel(CodPantalla.compraPaquetes, "labelDesactivar").valor);
                        }
                    }
                    else
                    {
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@estado", new EtiquetasModel(CodPantalla.compraPaquetes, "labelActivar").valor);
                    }
                    #endregion
                    #region Validar frecuencia
                    // Only the daily frequency fills @dias, with the chosen day count; other
                    // templates keep any @dias marker as it is.
                    if (this.frecuenciaComboBox.chosenKey.Equals("0"))
                    {
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@dias", this.dropCantidad.ChosenValue);
                    }
                    #endregion
                    MyMessageBox.Question(mensajeConfirmacion).Callback += (bool response3) =>
                    {
                        if (response3)
                        {
                            #region Request
                            RequestGuardarSuscripcion request = null;
                            String url = String.Empty;
                            // A new subscription passes -999 and the package code where an edit
                            // passes the existing subscription and package ids, and always sends
                            // "ALTA" as its state. The day argument is the day count for daily
                            // frequency and the day key otherwise. The value 0 passed just before
                            // the card token marks this first attempt.
                            if (!viaEditar)
                            {
                                url = Urls.getUrlGuardarSuscripcion(-999, Session.codPais, paquete.codPaquete, Session.codCliente, Session.numAbonado, Session.telefono, Session.codEquipo, "ALTA", this.frecuenciaComboBox.chosenKey, this.frecuenciaComboBox.chosenKey == "0" ? this.dropCantidad.ChosenValue : this.diaComboBox.chosenKey, this.horaComboBox.chosenKey, 0, this.tarjetasComboBox != null ? this.tarjetasComboBox.chosenKey : "null");
                            }
                            else
                            {
                                url = Urls.getUrlGuardarSuscripcion(suscripcionPaquete.tcamtsuscripcionpaqueteid, Session.codPais, suscripcionPaquete.tcamtpaqueteid, Session.codCliente, Session.numAbonado, Session.telefono, Session.codEquipo, this.estadoComboBox.chosenKey, this.frecuenciaComboBox.chosenKey, this.frecuenciaComboBox.chosenKey == "0" ? this.dropCantidad.ChosenValue : this.diaComboBox.chosenKey, this.horaComboBox.chosenKey, 0, this.tarjetasComboBox != null ? this.tarjetasComboBox.chosenKey : "null");
                            }
                            request = new RequestGuardarSuscripcion(url, () =>
                            {
                                // The result is read only when the request and its parsed response
                                // exist; otherwise nothing more happens on this tap.
                                if (request != null && request.rootObject != null)
                                {
                                    RequestGuardarSuscripcion.RootObject rootObject = (RequestGuardarSuscripcion.RootObject)request.rootObject;
                                    #region Rellamar al servicio si debe cobrar
                                    // Result code -5555 triggers a second call. An edit that
                                    // deactivates the subscription skips the question and shows
                                    // the final message at once. Otherwise the service's
                                    // description is shown as a question, and the same URL is sent
                                    // again with 1 if the user accepts or 2 if they decline.
                                    if (rootObject.mensaje.codResultado.Equals("-5555"))
                                    {
                                        if (viaEditar && this.estadoComboBox.chosenKey.Equals("BAJA"))
                                        {
                                            this.mostrarConfirmacionMensaje(rootObject);
                                        }
                                        else
                                        {
                                            MyMessageBox.Question(String.Format("{0}", rootObject.mensaje.descripcion)).Callback += (bool response) =>
                                            {
                                                // Kept on the page so mostrarConfirmacionMensaje can
                                                // decide, after the retry completes, whether to
                                                // append the purchase outcome.
                                                this.compraDirecta = response;
                                                String urlRetry = string.Empty;
                                                if (!viaEditar)
                                                {
                                                    urlRetry = Urls.getUrlGuardarSuscripcion(-999, Session.codPais, paquete.codPaquete, Session.codCliente, Session.numAbonado, Session.telefono, Session.codEquipo, "ALTA", this.frecuenciaComboBox.chosenKey, this.frecuenciaComboBox.chosenKey == "0" ? this.dropCantidad.ChosenValue : this.diaComboBox.chosenKey, this.horaComboBox.chosenKey, response ? 1 : 2, this.tarjetasComboBox != null ? this.tarjetasComboBox.chosenKey : "null");
                                                }
                                                else
                                                {
                                                    urlRetry = Urls.getUrlGuardarSuscripcion(suscripcionPaquete.tcamtsuscripcionpaqueteid, Session.codPais, suscripcionPaquete.tcamtpaqueteid, Session.codCliente, Session.numAbonado, Session.telefono, Session.codEquipo, this.estadoComboBox.chosenKey, this.frecuenciaComboBox.chosenKey, this.frecuenciaComboBox.chosenKey == "0" ? this.dropCantidad.ChosenValue : this.diaComboBox.chosenKey, this.horaComboBox.chosenKey, response ? 1 : 2, this.tarjetasComboBox != null ? this.tarjetasComboBox.chosenKey : "null");
                                                }
                                                RequestGuardarSuscripcion requestRetry = null;
                                                requestRetry = new RequestGuardarSuscripcion(urlRetry, () =>
                                                {
                                                    // The retry's response goes straight to the final
                                                    // message.
                                                    mostrarConfirmacionMensaje((RequestGuardarSuscripcion.RootObject)requestRetry.rootObject);
                                                }, new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraLoading").valor);
                                            };
                                        }
                                    }
                                    else
                                    {
                                        // Any other result code goes straight to the final message
                                        // without a second call.
                                        mostrarConfirmacionMensaje(rootObject);
                                    }
                                    #endregion
                                }
                            }, new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraLoading").valor);
                            #endregion
                        }
                    };
                };
                #endregion
                // With the card section enabled, the card grid is added here, below the hour row,
                // and the save button shares a row with the payment methods button; otherwise the
                // save button stands alone.
                if (!tercero && this.paquete.aplicaCompraRecurrenteyTarjetaCredito == 1)
                {
                    this.menu.Add(this.GridTarjetas);
                    HorizontalStack stack = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack>();
                    this.formasPagoButton = MyGameObject.Instantiate<MyColorButton>();
                    this.formasPagoButton.create(this.pantalla.getEtiqueta("botonMisFormasDePago").valor, MyColorButton.ButtonColor.Blue, this.menu.ActualDimentions.x * 0.35f);
                    this.formasPagoButton.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
                    this.formasPagoButton.MarginProperty.Right = 0.04f;
                    this.formasPagoButton.Hidden = false;
                    // Hidden is false, but the game object starts inactive, so the button is not
                    // shown until the tab callback activates it.
                    this.formasPagoButton.gameObject.SetActive(false);
                    this.formasPagoButton.TapEvent += (MyGameObject sender, System.EventArgs e) =>
                    {
                        // A user without an account, in a session where SesionConMC is true, is
                        // asked to create an account first. Declining does nothing, and accepting
                        // opens registration with the session phone number.
                        if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC)
                        {
                            MyMessageBox preguntaGuardadoDatos = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                            preguntaGuardadoDatos.Callback += delegate (Boolean response)
                            {
                                if (response)
                                {
                                    RegistroUsuario page = MyGameObject.Instantiate<RegistroUsuario>();
                                    page.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
                                    Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                                }
                            };
                        }
                        else
                        {
                            // The payment methods page receives the card list this page was built
                            // with. When the user comes back, navigatedBackToPage reloads the
                            // cards from the service.
                            MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, (Type t) =>
                            {
                                MisFormasPagoPage page = MyGameObject.Instantiate<MisFormasPagoPage>();
                                page.create(tarjetasTokenizadas);
                                Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
                            });
                        }
                    };
                    stack.AddChildren(this.formasPagoButton);
                    stack.AddChildren(botonGuardar);
                    this.menu.Add(stack);
                }
                else
                {
                    this.menu.Add(botonGuardar);
                }
            }
            // The menu is attached only after all its children are in place, then the page is
            // centered.
            this.AddChildren(this.menu);
            this.correctCenter(false);
        }
        #endregion
        private void mostrarConfirmacionMensaje(RequestGuardarSuscripcion.RootObject rootObject)
        {
            String mensajeConfirmacion = string.Empty;
            DateTime fechaProxima = DateTime.Now;
            // The try block also covers a response without a paquete object, whose exception is
            // swallowed so that the message is still shown.
            try
            {
                DateTime.TryParse(rootObject.paquete.fecha_proxima_ejecucion, out fechaProxima);
            }
            catch (Exception ex)
            {
            }
            #region Compose mensaje
            #region Validar estado
            // Deactivating during an edit uses the cancellation template with only the package
            // name. Every other case uses the daily template or the general template, depending on
            // whether the frequency key is "0".
            if (viaEditar)
            {
                if (this.estadoComboBox.chosenKey.Equals("ALTA"))
                {
                    if (this.frecuenciaComboBox.chosenKey.Equals("0"))
                    {
                        mensajeConfirmacion = this.pantalla.getEtiqueta("mensajeConfirmacionPaqueteDiario").valor;
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@paquete", paquete.nombre);
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@valor", this.frecuenciaComboBox.ChosenValue);
                        // The date is written as day/month/year without zero padding; for example,
                        // day 5 of month 3 becomes 5/3/ followed by the year.
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@fecha", string.Format("{0}/{1}/{2}", fechaProxima.Day, fechaProxima.Month, fechaProxima.Year));
                    }
                    else
                    {
                        mensajeConfirmacion = this.pantalla.getEtiqueta("mensajeConfirmacionPaquete").valor;
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@paquete", paquete.nombre);
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@valor", this.frecuenciaComboBox.ChosenValue);
                        // @dia gets the visible day text, such as a weekday name or a two-digit
                        // day like "07", not the key.
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@dia", this.diaComboBox.ChosenValue);
                        mensajeConfirmacion = mensajeConfirmacion.Replace("@fecha", string.Format("{0}/{1}/{2}", fechaProxima.Day, fechaProxima.Month, fechaProxima.Year));
                    }
                }
                else
                {
                    mensajeConfirmacion = this.pantalla.getEtiqueta("mensajeCancelacionPaquete").valor;
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@valor", paquete.nombre);
                }
            }
            else
            {
                if (this.frecuenciaComboBox.chosenKey.Equals("0"))
                {
                    mensajeConfirmacion = this.pantalla.getEtiqueta("mensajeConfirmacionPaqueteDiario").valor;
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@paquete", paquete.nombre);
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@valor", this.frecuenciaComboBox.ChosenValue);
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@fecha", string.Format("{0}/{1}/{2}", fechaProxima.Day, fechaProxima.Month, fechaProxima.Year));
                }
                else
                {
                    mensajeConfirmacion = this.pantalla.getEtiqueta("mensajeConfirmacionPaquete").valor;
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@paquete", paquete.nombre);
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@valor", this.frecuenciaComboBox.ChosenValue);
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@dia", this.diaComboBox.ChosenValue);
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@fecha", string.Format("{0}/{1}/{2}", fechaProxima.Day, fechaProxima.Month, fechaProxima.Year));
                }
            }
            #endregion
            #region Resultado de la validacion
            // The outcome line is appended only when the user accepted the -5555 retry question
            // during an edit that keeps the subscription at ALTA. A new subscription never gets
            // it, even after accepting that question.
            if (this.compraDirecta && viaEditar && this.estadoComboBox.chosenKey.Equals("ALTA"))
            {
                // For codEquipo 3, a missing balance is reported before the purchase result is
                // looked at. Other devices check only compraAplicada.
                if (Session.codEquipo == 3)
                {
                    if (rootObject.faltaDeSaldo)
                    {
                        mensajeConfirmacion = mensajeConfirmacion + "\n" + (new EtiquetasModel(CodPantalla.paquetesDisponibles, "botonCompraError").valor);
                    }
                    else
                    {
                        if (rootObject.compraAplicada)
                        {
                            mensajeConfirmacion = mensajeConfirmacion + "\n" + (this.pantalla.getEtiqueta("mensajePaqueteCompradoExitosamente").valor);
                        }
                        else
                        {
                            mensajeConfirmacion = mensajeConfirmacion + "\n" + (this.pantalla.getEtiqueta("mensajePaqueteError").valor);
                        }
                    }
                }
                else
                {
                    if (rootObject.compraAplicada)
                    {
                        mensajeConfirmacion = mensajeConfirmacion + "\n" + (this.pantalla.getEtiqueta("mensajePaqueteCompradoExitosamente").valor);
                    }
                    else
                    {
                        mensajeConfirmacion = mensajeConfirmacion + "\n" + (this.pantalla.getEtiqueta("mensajePaqueteError").valor);
                    }
                }
            }
            #endregion
            #endregion
            // Navigation back happens only from the notification callback, so the page stays
            // visible until the user closes the message.
            MyMessageBox.Notification(mensajeConfirmacion, "Aceptar", "Cybeno").Callback += delegate (Boolean response)
            {
                Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
            };
        }
    }
}
