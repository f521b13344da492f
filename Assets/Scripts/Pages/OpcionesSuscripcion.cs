/*
 * Builds the page where a user sets up or edits a recurring phone top-up and sends it to the
 * server. A caller runs one of the two create overloads. The overload that takes a server card
 * response turns it into TarjetaTokenizadaModel items and hands them to the list overload, which
 * lays out a two-column form of labels and dropdowns, links the frequency dropdown to the day
 * selectors, and attaches validators and button handlers. The card list and the card dropdown live
 * in fields that create fills, and navigatedBackToPage later reloads them from the server, so
 * create has to run before the page is returned to. Saving posts the form to a create or an update
 * endpoint. For one result code it asks the user a question and sends the request again with an
 * apply-today flag.
 */
using UnityEngine;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Operacion;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Scripts.Pages
{
    /// <summary>
    /// Page for a recurring top-up. It builds its whole UI in create and refreshes only the card
    /// selector when the user comes back to it.
    /// </summary>
    public class OpcionesSuscripcion : MyPage
    {

        /// <summary>
        /// Every card from the latest load, active or not. The payment-methods button passes it on.
        /// create replaces it, and so does each card response in navigatedBackToPage.
        /// </summary>
        private List<TarjetaTokenizadaModel> tarjetasTokenizadas;
        /// <summary>
        /// Card selector built in create. navigatedBackToPage replaces its options from inside a
        /// request callback, so it must already exist when that callback runs.
        /// </summary>
        private SingleSpriteDropDown tarjetasComboBox;

        public OpcionesSuscripcion() : base(){

        }

        /// <summary>
        /// Reloads the user's cards from the server each time navigation returns to this page, then
        /// rebuilds the card selector and the card list field from the response.
        /// </summary>
        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            // Request body built from session values. Both endpoints below are sent this same
            // object.
            RequestConsultarTarjetasAfiliadas.PostRootObject post = new RequestConsultarTarjetasAfiliadas.PostRootObject()
            {
                canal = "ELREVAN",
                codArea = Session.codPais.ToString(),
                correoElectronico = Session.email,
                numTelefono = Session.telefono,
                token = Session.token,
                version = Session.versionApps
            };
            // The country-507 branch sends this string. The other branch serializes the same post
            // object again, which gives the same JSON.
            string requestJson = LitJson.JsonMapper.ToJson(post);
            // Both callbacks fill this list, and set the dropdown options from it when the response arrives.
            List<BaseDropDown.DropDownOption> forDropDown = new List<BaseDropDown.DropDownOption>();
            // Country code 507 uses one card-listing endpoint and response shape. Every other
            // country uses a second endpoint whose records name their fields differently
            // (destoken, emisor, tcppusuariotokenid).
            if (Session.codPais == 507)
            {
                // Declared as null first so the callback lambda can capture the variable and read
                // rootObject from the finished request.
                RequestConsultarTarjetasAfiliadas tarjetasRegistradasRequest = null;
                tarjetasRegistradasRequest = new RequestConsultarTarjetasAfiliadas(Urls.getUrlConsultarTarjetasAfiliadas(), () =>
                {
                    // A direct cast, so the response object must be a RootObject of this request
                    // type.
                    RequestConsultarTarjetasAfiliadas.RootObject tarjetasObject = (RequestConsultarTarjetasAfiliadas.RootObject)tarjetasRegistradasRequest.rootObject;
                    List<TarjetaTokenizadaModel> parseTarjetas = new List<TarjetaTokenizadaModel>();
                    // A null or empty card list skips the loop. The field then becomes an empty
                    // list and the selector is cleared.
                    if (tarjetasObject.tarjetas != null && tarjetasObject.tarjetas.Count > 0)
                    {
                        // Records with a null state are dropped entirely. This also keeps the
                        // ToUpperInvariant call below from getting null.
                        foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in tarjetasObject.tarjetas.Where(x => { return x.estado != null; }))
                        {
                            // Maps the server's card record onto the shared model. The selector's
                            // key, label and payload come from token, mascara and the model
                            // itself.
                            TarjetaTokenizadaModel nuevaTarjeta = new TarjetaTokenizadaModel()
                            {
                                estado = tarjeta.estado,
                                mascara = tarjeta.mascaraTarjeta,
                                nombreTitular = tarjeta.nombreTitular,
                                numeroTarjeta = tarjeta.numeroTarjeta,
                                tipoTarjeta = tarjeta.tipoTarjeta,
                                token = tarjeta.tokenTarjeta
                            };
                            // The match ignores case, so "activa" and "Activa" also count. Only
                            // such cards become choices, but every card with a state is still
                            // added to the list.
                            if (tarjeta.estado.ToUpperInvariant().Equals("ACTIVA"))
                            {
                                forDropDown.Add(new BaseDropDown.DropDownOption(nuevaTarjeta.token, nuevaTarjeta.mascara, nuevaTarjeta));
                            }
                            parseTarjetas.Add(nuevaTarjeta);
                        }
                    }
                    // Replaces the field so the payment-methods button passes on this fresh list
                    // and not the one given to create.
                    tarjetasTokenizadas = parseTarjetas;
                    // Selects the first active card, or an empty key when there is none. For
                    // example, with active tokens A then B, A is chosen.
                    tarjetasComboBox.setOptions(forDropDown, forDropDown.Count > 0 ? forDropDown[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
                    // Applies the same default through setKey, as every dropdown on this page does
                    // right after its options are set.
                    tarjetasComboBox.setKey(forDropDown.Count > 0 ? forDropDown[0].key : string.Empty);
                }, requestJson, new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }
            else
            {
                // Same pattern as the other branch: declared first so the callback can read the
                // request's rootObject.
                RequestConsultarTarjetasAfiliadasPGP requestTarjetasPGP = null;
                requestTarjetasPGP = new RequestConsultarTarjetasAfiliadasPGP(Urls.getUrlObtenerTarjetasAfiliadasPGP(), () =>
                {
                    // An 'as' cast. A response of another type gives null here, and the null check
                    // on the next use does not cover that.
                    RequestConsultarTarjetasAfiliadasPGP.RootObject tarjetasResult = requestTarjetasPGP.rootObject as RequestConsultarTarjetasAfiliadasPGP.RootObject;
                    List<TarjetaTokenizadaModel> parseTarjetas = new List<TarjetaTokenizadaModel>();

                    if (tarjetasResult.tarjetaRegistrada != null && tarjetasResult.tarjetaRegistrada.Count > 0)
                    {
                        foreach (RequestConsultarTarjetasAfiliadasPGP.TarjetaRegistrada tarjeta in tarjetasResult.tarjetaRegistrada.Where(x => { return x.estado != null; }))
                        {
                            // This endpoint gives no holder name. The mask comes from destoken,
                            // the card type from emisor, and tcppusuariotokenid is kept on the
                            // model.
                            TarjetaTokenizadaModel nuevaTarjeta = new TarjetaTokenizadaModel()
                            {
                                estado = tarjeta.estado,
                                mascara = tarjeta.destoken,
                                numeroTarjeta = tarjeta.num_tarjeta,
                                tcppusuariotokenid = tarjeta.tcppusuariotokenid,
                                tipoTarjeta = tarjeta.emisor,
                                token = tarjeta.token
                            };
                            // Same rule as the other endpoint: only states equal to ACTIVA,
                            // ignoring case, go into the selector.
                            if (tarjeta.estado.ToUpperInvariant().Equals("ACTIVA"))
                            {
                                forDropDown.Add(new BaseDropDown.DropDownOption(nuevaTarjeta.token, nuevaTarjeta.mascara, nuevaTarjeta));
                            }
                            parseTarjetas.Add(nuevaTarjeta);
                        }
                    }
                    // Same replacement of the list field and the selector as in the other branch.
                    tarjetasTokenizadas = parseTarjetas;
                    tarjetasComboBox.setOptions(forDropDown, forDropDown.Count > 0 ? forDropDown[0].key : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
                    tarjetasComboBox.setKey(forDropDown.Count > 0 ? forDropDown[0].key : string.Empty);
                }, LitJson.JsonMapper.ToJson(post), new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor);
            }


        }


        /// <summary>
        /// Entry point for callers that hold a raw card response. It converts every card with a
        /// non-null state, active or not, and then forwards to the list overload. A null response,
        /// a null card list or an empty card list gives an empty list. The active-only filter is
        /// applied later, in the other overload.
        /// </summary>
        public void create(bool viaEditar = false, RequestObtenerListadoSuscripcionesRecargas.Suscripcion suscripcionRecarga = null, RequestConsultarTarjetasAfiliadas.RootObject tarjetasAfiliadasRootObject = null)
        {
            // A local list with the same name as the field. The other overload copies it into the
            // field.
            List<TarjetaTokenizadaModel> tarjetasTokenizadas = new List<TarjetaTokenizadaModel>();
            if (tarjetasAfiliadasRootObject != null && tarjetasAfiliadasRootObject.tarjetas != null &&
                tarjetasAfiliadasRootObject.tarjetas.Any())
            {
                // Cards with a null state are skipped, as in navigatedBackToPage.
                foreach (RequestConsultarTarjetasAfiliadas.Tarjeta tarjeta in tarjetasAfiliadasRootObject.tarjetas.Where(x => x.estado != null))
                {
                    TarjetaTokenizadaModel nuevaTarjeta = new TarjetaTokenizadaModel()
                    {
                        estado = tarjeta.estado,
                        mascara = tarjeta.mascaraTarjeta,
                        nombreTitular = tarjeta.nombreTitular,
                        numeroTarjeta = tarjeta.numeroTarjeta,
                        tipoTarjeta = tarjeta.tipoTarjeta,
                        token = tarjeta.tokenTarjeta
                    };
                    tarjetasTokenizadas.Add(nuevaTarjeta);
                }
            }
            // Passes the converted list and the edit arguments through unchanged.
            create(tarjetasTokenizadas, viaEditar, suscripcionRecarga);
        }

        /// <summary>
        /// Builds the whole form. When viaEditar is true, suscripcionRecarga must be non-null,
        /// because its fields (tipoRecurrencia, dia_recurrencia, hora_recurrencia,
        /// descripcionEstado and others) are read directly. When viaEditar is false, the form
        /// starts with new-subscription defaults.
        /// </summary>
        public void create(List<TarjetaTokenizadaModel> tarjetasTokenizadas, bool viaEditar = false, RequestObtenerListadoSuscripcionesRecargas.Suscripcion suscripcionRecarga = null)
        {
            // Country data for the session. Its maxNumero sets the exact phone length the form
            // accepts.
            PaisesModel pais = new PaisesModel(Session.codPais);
            // Stores the list so the payment-methods button can pass it on until a reload replaces
            // it.
            this.tarjetasTokenizadas = tarjetasTokenizadas;

            // Source of every localized label and message on this page, looked up by key.
            PantallaModel p = new PantallaModel(CodPantalla.suscripcionRecargas);
            init (new EtiquetasModel (CodPantalla.subMenuPage, "recargasRecurrentes").valor);
            // Vertical container that gets the message, the grid and the button row, in that
            // order, at the end of this method.
            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = ActualDimentions;

            EmptySpace emptyMargin = MyGameObject.Instantiate<EmptySpace>();
            emptyMargin.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(emptyMargin);

            // Instruction text, 90% of the screen's world width, with page margins on both sides.
            CybenoBlackTextBox message = MyGameObject.Instantiate<CybenoBlackTextBox>();
            message.create(p.getEtiqueta("labelInstruccionesSuscripcion").valor, Helpers.getScreenWorldDimentions().x * 0.9f, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
            message.AligmentMode = CCText.AlignmentMode.Left;
            message.MarginProperty.Top = 0.05f;
            message.FontColor = MyColors.grayText;
            message.MarginProperty.Bottom = 0.07f;



            // Two columns and seven rows: labels in column 0 and inputs in column 1. The rows are
            // phone, frequency, day, hour, amount, card and state.
            StaticGrid table = MyGameObject.Instantiate<StaticGrid>();
            table.create(2, 7);

            // Label widths are fractions of the page width. Most labels take 30%, and the small
            // suffix next to the day count takes 15%.
            float pantallaMedida = this.ActualDimentions.x;
            CybenoBlackTextBox numeroTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
            numeroTxt.create(p.getEtiqueta("labelNumero").valor, pantallaMedida * 0.3f, 0);
            numeroTxt.FontColor = MyColors.grayText;

            CybenoBlackTextBox frecuenciaTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
            frecuenciaTxt.create(p.getEtiqueta("labelFrecuencia").valor, pantallaMedida * 0.3f, 0);
            frecuenciaTxt.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            frecuenciaTxt.FontColor = MyColors.grayText;

            CybenoBlackTextBox suscripcionTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // This label's text changes with the frequency: the frequency handler and the
            // visibility block below set it to a day, purchase-days or expiry label.
            suscripcionTxt.create(p.getEtiqueta("labelDiasCompra").valor, pantallaMedida * 0.3f, 0);
            suscripcionTxt.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            suscripcionTxt.FontColor = MyColors.grayText;
            // Suffix shown beside the day-count dropdown inside hsDias. It is hidden for new
            // subscriptions and by the non-edit daily branch of the frequency handler.
            CybenoBlackTextBox suscripcionDiariaTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
            suscripcionDiariaTxt.create(p.getEtiqueta("labelDias").valor, pantallaMedida * 0.15f, 0);
            suscripcionDiariaTxt.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            suscripcionDiariaTxt.FontColor = MyColors.grayText;

            CybenoBlackTextBox horaTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
            horaTxt.create(p.getEtiqueta("labelHora").valor, pantallaMedida * 0.3f, 0);
            horaTxt.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            horaTxt.FontColor = MyColors.grayText;

            CybenoBlackTextBox importeTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
            importeTxt.create(p.getEtiqueta("labelImporte").valor, pantallaMedida * 0.3f, 0);
            importeTxt.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            importeTxt.FontColor = MyColors.grayText;

            CybenoBlackTextBox tarjetaCredito = MyGameObject.Instantiate<CybenoBlackTextBox>();
            tarjetaCredito.create(p.getEtiqueta("labelTarjeta").valor, pantallaMedida * 0.3f, 0);
            tarjetaCredito.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            tarjetaCredito.FontColor = MyColors.grayText;

            CybenoBlackTextBox estadoTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
            estadoTxt.create(p.getEtiqueta("labelEstado").valor, pantallaMedida * 0.3f, 0);
            estadoTxt.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            estadoTxt.FontColor = MyColors.grayText;

            // Destination number. In edit mode it starts with the subscription's
            // numTelefonoDestino.
            MyCybenoTextInput telefono = MyGameObject.Instantiate<MyCybenoTextInput>();
            telefono.create(MyCybenoTextInput.BackgroundColor.Gray);
            if (viaEditar)
            {
                telefono.Text = string.Format("{0}", suscripcionRecarga.numTelefonoDestino);
            }
            telefono.InputTypeProperty = TextInput.InputType.Numeric;
            telefono.FontColor = MyColors.grayText;

            // Frequency keys 0 to 3, labelled daily, weekly, fortnightly and monthly. The save
            // handler sends the chosen key as frecuenciaSuscripcion.
            List<BaseDropDown.DropDownOption> frecuenciaDrop = new List<BaseDropDown.DropDownOption>()
            {
                new BaseDropDown.DropDownOption("0",p.getEtiqueta("labelDiario").valor),
                new BaseDropDown.DropDownOption("1",p.getEtiqueta("labelSemanal").valor),
                new BaseDropDown.DropDownOption("2",p.getEtiqueta("labelQuincenal").valor),
                new BaseDropDown.DropDownOption("3",p.getEtiqueta("labelMensual").valor)
            };

            SingleSpriteDropDown frecuenciaComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(frecuenciaDrop, "0", null, BaseDropDown.ButtonConfiguration.RegularWhite);
            frecuenciaComboBox.setKey("0");
            frecuenciaComboBox.labelColor = MyColors.grayText;


            // Row holding the day-count dropdown and its suffix, used for daily frequency. Its
            // real visibility is set further down, once the mode is known.
            HorizontalStack hsDias = MyGameObject.Instantiate<HorizontalStack>();
            hsDias.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            hsDias.Hidden = true;

            // Declared as null here so the frequency handler can capture them. Both are created
            // further down, after the handler is attached.
            SingleSpriteDropDown diaComboBox = null;
            SingleSpriteDropDown dropCantidadDias = null;

            // Rebuilds the day selector when the frequency changes. Weekly and fortnightly load
            // seven weekdays, keyed "1" for Sunday up to "7" for Saturday. Monthly loads days 1 to
            // 31. Each of these shows diaComboBox. Daily loads 1 to 31 into the count dropdown and
            // shows hsDias. Every branch resets the choice to "1".
            frecuenciaComboBox.ValueChangedEvent += (SingleSpriteDropDown sender) =>
            {
                if (!viaEditar)
                {
                    // Weekly or fortnightly: the user picks a weekday and not a day of the month.
                    if (frecuenciaComboBox.chosenKey == "1" || frecuenciaComboBox.chosenKey == "2")
                    {
                        Dictionary<string, string> opcionesDias = new Dictionary<string, string>();
                        opcionesDias.Add("1", p.getEtiqueta("labelDomingo").valor);
                        opcionesDias.Add("2", p.getEtiqueta("labelLunes").valor);
                        opcionesDias.Add("3", p.getEtiqueta("labelMartes").valor);
                        opcionesDias.Add("4", p.getEtiqueta("labelMiercoles").valor);
                        opcionesDias.Add("5", p.getEtiqueta("labelJueves").valor);
                        opcionesDias.Add("6", p.getEtiqueta("labelViernes").valor);
                        opcionesDias.Add("7", p.getEtiqueta("labelSabado").valor);
                        diaComboBox.setOptions(opcionesDias, "1");
                        suscripcionTxt.Text = p.getEtiqueta("labelDia").valor;
                        hsDias.Hidden = true;
                        diaComboBox.Hidden = false;
                    }
                    else if (frecuenciaComboBox.chosenKey == "3")
                    {
                        Dictionary<string, string> opcionesDias = new Dictionary<string, string>();

                        // Builds 31 entries with keys "1" to "31" and two-digit labels, so 7
                        // becomes key "7" shown as "07".
                        for (int i = 1; i <= 31; i++)
                        {
                            opcionesDias.Add(string.Format("{0}", i), i.ToString("00"));
                        }
                        diaComboBox.setOptions(opcionesDias, "1");
                        suscripcionTxt.Text = p.getEtiqueta("labelDia").valor;
                        hsDias.Hidden = true;
                        diaComboBox.Hidden = false;
                    }
                    else
                    {
                        // Daily frequency: the user picks a count instead of a start day, and the
                        // count is sent later as vencimientoSuscripcion.
                        Dictionary<string, string> opcionesDias = new Dictionary<string, string>();
                        for (int i = 1; i <= 31; i++)
                        {
                            opcionesDias.Add(string.Format("{0}", i), i.ToString("00"));
                        }
                        dropCantidadDias.setOptions(opcionesDias, "1");
                        suscripcionTxt.Text = p.getEtiqueta("labelDiasCompra").valor;
                        hsDias.Hidden = false;
                        diaComboBox.Hidden = true;
                        suscripcionDiariaTxt.Hidden = true;
                    }
                }
                else
                {
                    // Edit mode differs only in the daily branch. There the label is
                    // labelVencimientoDiario and the suffix is left as it is.
                    if (frecuenciaComboBox.chosenKey == "1" || frecuenciaComboBox.chosenKey == "2")
                    {
                        Dictionary<string, string> opcionesDias = new Dictionary<string, string>();
                        opcionesDias.Add("1", p.getEtiqueta("labelDomingo").valor);
                        opcionesDias.Add("2", p.getEtiqueta("labelLunes").valor);
                        opcionesDias.Add("3", p.getEtiqueta("labelMartes").valor);
                        opcionesDias.Add("4", p.getEtiqueta("labelMiercoles").valor);
                        opcionesDias.Add("5", p.getEtiqueta("labelJueves").valor);
                        opcionesDias.Add("6", p.getEtiqueta("labelViernes").valor);
                        opcionesDias.Add("7", p.getEtiqueta("labelSabado").valor);
                        diaComboBox.setOptions(opcionesDias, "1");
                        suscripcionTxt.Text = p.getEtiqueta("labelDia").valor;
                        hsDias.Hidden = true;
                        diaComboBox.Hidden = false;
                    }
                    else if (frecuenciaComboBox.chosenKey == "3")
                    {
                        Dictionary<string, string> opcionesDias = new Dictionary<string, string>();

                        for (int i = 1; i <= 31; i++)
                        {
                            opcionesDias.Add(string.Format("{0}", i), i.ToString("00"));
                        }
                        diaComboBox.setOptions(opcionesDias, "1");
                        suscripcionTxt.Text = p.getEtiqueta("labelDia").valor;
                        hsDias.Hidden = true;
                        diaComboBox.Hidden = false;
                    }
                    else
                    {
                        Dictionary<string, string> opcionesDias = new Dictionary<string, string>();
                        for (int i = 1; i <= 31; i++)
                        {
                            opcionesDias.Add(string.Format("{0}", i), i.ToString("00"));
                        }
                        dropCantidadDias.setOptions(opcionesDias, "1");
                        suscripcionTxt.Text = p.getEtiqueta("labelVencimientoDiario").valor;
                        hsDias.Hidden = false;
                        diaComboBox.Hidden = true;
                    }

                }
            };


            // Initial options shared by both day dropdowns. New subscriptions get 1 to 31. Edits
            // get weekdays for SEMANAL or QUINCENAL and 1 to 31 for anything else.
            List<BaseDropDown.DropDownOption> diasOptions = new List<BaseDropDown.DropDownOption>();

            if (!viaEditar)
            { for (int i = 1; i <= 31; i++)
                {
                    diasOptions.Add(new BaseDropDown.DropDownOption(string.Format("{0}", i), i.ToString("00")));
                }
            }
            else
            {
                // Exact, case-sensitive comparison with the stored recurrence names.
                if (suscripcionRecarga.tipoRecurrencia.Equals("SEMANAL") || suscripcionRecarga.tipoRecurrencia.Equals("QUINCENAL"))
                {
                    diasOptions.Add(new BaseDropDown.DropDownOption("1", p.getEtiqueta("labelDomingo").valor));
                    diasOptions.Add(new BaseDropDown.DropDownOption("2", p.getEtiqueta("labelLunes").valor));
                    diasOptions.Add(new BaseDropDown.DropDownOption("3", p.getEtiqueta("labelMartes").valor));
                    diasOptions.Add(new BaseDropDown.DropDownOption("4", p.getEtiqueta("labelMiercoles").valor));
                    diasOptions.Add(new BaseDropDown.DropDownOption("5", p.getEtiqueta("labelJueves").valor));
                    diasOptions.Add(new BaseDropDown.DropDownOption("6", p.getEtiqueta("labelViernes").valor));
                    diasOptions.Add(new BaseDropDown.DropDownOption("7", p.getEtiqueta("labelSabado").valor));
                }
                else
                {
                    for (int i = 1; i <= 31; i++)
                    {
                        diasOptions.Add(new BaseDropDown.DropDownOption(string.Format("{0}", i), i.ToString("00")));
                    }
                }
            }          

            // Maps the stored recurrence to a frequency key. A value matching none of the four
            // names leaves the key at "0", which was set earlier.
            if (!viaEditar)
            {
                frecuenciaComboBox.setKey("0");
            }
            else {
                if (suscripcionRecarga.tipoRecurrencia.Equals("DIARIA"))
                {
                    frecuenciaComboBox.setKey("0");
                }
                else if (suscripcionRecarga.tipoRecurrencia.Equals("SEMANAL"))
                {
                    frecuenciaComboBox.setKey("1");
                }
                else if (suscripcionRecarga.tipoRecurrencia.Equals("QUINCENAL"))
                {
                    frecuenciaComboBox.setKey("2");
                }
                else if (suscripcionRecarga.tipoRecurrencia.Equals("MENSUAL"))
                {
                    frecuenciaComboBox.setKey("3");
                }
            }
            frecuenciaComboBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2;
            // Initial day key: "1" for a new subscription, or dia_recurrencia as text when
            // editing. setKey below turns a stored 0 into "1". So 15 gives "15", and 0 is passed
            // to create as "0" and then set to "1".
            diaComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(diasOptions, !viaEditar ? "1" : suscripcionRecarga.dia_recurrencia.ToString(), null, BaseDropDown.ButtonConfiguration.RegularWhite);
            diaComboBox.labelColor = MyColors.grayText;
            // Uses the small button style because it shares its row with the suffix label.
            dropCantidadDias = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(diasOptions, !viaEditar ? "1" : suscripcionRecarga.dia_recurrencia.ToString(), null, BaseDropDown.ButtonConfiguration.SmallWhite);
            dropCantidadDias.labelColor = MyColors.grayText;
            diaComboBox.setKey(!viaEditar ? "1" : suscripcionRecarga.dia_recurrencia != 0 ? suscripcionRecarga.dia_recurrencia.ToString() : "1");
            diaComboBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2;
            dropCantidadDias.setKey(!viaEditar ? "1" : suscripcionRecarga.dia_recurrencia != 0 ? suscripcionRecarga.dia_recurrencia.ToString() : "1");
            dropCantidadDias.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2;
            // Initial visibility. New subscriptions match the default daily frequency, so they
            // show the count row. Edits show the day dropdown for weekly, fortnightly or monthly,
            // and treat any other recurrence as daily.
            if (!viaEditar)
            {
                suscripcionTxt.Text = p.getEtiqueta("labelDia").valor;
                hsDias.Hidden = false;
                diaComboBox.Hidden = true;
                suscripcionDiariaTxt.Hidden = true;
            }
            else if (suscripcionRecarga.tipoRecurrencia.Equals("SEMANAL") || suscripcionRecarga.tipoRecurrencia.Equals("QUINCENAL") || suscripcionRecarga.tipoRecurrencia.Equals("MENSUAL"))
            {
                suscripcionTxt.Text = p.getEtiqueta("labelDia").valor;
                hsDias.Hidden = true;
                diaComboBox.Hidden = false;
            }
            else
            {
                suscripcionTxt.Text = p.getEtiqueta("labelVencimientoDiario").valor;
                hsDias.Hidden = false;
                diaComboBox.Hidden = true;
            }


            // Hours for the session's country. Keys are zero-padded, so 9 becomes "09", and labels
            // come from formato. New mode picks the first entry, so at least one hour must exist.
            // Edit mode selects hora_recurrencia in the same padded form.
            List<BaseDropDown.DropDownOption> horasOptions = new List<BaseDropDown.DropDownOption>();
            foreach (HorasPaquetesModel h in HorasPaquetesModel.getHoras(Session.codPais))
            {
                horasOptions.Add(new BaseDropDown.DropDownOption(string.Format("{0:00}", h.hora), h.formato));
            }
            SingleSpriteDropDown horaComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(horasOptions, !viaEditar ? horasOptions[0].key : string.Format("{0:00}", suscripcionRecarga.hora_recurrencia), null, BaseDropDown.ButtonConfiguration.RegularWhite);
            horaComboBox.labelColor = MyColors.grayText;
            horaComboBox.setKey(!viaEditar ? horasOptions[0].key : string.Format("{0:00}", suscripcionRecarga.hora_recurrencia));
            horaComboBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2;

            // Top-up amounts for the country, keyed by codMonto and labelled by monto. With no
            // amounts the key is empty.
            List<BaseDropDown.DropDownOption> recargasOptions = new List<BaseDropDown.DropDownOption>();
            List<RecargasModel> recargas = RecargasModel.getRecargas(Session.codPais);
            foreach (RecargasModel r in recargas)
            {
                recargasOptions.Add(new BaseDropDown.DropDownOption(string.Format("{0}", r.codMonto), r.monto));
            }
            SingleSpriteDropDown recargasComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(recargasOptions, recargas.Count > 0 ? string.Format("{0}",recargas[0].codMonto) : string.Empty, null, BaseDropDown.ButtonConfiguration.RegularWhite);
            recargasComboBox.labelColor = MyColors.grayText;
            recargasComboBox.setKey(recargas.Count > 0 ? string.Format("{0}", recargas[0].codMonto) : string.Empty);
            recargasComboBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2;

            // Only cards with a non-null state equal to ACTIVA, ignoring case, can be chosen. The
            // key is the token and the label is the mask.
            List<BaseDropDown.DropDownOption> tarjetasCreditoOptions = new List<BaseDropDown.DropDownOption>();

            if (tarjetasTokenizadas != null && tarjetasTokenizadas.Count > 0)
            {
                foreach (TarjetaTokenizadaModel tarjeta in tarjetasTokenizadas.Where(x => { return x.estado != null && x.estado.ToUpperInvariant().Equals("ACTIVA"); }))
                {
                    tarjetasCreditoOptions.Add(new BaseDropDown.DropDownOption(tarjeta.token, tarjeta.mascara,tarjeta));
                }
            }
            // Defaults to the first active card. In edit mode the subscription's own card replaces
            // it when that token is among the active options.
            string defaultTarjetaKey = tarjetasCreditoOptions.Count > 0 ? tarjetasCreditoOptions[0].key : string.Empty;
            if (viaEditar && tarjetasCreditoOptions.Count > 0 && suscripcionRecarga.token_tarjeta_afiliada != null && tarjetasCreditoOptions.Any(x => {
                return x.key.Equals(suscripcionRecarga.token_tarjeta_afiliada);
            }))
            {
                defaultTarjetaKey = tarjetasCreditoOptions.First(x => {
                    return x.key.Equals(suscripcionRecarga.token_tarjeta_afiliada);
                }).key;
            }
            // When editing and the stored card is not among the active cards, the user is told so,
            // and the selector falls back to the first active card. With no active cards at all,
            // no message is shown and the key stays empty.
            if (viaEditar && tarjetasCreditoOptions.Count > 0 && suscripcionRecarga.token_tarjeta_afiliada != null && !tarjetasCreditoOptions.Any(x => {
                return x.key.Equals(suscripcionRecarga.token_tarjeta_afiliada);
            }))
            {
                MyMessageBox.Notification(new EtiquetasModel(CodPantalla.editarFormasPago, "errorTarjetaEstadoIncorrecto").valor, "Aceptar", "Cybeno");
            }
            // Both branches of the nested conditional come to defaultTarjetaKey, because in new
            // mode it already holds the first option or an empty string.
            tarjetasComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(tarjetasCreditoOptions, !viaEditar ? tarjetasCreditoOptions.Count > 0 ? tarjetasCreditoOptions[0].key : defaultTarjetaKey : defaultTarjetaKey, null, BaseDropDown.ButtonConfiguration.RegularWhite);
            tarjetasComboBox.labelColor = MyColors.grayText;
            tarjetasComboBox.setKey(!viaEditar ? tarjetasCreditoOptions.Count > 0 ? tarjetasCreditoOptions[0].key : defaultTarjetaKey : defaultTarjetaKey);
            tarjetasComboBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2;

            // ALTA and BAJA are the values sent when saving. In edit mode a descripcionEstado of
            // exactly "ACTIVO" selects ALTA, and any other value selects BAJA.
            List<BaseDropDown.DropDownOption> estadosDrop = new List<BaseDropDown.DropDownOption>()
            {
                new BaseDropDown.DropDownOption("ALTA",p.getEtiqueta("labelActivo").valor),
                new BaseDropDown.DropDownOption("BAJA",p.getEtiqueta("labelInactivo").valor)
            };

            SingleSpriteDropDown estadoComboBox = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(estadosDrop, !viaEditar ? "ALTA" : suscripcionRecarga.descripcionEstado.Equals("ACTIVO") ? "ALTA" : "BAJA", null, BaseDropDown.ButtonConfiguration.RegularWhite);
            estadoComboBox.labelColor = MyColors.grayText;
            estadoComboBox.setKey(!viaEditar ? "ALTA" : suscripcionRecarga.descripcionEstado.Equals("ACTIVO") ? "ALTA" : "BAJA");
            estadoComboBox.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS * 2;

            // The count dropdown comes before its suffix, which puts the suffix to its right in
            // the row.
            hsDias.AddChildren(dropCantidadDias);
            hsDias.AddChildren(suscripcionDiariaTxt);

            // New subscriptions stay at ALTA, so the state row is hidden and the user cannot
            // change it.
            if (!viaEditar)
            {
                estadoTxt.Hidden = true;
                estadoComboBox.Hidden = true;
            }

            // One grid cell holds both day selectors. The Hidden flags set above and in the
            // frequency handler keep only one of them visible at a time.
            EmptySpace emptyDias = MyGameObject.Instantiate<EmptySpace>();
            emptyDias.AddChildren(hsDias);
            emptyDias.AddChildren(diaComboBox);



            // Makes the count row as wide as the frequency dropdown so the column lines up.
            hsDias.ActualDimentions = new Vector3(frecuenciaComboBox.ActualDimentions.x, hsDias.ActualDimentions.y, hsDias.ActualDimentions.z);

            // The first argument is the column and the second the row, matching the two-column,
            // seven-row grid made above.
            table.addChildren(0, 0, numeroTxt);
            table.addChildren(1, 0, telefono);
            table.addChildren(0, 1, frecuenciaTxt);
            table.addChildren(1, 1, frecuenciaComboBox);
            table.addChildren(0, 2, suscripcionTxt);
            table.addChildren(1, 2, emptyDias);
            table.addChildren(0, 3, horaTxt);
            table.addChildren(1, 3, horaComboBox);
            table.addChildren(0, 4, importeTxt);
            table.addChildren(1, 4, recargasComboBox);
            table.addChildren(0, 5, tarjetaCredito);
            table.addChildren(1, 5, tarjetasComboBox);
            table.addChildren(0, 6, estadoTxt);
            table.addChildren(1, 6, estadoComboBox);


            // The phone is required, must be numeric and must be exactly maxNumero long, since
            // minimum and maximum are equal. With maxNumero 8, "6123456" fails and "61234567"
            // passes. A card must also be chosen.
            Form formulario = new Form();
            formulario.addValidator(telefono, new RequiredValidator(p.getEtiqueta("errorTelefonoRequerido").valor));
            formulario.addValidator(telefono, new NumberValidator(p.getEtiqueta("errorTelefonoIncorrecto").valor));

            formulario.addValidator(telefono, new LengthValidator(pais.maxNumero, pais.maxNumero, p.getEtiqueta("errorTelefonoIncorrecto").valor));

            formulario.addValidator(tarjetasComboBox, new RequiredValidator(p.getEtiqueta("errorTarjetaRequerida").valor));

            // Opens the payment-methods page with the current card list. Coming back from it
            // triggers navigatedBackToPage, which reloads the cards.
            MyColorButton volverDetalle = MyGameObject.Instantiate<MyColorButton>();
            volverDetalle.create(p.getEtiqueta("botonMisFormasDePago").valor, MyColorButton.ButtonColor.Green, ActualDimentions.x * 0.85f * 0.45f);
            volverDetalle.TapEvent += (MyGameObject sender, EventArgs e) =>
            {
                // A user in an MC session without an ELREVAN account is first asked to register. The
                // payment-methods page is not opened in that case.
                if (!Session.tieneCuentaEnELREVAN && Session.SesionConMC) {
                    MyMessageBox questionMessage = MyMessageBox.Question(new EtiquetasModel(CodPantalla.barraNavegacion, "necesitaCrearCuenta").valor);
                    questionMessage.Callback += (bool response) =>
                   {
                       // Declining the question leaves the user on this page.
                       if (response)
                       {
                           RegistroUsuario registro = MyGameObject.Instantiate<RegistroUsuario>();
                           registro.create(Session.telefono, false, string.Empty, string.Empty, string.Empty, true);
                           Navigation.navigateForwardTo(registro, Navigation.Effect.HorizontalSlide);
                       }
                   };
                    return;
                }
                // Shows a loading box, then creates and opens the payment-methods page in its
                // callback.
                MyMessageBox.Loading(new EtiquetasModel(CodPantalla.editarFormasPago, "mensajeCargando").valor, (t) =>
                {
                    MisFormasPagoPage misFormasPago = MyGameObject.Instantiate<MisFormasPagoPage>();
                    misFormasPago.create(this.tarjetasTokenizadas);
                    Navigation.navigateForwardTo(misFormasPago, Navigation.Effect.HorizontalSlide);
                }, null, "Cybeno", false);
            };

            HorizontalStack emptyContinue = MyGameObject.Instantiate<HorizontalStack>();

            MyColorButton continueDetalle = MyGameObject.Instantiate<MyColorButton>();
            continueDetalle.create(p.getEtiqueta("botonGuardar").valor, MyColorButton.ButtonColor.Green, ActualDimentions.x * 0.85f *0.45f);
            // Save handler: it validates the form, asks for confirmation, posts the form, and
            // handles the apply-today question.
            continueDetalle.TapEvent += (MyGameObject sender, EventArgs e) =>
            {
                // Validators run in the order they were added. On failure only the first error
                // message is shown.
                if (formulario.isValid())
                {
                    string mensaje;
                    // The confirmation text fills the @numero, @valor and @frecuencia placeholders
                    // with the typed number and the displayed labels, not the keys. The
                    // deactivation text uses only @numero.
                    if (estadoComboBox.chosenKey.Equals("ALTA"))
                    {
                        mensaje = p.getEtiqueta("mensajeConfirmacionActivacion").valor;
                        mensaje = mensaje.Replace("@numero", telefono.Text);
                        mensaje = mensaje.Replace("@valor", recargasComboBox.ChosenValue);
                        mensaje = mensaje.Replace("@frecuencia", frecuenciaComboBox.ChosenValue);
                    }
                    else
                    {
                        mensaje = p.getEtiqueta("mensajeConfirmacionDesactivacion").valor;
                        mensaje = mensaje.Replace("@numero", telefono.Text);
                    }
                    MyMessageBox question = MyMessageBox.Question(mensaje);
                    question.Callback += (bool response) =>
                    {
                        if (response)
                        {
                            string url = string.Empty;
                            // Amount and card go as keys. The card's mask is taken from the
                            // selector's label and its token from the selector's key.
                            RequestCrearRecargaRecurrente.PostRootObject post = new RequestCrearRecargaRecurrente.PostRootObject
                            {
                                canal = "ELREVAN",
                                codArea = Session.codPais.ToString(),
                                codRecarga = recargasComboBox.chosenKey,
                                correoElectronico = Session.email,
                                numTelefono = Session.telefono,
                                numTelefonoDestino = telefono.Text,
                                tarjetaCredito = new RequestCrearRecargaRecurrente.TarjetaCredito
                                {
                                    mascaraTarjeta = tarjetasComboBox.ChosenValue,
                                    tokenTarjeta = tarjetasComboBox.chosenKey
                                },
                                token = Session.token,
                                version = MyHelpers.versionApp
                            };

                            // Frequency and start hour are sent only when the subscription is to
                            // be active.
                            if (estadoComboBox.chosenKey.Equals("ALTA"))
                            {
                                post.frecuenciaSuscripcion = frecuenciaComboBox.chosenKey;
                                post.horaInicioSuscripcion = horaComboBox.chosenKey;
                            }
                            // Daily frequency sends the day count as vencimientoSuscripcion. Every
                            // other frequency sends the chosen day as diaInicioSuscripcion. This
                            // runs whatever the state is.
                            if (frecuenciaComboBox.chosenKey.Equals("0"))
                            {
                                post.vencimientoSuscripcion = dropCantidadDias.chosenKey;
                            }
                            else {
                                post.diaInicioSuscripcion = diaComboBox.chosenKey;
                            }
                            // Chooses the endpoint. An edit that turns a stored INACTIVO
                            // subscription back to ALTA goes to the create endpoint without an id.
                            // Every other edit goes to update with the id and the new state. New
                            // subscriptions go to create.
                            if (viaEditar)
                            {
                                if (suscripcionRecarga.descripcionEstado != null && suscripcionRecarga.descripcionEstado.Equals("INACTIVO") && estadoComboBox.chosenKey.Equals("ALTA"))
                                {
                                    url = Urls.getUrlCrearRecargaRecurrente();
                                }
                                else
                                {
                                    url = Urls.getUrlActualizarRecargaRecurrente();
                                    post.idSuscripcionRecarga = suscripcionRecarga.id.ToString();
                                    post.estadoSuscripcion = estadoComboBox.chosenKey.Equals("ALTA") ? "ACTIVO" : "INACTIVO";
                                }

                            }
                            else
                            {
                                url = Urls.getUrlCrearRecargaRecurrente();
                            }
                            RequestCrearRecargaRecurrente request = null;
                            // If the request or its response object is null, nothing is shown and
                            // the user stays on the form.
                            request = new RequestCrearRecargaRecurrente(url, () => {
                                if (request != null && request.rootObject != null)
                                {
                                    RequestCrearRecargaRecurrente.RootObject resultado = (RequestCrearRecargaRecurrente.RootObject)request.rootObject;
                                    // For result code -5555 the server's description is shown as a
                                    // yes/no question. Either answer sends the same body to the
                                    // same URL again, with aplicarHoy set to "1" for yes and "0"
                                    // for no, and with the session token read again.
                                    if (resultado.mensaje.codResultado.Equals("-5555"))
                                    {
                                        MyMessageBox.Question(string.Format("{0}", resultado.mensaje.descripcion)).Callback += (bool retry) =>
                                        {
                                            post.token = Session.token;
                                            post.aplicarHoy = retry ? "1" : "0";
                                            RequestCrearRecargaRecurrente requestHoy = null;
                                            requestHoy = new RequestCrearRecargaRecurrente(url, () => {
                                                RequestCrearRecargaRecurrente.RootObject responseHoy = requestHoy.rootObject as RequestCrearRecargaRecurrente.RootObject;
                                                // With a transaction log id and result code -2 or
                                                // -3, payment details are fetched and shown before
                                                // going back. Any other response to the second
                                                // request simply goes back.
                                                if (!string.IsNullOrEmpty(responseHoy.idLogTrans)) {
                                                    if (responseHoy.mensaje.codResultado.Equals("-2") || responseHoy.mensaje.codResultado.Equals("-3"))
                                                    {
                                                        RequestInfoPagoPGP requestInfoPago = null;
                                                        requestInfoPago = new RequestInfoPagoPGP(Urls.getUrlObtenerInfoPagoPGP(responseHoy.idLogTrans, Session.codPais, Session.telefono, Session.email), () => {
                                                            RequestInfoPagoPGP.RootObject r = (RequestInfoPagoPGP.RootObject)requestInfoPago.rootObject;
                                                            string mensajeMostrar = string.Empty;

                                                            // Shows the activation label, " - ", and the payment
                                                            // resolution. If the response, the charge result or
                                                            // its text is missing, it shows the generic error
                                                            // label with " MSJ: " and the default result code
                                                            // instead.
                                                            mensajeMostrar = string.Format("{0} - {1}", p.getEtiqueta("recargaRecurrenteActivada").valor, r != null && r.respuestaCobroPGP != null && r.respuestaCobroPGP.desResolucion != null ? r.respuestaCobroPGP.desResolucion : new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + MyHelpers.codResultadoDefault);
                                                            MyMessageBox.Notification(mensajeMostrar, "Aceptar", "Cybeno");
                                                            // Leaves the page once the notification is shown,
                                                            // with the same navigation call the other paths use.
                                                            Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true);
                                                        }, p.getEtiqueta("mensajeCargando").valor);
                                                    }
                                                    else
                                                    {
                                                        Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true);
                                                    }
                                                }
                                                else {

                                                Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true);
                                                }
                                            }, LitJson.JsonMapper.ToJson(post), p.getEtiqueta("mensajeCargando").valor);
                                        };
                                    }
                                    else
                                    {
                                        // Any result code other than -5555 returns to the previous
                                        // page with no further message.
                                        Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true);
                                    }
                                }

                            }, LitJson.JsonMapper.ToJson(post), p.getEtiqueta("mensajeCargando").valor);
                        }
                    };
                }
                else
                {
                    MyMessageBox.Notification(formulario.getFirstErrorMessage(), "Aceptar", "Cybeno");
                }

            };

            // Button row 85% of the page width, with each button set to half of it after the row
            // is sized.
            HorizontalStack hsBotones = MyGameObject.Instantiate<HorizontalStack>();
            hsBotones.AddChildren(volverDetalle);
            hsBotones.AddChildren(continueDetalle);
            hsBotones.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS_LARGE;
            menu.Add(message);
            menu.Add(table);
            menu.Add(hsBotones);
            hsBotones.ActualDimentions = new Vector3(this.ActualDimentions.x * 0.85f, hsBotones.ActualDimentions.y, hsBotones.ActualDimentions.z);
            volverDetalle.ActualDimentions = new Vector3(hsBotones.ActualDimentions.x * 0.5f, volverDetalle.ActualDimentions.y, volverDetalle.ActualDimentions.z);
            continueDetalle.ActualDimentions = new Vector3(hsBotones.ActualDimentions.x * 0.5f, continueDetalle.ActualDimentions.y, continueDetalle.ActualDimentions.z);
            // Adds the finished menu to the page and recenters it. This is the last step, after
            // every child is placed.
            AddChildren(menu);
            correctCenter(false);
        }


    }
}
