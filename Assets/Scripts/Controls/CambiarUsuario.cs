/*
 * Shows a modal popup for choosing which phone line or TV service order the session works with,
 * built from a numbers response and an optional orders response. create filters the inputs, builds
 * the fixed frame (background, close button, title, search box) and calls generateResults, which
 * rebuilds only the list, the Continue button and the add/delete buttons each time the search
 * runs. The selected row's menuPlaceHolder carries its data, so the button handlers read back a
 * number or an order and branch on its type. Continuing with a number either starts PIN validation
 * or authenticates and ends in loginCallback, which writes the Session and opens the main menu.
 */
using static Bootstrap;
using Gui3D;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs.MyStyle;
using Scripts.JsonModels.Actualizacion;
using Scripts.JsonModels.Operacion;
using Scripts.Data;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.Pages;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Retorno = Scripts.JsonModels.Actualizacion.RequestObtenerNumerosAfiliados.Retorno;
using RootObject = Scripts.JsonModels.Actualizacion.RequestObtenerNumerosAfiliados.RootObject;

namespace Scripts.Controls
{
    /// <summary>
    /// Popup controller; the fields set in create (numeros, pantalla, popUp, ordenesRootObject) are
    /// read again by every generateResults call and by the tap handlers, so create must run first.
    /// </summary>
    public class CambiarUsuario : MyGameObject
    {
        /// <summary>
        /// Layout sizes are in world units; width and maxHeight are fixed once, at 80% of the
        /// screen width and 60% of its height.
        /// </summary>
        private readonly float marginTop = 0.02f;
        private readonly float fontSize = 0.09F;
        private readonly float iconWidth = 0.12F;
        private readonly float width = Helpers.getScreenWorldDimentions().x * 0.8F;
        private readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.6F;
        private BlackTransparentBackground background;
        private VerticalStack resultsWrapper;
        private VerticalStack popUp;
        /// <summary>
        /// Holds the numbers after create's filtering; when soloPilotos is false this is the same
        /// list object as the response's retorno, not a copy.
        /// </summary>
        private List<Retorno> numeros;
        private PantallaModel pantalla;
        /// <summary>
        /// Every created child is moved onto this layer, since anything left on another layer is
        /// not drawn by the cameras that show the popup.
        /// </summary>
        private readonly string layer = "AllOrthCameras";
        /// <summary>
        /// Also mutated: create narrows its ordenesServicio list, and Continue on an order replaces
        /// it with a one-item list.
        /// </summary>
        private JsonModels.Operacion.RequestObtenerOrdenesServicioDTH.RootObject ordenesRootObject;
        /// <summary>
        /// Numbers the TV order labels; generateResults resets it to 0 before building the rows.
        /// </summary>
        private int contadorCybenoTv;

        /// <summary>
        /// Re-centres after every change to the content, then restores the depth and layer values
        /// that centring and newly added children do not keep.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            // The dimmed backdrop sits at local z 6 and the popup root is pushed to z 87; these
            // fixed depths keep the backdrop and the panel in a stable front-to-back order.
            background.transform.localPosition = new Vector3(0, 0, 6);
            // Layers are reapplied here because children created since the last call, such as the
            // search results, may not yet be on the popup layer.
            Helpers.setLayerRecursively(popUp.backgroundPlaneGo, this.layer);
            Helpers.setLayerRecursively(background.gameObject, this.layer);
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y,87);
            Helpers.setLayerRecursively(gameObject, this.layer);
        }

        /// <summary>
        /// Entry point; call once after Instantiate. A failed numbers request still opens the popup
        /// with an empty number list, so TV orders can still be chosen and the add/delete buttons
        /// are left out.
        /// </summary>
        public void create(RootObject rootObject, string email, int pais, bool soloPilotos = false, JsonModels.Operacion.RequestObtenerOrdenesServicioDTH.RootObject ordenesRootObject = null)
        {
            this.ordenesRootObject = ordenesRootObject;
            // Keeps only orders whose estado is set and is not "ACTIVADO" in any letter case. The
            // filtered list is written back into the caller's object, so the caller sees the
            // change.
            if (ordenesRootObject != null && ordenesRootObject.ordenesServicio != null)
            {
                var ordenesActiveFilter = ordenesRootObject.ordenesServicio.Where(x => x.estado != null && !x.estado.ToUpperInvariant().Equals("ACTIVADO")).ToList();
                ordenesRootObject.ordenesServicio = ordenesActiveFilter;
            }
            // The request counts as failed if the response is missing, its estado is not exactly
            // "OK", cod_error is negative or retorno is null; all of these give an empty numeros
            // list.
            bool requestError = rootObject == null || rootObject.estado == null || !rootObject.estado.Equals("OK") || rootObject.cod_error < 0 || rootObject.retorno == null;
            if (requestError)
            {
                rootObject = null;
            }
            this.numeros = new List<Retorno>();
            // With soloPilotos only entries with es_piloto == 1 are kept, e.g. three numbers where
            // only the second has es_piloto 1 leave a one-row list.
            if (!requestError && soloPilotos)
            {
                this.numeros = rootObject.retorno.Where(nums => nums.es_piloto == 1).ToList();
            }
            else if (!requestError)
            {
                this.numeros = rootObject.retorno;
            }
            // The screen model supplies all labels and messages for the popup, such as the title
            // and the "must choose" error.
            this.pantalla = new PantallaModel(CodPantalla.ElegirPiloto);
            this.background = Instantiate<BlackTransparentBackground>();
            this.background.create(Helpers.getScreenWorldDimentions());
            this.background.BackgroundColor = MyColors.TransparentBlack;
            this.popUp = Instantiate<VerticalStack>();
            HorizontalStack closeButtonWrapper = Instantiate<HorizontalStack>();
            closeButtonWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
            EmptySpace closeButton = Instantiate<EmptySpace>();
            closeButton.ActualDimentions = Vector3.one * 0.1F;
            closeButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
            closeButton.createColiderBackground();
            // The close button removes the whole popup object; nothing in Session is changed.
            closeButton.TapEvent += delegate
            {
                Destroy(base.gameObject);
            };
            closeButton.MarginProperty.Right = 0.02F;
            closeButton.MarginProperty.Top = this.marginTop;
            closeButtonWrapper.AddChildren(closeButton);
            // The row spans 95% of the popup width and is right-aligned, so the button sits near
            // the right edge, with its own 0.02 right margin.
            closeButtonWrapper.ActualDimentions = new Vector3(this.width * 0.95F, closeButtonWrapper.ActualDimentions.y, closeButtonWrapper.ActualDimentions.z);
            Helpers.setLayerRecursively(closeButtonWrapper.gameObject, this.layer);
            this.popUp.AddChildren(closeButtonWrapper);
            CybenoBlackTextBox headerText = Instantiate<CybenoBlackTextBox>();
            headerText.create(this.pantalla.getEtiqueta("tituloElegirPiloto").valor, this.width, 0, 0);
            headerText.FontColor = MyLibs.MyStyle.MyColors.darkGrayText;
            headerText.AligmentMode = CCText.AlignmentMode.Center;
            headerText.FontSize = this.fontSize;
            headerText.MarginProperty.Top = -0.04F;
            Helpers.setLayerRecursively(headerText.gameObject, this.layer);
            this.popUp.AddChildren(headerText);
            BuscadorPopups buscador = Instantiate<BuscadorPopups>();
            buscador.create();
            // A search rebuilds the list from the full numeros and orders each time, so clearing
            // the box and searching again restores every row. This call leaves skipNumeros at
            // false, so after a search the add/delete buttons depend only on the user type and
            // soloPilotos.
            buscador.button.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
            {
                this.generateResults(buscador.textInput.Text, soloPilotos);
                // Re-centring is needed because the list height may have changed.
                this.correctCenter();
            };
            this.popUp.AddChildren(buscador);
            Helpers.setLayerRecursively(buscador.gameObject, this.layer);
            // The first build uses an empty search, so every row is shown; requestError is passed
            // as skipNumeros.
            this.generateResults(string.Empty, soloPilotos, requestError);
            this.AddChildren(this.popUp);
            this.popUp.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            this.popUp.setBackground(MyLibs.MyStyle.MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
            this.AddChildren(this.background);
            // Called last, after popUp and the background are attached, so centring and layering
            // cover the finished tree.
            this.correctCenter();
        }

        /// <summary>
        /// Gives label suffixes in order "", " 1", " 2" … for successive calls. The counter goes up
        /// even for orders that the search later hides, so each order keeps the same label across
        /// searches; e.g. the third order is always "… 2".
        /// </summary>
        private string getCybenoTvCounter()
        {
            string res = null;
            if (this.contadorCybenoTv == 0)
            {
                res = string.Empty;
            }
            else
            {
                res = " " + this.contadorCybenoTv.ToString();
            }
            this.contadorCybenoTv++;
            return res;
        }

        /// <summary>
        /// Rebuilds the results area inside popUp: one radio row per matching number with a
        /// non-zero num_celular, then one per matching TV order, each row paired with a square in a
        /// parallel column, followed by the action buttons.
        /// </summary>
        private void generateResults(string busqueda = "", bool soloPilotos = false, bool skipNumeros = false)
        {
            // The previous results area is detached and destroyed before a new one is built;
            // otherwise each search would add another list under the old one.
            if (this.resultsWrapper != null)
            {
                this.resultsWrapper.deleteAllChildren();
                this.popUp.RemoveChildren(this.resultsWrapper);
                Destroy(this.resultsWrapper.gameObject);
            }
            this.resultsWrapper = Instantiate<VerticalStack>();
            // radiosList and iconsList grow in step, one entry per row, so the squares column
            // lines up with the radio rows.
            List<RadioButton> radiosList = new List<RadioButton>();
            List<MyGameObject> iconsList = new List<MyGameObject>();
            this.contadorCybenoTv = 0;
            foreach (Retorno num in this.numeros)
            {
                string text = num.num_celular.ToString();
                // Entries whose num_celular is 0 are never shown, not even for an empty search.
                if (num.num_celular != 0)
                {
                    // Case-insensitive substring match on the number's digits, e.g. searching
                    // "123" shows 5551234 but not 5552134.
                    if (busqueda.Length == 0 || text.ToUpperInvariant().Contains(busqueda.ToUpperInvariant()))
                    {
                        RadioButton radio = Instantiate<RadioButton>();
                        // Row width leaves room for the squares column: popup width minus 0.05
                        // minus two icon widths (0.24).
                        radio.create(text, this.layer, this.width - 0.05F - (this.iconWidth * 2));
                        // Row height is iconWidth + 0.05 = 0.17, which is also used as the side of
                        // the matching square.
                        radio.ActualDimentions = new Vector3(radio.ActualDimentions.x, (this.iconWidth + 0.05F), radio.ActualDimentions.z);
                        // The data object stays on the radio so the Continue and delete handlers
                        // can read it back from whichever row is selected.
                        radio.menuPlaceHolder = num;
                        radio.MarginProperty.Top = 0.025F;
                        radiosList.Add(radio);
                        // Preselects the row for the current line, except when the session is
                        // working on a TV service order.
                        if (num.num_celular.ToString().Equals(Session.telefono) && Session.esCybenoTv != esCybenoTvState.ordenServicio)
                        {
                            radio.isSelected = true;
                        }
                        EmptySpace colorSquare = Instantiate<EmptySpace>();
                        colorSquare.ActualDimentions = new Vector3(radio.ActualDimentions.y, radio.ActualDimentions.y, 0.1F);
                        colorSquare.MarginProperty.Left = Margins.MARGIN_LEFT_FORMS;
                        colorSquare.MarginProperty.Right = Margins.MARGIN_LEFT_FORMS;
                        colorSquare.MarginProperty.Top = radio.MarginProperty.Top;
                        colorSquare.MarginProperty.Bottom = radio.MarginProperty.Bottom;
                        // Only numbers in "PENDIENTE DE ASIGNAR" get a coloured, tappable square;
                        // others get an empty square that only keeps the column aligned.
                        if (num.estado.Equals("PENDIENTE DE ASIGNAR"))
                        {
                            colorSquare.setBackground(MyLibs.MyStyle.MyColors.blue, "Mobile/Particles/Alpha Blended");
                            EmptySpace icon = Instantiate<EmptySpace>();
                            icon.ActualDimentions = colorSquare.ActualDimentions * .8F;
                            icon.setBackground("Textures/ElrevanTextures/Navigation/user-check", true);
                            colorSquare.AddChildren(icon);
                            colorSquare.createColiderBackground();
                            // The handler reads the number back from sender's menuPlaceHolder
                            // instead of the loop variable.
                            colorSquare.menuPlaceHolder = num;
                            colorSquare.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
                            {
                                // After the user confirms, a PIN reminder is requested for this
                                // number; when the request succeeds the popup closes and the PIN
                                // validation page opens for that number.
                                MyMessageBox.Question(this.pantalla.getEtiqueta("labelFaltaValidarPin").valor).Callback += delegate(bool response)
                                {
                                    if (response)
                                    {
                                        Retorno num2 = sender.menuPlaceHolder as Retorno;
                                        new RequestRecordarPin(
                                            Urls.getUrlRecordarPin(num2.num_celular.ToString(), Session.email, Session.codPais.ToString()),
                                            delegate()
                                            {
                                                Destroy(this.gameObject);
                                                ValidarPinUsuario validarPin = Instantiate<ValidarPinUsuario>();
                                                validarPin.create(Session.email, num2.num_celular.ToString(), Session.codPais, false, false, true);
                                                Navigation.navigateForwardTo(validarPin, Navigation.Effect.HorizontalSlide);
                                            },
                                            new EtiquetasModel(CodPantalla.ElegirPiloto, "enviandoCodigoDeConfirmacion").valor, num2.num_celular.ToString()
                                        );
                                    }
                                };
                            };
                        }
                        iconsList.Add(colorSquare);
                    }
                }
            }
            // TV orders are appended after the numbers and use the same row and square layout, but
            // their squares never get a tap action.
            if (this.ordenesRootObject != null && this.ordenesRootObject.ordenesServicio != null && this.ordenesRootObject.ordenesServicio.Count > 0)
            {
                foreach (JsonModels.Operacion.RequestObtenerOrdenesServicioDTH.OrdenesServicio ordenServicio in this.ordenesRootObject.ordenesServicio)
                {
                    string text = new EtiquetasModel(CodPantalla.contratacionDTH, "tituloCybenoTv").valor + this.getCybenoTvCounter();
                    // The search matches the order label, not the number; an empty search matches
                    // every label, since every string contains "".
                    if (!text.ToUpperInvariant().Contains(busqueda.ToUpperInvariant()))
                    {
                        continue;
                    }
                    RadioButton radio = Instantiate<RadioButton>();
                    radio.create(text, this.layer, this.width - 0.05F - (this.iconWidth * 2));
                    radio.ActualDimentions = new Vector3(radio.ActualDimentions.x, (this.iconWidth + 0.05F), radio.ActualDimentions.z);
                    // An order row is preselected only in order mode, and only when its id equals
                    // the session's current order id.
                    if (Session.esCybenoTv == esCybenoTvState.ordenServicio && Session.ordenServicio.Equals(ordenServicio.id_orden_servicio))
                    {
                        radio.isSelected = true;
                    }
                    radio.MarginProperty.Top = 0.025F;
                    radiosList.Add(radio);
                    // The order object is stored here, so Continue can tell an order row from a
                    // number row by type.
                    radio.menuPlaceHolder = ordenServicio;
                    EmptySpace colorSquare = Instantiate<EmptySpace>();
                    colorSquare.ActualDimentions = new Vector3(radio.ActualDimentions.y, radio.ActualDimentions.y, 0.1F);
                    colorSquare.MarginProperty.Left = Margins.MARGIN_LEFT_FORMS;
                    colorSquare.MarginProperty.Right = Margins.MARGIN_LEFT_FORMS;
                    colorSquare.MarginProperty.Top = radio.MarginProperty.Top;
                    colorSquare.MarginProperty.Bottom = radio.MarginProperty.Bottom;
                    iconsList.Add(colorSquare);
                }
            }
            // Stays null when no row matched; the button handlers check for null because no
            // validator is added in that case.
            RadioButtonList numerosList = null;
            // A new form is made per rebuild, so its only validator is the required-selection
            // check on the current list.
            Form formulario = new Form();
            if (radiosList.Count > 0)
            {
                VerticalStack verticalWrapper = Instantiate<VerticalStack>();
                verticalWrapper.MarginProperty.Top = 0.04F;
                verticalWrapper.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
                verticalWrapper.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
                foreach (MyGameObject go in iconsList)
                {
                    verticalWrapper.AddChildren(go);
                }
                HorizontalStack hWrapper = Instantiate<HorizontalStack>();
                hWrapper.VerticalAligment = HorizontalStack.VerticalAligmentOption.Center;
                hWrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
                numerosList = Instantiate<RadioButtonList>();
                numerosList.create(radiosList);
                numerosList.MarginProperty.Top = 0.04F;
                numerosList.MarginProperty.Bottom = 0.1F;
                hWrapper.AddChildren(numerosList);
                hWrapper.AddChildren(verticalWrapper);
                // Continue and delete need the form to be valid, meaning a row must be selected.
                formulario.addValidator(numerosList, new RequiredValidator(this.pantalla.getEtiqueta("errorDebeElegirPiloto").valor));
                // Lists taller than 60% of the screen height are placed in a scroll area clamped
                // to that height; shorter ones are placed directly and stretched to the popup
                // width.
                if (numerosList.ActualDimentions.y > this.maxHeight)
                {
                    Scrollable scrollableList = Instantiate<Scrollable>();
                    scrollableList.AddChildren(hWrapper);
                    scrollableList.ActualDimentions = new Vector3(this.width, Mathf.Min(scrollableList.ActualDimentions.y, this.maxHeight), scrollableList.ActualDimentions.z);
                    this.resultsWrapper.AddChildren(scrollableList);
                }
                else
                {
                    this.resultsWrapper.AddChildren(hWrapper);
                    this.resultsWrapper.ActualDimentions = new Vector3(this.width, this.resultsWrapper.ActualDimentions.y, this.resultsWrapper.ActualDimentions.z);
                }
            }
            else
            {
                // With no rows, a "no matches" text replaces the list, but the buttons below are
                // still added.
                TextBox noResultsText = Instantiate<TextBox>();
                noResultsText.FontColor = MyLibs.MyStyle.MyColors.grayText;
                noResultsText.FontSize = this.fontSize;
                noResultsText.Text = new EtiquetasModel(CodPantalla.ElegirPiloto, "noCoincidencias").valor;
                noResultsText.AligmentMode = CCText.AlignmentMode.Left;
                this.resultsWrapper.AddChildren(noResultsText);
                Helpers.setLayerRecursively(this.resultsWrapper.gameObject, this.layer);
            }
            HorizontalStack finalButtonsWrapper = Instantiate<HorizontalStack>();
            MyColorButton buttonContinuar = Instantiate<MyColorButton>();
            buttonContinuar.create(this.pantalla.getEtiqueta("botonContinuar").valor, MyColorButton.ButtonColor.Green, 0.37F);
            // Continue branches on the selected row: a TV order opens the order status page, a
            // number still pending assignment offers PIN validation, and any other number is
            // authenticated and logged in via loginCallback.
            buttonContinuar.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
            {
                if (formulario.isValid() && numerosList != null)
                {
                    Retorno num = numerosList.getSelected().menuPlaceHolder as Retorno;
                    JsonModels.Operacion.RequestObtenerOrdenesServicioDTH.OrdenesServicio orden = numerosList.getSelected().menuPlaceHolder as JsonModels.Operacion.RequestObtenerOrdenesServicioDTH.OrdenesServicio;
                    // The order is checked first, because for an order row num is null after the
                    // cast.
                    if (orden != null)
                    {
                        // The navigation stack is unwound to the saved page index before the
                        // status page is opened, so the new page replaces that part of the
                        // history.
                        Navigation.navigateBackwardToPageIndex(Script.NavigateBackToPageIndex, true);
                        CybenoTvEstadoPage cybenoTvEstadoPage = Instantiate<CybenoTvEstadoPage>();
                        // The shared orders object is narrowed to just the chosen order before it
                        // is handed to the status page.
                        this.ordenesRootObject.ordenesServicio = new List<JsonModels.Operacion.RequestObtenerOrdenesServicioDTH.OrdenesServicio>();
                        this.ordenesRootObject.ordenesServicio.Add(orden);
                        cybenoTvEstadoPage.create(this.ordenesRootObject);
                        // Switches the session into order mode, which changes which row is
                        // preselected the next time the popup is built.
                        Session.esCybenoTv = esCybenoTvState.ordenServicio;
                        Session.tipoClienteDTH = string.Empty;
                        Session.ordenServicio = orden.id_orden_servicio;
                        Session.estadoOrdenServicio = orden.estado;
                        Script.navigateMain(cybenoTvEstadoPage);
                        cybenoTvEstadoPage.refreshTopBar(false);
                        Script.reinitializeMenuBar();
                        Destroy(this.gameObject);
                    }
                    else if (num.estado.Equals("PENDIENTE DE ASIGNAR"))
                    {
                        // This is the same confirm, PIN reminder, PIN validation sequence as a tap
                        // on a pending row's square.
                        MyMessageBox.Question(this.pantalla.getEtiqueta("labelFaltaValidarPin").valor).Callback += delegate(bool response)
                        {
                            if (response)
                            {
                                new RequestRecordarPin(
                                    Urls.getUrlRecordarPin(num.num_celular.ToString(), Session.email, Session.codPais.ToString()),
                                    delegate()
                                    {
                                        Destroy(this.gameObject);
                                        ValidarPinUsuario validarPin = Instantiate<ValidarPinUsuario>();
                                        validarPin.create(Session.email, num.num_celular.ToString(), Session.codPais, false, false, true);
                                        Navigation.navigateForwardTo(validarPin, Navigation.Effect.HorizontalSlide);
                                    },
                                    new EtiquetasModel(CodPantalla.ElegirPiloto, "enviandoCodigoDeConfirmacion").valor, num.num_celular.ToString()
                                );
                            }
                        };
                    }
                    else
                    {
                        // Reads the notification registration stored for the session's country and
                        // prepares a new record for the chosen number.
                        NotificacionesModel numeroRegistrado = NotificacionesModel.numeroRegistrado(Session.codPais.ToString());
                        NotificacionesModel registro = new NotificacionesModel();
                        registro.codigo_pais = Session.codPais;
                        registro.telefono = num.num_celular;
                        // The notification question is asked only when no number is stored for the
                        // country (telefono 0) and the new record's notificacion is -1; on WP8 it
                        // is skipped and login starts at once.
                        if (numeroRegistrado.telefono == 0 && registro.notificacion == -1)
                        {
                            if (Platform.ActualRunningPlatform == Platform.RunningPlatform.WP8)
                            {
                                new RequestAutenticarInfoClientePermisos(Urls.getUrlPermisosEmpresasMobileConnect(num.num_celular.ToString()), delegate ()
                                {
                                    loginCallback(num);
                                },
                                    (new EtiquetasModel(CodPantalla.login, "botonEntrarLoading")).valor, false);
                            }
                            else
                            {
                                MyMessageBox.Question((new EtiquetasModel(CodPantalla.configuracion, Session.codPais, "preguntaNotificacion")).valor).Callback += delegate(bool response)
                                {
                                    // Either answer is saved as 1 or 0 for this number, and the
                                    // login continues after the save.
                                    numeroRegistrado.telefono = num.num_celular;
                                    numeroRegistrado.registrado = (response) ? 1 : 0;
                                    numeroRegistrado.insertOrUpdate();
                                    new RequestAutenticarInfoClientePermisos(Urls.getUrlPermisosEmpresasMobileConnect(num.num_celular.ToString()), delegate ()
                                    {
                                        loginCallback(num);
                                    },
                                        (new EtiquetasModel(CodPantalla.configuracion, "loading")).valor, false);
                                };
                            }
                        }
                        else
                        {
                            // Every login path ends with this permissions request, and
                            // loginCallback runs only from its success callback.
                            new RequestAutenticarInfoClientePermisos(Urls.getUrlPermisosEmpresasMobileConnect(num.num_celular.ToString()), delegate ()
                            {
                                loginCallback(num);
                            },
                            (new EtiquetasModel(CodPantalla.login, "botonEntrarLoading")).valor, false);
                        }
                    }
                }
                else
                {
                    MyMessageBox.Notification(this.pantalla.getEtiqueta("errorDebeElegirPiloto").valor);
                }
            };
            finalButtonsWrapper.AddChildren(buttonContinuar);
            // The add and delete buttons appear only for non-business users, when the list is not
            // limited to pilots, and when skipNumeros is false.
            if (!Session.esUsuarioEmpresas && !soloPilotos && !skipNumeros)
            {
                EmptySpace addNumber = Instantiate<EmptySpace>();
                addNumber.ActualDimentions = Vector3.one * 0.12F;
                addNumber.setBackground(MyLibs.MyStyle.MyColors.green, "Mobile/Particles/Alpha Blended");
                EmptySpace iconAdd = Instantiate<EmptySpace>();
                iconAdd.ActualDimentions = addNumber.ActualDimentions * .8F;
                iconAdd.setBackground("Textures/ElrevanTextures/Navigation/user-add", true);
                addNumber.AddChildren(iconAdd);
                addNumber.createColiderBackground();
                // Adding a number opens the PIN validation page in its add mode and closes this
                // popup.
                addNumber.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
                {
                    ValidarPinUsuario validarPin = Instantiate<ValidarPinUsuario>();
                    validarPin.create(true);
                    Navigation.navigateForwardTo(validarPin, Navigation.Effect.HorizontalSlide);
                    Destroy(this.gameObject);
                };
                addNumber.MarginProperty.Left = 0.03F;
                addNumber.MarginProperty.Right = 0.03F;
                finalButtonsWrapper.AddChildren(addNumber);
                EmptySpace deleteNumber = Instantiate<EmptySpace>();
                deleteNumber.ActualDimentions = Vector3.one * 0.12F;
                deleteNumber.setBackground(MyLibs.MyStyle.MyColors.green, "Mobile/Particles/Alpha Blended");
                iconAdd = Instantiate<EmptySpace>();
                iconAdd.ActualDimentions = deleteNumber.ActualDimentions * .8F;
                iconAdd.setBackground("Textures/ElrevanTextures/Navigation/user-delete", true);
                deleteNumber.AddChildren(iconAdd);
                deleteNumber.createColiderBackground();
                // The delete button reuses the green background and the iconAdd variable for its
                // own icon.
                deleteNumber.MarginProperty.Right = 0.03F;
                // Delete acts on a line only: a selected TV order row gets the same message as no
                // selection.
                deleteNumber.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
                {
                    // Delete acts on a line only: a selected TV order row gets the same message as
                    // no selection.
                    if (formulario.isValid() && numerosList != null && numerosList.getSelected().menuPlaceHolder is Retorno)
                    {
                        Retorno num = numerosList.getSelected().menuPlaceHolder as Retorno;
                        // The confirmation text has its "@valor" placeholder replaced with the
                        // selected number.
                        MyMessageBox.Question(new EtiquetasModel(CodPantalla.numerosAfiliados, "deseaEliminar").valor.Replace("@valor", num.num_celular.ToString())).Callback += delegate(bool response)
                        {
                            if (response)
                            {
                                // Counts pilots in "ASIGNADO" state over the full numeros list,
                                // not just the rows the search shows.
                                int numerosAsignadosCount = numeros.Where(nums => nums.es_piloto == 1 && nums.estado == "ASIGNADO").Count();
                                // Deleting the session's pilot while it is the only assigned pilot
                                // needs a second confirmation; after a successful delete the popup
                                // closes and the user is logged out.
                                if (num.num_celular.ToString().Equals(Session.numeroPiloto) && numerosAsignadosCount == 1)
                                {
                                    MyMessageBox.Question(new EtiquetasModel(CodPantalla.numerosAfiliados, "labelAdvertenciaPiloto").valor).Callback += delegate (bool responses)
                                    {
                                        if (responses)
                                        {
                                            new RequestEliminarNumeroAfiliado(
                                                Urls.getUrlEliminarNumeroAfiliado(num.num_celular.ToString()),
                                                delegate ()
                                                {
                                                   MyMessageBox.Notification(new EtiquetasModel(CodPantalla.numerosAfiliados, "eliminacionExitosa").valor).Callback += delegate (bool conf)
                                                    {
                                                        Destroy(this.gameObject);
                                                        Coroutiner.StartCoroutine(Script.logout());
                                                    };
                                                },
                                               new EtiquetasModel(CodPantalla.configuracion, "loading").valor
                                           );
                                        }
                                    };
                                }
                                else
                                {
                                    // A single confirmation is enough here; the logout choice is
                                    // made inside the success callback.
                                    new RequestEliminarNumeroAfiliado(
                                    Urls.getUrlEliminarNumeroAfiliado(num.num_celular.ToString()),
                                    delegate ()
                                    {
                                        MyMessageBox.Notification(new EtiquetasModel(CodPantalla.numerosAfiliados, "eliminacionExitosa").valor).Callback += delegate (bool conf)
                                        {
                                            Destroy(this.gameObject);
                                            // Otherwise, deleting the session pilot (when it is
                                            // not the only assigned one) or the current line logs
                                            // out. Deleting any other line just closes the popup.
                                            if ((num.num_celular.ToString().Equals(Session.numeroPiloto) && numerosAsignadosCount != 1) || num.num_celular.ToString().Equals(Session.telefono))
                                            {
                                                Coroutiner.StartCoroutine(Script.logout());
                                            }
                                        };
                                    },
                                    new EtiquetasModel(CodPantalla.configuracion, "loading").valor
                                    );
                                }
                            }
                        };
                    }
                    else
                    {
                        MyMessageBox.Notification(this.pantalla.getEtiqueta("errorDebeElegirPiloto").valor);
                    }
                };
                finalButtonsWrapper.AddChildren(deleteNumber);
            }
            // The button row spans the popup width, with MARGIN_TOP added to its height.
            finalButtonsWrapper.ActualDimentions = new Vector3(width, finalButtonsWrapper.ActualDimentions.y + Margins.MARGIN_TOP, finalButtonsWrapper.ActualDimentions.z);
            this.resultsWrapper.AddChildren(finalButtonsWrapper);
            Helpers.setLayerRecursively(finalButtonsWrapper.gameObject, this.layer);
            // Layers are reapplied to the whole popup so the rebuilt results are drawn; the
            // results area is then attached to popUp below the search box.
            Helpers.setLayerRecursively(this.gameObject, this.layer);
            this.popUp.AddChildren(this.resultsWrapper);
        }

        /// <summary>
        /// Finishes a login as the given number; it runs only after the permissions request
        /// succeeds.
        /// </summary>
        private void loginCallback(JsonModels.Actualizacion.RequestObtenerNumerosAfiliados.Retorno num)
        {
            // Order-related session values are cleared, so the session leaves order mode for this
            // number.
            Session.ordenServicio = string.Empty;
            Session.estadoOrdenServicio = string.Empty;
            Session.ventaId = string.Empty;
            Destroy(this.gameObject);
            // A pilot becomes its own numeroPiloto; otherwise the parent number is used when
            // present. If neither applies, numeroPiloto keeps its earlier value.
            if (num.es_piloto == 1)
            {
                Session.numeroPiloto = num.num_celular.ToString();
            }
            else if (num.numero_padre != null)
            {
                Session.numeroPiloto = num.numero_padre.ToString();
            }
            Session.telefono = num.num_celular.ToString();
            AppEvents.registrarLogin(Session.telefono);
            // Starts a catalogue update for the session's country before the main menu is opened.
            new CatalogoActualizacion(Urls.getUrlActualizacion(Session.codPais, "ELREVAN"), Session.codPais, null, 0);
            MenuPrincipalMain menuMain = Instantiate<MenuPrincipalMain>();
            Script.navigateMain(menuMain);
            menuMain.refreshTopBar(true);
            // The top bar and menu bar are refreshed after navigation so they show the newly
            // selected telefono.
            Script.cargarTelefonoTitulo();
            Script.reinitializeMenuBar();
        }
    }
}
