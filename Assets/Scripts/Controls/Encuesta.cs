/*
 * Runs a modal survey popup. Show builds it from a detail response, and createEncuesta lays out a
 * title row with a close button, a question counter, an empty body stack and back, send and next
 * buttons. imprimirPregunta then fills the body for the question at offsetPregunta. All three
 * navigation buttons share validatePregunta. It first validates and stores the on-screen answer in
 * respuestasCliente, then either moves offsetPregunta and redraws, or, for send, joins the stored
 * answers into one string and submits them with RequestGuardarEncuesta. preguntas and
 * respuestasCliente are parallel lists indexed by the same offset, and formulario holds the
 * validators built for the last question drawn.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Actualizacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Scripts.Controls
{
    public class Encuesta : MyGameObject
    {
        /// <summary>
        /// Full-screen translucent layer added as the first child; correctCenter moves it to local
        /// z 20 after every layout pass.
        /// </summary>
        private BlackTransparentBackground background;

        /// <summary>
        /// Kept so the send step can read retorno[0].tcamtencuestaid.
        /// </summary>
        private RequestDetalleEncuesta.RootObject rootObject;
        /// <summary>
        /// Counter text above the body; created empty and filled by imprimirPregunta.
        /// </summary>
        private CybenoBlackTextBox preguntaActual;
        /// <summary>
        /// Input widget of the current open question; rebuilt on every redraw and read by
        /// validatePregunta.
        /// </summary>
        private MyCybenoTextArea preguntaAbierta;
        /// <summary>
        /// Radio list of the current closed question; rebuilt on every redraw and read by
        /// validatePregunta.
        /// </summary>
        private RadioButtonList preguntaCerrada;
        private VerticalStack cuerpoPregunta;
        /// <summary>
        /// backButton and nextButton are compared against the event sender in validatePregunta to
        /// tell which button was tapped.
        /// </summary>
        private EmptySpace backButton;
        private EmptySpace nextButton;
        private MyColorButton sendButton;

        /// <summary>
        /// Cached preguntas.Count; it drives the button states and the counter text.
        /// </summary>
        private int cantidadPreguntas;
        /// <summary>
        /// Zero-based index shared by preguntas and respuestasCliente.
        /// </summary>
        private int offsetPregunta;
        
        private List<RequestDetalleEncuesta.Pregunta> preguntas;
        /// <summary>
        /// One slot per question, null until that question is first drawn.
        /// </summary>
        private List<Respuesta> respuestasCliente;
        /// <summary>
        /// Replaced with a new Form each time a closed or open question is drawn, so validation
        /// only covers the widgets on screen.
        /// </summary>
        private Form formulario;

        /// <summary>
        /// Source of every user-facing text, looked up by key through getEtiqueta.
        /// </summary>
        private readonly PantallaModel pantalla = new PantallaModel(CodPantalla.encuestaServicio);

        // Margenes
        readonly float marginTop = 0.02f;
        readonly float marginBottom = 0.02f;

        //font size
        readonly float fontSize = 0.1f;

        // Tamano contenedor
        readonly float width = Helpers.getScreenWorldDimentions().x * 0.85f;
        /// <summary>
        /// The popup is finally sized to 1.1 × width by 1.35 × maxHeight, which is about 93.5% of
        /// the screen width and 67.5% of its height.
        /// </summary>
        readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.5f;

        /// <summary>
        /// Render layer applied to the whole popup tree and passed to each RadioButton.
        /// </summary>
        private readonly string layer = "TopOrthCamera";

        public Encuesta() { }

        /// <summary>
        /// Runs after every layout change. Setting the layer recursively here also covers widgets
        /// created later, because imprimirPregunta and validatePregunta both end by calling this
        /// method.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            background.transform.localPosition = new Vector3(0, 0, 20);
            Helpers.setLayerRecursively(this.gameObject, layer);
        }

        #region Helpers Methods

        /// <summary>
        /// The caller should first pass rootObject through isValid, because createEncuesta reads
        /// retorno[0] and its first question without checks.
        /// </summary>
        public static Encuesta Show(RequestDetalleEncuesta.RootObject rootObject)
        {
            Encuesta encuesta = MyGameObject.Instantiate<Encuesta>();
            encuesta.createEncuesta(rootObject);
            encuesta.correctCenter();
            encuesta.transform.position = new Vector3(0, 0, 85);
            return encuesta;
        }

        /// <summary>
        /// Requires a non-null response whose estado is exactly "OK" and that has at least one
        /// retorno entry; anything else returns false.
        /// </summary>
        public static bool isValid(RequestDetalleEncuesta.RootObject rootObject)
        {
            if (rootObject != null && rootObject.estado != null && rootObject.estado.Equals("OK") && rootObject.retorno != null && rootObject.retorno.Count > 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Only the first retorno entry is used. Its question list must have at least one element,
        /// since preguntas[0] is drawn at the end.
        /// </summary>
        private void createEncuesta(RequestDetalleEncuesta.RootObject rootObject)
        {
            this.rootObject = rootObject;
            preguntas = rootObject.retorno[0].preguntas;
            cantidadPreguntas = preguntas.Count;
            // The capacity argument alone creates no slots, so the loop below adds one null per
            // question; that is what makes respuestasCliente[offsetPregunta] indexable.
            respuestasCliente = new List<Respuesta>(cantidadPreguntas);
            offsetPregunta = 0;
            for (int i = 1; i <= cantidadPreguntas; i++)
            {
                respuestasCliente.Add(null);
            }

            //Background
            background = MyGameObject.Instantiate<BlackTransparentBackground>();
            background.create(Helpers.getScreenWorldDimentions());
            background.BackgroundColor = MyColors.TransparentBlack;
            AddChildren(background);

            //Contenedor
            VerticalStack verticalStack = MyGameObject.Instantiate<VerticalStack>();

            //Fila #1
            HorizontalStack horizontalStack1 = MyGameObject.Instantiate<HorizontalStack>();

            CybenoBoldWhiteTextBox titulo;
            titulo = MyGameObject.Instantiate<CybenoBoldWhiteTextBox>();
            titulo.create(pantalla.getEtiqueta("tituloEncuesta").valor, width, 0, 0);
            titulo.FontSize = fontSize;
            titulo.FontColor = MyColors.darkGrayText;
            titulo.AligmentMode = CCText.AlignmentMode.Center;
            titulo.MarginProperty.Top = marginTop;
            titulo.MarginProperty.Bottom = marginBottom;
            horizontalStack1.AddChildren(titulo);

            EmptySpace closeButton;
            closeButton = MyGameObject.Instantiate<EmptySpace>();
            // Built after the title is added, so the button is a square as tall as the row at that
            // moment.
            closeButton.ActualDimentions = new Vector3(horizontalStack1.ActualDimentions.y, horizontalStack1.ActualDimentions.y, 0.1f);
            closeButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton");
            closeButton.MarginProperty.Top = -0.03f;
            closeButton.createColiderBackground();
            closeButton.TapEvent += (sender, e) => 
            {
                // Destroys the whole popup, background included, without sending anything.
                GameObject.Destroy(gameObject);
            };
            closeButton.MarginProperty.Right = closeButton.ActualDimentions.x * 2;
            horizontalStack1.MarginProperty.Top = 0.05f;
            horizontalStack1.AddChildren(closeButton);
            horizontalStack1.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
            verticalStack.AddChildren(horizontalStack1);

            //Fila #2
            VerticalStack labelStack = MyGameObject.Instantiate<VerticalStack>();
            preguntaActual = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // Right-aligned and left blank here; imprimirPregunta writes the counter text.
            preguntaActual.create(string.Empty, width, 0f, Margins.MARGIN_RIGHT_PAGES);
            preguntaActual.MarginProperty.Top = Margins.MARGIN_TOP;
            preguntaActual.MarginProperty.Bottom = Margins.MARGIN_TOP;
            preguntaActual.AligmentMode = CCText.AlignmentMode.Right;
            preguntaActual.FontSize = 0.07f;
            preguntaActual.FontColor = MyColors.darkGrayText;
            labelStack.AddChildren(preguntaActual);
            verticalStack.AddChildren(labelStack);

            //Fila #3 --> Cuerpo
            cuerpoPregunta = MyGameObject.Instantiate<VerticalStack>();
            cuerpoPregunta.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
            cuerpoPregunta.name = "PREGUNTAS";
            verticalStack.AddChildren(cuerpoPregunta);

            //Fila #4 --> Navegacion
            HorizontalStack navegationStack = MyGameObject.Instantiate<HorizontalStack>();
            this.sendButton = MyGameObject.Instantiate<MyColorButton>();
            this.sendButton.create(pantalla.getEtiqueta("botonEnviar").valor, MyColorButton.ButtonColor.Green, 0.74f);
            // The same handler is attached to all three navigation buttons; it branches on the
            // sender.
            this.sendButton.TapEvent += validatePregunta;

            backButton = MyGameObject.Instantiate<EmptySpace>();
            backButton.ActualDimentions = new Vector3(sendButton.ActualDimentions.y, sendButton.ActualDimentions.y, 0.1f);
            backButton.setBackground("Textures/ElrevanTextures/Icons/backIconBlue");
            backButton.createColiderBackground();
            backButton.TapEvent += validatePregunta;
            
            nextButton = MyGameObject.Instantiate<EmptySpace>();
            nextButton.ActualDimentions = backButton.ActualDimentions;
            // nextButton reuses the back icon texture.
            nextButton.setBackground("Textures/ElrevanTextures/Icons/backIconBlue");
            nextButton.createColiderBackground();
            nextButton.TapEvent += validatePregunta;

            // Rotating the BackgroundPlane child 180° about the world Y axis mirrors the icon, so
            // the arrow points the opposite way from backButton.
            GameObject child = nextButton.transform.FindChild("BackgroundPlane").gameObject;
            child.transform.Rotate(new Vector3(0f, 180f, 0f), Space.World);

            navegationStack.AddChildren(backButton);
            navegationStack.AddChildren(sendButton);
            navegationStack.AddChildren(nextButton);

            // Forces the navigation row to the content width so the three buttons spread across
            // it.
            navegationStack.ActualDimentions = new Vector3(width, navegationStack.ActualDimentions.y, navegationStack.ActualDimentions.z);
            verticalStack.AddChildren(navegationStack);

            EmptySpace space = MyGameObject.Instantiate<EmptySpace>();
            space.ActualDimentions = new Vector3(width, Margins.MARGIN_TOP, 0.1f);
            verticalStack.AddChildren(space);

            //Estableciendo Dimensiones
            this.ActualDimentions = new Vector3(width * 1.1f, maxHeight * 1.35f);
            // Gives the popup its own gray panel; createColiderBackground then makes that panel
            // receive taps.
            this.setBackground(MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");
            AddChildren(verticalStack);
            createColiderBackground();

            // Draws the first question, which also sets the initial button states and counter.
            imprimirPregunta(preguntas[offsetPregunta]);
        }

        /// <summary>
        /// Shared tap handler. It stores the current answer only when formulario validates;
        /// otherwise it shows the first error and stays on the same question.
        /// </summary>
        private void validatePregunta(MyGameObject sender, EventArgs e)
        {
            //Capturar las respuestas
            if (formulario != null)
            {
                if (formulario.isValid())
                {
                    if (respuestasCliente[offsetPregunta].tipo == TipoPregunta.Cerrada)
                    {
                        RadioButton seleccionado = preguntaCerrada.getSelected();
                        // menuPlaceHolder holds the tcamtrespuestaid assigned in imprimirPregunta,
                        // so it is cast back to int here.
                        respuestasCliente[offsetPregunta].idRespuesta = (int)seleccionado.menuPlaceHolder;
                        respuestasCliente[offsetPregunta].respuesta = seleccionado.selectedValue;
                    }
                    else if (respuestasCliente[offsetPregunta].tipo == TipoPregunta.Abierta)
                    {
                        string patron = respuestasCliente[offsetPregunta].expresionRegular;
                        // A null, empty or whitespace-only pattern skips the check. On a mismatch
                        // the handler shows the error, recenters itself and returns, so the answer
                        // is not stored and the question does not change.
                        if (patron != null && patron.Trim().Length > 0 && !Regex.IsMatch(preguntaAbierta.Text ?? string.Empty, patron))
                        {
                            MyMessageBox.Notification(pantalla.getEtiqueta("errorRespusestaInvalida").valor, "Aceptar", "Cybeno", null);
                            correctCenter();
                            return;
                        }
                        respuestasCliente[offsetPregunta].respuesta = preguntaAbierta.Text;
                    }

                    //Evaluar el evento
                    if (sender.Equals(backButton))
                    {
                        // Steps back one question, clamped at 0.
                        offsetPregunta--;
                        if (offsetPregunta < 0)
                        {
                            offsetPregunta = 0;
                        }
                        imprimirPregunta(preguntas[offsetPregunta]);
                    }
                    else if (sender.Equals(nextButton))
                    {
                        // Advances one question. imprimirPregunta only activates nextButton when a
                        // later question exists.
                        if (offsetPregunta <= cantidadPreguntas - 1)
                        {
                            offsetPregunta++;
                        }
                        else
                        {
                            offsetPregunta = cantidadPreguntas - 1;
                        }
                        imprimirPregunta(preguntas[offsetPregunta]);
                    }
                    else if (sender.Equals(sendButton))
                    {
                        // Joins every slot as idPregunta=respuesta followed by "|". For example,
                        // answers "Si" to question 7 and "Bien" to question 9 give "7=Si|9=Bien|".
                        StringBuilder builder = new StringBuilder();
                        foreach (Respuesta resp in respuestasCliente)
                        {
                            builder.Append(resp.idPregunta + "=" + resp.respuesta + "|");
                        }
                        string respuestas = builder.ToString();

                        // Declared before the assignment so the completion lambda can read
                        // request.rootObject once the call finishes.
                        RequestGuardarEncuesta request = null;
                        request = new RequestGuardarEncuesta(Urls.getUrlGuardarEncuesta(Session.codPais, rootObject.retorno[0].tcamtencuestaid, Session.codCliente, Session.numAbonado, Session.nombre, Session.telefono, Session.codSituacion, respuestas), () =>
                        {
                            if (request != null && request.rootObject != null)
                            {
                                RequestGuardarEncuesta.RootObject resp = (RequestGuardarEncuesta.RootObject)request.rootObject;
                                if (resp != null && resp.estado != null && resp.estado.Equals("OK"))
                                {
                                    // The popup is destroyed only after the confirmation dialog's
                                    // callback fires.
                                    MyMessageBox.Notification(pantalla.getEtiqueta("confirmacionEncuesta").valor, "Aceptar", "Cybeno", null).Callback += delegate(bool response)
                                    {
                                        GameObject.Destroy(gameObject);
                                    };
                                }
                                else
                                {
                                    // A response whose estado is not "OK" and a missing response
                                    // both show the same generic error; the popup stays open so
                                    // the user can resend.
                                    MyMessageBox.Notification((new EtiquetasModel(CodPantalla.errores, "errorResp")).valor, "Aceptar", "Cybeno", null);
                                }
                            }
                            else
                            {
                                MyMessageBox.Notification((new EtiquetasModel(CodPantalla.errores, "errorResp")).valor, "Aceptar", "Cybeno", null);
                            }
                        }, pantalla.getEtiqueta("loading").valor);
                    }
                }
                else
                {
                    // Validation failed, so the answer is not stored and the offset is unchanged.
                    MyMessageBox.Notification(formulario.getFirstErrorMessage(), "Aceptar", "Cybeno", null);
                }
            }

            // Recenters after any change so newly created widgets get the layer and the background
            // stays behind.
            correctCenter();
        }

        /// <summary>
        /// Redraws the body for the question at offsetPregunta. It restores any answer already
        /// stored, rebuilds formulario, and then sets the navigation buttons and the counter. Any
        /// tipo_dato other than CERRADO or ABIERTO (case-insensitive) leaves the body, formulario
        /// and the slot as they were; only the buttons and the counter are refreshed.
        /// </summary>
        private void imprimirPregunta(RequestDetalleEncuesta.Pregunta pregunta)
        {
            CybenoBlackTextBox etiquetaPregunta;
            if (pregunta.tipo_dato.ToUpperInvariant().Equals("CERRADO"))
            {
                formulario = new Form();
                // The answer slot is created the first time a question is shown, so going back and
                // forth keeps the earlier choice.
                if (respuestasCliente[offsetPregunta] == null)
                {
                    Respuesta resp = new Respuesta();
                    resp.tipo = TipoPregunta.Cerrada;
                    resp.idPregunta = pregunta.tcamtpreguntaid;
                    respuestasCliente[offsetPregunta] = resp;
                }
                // 0 means no option has been chosen yet, which is why preselection below skips it.
                int respCliente = respuestasCliente[offsetPregunta].idRespuesta;

                cuerpoPregunta.deleteAllChildren();

                etiquetaPregunta = MyGameObject.Instantiate<CybenoBlackTextBox>();
                etiquetaPregunta.create((String.Format("{0}", pregunta.descripcion)), width, Margins.MARGIN_LEFT_PAGES / 2, 0);
                etiquetaPregunta.MarginProperty.Top = Margins.MARGIN_TOP;
                etiquetaPregunta.MarginProperty.Bottom = Margins.MARGIN_TOP;
                etiquetaPregunta.FontSize = 0.085f;
                etiquetaPregunta.FontColor = MyColors.darkGrayText;
                cuerpoPregunta.AddChildren(etiquetaPregunta);

                List<RadioButton> respuestas = new List<RadioButton>();
                foreach (RequestDetalleEncuesta.Respuesta respuesta in pregunta.respuestas)
                {
                    RadioButton radioButton = MyGameObject.Instantiate<RadioButton>();
                    radioButton.create(respuesta.descripcion, layer, width);
                    radioButton.Label.FontColor = MyColors.darkGrayText;
                    radioButton.Label.FontSize = 0.085f;
                    // Stores the option id on the button so validatePregunta can read it back from
                    // the selected one.
                    radioButton.menuPlaceHolder = respuesta.tcamtrespuestaid;
                    respuestas.Add(radioButton);
                    if (respCliente != 0 && respCliente.Equals(respuesta.tcamtrespuestaid))
                    {
                        radioButton.isSelected = true;
                    }
                }

                // A fresh list each time; the old one was removed by deleteAllChildren above.
                preguntaCerrada = MyGameObject.Instantiate<RadioButtonList>();
                preguntaCerrada.create(respuestas, RadioButtonList.Disposition.Horizontal);
                formulario.addValidator(preguntaCerrada, new RequiredValidator(pantalla.getEtiqueta("errorEncuesta").valor));

                cuerpoPregunta.AddChildren(preguntaCerrada);
                cuerpoPregunta.ActualDimentions = new Vector3(width, cuerpoPregunta.ActualDimentions.y, cuerpoPregunta.ActualDimentions.z);
                cuerpoPregunta.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
            }
            else if (pregunta.tipo_dato.ToUpperInvariant().Equals("ABIERTO"))
            {
                formulario = new Form();
                if (respuestasCliente[offsetPregunta] == null)
                {
                    Respuesta resp = new Respuesta();
                    resp.tipo = TipoPregunta.Abierta;
                    resp.idPregunta = pregunta.tcamtpreguntaid;
                    resp.expresionRegular = pregunta.expresion_regular;
                    // The answer id of an open question is taken from its first response entry, so
                    // pregunta.respuestas must contain at least one element.
                    resp.idRespuesta = pregunta.respuestas[0].tcamtrespuestaid;
                    resp.respuesta = string.Empty;
                    respuestasCliente[offsetPregunta] = resp;
                }

                cuerpoPregunta.deleteAllChildren();
                // Cleared before rebuilding so the field never points at the widget that was just
                // deleted.
                preguntaAbierta = null;
                string valorActual = respuestasCliente[offsetPregunta].respuesta;

                etiquetaPregunta = MyGameObject.Instantiate<CybenoBlackTextBox>();
                etiquetaPregunta.create(pregunta.descripcion, width, Margins.MARGIN_LEFT_PAGES / 2, 0);
                etiquetaPregunta.FontSize = 0.085f;
                etiquetaPregunta.FontColor = MyColors.darkGrayText;
                cuerpoPregunta.AddChildren(etiquetaPregunta);

                //Textbox
                preguntaAbierta = MyGameObject.Instantiate<MyCybenoTextArea>();
                preguntaAbierta.MultiLine = true;
                preguntaAbierta.MarginProperty.Bottom = 0.08f;
                // Restores text entered earlier; a new slot starts as an empty string.
                if (valorActual != null)
                {
                    preguntaAbierta.Text = valorActual;
                }
                preguntaAbierta.MarginProperty.Left = Margins.MARGIN_LEFT_PAGES / 2;
                preguntaAbierta.MarginProperty.Top = Margins.MARGIN_TOP;

                cuerpoPregunta.AddChildren(preguntaAbierta);
                formulario.addValidator(preguntaAbierta, new RequiredValidator(pantalla.getEtiqueta("errorEncuesta").valor));
                // When a regular expression is present, a second required check is added here; the
                // pattern itself is applied in validatePregunta.
                if (respuestasCliente[offsetPregunta].expresionRegular != null && respuestasCliente[offsetPregunta].expresionRegular.Trim().Length > 0)
                {
                    formulario.addValidator(preguntaAbierta, new RequiredValidator(pantalla.getEtiqueta("errorRespusestaInvalida").valor));
                }

                cuerpoPregunta.ActualDimentions = new Vector3(width, cuerpoPregunta.ActualDimentions.y, cuerpoPregunta.ActualDimentions.z);
                cuerpoPregunta.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Center;
            }

            // All three buttons are switched off first and then only the ones that fit the
            // position are switched on.
            this.sendButton.deactivateAll();
            this.backButton.deactivateAll();
            this.nextButton.deactivateAll();

            // On the first question back stays off. A single-question survey goes straight to
            // send; otherwise next is enabled.
            if (offsetPregunta == 0)
            {
                this.sendButton.deactivateAll();
                this.backButton.deactivateAll();
                if (cantidadPreguntas == 1)
                {
                    this.sendButton.activateAll();
                }
                else
                {
                    this.nextButton.activateAll();
                }
            }
            else
            {
                // For later questions back is on, and either send or next is on. For example, with
                // 3 questions at offset 2, back and send are active and next is not; at offset 1,
                // back and next are active.
                if (offsetPregunta < cantidadPreguntas)
                {
                    this.backButton.activateAll();
                }
                if (offsetPregunta + 1 == cantidadPreguntas)
                {
                    this.sendButton.activateAll();
                }
                if (offsetPregunta + 1 != cantidadPreguntas)
                {
                    this.nextButton.activateAll();
                }
            }

            // "@valor" in the label is replaced by the 1-based position and the total is appended.
            // At offset 1 of 3 questions, @valor becomes 2 and 3 is added at the end.
            preguntaActual.Text = pantalla.getEtiqueta("preguntaActualLabel").valor.Replace("@valor", (offsetPregunta + 1) + string.Empty) + cantidadPreguntas;
            // Fixes the body height at 0.8 and centers the content vertically, so the navigation
            // row stays in place between questions.
            cuerpoPregunta.ActualDimentions = new Vector3(cuerpoPregunta.ActualDimentions.x, 0.8f, cuerpoPregunta.ActualDimentions.z);
            cuerpoPregunta.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            this.correctCenter();
        }

        #region Clases anidadas

        private enum TipoPregunta
        {
            Abierta,
            Cerrada
        }

        /// <summary>
        /// Per-question answer kept across navigation. For closed questions idRespuesta is the
        /// selected option id, with 0 meaning none. For open questions it is the first response id,
        /// and expresionRegular holds the pattern checked on submit.
        /// </summary>
        private class Respuesta
        {
            public int idPregunta { get; set; }
            public int idRespuesta { get; set; }
            public String respuesta { get; set; }
            public String expresionRegular { get; set; }
            public TipoPregunta tipo;
        }

        #endregion

    }
}
