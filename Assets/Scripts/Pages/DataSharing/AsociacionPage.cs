/*
 * Builds a data-sharing page where the user chooses which phone numbers share the account's
 * bonuses, using one of two layouts, and then sends that choice for validation. create merges the
 * incoming number lists and builds a phone-to-subscriber-id map. It then lays out either a
 * two-column picker (available and assigned numbers, with a search row) or a single assigned list
 * that is fed by a typed number, which is validated and then looked up with a server call. The row
 * tap handlers move number rows between the two menus or delete them, and each one updates
 * listNumerosAsignados together with the rows it moves. The Next button posts the assigned numbers
 * with the bonus list and, on response, opens SeleccionBolsaPage with that list and the map.
 * create must run before any handler fires, since the menus, the list and the map are all filled
 * there.
 */
using Gui3D.Base;
using Gui3D.Controls;
using LitJson;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion.DataSharing;
using Scripts.JsonModels.Operacion.DataSharing.Post;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scripts.Pages.DataSharing
{
    public class AsociacionPage : MyPage
    {
        /// <summary>
        /// Chooses the layout built by create: MULTIDISPOSITIVO gives the two-column
        /// available/assigned picker, and MULTIUSUARIO gives a typed-number entry with one assigned
        /// list.
        /// </summary>
        public enum TipoAsociacion
        {
            MULTIDISPOSITIVO = 1,
            MULTIUSUARIO = 2

        }
        /// <summary>
        /// Height allowed per number row when sizing the available-numbers menu; create divides the
        /// free height by it to count how many rows fit.
        /// </summary>
        private const float PHONE_HEIGHT = 0.2181f;
        /// <summary>
        /// Supplies every on-screen text through getEtiqueta(key).valor.
        /// </summary>
        private PantallaModel p;

        /// <summary>
        /// Left column of the two-column layout; it is only created in MULTIDISPOSITIVO mode, and
        /// agregarBuscador and the move handlers rely on it.
        /// </summary>
        private Menu numerosDisponibles;
        /// <summary>
        /// Assigned-numbers menu, used in both layouts; row widths in agregarNumeroMultiUsuario are
        /// taken from its size, so it must be sized before rows are added.
        /// </summary>
        private Menu numerosAsignados;


        /// <summary>
        /// Numbers that can be offered; in MULTIDISPOSITIVO mode create also merges the client's
        /// numbers into it.
        /// </summary>
        private RequestDataSharingNumerosSecundarios.RootObject listadoNumeros;
        private RequestDataSharingObtenerInfo.RootObject rootObject;
        /// <summary>
        /// The numbers currently chosen, kept in step with the rows in numerosAsignados; the Next
        /// button sends exactly this list.
        /// </summary>
        private readonly List<string> listNumerosAsignados = new List<string>();
        /// <summary>
        /// Phone number to subscriber id, where the first entry seen for a number wins; it is
        /// handed to SeleccionBolsaPage.
        /// </summary>
        private readonly Dictionary<string, string> numbersToSubscriberIds = new Dictionary<string, string>();

        /// <summary>
        /// Construction does nothing; create builds the whole page and fills all state.
        /// </summary>
        public AsociacionPage()
        {

        }

        public void create(ref RequestDataSharingObtenerInfo.RootObject rootObject, TipoAsociacion tipoAsociacion,
                                RequestDataSharingNumerosSecundarios.RootObject listadoNumeros,
                                RequestDataSharingNumerosSecundarios.RootObject listadoNumerosCliente)
        {
            // Both arguments are stored so that the tap handlers created below can read them
            // later.
            this.listadoNumeros = listadoNumeros;
            this.rootObject = rootObject;

            // Replacing a null list with an empty one lets the Count checks and foreach loops
            // below run without null tests.
            if (this.listadoNumeros.phoneDto == null)
            {
                this.listadoNumeros.phoneDto = new List<RequestDataSharingNumerosSecundarios.PhoneDto>();
            }

            // Only in MULTIDISPOSITIVO mode are the client's own numbers merged in, and each of
            // them starts out as assigned.
            if (tipoAsociacion == TipoAsociacion.MULTIDISPOSITIVO)
            {
                if (listadoNumerosCliente != null && listadoNumerosCliente.phoneDto != null)
                {


                    foreach (RequestDataSharingNumerosSecundarios.PhoneDto phoneDto in listadoNumerosCliente.phoneDto)
                    {

                        // Duplicates are matched by phone string: a client number already in
                        // listadoNumeros is not added again, but it is still marked as assigned
                        // below.
                        if (this.listadoNumeros.phoneDto.Any(x => x.phone.Equals(phoneDto.phone)) == false)
                        {
                            this.listadoNumeros.phoneDto.Add(phoneDto);
                        }


                        // Because these numbers go into listNumerosAsignados here, agregarBuscador
                        // leaves them out of the available column and the rows built later use
                        // agregar = false.
                        if (!listNumerosAsignados.Contains(phoneDto.phone))
                        {
                            listNumerosAsignados.Add(phoneDto.phone);
                        }
                    }
                }
            }

            if (this.listadoNumeros.phoneDto != null)
            {
                // Seeds the subscriber-id map from the offered numbers first. ContainsKey keeps
                // the first id for a phone, so these entries win over the bonus lists that follow.
                foreach (RequestDataSharingNumerosSecundarios.PhoneDto phoneDto in this.listadoNumeros.phoneDto)
                {
                    if (!numbersToSubscriberIds.ContainsKey(phoneDto.phone))
                    {
                        numbersToSubscriberIds.Add(phoneDto.phone, phoneDto.subscriberId);
                    }
                }

            }

            // Adds the numbers found in each bonus's active and pending lists, again skipping
            // phones already mapped, so numbers already sharing a bonus also have an id.
            if (rootObject.infoDataSharing.bonusList != null)
            {

                foreach (var bolsa in rootObject.infoDataSharing.bonusList)
                {
                    if (bolsa.active != null)
                    {
                        foreach (var activo in bolsa.active)
                        {
                            if (!numbersToSubscriberIds.ContainsKey(activo.phone))
                            {
                                numbersToSubscriberIds.Add(activo.phone, activo.subscriberId);
                            }
                        }
                    }

                    if (bolsa.pending != null)
                    {
                        foreach (var activo in bolsa.pending)
                        {
                            if (!numbersToSubscriberIds.ContainsKey(activo.phone))
                            {
                                numbersToSubscriberIds.Add(activo.phone, activo.subscriberId);
                            }
                        }

                    }

                }
            }

            // Created only now, because every label and message below, including those in the
            // later tap handlers, is read from p.
            p = new PantallaModel(CodPantalla.dataSharing);

            this.init(new EtiquetasModel(CodPantalla.subMenuPage, "botonDataSharing").valor);

            VerticalStack mainStack = MyGameObject.Instantiate<VerticalStack>();
            mainStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            // The content stack takes 95% of the page height; every later height calculation
            // subtracts from this value.
            mainStack.ActualDimentions = new Vector3(ActualDimentions.x, ActualDimentions.y * 0.95f, ActualDimentions.z);

            CircleNavigationControl circleNavigationControl = MyGameObject.Instantiate<CircleNavigationControl>();
            circleNavigationControl.create(4, 1);
            circleNavigationControl.MarginProperty.Bottom = 0.04f;

            mainStack.AddChildren(circleNavigationControl);

            CybenoBlackBoldTextBox label = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            // The title and the explanatory text below both switch their label key on
            // tipoAsociacion.
            label.create(tipoAsociacion == TipoAsociacion.MULTIDISPOSITIVO ? p.getEtiqueta("tituloAsociacionMultiDispositivo").valor : p.getEtiqueta("tituloAsociacionMultiUsuario").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES / 2, Margins.MARGIN_RIGHT_PAGES / 2);
            label.FontColor = MyColors.grayText;
            label.MarginProperty.Bottom = 0.04f;
            mainStack.AddChildren(label);

            CybenoBlackTextBox label2 = MyGameObject.Instantiate<CybenoBlackTextBox>();
            label2.create(tipoAsociacion == TipoAsociacion.MULTIDISPOSITIVO ? p.getEtiqueta("informacionMultiDispositivo").valor : p.getEtiqueta("informacionMultiUsuario").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES / 2, Margins.MARGIN_RIGHT_PAGES / 2);
            label2.FontSize = 0.06f;
            label2.FontColor = MyColors.grayText;
            label2.MarginProperty.Bottom = 0.04f;
            mainStack.AddChildren(label2);

            HorizontalStack menuStack = MyGameObject.Instantiate<HorizontalStack>();
            menuStack.MarginProperty.Bottom = 0.04f;

            HorizontalStack botonera = MyGameObject.Instantiate<HorizontalStack>();

            MyColorButton anterior = MyGameObject.Instantiate<MyColorButton>();
            anterior.create(p.getEtiqueta("botonAtras").valor, MyColorButton.ButtonColor.EmptyBlue, ActualDimentions.x * 0.3f);
            // Goes back one page; nothing chosen here is kept.
            anterior.TapEvent += delegate
            {
                Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
            };
            anterior.MarginProperty.Right = 0.05f;
            MyColorButton siguiente = MyGameObject.Instantiate<MyColorButton>();
            siguiente.create(p.getEtiqueta("botonSiguiente").valor, MyColorButton.ButtonColor.EmptyBlue, ActualDimentions.x * 0.3f);
            // With no assigned numbers only a notification is shown and no request is sent;
            // otherwise the session data, the chosen numbers and the full bonus list are
            // serialized with JsonMapper and posted.
            siguiente.TapEvent += delegate
            {
                if (listNumerosAsignados.Count == 0)
                {
                    MyMessageBox.Notification(p.getEtiqueta("mensajeListaNumerosVacia").valor);
                }
                else
                {
                    ValidaBolsasAfectadasJsonModel.DistribucionManualRootObject request_data = new ValidaBolsasAfectadasJsonModel.DistribucionManualRootObject
                    {
                        numTelefono = Session.telefono,
                        canal = "ELREVAN",
                        codPais = Session.codPais.ToString(),
                        token = Session.token,
                        telefonos = listNumerosAsignados,
                        bolsas = this.rootObject.infoDataSharing.bonusList,
                        version = MyHelpers.versionApp

                    };


                    // Declared before it is assigned so that the callback passed to the
                    // constructor can read requestData.rootObject once the response arrives.
                    RequestDataSharingValidaBolsasAfectadas requestData = null;
                    requestData = new RequestDataSharingValidaBolsasAfectadas(Urls.getUrlDataSharingValidaBolsaAfectada(), delegate
                    {

                        RequestDataSharingValidaBolsasAfectadas.RootObject rootObjectNew = requestData.rootObject as RequestDataSharingValidaBolsasAfectadas.RootObject;

                        SeleccionBolsaPage pantallaSeleccionBolsa = MyGameObject.Instantiate<SeleccionBolsaPage>();

                        // Passes the live assigned list, the original info object, the validation
                        // response and the subscriber-id map to the bonus selection page.
                        pantallaSeleccionBolsa.create(listNumerosAsignados, this.rootObject, ref rootObjectNew, numbersToSubscriberIds, true);



                        Navigation.navigateForwardTo(pantallaSeleccionBolsa, Navigation.Effect.HorizontalSlide);
                    }
                    , JsonMapper.ToJson(request_data), p.getEtiqueta("mensajeCargando").valor);
                }
            };
            botonera.AddChildren(anterior);
            botonera.AddChildren(siguiente);
            // MULTIDISPOSITIVO layout: a title row over two side-by-side menus inside menuStack,
            // available on the left and assigned on the right.
            if (tipoAsociacion == TipoAsociacion.MULTIDISPOSITIVO)
            {



                StaticGrid gridTitles = MyGameObject.Instantiate<StaticGrid>();
                gridTitles.create(2, 1);

                CybenoBlackTextBox titleMisNumeros = MyGameObject.Instantiate<CybenoBlackTextBox>();
                titleMisNumeros.create(p.getEtiqueta("tablaLabelMisNumeros").valor, 0.6f, 0f, 0.05f);
                titleMisNumeros.FontSize = 0.06f;
                titleMisNumeros.FontColor = MyColors.blueMenu;
                gridTitles.addChildren(0, 0, titleMisNumeros);

                titleMisNumeros = MyGameObject.Instantiate<CybenoBlackTextBox>();
                titleMisNumeros.create(p.getEtiqueta("tablaLabelNumerosAsignados").valor, 0.6f);
                titleMisNumeros.FontSize = 0.06f;
                titleMisNumeros.FontColor = MyColors.blueMenu;
                gridTitles.addChildren(1, 0, titleMisNumeros);

                mainStack.AddChildren(gridTitles);

                numerosDisponibles = MyGameObject.Instantiate<Menu>();
                numerosAsignados = MyGameObject.Instantiate<Menu>();

                // Free height for the lists: the main stack height minus the column titles, both
                // labels with their bottom margins, the button row plus menuStack's bottom margin,
                // and the navigation control with its margin.
                var alturaListaDisponible = mainStack.ActualDimentions.y - gridTitles.ActualDimentions.y - (label2.ActualDimentions.y + label2.MarginProperty.Bottom) - (label.ActualDimentions.y + label.MarginProperty.Bottom) - (botonera.ActualDimentions.y + menuStack.MarginProperty.Bottom) - (circleNavigationControl.ActualDimentions.y + circleNavigationControl.MarginProperty.Bottom);
                // Counts how many whole number rows fit: for example, 1.5 / 0.2181 = 6.88, which
                // floors to 6 rows.
                var height = (int)Mathf.Floor(alturaListaDisponible / PHONE_HEIGHT);



                // If there are more numbers than fit, the list takes all the
                // available height and scrolls. Otherwise it is sized to its content: 3 numbers
                // give 0.2181 × 3 + 0.2 = 0.8543.
                if (this.listadoNumeros.phoneDto.Count > height)
                {
                    // Takes the whole free height computed above, so the list scrolls inside it.
                    numerosDisponibles.ActualDimentions = new Vector3(0.6f, mainStack.ActualDimentions.y - gridTitles.ActualDimentions.y - (label2.ActualDimentions.y + label2.MarginProperty.Bottom) - (label.ActualDimentions.y + label.MarginProperty.Bottom) - (botonera.ActualDimentions.y + menuStack.MarginProperty.Bottom) - (circleNavigationControl.ActualDimentions.y + circleNavigationControl.MarginProperty.Bottom));
                }
                else
                {
                    numerosDisponibles.ActualDimentions = new Vector3(0.6f, PHONE_HEIGHT * this.listadoNumeros.phoneDto.Count + 0.2f);
                }
                
                numerosDisponibles.MarginProperty.Right = 0.05f;
                // Must run after numerosDisponibles is sized, because row text widths are taken
                // from it, and after listNumerosAsignados is filled, so assigned numbers are left
                // out; it adds the search row and every unassigned number.
                this.agregarBuscador(string.Empty);

                menuStack.AddChildren(numerosDisponibles);
                numerosDisponibles.setBackground(MyColors.tableBackground);

                // The assigned column copies the available column's size so the two line up, and
                // this must happen before the loop below builds rows from its width.
                numerosAsignados.ActualDimentions = numerosDisponibles.ActualDimentions;
                numerosAsignados.setBackground(MyColors.tableBackground);

                foreach (string telefono in listNumerosAsignados)
                {
                    #region Agregar a la lista de asignados

                    // agregar is false because the number is already in listNumerosAsignados;
                    // these rows get the handler that moves them back to the available column
                    // instead of deleting them.
                    this.agregarNumeroMultiUsuario(telefono, false);

                    #endregion

                }

                menuStack.AddChildren(numerosAsignados);
            }
            else
            {

                // MULTIUSUARIO layout: a header with a numeric input and an add button, over a
                // single assigned list.
                VerticalStack tableInformation = MyGameObject.Instantiate<VerticalStack>();

                HorizontalStack tableHeader = MyGameObject.Instantiate<HorizontalStack>();
                tableHeader.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

                CybenoBlackBoldTextBox tablaLabelNumero = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                tablaLabelNumero.create(p.getEtiqueta("tablaLabelNumero").valor, 0.25f, 0f);
                tablaLabelNumero.FontColor = MyColors.grayText;
                tableHeader.AddChildren(tablaLabelNumero);

                Form formulario = new Form();
                MyCybenoTextInput telefono = MyGameObject.Instantiate<MyCybenoTextInput>();
                telefono.create(MyCybenoTextInput.BackgroundColor.Blue);
                telefono.InputTypeProperty = TextInput.InputType.Numeric;
                telefono.MarginProperty.Left = 0.08f;


                // maxNumero is used as both the minimum and the maximum length, so only numbers of
                // exactly that length pass; if it is 10, a 9-digit entry is rejected.
                PaisesModel paises = new PaisesModel(Session.codPais);
                formulario.addValidator(telefono, new RequiredValidator(p.getEtiqueta("mensajeTelefonoVacio").valor));
                formulario.addValidator(telefono, new LengthValidator(paises.maxNumero, paises.maxNumero, p.getEtiqueta("mensajeTelefonoError").valor));
                formulario.addValidator(telefono, new CustomValidator(delegate
                {
                    // Rejects the session's own main line.
                    return !telefono.Text.Equals(Session.telefono);
                }, p.getEtiqueta("mensajeErrorLineaPrincipal").valor));
                formulario.addValidator(telefono, new CustomValidator(delegate
                {
                    // Rejects a number that is already assigned, so the list never gets the same
                    // typed number twice.
                    return !listNumerosAsignados.Contains(telefono.Text);
                }, p.getEtiqueta("mensajeNumeroYaExiste").valor));

                tableHeader.AddChildren(telefono);

                EmptySpace addNumero = MyGameObject.Instantiate<EmptySpace>();
                addNumero.ActualDimentions = Vector3.one * 0.125f;
                addNumero.MarginProperty.Left = 0.04f;
                addNumero.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

                EmptySpace imagen = MyGameObject.Instantiate<EmptySpace>();
                imagen.ActualDimentions = addNumero.ActualDimentions * 0.8f;
                imagen.setBackground("Textures/ElrevanTextures/Icons/iconMas", true);
                addNumero.AddChildren(imagen);
                addNumero.createColiderBackground();

                addNumero.TapEvent += delegate
                {
                    // Runs every validator; on failure only the first error message is shown and
                    // no request is made.
                    if (formulario.isValid())
                    {
                        RequestDataSharingValidarNumero requestNumero = null;

                        // Looks up the typed number on the server, with the number placed in the
                        // URL, and shows the loading label while it waits.
                        requestNumero = new RequestDataSharingValidarNumero(Urls.getUrlDataSharingValidarNumero(telefono.Text), delegate
                        {

                            RequestDataSharingValidarNumero.RootObject rootObjectNumero = (RequestDataSharingValidarNumero.RootObject)requestNumero.rootObject;

                            // A subscriber id is stored only when the response exists and the id
                            // is positive, and an existing mapping is never overwritten.
                            if (rootObjectNumero != null && rootObjectNumero.subscriberId > 0)
                            {
                                if (!numbersToSubscriberIds.ContainsKey(telefono.Text))
                                {
                                    numbersToSubscriberIds.Add(telefono.Text, rootObjectNumero.subscriberId.ToString());
                                }
                            }


                            // The number is added to the list and shown whether or not an id was
                            // found; the input is then cleared for the next entry.
                            this.agregarNumeroMultiUsuario(telefono.Text, true);
                            numerosAsignados.correctCenter(false);
                            telefono.Text = string.Empty;
                        }
                        , p.getEtiqueta("mensajeCargando").valor);
                    }
                    else
                    {
                        MyMessageBox.Notification(formulario.getFirstErrorMessage());
                    }
                };

                tableHeader.AddChildren(addNumero);
                // The header spans the page width minus the left margin and is given 0.08 of extra
                // height.
                tableHeader.ActualDimentions = new Vector3(this.ActualDimentions.x - Margins.MARGIN_LEFT_PAGES, tableHeader.ActualDimentions.y + 0.08f, tableHeader.ActualDimentions.z);
                tableInformation.AddChildren(tableHeader);

                numerosAsignados = MyGameObject.Instantiate<Menu>();
                // The assigned list fills what is left of the main stack after the labels, the
                // buttons, the navigation control and this header.
                numerosAsignados.ActualDimentions = new Vector3(tableInformation.ActualDimentions.x, mainStack.ActualDimentions.y - label2.ActualDimentions.y - label2.MarginProperty.Bottom - label.ActualDimentions.y - label.MarginProperty.Bottom - botonera.ActualDimentions.y - menuStack.MarginProperty.Bottom - circleNavigationControl.ActualDimentions.y - circleNavigationControl.MarginProperty.Bottom - tableHeader.ActualDimentions.y);

                numerosAsignados.setBackground(MyColors.tableBackground);

                tableInformation.AddChildren(numerosAsignados);
                menuStack.AddChildren(tableInformation);

                // Shows the already-linked secondary numbers as removable rows; agregar = true
                // also puts each one into listNumerosAsignados, which in this mode starts empty.
                if (listadoNumeros != null && listadoNumeros.phoneDto != null)
                {
                    if (listadoNumeros.phoneDto.Count > 0)
                    {
                        foreach (RequestDataSharingNumerosSecundarios.PhoneDto phoneDto in listadoNumeros.phoneDto)
                        {
                            this.agregarNumeroMultiUsuario(phoneDto.phone, true);
                        }
                    }
                }
            }
            // Fixes the top-to-bottom order: navigation, title, text, the optional column titles,
            // the menus, and then the buttons.
            mainStack.AddChildren(menuStack);
            mainStack.AddChildren(botonera);

            this.AddChildren(mainStack);
            this.correctCenter(false);
        }

        /// <summary>
        /// Appends a number row with a minus icon and a separator to numerosAsignados. With agregar
        /// = true the number is added to the list and tapping the row deletes it; with agregar =
        /// false the list is left alone and tapping moves the row to the available column.
        /// </summary>
        private void agregarNumeroMultiUsuario(string numTelefono, bool agregar = true)
        {
            if (agregar)
            {
                listNumerosAsignados.Add(numTelefono);
            }

            HorizontalStack rowNumerosAsignados = MyGameObject.Instantiate<HorizontalStack>();
            rowNumerosAsignados.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            rowNumerosAsignados.MarginProperty.Top = 0.05f;

            EmptySpace button = MyGameObject.Instantiate<EmptySpace>();
            button.ActualDimentions = Vector3.one * 0.1f;
            button.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

            EmptySpace imagen = MyGameObject.Instantiate<EmptySpace>();
            imagen.ActualDimentions = button.ActualDimentions * 0.8f;
            imagen.setBackground("Textures/ElrevanTextures/Icons/iconMenos", true);
            button.AddChildren(imagen);
            button.createColiderBackground();

            CybenoBlackBoldTextBox telefonoAsignado = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            // The text width is 80% of the menu width minus the button: with a 0.6 menu that is
            // 0.48 - 0.1 = 0.38.
            telefonoAsignado.create(numTelefono, numerosAsignados.ActualDimentions.x * 0.8f - button.ActualDimentions.x);
            telefonoAsignado.FontColor = MyColors.grayText;
            telefonoAsignado.FontSize = 0.08f;

            rowNumerosAsignados.AddChildren(telefonoAsignado);


            rowNumerosAsignados.AddChildren(button);

            // The tap handler sits on the whole row rather than on the button, so the row gets its
            // own collider.
            rowNumerosAsignados.createColiderBackground();

            if (agregar)
            {
                // The placeholder is read when the tap happens, after it has been attached at the
                // end of this method; the separator and the row are removed from the menu and
                // destroyed together so no orphan separator is left.
                rowNumerosAsignados.TapEvent += delegate (MyGameObject rowSender, System.EventArgs ev)
                {
                    RowMenuPlaceHolder placeholder = (RowMenuPlaceHolder)rowSender.menuPlaceHolder;

                    listNumerosAsignados.Remove(placeholder.numTelefono);

                    numerosAsignados.remove(rowSender);
                    numerosAsignados.remove(placeholder.emptySpace);

                    Object.DestroyImmediate(placeholder.emptySpace.gameObject);
                    Object.DestroyImmediate(rowSender.gameObject);

                    numerosAsignados.correctCenter(false);
                };
            }
            else
            {
                // The same handler that agregarNumerosAsignados later swaps in, so a preassigned
                // row behaves like one moved over by hand.
                rowNumerosAsignados.TapEvent += this.agregarNumerosDisponibles;
            }

            numerosAsignados.Add(rowNumerosAsignados);

            EmptySpace separador = MyGameObject.Instantiate<EmptySpace>();
            separador.ActualDimentions = new Vector3(numerosAsignados.ActualDimentions.x * 0.9f, 0.005f);
            separador.MarginProperty.Top = 0.05f;
            separador.MarginProperty.Bottom = 0.05f;
            separador.setBackground(Helpers.RGBColor(80f, 83f, 90f), "Mobile/Particles/Alpha Blended");
            numerosAsignados.Add(separador);

            // This local p hides the PantallaModel field inside this method; it links the row to
            // its separator, icon and number for the tap handlers.
            RowMenuPlaceHolder p = new RowMenuPlaceHolder
            {
                emptySpace = separador,
                icono = imagen,
                numTelefono = numTelefono,
                button = button
            };
            rowNumerosAsignados.menuPlaceHolder = p;
        }

        /// <summary>
        /// Moves a tapped available row to the assigned column: the number is added to the list,
        /// the row and then its separator are re-added so the separator stays below, and the icon
        /// becomes a minus.
        /// </summary>
        private void agregarNumerosAsignados(MyGameObject sender, System.EventArgs e)
        {
            RowMenuPlaceHolder p = (RowMenuPlaceHolder)sender.menuPlaceHolder;

            listNumerosAsignados.Add(p.numTelefono);

            numerosDisponibles.remove(p.emptySpace);
            numerosDisponibles.remove(sender);



            numerosAsignados.Add(sender);
            numerosAsignados.Add(p.emptySpace);

            // The old handler is cleared first; otherwise a later tap would run both handlers and
            // move the row twice.
            sender.clearTapEvents();
            sender.TapEvent += this.agregarNumerosDisponibles;

            p.icono.setBackground("Textures/ElrevanTextures/Icons/iconMenos", true);

            // The moved objects take the destination menu's layer so they match its other
            // children.
            Helpers.setLayerRecursively(sender.gameObject, numerosAsignados.gameObject.layer);
            Helpers.setLayerRecursively(p.emptySpace.gameObject, numerosAsignados.gameObject.layer);

            numerosDisponibles.correctCenter(false);
            numerosAsignados.correctCenter(false);
        }

        /// <summary>
        /// The reverse of agregarNumerosAsignados: it removes the number from the list, appends the
        /// row and separator at the end of the available column after any search results, restores
        /// the plus icon and rebinds the tap.
        /// </summary>
        private void agregarNumerosDisponibles(MyGameObject sender, System.EventArgs e)
        {
            RowMenuPlaceHolder p = (RowMenuPlaceHolder)sender.menuPlaceHolder;

            listNumerosAsignados.Remove(p.numTelefono);

            numerosAsignados.remove(sender);
            numerosAsignados.remove(p.emptySpace);

            numerosDisponibles.Add(sender);
            numerosDisponibles.Add(p.emptySpace);

            sender.clearTapEvents();
            sender.TapEvent += this.agregarNumerosAsignados;

            p.icono.setBackground("Textures/ElrevanTextures/Icons/iconMas", true);

            Helpers.setLayerRecursively(sender.gameObject, numerosDisponibles.gameObject.layer);
            Helpers.setLayerRecursively(p.emptySpace.gameObject, numerosDisponibles.gameObject.layer);

            numerosDisponibles.correctCenter(false);
            numerosAsignados.correctCenter(false);
        }

        /// <summary>
        /// Fills numerosDisponibles with a search row followed by every offered number that is not
        /// assigned and matches telefono. An empty or blank telefono shows all of them; otherwise a
        /// substring match is used, so "55" matches "5512345678".
        /// </summary>
        private void agregarBuscador(string telefono)
        {
            HorizontalStack rowNumerosDisponibles = MyGameObject.Instantiate<HorizontalStack>();
            rowNumerosDisponibles.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            rowNumerosDisponibles.VerticalAligment = HorizontalStack.VerticalAligmentOption.Bottom;
            rowNumerosDisponibles.MarginProperty.Top = 0.02f;

            MyCybenoTextInput telefonoBuscador = MyGameObject.Instantiate<MyCybenoTextInput>();
            telefonoBuscador.create(MyCybenoTextInput.BackgroundColor.SmallBlue);
            // Restores the previous search text so it survives the rebuild triggered by the search
            // button.
            telefonoBuscador.Text = telefono;
            telefonoBuscador.FontSize = 0.06f;
            telefonoBuscador.MarginProperty.Right = 0.02f;
            telefonoBuscador.InputTypeProperty = TextInput.InputType.Numeric;

            rowNumerosDisponibles.AddChildren(telefonoBuscador);


            EmptySpace button = MyGameObject.Instantiate<EmptySpace>();
            button.ActualDimentions = Vector3.one * 0.1f;
            button.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

            EmptySpace imagen = MyGameObject.Instantiate<EmptySpace>();
            imagen.ActualDimentions = button.ActualDimentions * 0.8f;
            imagen.setBackground("Textures/ElrevanTextures/Icons/iconLupa", true);
            button.AddChildren(imagen);
            button.createColiderBackground();

            button.MarginProperty.Left = 0.01f;
            rowNumerosDisponibles.AddChildren(button);
            rowNumerosDisponibles.MarginProperty.Bottom = 0.05f;

            numerosDisponibles.Add(rowNumerosDisponibles);



            button.TapEvent += delegate
            {
                // Copies the children before removing them, so the loop does not walk a sequence
                // it is changing; the search row itself is destroyed too and is rebuilt by the
                // call below.
                List<MyGameObject> listTmp = numerosDisponibles.getStackChildren().ToList();

                for (int i = 0; i < listTmp.Count; i++)
                {
                    numerosDisponibles.remove(listTmp[i]);
                    DestroyImmediate(listTmp[i].gameObject);
                }


                // Rebuilds the column with the typed text as the filter; numbers assigned in the
                // meantime are left out because listNumerosAsignados is checked again.
                this.agregarBuscador(telefonoBuscador.Text);
            };


            if (listadoNumeros != null && listadoNumeros.phoneDto != null)
            {
                if (listadoNumeros.phoneDto.Count > 0)
                {
                    foreach (RequestDataSharingNumerosSecundarios.PhoneDto phone in listadoNumeros.phoneDto)
                    {
                        if (telefono.Trim().Length == 0 || phone.phone.Contains(telefono))
                        {
                            if (listNumerosAsignados.Contains(phone.phone) == false)
                            {


                                HorizontalStack rowDisponible = MyGameObject.Instantiate<HorizontalStack>();
                                rowDisponible.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                                rowDisponible.MarginProperty.Top = 0.05f;

                                EmptySpace buttonDisponible = MyGameObject.Instantiate<EmptySpace>();
                                buttonDisponible.ActualDimentions = Vector3.one * 0.1f;
                                buttonDisponible.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");

                                EmptySpace imagenDisponible = MyGameObject.Instantiate<EmptySpace>();
                                imagenDisponible.ActualDimentions = buttonDisponible.ActualDimentions * 0.8f;
                                imagenDisponible.setBackground("Textures/ElrevanTextures/Icons/iconMas", true);
                                buttonDisponible.AddChildren(imagenDisponible);


                                CybenoBlackBoldTextBox textDisponible = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                                textDisponible.create(string.Format("{0}", phone.phone), numerosDisponibles.ActualDimentions.x * 0.8f - buttonDisponible.ActualDimentions.x);
                                textDisponible.FontColor = MyColors.grayText;
                                textDisponible.FontSize = 0.08f;

                                rowDisponible.AddChildren(textDisponible);
                                rowDisponible.AddChildren(buttonDisponible);

                                rowDisponible.createColiderBackground();

                                // Tapping the row moves it to the assigned column.
                                rowDisponible.TapEvent += this.agregarNumerosAsignados;

                                numerosDisponibles.Add(rowDisponible);


                                EmptySpace separadorDisponibles = MyGameObject.Instantiate<EmptySpace>();
                                separadorDisponibles.ActualDimentions = new Vector3(numerosDisponibles.ActualDimentions.x * 0.9f, 0.005f);
                                separadorDisponibles.MarginProperty.Top = 0.05f;
                                separadorDisponibles.setBackground(Helpers.RGBColor(80f, 83f, 90f), "Mobile/Particles/Alpha Blended");
                                numerosDisponibles.Add(separadorDisponibles);

                                RowMenuPlaceHolder p = new RowMenuPlaceHolder
                                {
                                    emptySpace = separadorDisponibles,
                                    icono = imagenDisponible,
                                    numTelefono = textDisponible.Text,
                                    button = buttonDisponible
                                };
                                rowDisponible.menuPlaceHolder = p;
                            }
                        }
                    }

                }
            }

            // Relayout after the rows were added so the menu and its centering reflect the new
            // content.
            numerosDisponibles.refresh();
            numerosDisponibles.correctCenter(false);
        }

        /// <summary>
        /// Attached to each number row through menuPlaceHolder so the tap handlers can reach the
        /// row's separator, icon and number without searching the menus.
        /// </summary>
        private class RowMenuPlaceHolder
        {
            public string numTelefono { get; set; }

            public EmptySpace emptySpace { get; set; }
            public EmptySpace icono { get; set; }
            public EmptySpace button { get; set; }
        }
    }
}
