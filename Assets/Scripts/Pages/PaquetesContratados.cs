/*
 * Shows the packages a user has contracted and how much of each allowance has been used, taken
 * from a consumption response. isValid checks a response, returning true for result codes "0" and
 * "-7205" and showing a notification in the other cases. create then draws, through
 * mostrarGrafica, each package whose name is not blank. It sorts that package's allowances into
 * ones drawn with a usage bar (graficas) and ones shown by name only (consumosNormales). create
 * sets the menu and label fields that mostrarGrafica uses, so create must run first.
 */
using Scripts.Controls;
using Scripts.DataModels;           //PantallaModel
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Globalization;
using Gui3D.Controls;
using UnityEngine;
using static Scripts.JsonModels.Operacion.RequestConsumoPaquetes;

namespace Scripts.Pages
{
    public class PaquetesContratados : MyPage
    {
        /// <summary>
        /// Labels for the paquetesContratados screen, used for the empty message and the consumed
        /// label.
        /// </summary>
        private PantallaModel p;
        private Menu menu;
        /// <summary>
        /// Fraction of the page width given to text and separator lines, e.g. 0.85 of a width of 4
        /// is 3.4.
        /// </summary>
        private readonly float weigth = 0.85f;
        /// <summary>
        /// Scratch lists that are reused: cleared before each package and refilled with that
        /// package's allowances only.
        /// </summary>
        private readonly List<graficas> consumosGraficas = new List<graficas>();
        private readonly List<consumosNormales> consumosSinGraficas = new List<consumosNormales>();

        public PaquetesContratados()
            : base()
        {

        }

        /// <summary>
        /// create reads mensaje.codResultado without a null check, so mensaje and codResultado must
        /// not be null, which is what isValid checks.
        /// </summary>
        public void create(RootObject rootObject)
        {
            p = new PantallaModel(CodPantalla.paquetesContratados);
            init(new EtiquetasModel(CodPantalla.paquetes, "botonConsulta").valor);

            menu = MyGameObject.Instantiate<Gui3D.Controls.Menu>();
            menu.ActualDimentions = ActualDimentions;

            EmptySpace space = MyGameObject.Instantiate<EmptySpace>();
            space.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(space);

            // For result code "-7205", a "noHayConsumoError" text and a separator line are placed
            // at the top, and the package list below is still processed.
            if (rootObject.mensaje.codResultado.Equals("-7205"))
            {
                CybenoBlackTextBox txt = MyGameObject.Instantiate<CybenoBlackTextBox>();
                txt.create(new EtiquetasModel(CodPantalla.paquetesContratados, "noHayConsumoError").valor, ActualDimentions.x * weigth, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                txt.AligmentMode = CCText.AlignmentMode.Left;
                txt.FontColor = MyColors.grayText;
                menu.Add(txt);
                space = MyGameObject.Instantiate<EmptySpace>();
                space.ActualDimentions = new Vector3(ActualDimentions.x * weigth, 0.004f, 0.1f);
                space.setBackground("Textures/linea4", false);
                space.MarginProperty.Bottom = 0.01f;
                menu.Add(space);
            }

            consumosGraficas.Clear();
            consumosSinGraficas.Clear();
            // A non-blank token in the response replaces the session token. A null token keeps
            // the previous one.
            if (rootObject.token != null && rootObject.token.Trim().Length > 0)
            {
                Session.token = rootObject.token;
            }
            bool visible = false;
            if (rootObject.paqueteList != null && rootObject.paqueteList.Count > 0)
            {
                foreach (PaqueteList resp in rootObject.paqueteList)
                {
                    // Clearing here keeps one package's allowances from showing under the next
                    // package.
                    consumosGraficas.Clear();
                    consumosSinGraficas.Clear();
                    if (resp.bonoList != null && resp.bonoList.Count > 0)
                    {
                        foreach (BonoList bono in resp.bonoList)
                        {
                            float cantidadInicial = 0;
                            float cantidadConsumida = 0;
                            float cantidadExcedente = 0;
                            // An allowance is skipped entirely unless all three quantity strings
                            // are present.
                            if (bono.cantidadConsumida != null && bono.cantidadExcedente != null && bono.cantidadInicial != null)
                            {

                                if (bono.cantidadInicial != null && bono.cantidadInicial.Trim().Length > 0)
                                {
                                    // A value that fails to parse stays 0. An initial amount of 0
                                    // then sends the allowance to the name-only list, which also
                                    // keeps the percentage below from dividing by zero.
                                    // float.Parse uses the invariant culture, so the decimal
                                    // separator does not depend on the device.
                                    try
                                    {
                                        cantidadInicial = float.Parse(bono.cantidadInicial, CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cantidadConsumida = float.Parse(bono.cantidadConsumida, CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception) { }
                                    try
                                    {
                                        cantidadExcedente = float.Parse(bono.cantidadExcedente, CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception) { }
                                }


                                // A usage bar needs a positive initial amount, a consumed amount
                                // that is not negative and both display formats, e.g. initial
                                // "1000" and consumed "250" with formats give a bar. Any other
                                // allowance goes to the name-only list when its code and
                                // description are both non-null, and is dropped otherwise.
                                if (cantidadInicial > 0 &&
                                    cantidadConsumida >= 0 &&
                                    bono.formatoCantidadConsumida != null && bono.formatoCantidadConsumida.Trim().Length > 0 &&
                                    bono.formatoCantidadInicial != null && bono.formatoCantidadInicial.Trim().Length > 0)
                                {
                                    graficas bonoG = new graficas();
                                    // The name is the code and the description joined by a space.
                                    bonoG.nombre = bono.codBono + " " + bono.desBono;
                                    bonoG.cantidadInicial = cantidadInicial;
                                    bonoG.cantidadExcedente = cantidadExcedente;
                                    bonoG.cantidadConsumida = cantidadConsumida;
                                    bonoG.formatoCantidadInicial = bono.formatoCantidadInicial;
                                    bonoG.formatoCantidadConsumida = bono.formatoCantidadConsumida;
                                    bonoG.formatoCantidadExcedente = bono.formatoCantidadExcedente;
                                    consumosGraficas.Add(bonoG);
                                }
                                else if (bono.codBono != null && bono.desBono != null)
                                {
                                    consumosNormales t = new consumosNormales();
                                    t.nombre = bono.codBono + " " + bono.desBono;
                                    consumosSinGraficas.Add(t);
                                }
                            }
                        }
                    }

                    // A package with a blank name is not drawn. The allowances collected for it
                    // are discarded when the lists are cleared for the next package.
                    if (resp.desPaquete != null && resp.desPaquete.Trim().Length > 0)
                    {
                        visible = true;
                        mostrarGrafica(resp.desPaquete, consumosGraficas, consumosSinGraficas);
                    }

                }
                // Packages existed but none had a name, so the same "noPaquetes" message used for
                // an empty list is shown.
                if (!visible)
                {
                    CybenoBlackTextBox errorVacio = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    errorVacio.create(p.getEtiqueta("noPaquetes").valor, ActualDimentions.x * weigth, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                    errorVacio.AligmentMode = CCText.AlignmentMode.Left;
                    errorVacio.FontColor = MyColors.grayText;
                    errorVacio.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                    menu.Add(errorVacio);
                }
            }
            else
            {
                // Covers a null or empty package list.
                CybenoBlackTextBox errorVacio = MyGameObject.Instantiate<CybenoBlackTextBox>();
                errorVacio.create(p.getEtiqueta("noPaquetes").valor, ActualDimentions.x * weigth, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                errorVacio.AligmentMode = CCText.AlignmentMode.Left;
                errorVacio.FontColor = MyColors.grayText;
                errorVacio.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                menu.Add(errorVacio);
            }
            this.AddChildren(menu);
            this.correctCenter();
        }

        /// <summary>
        /// Appends to menu the package name, then for each bar allowance a title, the consumed
        /// label, "consumed/initial" in their display formats and a percentage bar. After those, it
        /// adds one item per name-only allowance.
        /// </summary>
        public void mostrarGrafica(string nombrePaquete, List<graficas> CG, List<consumosNormales> CSG)
        {

            Vector3 dimen = new Vector3(ActualDimentions.x * weigth, 0.2f, 0);

            CybenoBlackTextBox nombre = MyGameObject.Instantiate<CybenoBlackTextBox>();
            nombre.create(nombrePaquete, dimen.x, 0, 0);
            nombre.FontSize = 0.09f;
            nombre.FontColor = MyColors.grayText;
            nombre.MarginProperty.Bottom = 0.015f;
            menu.Add(nombre);
            for (int i = 0; i < CG.Count; i++)
            {
                CybenoBlackTextBox title = MyGameObject.Instantiate<CybenoBlackTextBox>();
                // cantidadInicial is positive here because of the filter in create. The percentage
                // is consumed over initial times 100, rounded to a whole number, so 250 of 1000
                // gives 25. Math.Round rounds halves to even, so 12.5 becomes 12. A consumed
                // amount above the initial one gives more than 100, e.g. 1500 of 1000 gives 150,
                // which is passed unchanged to the bar.
                int porcentaje = (int)Math.Round(CG[i].cantidadConsumida / CG[i].cantidadInicial * 100, 0);
                title.create(CG[i].nombre, ActualDimentions.x * weigth, 0, 0);
                title.AligmentMode = CCText.AlignmentMode.Left;
                title.MarginProperty.Top = 0.05f;
                title.MarginProperty.Bottom = 0.05f;
                menu.Add(title);
                CybenoBlackTextBox leftLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
                // The "@valor" placeholder is removed rather than filled, and the amounts appear
                // in the next label instead.
                leftLabel.create(p.getEtiqueta("consumidosLabel").valor.Trim().Replace("@valor", string.Empty),
                    ActualDimentions.x * weigth, 0, 0);
                leftLabel.AligmentMode = CCText.AlignmentMode.Left;
                leftLabel.FontColor = MyColors.grayText;
                menu.Add(leftLabel);
                CybenoBlackTextBox rightLabel = MyGameObject.Instantiate<CybenoBlackTextBox>();
                // Uses the server's formatted strings, not the parsed floats, e.g. "250 MB/1000
                // MB".
                rightLabel.create(CG[i].formatoCantidadConsumida + "/" + CG[i].formatoCantidadInicial, ActualDimentions.x * weigth, 0, 0);
                rightLabel.AligmentMode = CCText.AlignmentMode.Left;
                rightLabel.MarginProperty.Top = 0.005f;
                rightLabel.FontSize = 0.075f;
                rightLabel.FontColor = MyColors.blue;
                menu.Add(rightLabel);
                PercentageBarELREVAN barra = MyGameObject.Instantiate<PercentageBarELREVAN>();
                barra.create(porcentaje, MyColors.greenText, MyColors.barGray, true);
                barra.label.FontColor = Color.white;
                barra.MarginProperty.Top = 0.025f;
                menu.Add(barra);
            }
            foreach (consumosNormales normal in CSG)
            {
                ServicioAdicionalItem servicio = MyGameObject.Instantiate<ServicioAdicionalItem>();
                servicio.create(normal.nombre);
                menu.Add(servicio);
            }
        }

        /// <summary>
        /// Returns true only for result codes "-7205" and "0". Every other case shows a
        /// notification and returns false.
        /// </summary>
        public static bool isValid(RootObject r)
        {
            // A missing response, message or code shows the generic "errorResp" label plus the
            // default result code.
            if (r != null && r.mensaje != null && r.mensaje.codResultado != null)
            {
                if (r.mensaje.codResultado.Equals("-7205"))
                    return true;
                else if (r.mensaje.codResultado.Equals("0"))
                {
                    // A "0" response can still carry a message. It is shown when mostrar is "1"
                    // and a description exists, and the check still passes.
                    if (r.mensaje.mostrar != null && r.mensaje.mostrar.Equals("1") && r.mensaje.descripcion != null)
                    {
                        MyMessageBox.Notification(r.mensaje.descripcion + " MSJ: " + r.mensaje.codResultado, "Aceptar");
                    }
                    return true;
                }
                else if (r.mensaje != null && r.mensaje.mostrar != null && r.mensaje.mostrar.Equals("1") && r.mensaje.descripcion != null)
                {
                    // Other codes with mostrar set to "1" show the server's description followed
                    // by the code.
                    MyMessageBox.Notification(r.mensaje.descripcion + " MSJ: " + r.mensaje.codResultado, "Aceptar");
                }
                else
                {
                    if (r.mensaje.codResultado == null)
                    {
                        r.mensaje.codResultado = MyHelpers.codResultadoDefault;
                    }

                    // Other codes with no description to show get the generic "errorResp" label
                    // followed by the code.
                    MyMessageBox.Notification((new EtiquetasModel(CodPantalla.errores, "errorResp")).valor + " MSJ: " + r.mensaje.codResultado, "Aceptar");
                }
            }
            else
            {
                MyMessageBox.Notification((new EtiquetasModel(CodPantalla.errores, "errorResp")).valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar");
            }
            return false;
        }

        /// <summary>
        /// Parsed amounts and formatted display strings for one allowance drawn with a usage bar.
        /// </summary>
        public class graficas
        {
            public string nombre { get; set; }

            public float cantidadInicial { get; set; }

            public float cantidadConsumida { get; set; }

            public float cantidadExcedente { get; set; }

            public string formatoCantidadInicial { get; set; }

            public string formatoCantidadConsumida { get; set; }

            public string formatoCantidadExcedente { get; set; }
        }

        /// <summary>
        /// An allowance shown by its name only.
        /// </summary>
        public class consumosNormales
        {
            public string nombre { get; set; }
        }
    }
}
