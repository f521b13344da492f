/*
 * Builds a screen for splitting a group's account balance among its phone numbers, and then posts
 * that split. create parses the balance and each number's current amount into asignacionNumeros,
 * lays out the summary, a search box, the table and a save button, and calls createTable to fill
 * the rows. createTable rebuilds the rows from asignacionNumeros, so edits survive a search. Each
 * amount input's LostFocus handler writes its value back to the dictionary and refreshes the
 * assigned and unassigned labels. The save button checks the totals against the balance, asks for
 * confirmation and sends the dictionary as a pipe-separated string.
 */
using Scripts.Controls;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace Scripts.Pages
{
    /// <summary>
    /// Page whose state lives in the fields below. create must run before any handler fires,
    /// because the handlers read asignacionNumeros, the two total labels and menu, which create
    /// sets.
    /// </summary>
    public class GrupoPage : MyPage
    {
        /// <summary>
        /// Group balance parsed from saldo_bolsa. It stays 0 when parsing fails, so any positive
        /// assignment then counts as an excess.
        /// </summary>
        private double saldoCuenta;
        /// <summary>
        /// Running total of assigned amounts. create sums every row into it, shows it, then sets it
        /// to 0; after that only the LostFocus handler refills it, by summing asignacionNumeros.
        /// </summary>
        private double saldoAsignado;
        /// <summary>
        /// saldoCuenta minus saldoAsignado. The save button refuses to proceed while this value,
        /// rounded to two decimals, is above zero.
        /// </summary>
        private double saldoNoAsignado;
        /// <summary>
        /// Column holding the header row and menu. Its height is whatever remains of the page after
        /// the summary block and the save button.
        /// </summary>
        private Gui3D.Controls.VerticalStack vsTabla;
        /// <summary>
        /// Holds the table rows and separator lines; createTable empties it and refills it.
        /// </summary>
        private Gui3D.Controls.Menu menu;
        private DataModels.PantallaModel p;
        /// <summary>
        /// Base spacing unit. Every top or bottom margin here is a multiple of it, e.g. 0.05 × 0.25
        /// = 0.0125 between summary rows.
        /// </summary>
        private readonly float marginTop = 0.05f;
        /// <summary>
        /// Amount per phone number, keyed by telefono. It is the single source for the input
        /// values, the totals and the string sent on save; a phone listed twice keeps only its
        /// first amount.
        /// </summary>
        private Dictionary<string,double> asignacionNumeros;
        /// <summary>
        /// Kept as fields so the LostFocus handler can rewrite the totals shown on screen.
        /// </summary>
        private Gui3D.Controls.CybenoBlackBoldTextBox labelNoAsignado;
        private Gui3D.Controls.CybenoBlackBoldTextBox labelAsignado;
        public GrupoPage()
        {

        }

        /// <summary>
        /// Builds the whole page for one group. Parsing comes first because the summary labels
        /// print the totals. vsTabla's height is set only after informacionVS and the save button
        /// are built, since it subtracts their heights.
        /// </summary>
        public void create(JsonModels.Operacion.RequestPlanesAlaMedidaObtenerGrupos.GrupoPlanMedida grupo)
        {
            // A new dictionary on each call, so amounts from an earlier group do not carry over.
            asignacionNumeros = new Dictionary<string, double>();

            // Invariant culture with AllowThousands reads "1,234.50" as 1234.5. An unparsable
            // value leaves saldoCuenta at 0.
            double.TryParse(grupo.saldo_bolsa, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out saldoCuenta);
            p = new DataModels.PantallaModel(DataModels.CodPantalla.planesAlaMedida);

            // Every row counts toward saldoAsignado, but only the first amount for a repeated
            // telefono enters the dictionary. The two totals agree only when phones are unique.
            foreach(JsonModels.Operacion.RequestPlanesAlaMedidaObtenerGrupos.DetalleNumero dn in grupo.detalleNumero)
            {
                double saldoTemporal = 0;
                // A missing or unparsable amount counts as 0.
                double.TryParse(dn.saldoDistribuido, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out saldoTemporal);
                if(!asignacionNumeros.ContainsKey(dn.telefono))
                {
                    asignacionNumeros.Add(dn.telefono, saldoTemporal);
                }
                saldoAsignado += saldoTemporal;
            }
            // Example: a balance of 100 with rows of 40 and 25 gives 65 assigned and 35
            // unassigned.
            saldoNoAsignado = saldoCuenta - saldoAsignado;

            // The save handler asks this form whether it is valid and, if not, for its first error
            // message.
            Form formulario = new Form();

            // Both are created early because the search tap handler and createTable reach them
            // through the fields.
            vsTabla = MyGameObject.Instantiate<Gui3D.Controls.VerticalStack>();
            this.menu = MyGameObject.Instantiate<Gui3D.Controls.Menu>(); 

            Gui3D.Controls.EmptySpace espacio = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
            espacio.ActualDimentions = UnityEngine.Vector3.one * Margins.MARGIN_TOP_FORMS;
            this.menu.Add(espacio);

            Gui3D.Controls.VerticalStack informacionVS = MyGameObject.Instantiate<Gui3D.Controls.VerticalStack>();
            informacionVS.VerticalAligment = Gui3D.Controls.VerticalStack.VerticalAligmentOption.Top;
            informacionVS.HorizontalAligment = Gui3D.Controls.VerticalStack.HorizontalAligmentOption.Center;


            Gui3D.Controls.VerticalStack contenido = MyGameObject.Instantiate<Gui3D.Controls.VerticalStack>();
            // contenido takes the page's size; the table height computed later is carved out of
            // this same height.
            contenido.ActualDimentions = this.ActualDimentions;
            contenido.VerticalAligment = Gui3D.Controls.VerticalStack.VerticalAligmentOption.Top;
            contenido.HorizontalAligment = Gui3D.Controls.VerticalStack.HorizontalAligmentOption.Center;


            // Passes the localized text under key botonDistribucionSaldo to the base page's init.
            this.init(p.getEtiqueta("botonDistribucionSaldo").valor);

            Gui3D.Controls.CybenoBlackTextBox labelInformacion = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
            // Explanatory text spanning the full page width, with half the usual page margins on
            // each side.
            labelInformacion.create(
                p.getEtiqueta("informacionDistribucion").valor,
                this.ActualDimentions.x,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            labelInformacion.FontSize = 0.065f;
            labelInformacion.MarginProperty.Top = marginTop * 1.5f;
            labelInformacion.MarginProperty.Bottom = marginTop * 1.55f;
            labelInformacion.AligmentMode = CCText.AlignmentMode.Justify;
            labelInformacion.FontColor = MyLibs.MyStyle.MyColors.grayText;
            informacionVS.AddChildren(labelInformacion);

            Gui3D.Controls.StaticGrid grid = MyGameObject.Instantiate<Gui3D.Controls.StaticGrid>();

            // Two-by-two grid. The first index picks the column (a 75%-wide caption or a 25%-wide
            // amount), and the second picks the row (balance, then assigned).
            grid.create(2, 2);

            Gui3D.Controls.CybenoBlackBoldTextBox label = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            label.create(
                p.getEtiqueta("labelSaldoCuenta").valor,
                this.ActualDimentions.x * 0.75f,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            label.FontSize = 0.065f;
            label.AligmentMode = CCText.AlignmentMode.Left;
            label.FontColor = MyLibs.MyStyle.MyColors.grayText;
            grid.addChildren(0, 0, label);

            label = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            // Formatted with the current culture, unlike the invariant parsing above, so 1234.5
            // shows as "$1234.50" with no thousands separator.
            label.create(
                "$" + saldoCuenta.ToString("0.00"),
                this.ActualDimentions.x * 0.25f,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            label.FontSize = 0.065f;
            label.AligmentMode = CCText.AlignmentMode.Right;
            label.FontColor = MyLibs.MyStyle.MyColors.grayText;
            grid.addChildren(1, 0, label);


            label = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            label.create(
                p.getEtiqueta("labelSaldoAsignado").valor,
                this.ActualDimentions.x * 0.75f,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            label.FontSize = 0.065f;
            label.AligmentMode = CCText.AlignmentMode.Left;
            label.MarginProperty.Top = marginTop * 0.25f;
            label.FontColor = MyLibs.MyStyle.MyColors.grayText;
            grid.addChildren(0, 1, label);


            // Stored in a field because LostFocus rewrites its text after each edit.
            this.labelAsignado = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            this.labelAsignado.create(
                "$" + (this.saldoAsignado.ToString("0.00")),
                this.ActualDimentions.x * 0.25f,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            this.labelAsignado.FontSize = 0.065f;
            this.labelAsignado.AligmentMode = CCText.AlignmentMode.Right;
            this.labelAsignado.MarginProperty.Top = marginTop * 0.25f;
            this.labelAsignado.FontColor = MyLibs.MyStyle.MyColors.grayText;
            grid.addChildren(1, 1, labelAsignado);

            informacionVS.AddChildren(grid);


            espacio = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
            // Thin divider, 95% of the page width and 0.005 high, drawn as a plain colored
            // background.
            espacio.ActualDimentions = new UnityEngine.Vector3(this.ActualDimentions.x * 0.95f,0.005f);
            espacio.MarginProperty.Top = marginTop * 0.25f;
            espacio.setBackground(
                Helpers.RGBColor(80, 83, 90),
                "Mobile/Particles/Alpha Blended"
            );
            informacionVS.AddChildren(espacio);

            Gui3D.Controls.HorizontalStack container = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack>();
            container.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Center;
            container.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Center;
            container.MarginProperty.Top = marginTop * 0.25f;

            label = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            label.create(
                p.getEtiqueta("labelSaldoNoAsignado").valor,
                this.ActualDimentions.x * 0.75f,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            label.FontSize = 0.065f;
            label.AligmentMode = CCText.AlignmentMode.Left;
            label.FontColor = MyLibs.MyStyle.MyColors.pinkMenu;
            container.AddChildren(label);

            // Recomputed just before the label is built; it gives the same value as the
            // subtraction after the parsing loop.
            this.saldoNoAsignado = this.saldoCuenta - this.saldoAsignado;
            this.labelNoAsignado = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            this.labelNoAsignado.create(
                "$" + this.saldoNoAsignado.ToString("0.00"),
                this.ActualDimentions.x * 0.25f,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            this.labelNoAsignado.FontSize = 0.065f;
            this.labelNoAsignado.AligmentMode = CCText.AlignmentMode.Right;
            this.labelNoAsignado.FontColor = MyLibs.MyStyle.MyColors.pinkMenu;
            // Reset only after the label text is fixed. The totals now live in asignacionNumeros,
            // and saldoAsignado is refilled on the next LostFocus.
            this.saldoAsignado = 0;
            container.AddChildren(this.labelNoAsignado);
            informacionVS.AddChildren( container);

            container = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack>();
            container.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Center;
            container.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Center;
            container.MarginProperty.Top = marginTop * 0.5f;


            // Search box whose text filters the table by phone number when the icon is tapped.
            MyCybenoTextInput buscadorInput = MyGameObject.Instantiate<MyCybenoTextInput>();
            buscadorInput.create(
                MyCybenoTextInput.BackgroundColor.SmallBlue
            );
            container.AddChildren(buscadorInput);


            // Blue square with a magnifier icon at 80% of its size. createColiderBackground gives
            // it the collider that makes it receive taps.
            espacio = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
            espacio.ActualDimentions = UnityEngine.Vector3.one * 0.1f;
            espacio.setBackground(
                MyLibs.MyStyle.MyColors.blue,
                "Mobile/Particles/Alpha Blended"
            );
            Gui3D.Controls.EmptySpace ico = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
            ico.ActualDimentions = espacio.ActualDimentions * 0.8f;
            ico.setBackground("Textures/ElrevanTextures/Icons/iconLupa", true);
            espacio.AddChildren(ico);
            espacio.createColiderBackground();
            espacio.MarginProperty.Left = 0.03f;
            espacio.TapEvent += (MyGameObject sender, EventArgs e) => {
                // Rebuilds only the rows whose phone contains the typed text. The filter does not
                // touch asignacionNumeros, so hidden rows keep their amounts and are still saved.
                this.createTable(grupo,false, buscadorInput.Text);
            };
            container.AddChildren(espacio);

            label = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            label.create(
               p.getEtiqueta("labelInformacionSaldo").valor,
                this.ActualDimentions.x * 0.45f,
                Margins.MARGIN_LEFT_PAGES * 0.5F,
                Margins.MARGIN_RIGHT_PAGES * 0.5F
            );
            label.FontSize = 0.055f;
            label.AligmentMode = CCText.AlignmentMode.Left;
            label.FontColor = MyLibs.MyStyle.MyColors.grayText;


            container.AddChildren(label);

            informacionVS.AddChildren(container);
            contenido.AddChildren(informacionVS);

            Scripts.Controls.MyColorButton boton = MyGameObject.Instantiate<Scripts.Controls.MyColorButton>();
            boton.create(
                p.getEtiqueta("botonGuardar").valor,
                Scripts.Controls.MyColorButton.ButtonColor.Green,
                0.74f
            );
            boton.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;

            // Save flow: validate the form, compare the rounded totals with the balance, confirm
            // with the user, then send every dictionary entry.
            boton.TapEvent += (MyGameObject sender, EventArgs e) => {
                Double sumaAsignado = 0;
                if(formulario.isValid())
                {
                    // Uses the dictionary total rather than saldoAsignado, which stays 0 until the
                    // first LostFocus.
                    sumaAsignado = this.asignacionNumeros.Values.Sum();
                    // Rounding absorbs floating-point leftovers. For example, a balance of 0.3
                    // against amounts of 0.1 and 0.2 leaves about -5.5e-17, which rounds to 0 and
                    // passes both checks.
                    this.saldoNoAsignado = Math.Round(saldoNoAsignado, 2);
                    sumaAsignado = Math.Round(sumaAsignado, 2);
                    this.saldoCuenta = Math.Round(this.saldoCuenta, 2);

                    // Any amount left unassigned blocks saving. A negative remainder falls through
                    // to the excess check.
                    if(saldoNoAsignado > 0)
                    {
                        MyMessageBox.Notification(p.getEtiqueta("mensajeMontoPendiente").valor);
                    }
                    else if(sumaAsignado > this.saldoCuenta)
                    {
                        // Reached when the dictionary total is above the balance.
                        MyMessageBox.Notification(p.getEtiqueta("mensajeMontoExcedido").valor);
                    }
                    else
                    {
                        string messageBox = string.Empty;
                        // Adds the empty-distribution warning only when at least two numbers hold
                        // 0; a single zero gets no warning.
                        if(this.asignacionNumeros.Values.Where(x => x == 0).Count() > 1)
                        {
                            messageBox = messageBox + p.getEtiqueta("mensajeConfirmacionDistribucionVacia").valor.Trim() + " ";
                        }
                        messageBox += p.getEtiqueta("mensajeConfirmacionDistribucion").valor;
                        MyMessageBox.Question(
                            messageBox
                        ).Callback += (bool response) => {
                            // Nothing is sent when the user declines the question.
                            if(response)
                            {
                                System.Text.StringBuilder s = new System.Text.StringBuilder();
                                // Builds "code|phone-amount|phone-amount|", e.g. group G with
                                // 111→10 and 222→2.5 gives "G|111-10.00|222-2.50|", including the
                                // trailing pipe.
                                s.Append(grupo.codGrupo + "|");
                                foreach(KeyValuePair<string,double> par in this.asignacionNumeros)
                                {
                                    // Invariant culture keeps the decimal point fixed, so a device
                                    // using a comma culture still sends "2.50".
                                    s.Append(String.Format("{0}-{1}|",par.Key,par.Value.ToString("0.00", CultureInfo.InvariantCulture)));
                                }
                                string saldosDistribuidos = s.ToString();


                                // Request body built from the session's country code, phone and
                                // token, the app version and the distribution string.
                                Scripts.JsonModels.Operacion.RequestDistribuirPlanesAlaMedida.PostRootObject post = new JsonModels.Operacion.RequestDistribuirPlanesAlaMedida.PostRootObject()
                                {
                                    canal = "ELREVAN",
                                    codArea = Scripts.DataModels.Session.codPais.ToString(),
                                    numTelefono = Scripts.DataModels.Session.telefono,
                                    saldosDistribuidos = saldosDistribuidos,
                                    token = Scripts.DataModels.Session.token,
                                    version = Scripts.MyLibs.MyHelpers.versionApp
                                };

                                // The request object receives the save URL, a callback that
                                // navigates back to the page index held by
                                // Bootstrap.Script.NavigateBackToPageIndex, the body serialized as
                                // JSON and the loading text.
                                new Scripts.JsonModels.Operacion.RequestDistribuirPlanesAlaMedida(
                                    Scripts.MyLibs.Urls.getUrlPlanesAlaMedidaDistribuirSaldos(),
                                    () => {
                                        Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
                                    },
                                    LitJson.JsonMapper.ToJson(post),
                                    p.getEtiqueta("mensajeCargando").valor
                                );
                            }
                        };
                    }
                }
                else
                {
                    // When the form is invalid, only the first error is shown.
                    MyMessageBox.Notification(
                        formulario.getFirstErrorMessage()
                    );
                }
            };

            // The table takes the leftover height. For example, a page 2.0 high, an info block of
            // 0.9, a button of 0.15 and a margin of 0.05 leave 0.9.
            this.vsTabla.ActualDimentions = new UnityEngine.Vector3(
                this.ActualDimentions.x,
                this.ActualDimentions.y - informacionVS.ActualDimentions.y - boton.ActualDimentions.y - boton.MarginProperty.Top,
                0.01f
            );
            this.vsTabla.HorizontalAligment = Gui3D.Controls.VerticalStack.HorizontalAligmentOption.Center;
            this.vsTabla.VerticalAligment = Gui3D.Controls.VerticalStack.VerticalAligmentOption.Top;




            // Header columns take 20%, 20%, 20% and 40% of the table width, matching the row
            // layout built in createTable.
            Gui3D.Controls.HorizontalStack encabezado = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack>();
            Gui3D.Controls.CybenoBlackTextBox etiqueta = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
            etiqueta.create(
                p.getEtiqueta("tablaLabelNombre").valor,
                vsTabla.ActualDimentions.x * 0.2f,
                0.04F,
                0
            );
            etiqueta.FontSize = 0.055f;
            etiqueta.AligmentMode = CCText.AlignmentMode.Left;
            etiqueta.FontColor = MyLibs.MyStyle.MyColors.grayText;
            encabezado.AddChildren(etiqueta);

            etiqueta = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
            etiqueta.create(
                p.getEtiqueta("tablaLabelTelefono").valor,
                vsTabla.ActualDimentions.x * 0.2f,
                0.01F,
                0
            );
            etiqueta.FontSize = 0.055f;
            etiqueta.AligmentMode = CCText.AlignmentMode.Left;
            etiqueta.FontColor = MyLibs.MyStyle.MyColors.grayText;
            encabezado.AddChildren(etiqueta);

            etiqueta = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
            etiqueta.create(
                p.getEtiqueta("tablaLabelMonto").valor,
                vsTabla.ActualDimentions.x * 0.2f,
                0.01F,
                0
            );
            etiqueta.FontSize = 0.055f;
            etiqueta.AligmentMode = CCText.AlignmentMode.Center;
            etiqueta.FontColor = MyLibs.MyStyle.MyColors.grayText;
            encabezado.AddChildren(etiqueta);


            etiqueta = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
            etiqueta.create(
             p.getEtiqueta("tablaLabelNuevoMonto").valor,
                vsTabla.ActualDimentions.x * 0.4f,
                0,
                0
            );
            etiqueta.FontSize = 0.055f;
            etiqueta.AligmentMode = CCText.AlignmentMode.Center;
            etiqueta.FontColor = MyLibs.MyStyle.MyColors.grayText;
            encabezado.AddChildren(etiqueta);

            // Stretches the header to the table width while keeping its own height.
            encabezado.ActualDimentions = new UnityEngine.Vector3(vsTabla.ActualDimentions.x, encabezado.ActualDimentions.y, 0.01f);

            vsTabla.AddChildren(encabezado);

            this.vsTabla.MarginProperty.Top = marginTop * 0.25f;

            // The menu fills the table below the header, e.g. 0.9 − 0.1 = 0.8 high.
            menu.ActualDimentions = new UnityEngine.Vector3(
                                vsTabla.ActualDimentions.x,
                                vsTabla.ActualDimentions.y - encabezado.ActualDimentions.y,
                                0.01f
                            );
            // Filled before the menu gets its background and joins vsTabla. With isFirstTime true,
            // no recentering happens here, because the whole page recenters below.
            createTable(grupo,true);
            this.menu.setBackground(MyLibs.MyStyle.MyColors.tableBackground);
            vsTabla.AddChildren(this.menu);

            contenido.AddChildren(vsTabla);
            contenido.AddChildren(boton);

            this.AddChildren(contenido);

            this.correctCenter(false);

        }

        /// <summary>
        /// Clears menu, then adds one row and a separator line for each detail whose telefono
        /// contains the trimmed searchText; the default empty text matches every row. It is called
        /// once from create and again on each search tap.
        /// </summary>
        private void createTable(JsonModels.Operacion.RequestPlanesAlaMedidaObtenerGrupos.GrupoPlanMedida grupo,bool isFirstTime,string searchText = "")
        {
        

            if(this.menu != null)
            {
                // Copied to a list first, so removing children does not change the sequence being
                // walked.
                List<MyGameObject> temporalList = this.menu.getStackChildren().ToList();
           
                for(int i = 0; i < temporalList.Count; i++)
                {
                    this.menu.remove(temporalList[i]);
                    // DestroyImmediate removes each object at once rather than at the end of the
                    // frame, before the new rows are added.
                    UnityEngine.Object.DestroyImmediate(temporalList[i].gameObject);
                }
            }

         

            foreach ( JsonModels.Operacion.RequestPlanesAlaMedidaObtenerGrupos.DetalleNumero x in grupo.detalleNumero.Where(x => x.telefono.Contains(searchText.Trim())))
            {


                // The third column shows the amount received from the server, not the edited one.
                double saldoDistribuido = 0;

                if(x.saldoDistribuido != null)
                {
                    double.TryParse(x.saldoDistribuido, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out saldoDistribuido);

                }

                // One row: name, phone, original amount, a gap, then the editable amount.
                Gui3D.Controls.HorizontalStack container = MyGameObject.Instantiate<Gui3D.Controls.HorizontalStack>();
                container.VerticalAligment = Gui3D.Controls.HorizontalStack.VerticalAligmentOption.Center;
                container.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Left;
                container.MarginProperty.Top = marginTop * 0.45f;
                

                Gui3D.Controls.CybenoBlackTextBox etiqueta = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
                etiqueta.create(
                    x.usuario,
                    menu.ActualDimentions.x * 0.2f,
                    0,
                    0
                );
                etiqueta.FontSize = 0.055f;
                etiqueta.AligmentMode = CCText.AlignmentMode.Left;
                etiqueta.FontColor = MyLibs.MyStyle.MyColors.grayText;
                container.AddChildren(etiqueta);
                 
                etiqueta = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
                etiqueta.create(
                    x.telefono,
                    menu.ActualDimentions.x * 0.2f,
                    0,
                    0
                );
                etiqueta.FontSize = 0.055f;
                etiqueta.AligmentMode = CCText.AlignmentMode.Left;
                etiqueta.FontColor = MyLibs.MyStyle.MyColors.grayText;
                container.AddChildren(etiqueta);

                etiqueta = MyGameObject.Instantiate<Gui3D.Controls.CybenoBlackTextBox>();
                etiqueta.create(
                    saldoDistribuido.ToString("#0.00"),
                    menu.ActualDimentions.x * 0.2f,
                    0,
                    0
                );
                etiqueta.FontSize = 0.055f;
                etiqueta.AligmentMode = CCText.AlignmentMode.Left;
                etiqueta.FontColor = MyLibs.MyStyle.MyColors.grayText;
                container.AddChildren(etiqueta);

                Gui3D.Controls.EmptySpace es = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
                // Gap of 5% of the table width between the original amount and the input.
                es.ActualDimentions = new UnityEngine.Vector4(this.vsTabla.ActualDimentions.x * 0.05f, etiqueta.ActualDimentions.y,0.01F);
                container.AddChildren(es);

                MyCybenoTextInput saldoNumero = MyGameObject.Instantiate<MyCybenoTextInput>();
                saldoNumero.create(MyCybenoTextInput.BackgroundColor.SmallGray);
                saldoNumero.AligmentMode = CCText.AlignmentMode.Center;
                saldoNumero.FontColor = MyLibs.MyStyle.MyColors.grayText;
                saldoNumero.FontSize = 0.055f;
                saldoNumero.InputTypeProperty = Gui3D.Base.TextInput.InputType.NumbersAndPunctuation;
                // The input starts from the dictionary, so a value edited before a search is shown
                // again after the rows are rebuilt.
                saldoNumero.Text = asignacionNumeros[x.telefono].ToString("#0.00");
                // The phone is stored in menuPlaceHolder so the handler knows which dictionary
                // entry this input edits.
                saldoNumero.menuPlaceHolder = x.telefono;
                saldoNumero.ActualDimentions = new UnityEngine.Vector3(saldoNumero.ActualDimentions.x * 0.8f,saldoNumero.ActualDimentions.y*0.9f,0.01f);
                // On leaving the field, stores the rounded amount, recomputes both totals from the
                // whole dictionary, updates the labels and marks the field when the sum exceeds
                // the balance.
                saldoNumero.LostFocus += (sender) => {
                    double saldoNuevo = 0;
                    // Parsed with the current culture, unlike the invariant parsing of server
                    // data. Text that fails to parse becomes 0.
                    double.TryParse(sender.Text, out saldoNuevo);
                    saldoNuevo = Math.Round(saldoNuevo, 2);
                    double suma = 0;
                    string telefono = (string)sender.menuPlaceHolder;
                    // Only existing keys are updated. The rows come from the same details that
                    // filled the dictionary, so each shown phone has an entry.
                    if(asignacionNumeros.ContainsKey(telefono))
                    {
                        asignacionNumeros[telefono] = saldoNuevo;
                    }
                    // Sums every entry, including rows hidden by the current search.
                    foreach(KeyValuePair<string,double> par in this.asignacionNumeros)
                    {
                        suma += par.Value;
                    }
                    this.saldoAsignado = suma;

                    this.labelAsignado.Text = "$" + this.saldoAsignado.ToString("0.00");
                    this.saldoNoAsignado = this.saldoCuenta - this.saldoAsignado;

                    this.labelNoAsignado.Text = "$" + this.saldoNoAsignado.ToString("0.00");

                    // Rewrites the input with the rounded, two-decimal value, e.g. "7.5" becomes
                    // "7.50".
                    sender.Text = saldoNuevo.ToString("#0.00");

                    // Example: with a balance of 100 and other entries of 60, typing 50 gives a
                    // sum of 110, so the error is shown and the unassigned label reads "$-10.00".
                    if(suma > this.saldoCuenta)
                    {
                        MyMessageBox.Notification(p.getEtiqueta("mensajeMontoExcedido").valor);
                        ((FormElement)sender).setErrorState(sender.Text);
                    }
                    else
                    {
                        ((FormElement)sender).clearErrorState();
                    }
                   
                };

                // Row width is 95% of the table. The three 20% labels plus the 5% gap leave 30% of
                // the table width for the input.
                container.ActualDimentions = new UnityEngine.Vector3(this.vsTabla.ActualDimentions.x * 0.95f, container.ActualDimentions.y, 0.01f);

                container.AddChildren(saldoNumero);
                this.menu.Add(container);

                Gui3D.Controls.EmptySpace separacion = MyGameObject.Instantiate<Gui3D.Controls.EmptySpace>();
                // Divider under each row, 90% of the table width and 0.005 high.
                separacion.ActualDimentions = new UnityEngine.Vector3(this.vsTabla.ActualDimentions.x * 0.9f,0.005F);
                separacion.MarginProperty.Top = marginTop  * 0.45f;
                separacion.setBackground(
                    Helpers.RGBColor(80, 83, 90),
                      "Mobile/Particles/Alpha Blended"
                );
                this.menu.Add(separacion);

            }
            // Refreshes the menu after all rows are added.
            this.menu.refresh();
            // On rebuilds after a search, recenters the menu. The first call skips this, because
            // create recenters the whole page at its end.
            if(!isFirstTime)
            {
                this.menu.correctCenter(false);
            }
        }

    }
}
