/*
 * Builds a page for editing how one shared allowance (bolsa) is split between a main line and
 * secondary lines, and then submits that split. create picks the pending distributions, or the
 * active ones if none are pending, and draws a summary row with a split bar, save and cancel
 * buttons and an individual/group toggle. It then calls createDistribuciones to fill
 * lineasDistribucion. In individual mode each secondary line gets an adjustable discrete bar whose
 * changes go through Barra_OnChange, which writes the new quota back into the Distributions object
 * stored in the bar's menuPlaceHolder and gives the main line whatever is left. Saving reads those
 * objects back from the bars in individual mode, or gives each secondary line the whole amount in
 * group mode, and posts them as JSON; create must run first, since it sets the step, maxPoints,
 * bar and text box fields the other methods use.
 */
using Gui3D.Controls;
using LitJson;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels;
using Scripts.JsonModels.Operacion.DataSharing;
using Scripts.JsonModels.Operacion.DataSharing.Post;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Scripts.Pages
{

    public class EditarDistribucionPlanesFamiliaPage : MyPage
    {
        /// <summary>
        /// Font size for titles and headline figures; the smaller fontSize below is used for
        /// captions and buttons.
        /// </summary>
        float largeFontSize = 0.07f;
        /// <summary>
        /// Fraction of the page width that the rows use; most widths below are ActualDimentions.x
        /// times this value, or a share of that.
        /// </summary>
        float margin = 0.92f;
        float fontSize = 0.045f;

        /// <summary>
        /// The four summary text boxes and rightDot are fields so that the mode toggles,
        /// createDistribuciones and Barra_OnChange can rewrite or hide them after create has built
        /// them.
        /// </summary>
        CybenoBoldWhiteTextBox leftUpperTextBox;
        CybenoWhiteTextBox leftLowerTextBox;
        CybenoBoldWhiteTextBox rightUpperTextBox;
        CybenoWhiteTextBox rightLowerTextBox;
        EmptySpace rightDot;

        /// <summary>
        /// Holds the per-line content; createDistribuciones clears it and rebuilds it each time the
        /// mode changes.
        /// </summary>
        VerticalStack lineasDistribucion;

        /// <summary>
        /// Current mode. It starts from distributionType "2" in create, is flipped by the toggle
        /// buttons, and decides distributionTypeId when saving.
        /// </summary>
        bool esIndividual;

        PantallaModel pantalla;

        /// <summary>
        /// Quota units per bar part; create turns 0 into 1, so dividing by step never divides by
        /// zero.
        /// </summary>
        int step;
        /// <summary>
        /// Number of bar parts the whole allowance covers; every line's bar is drawn out of this
        /// many parts.
        /// </summary>
        int maxPoints;

        RequestDataSharingObtenerInfo.BonusList bolsa;
        MyBar bar;

        /// <summary>
        /// All setup happens in create, not here.
        /// </summary>
        public EditarDistribucionPlanesFamiliaPage()
        {}

        /// <summary>
        /// Builds the whole page from one allowance. tipo only picks the title label, and any value
        /// not listed in the switch leaves the title empty. If bolsa has no pending or active
        /// distributions, only the title and amount row is added to the menu.
        /// </summary>
        public void create(PlanesFamiliaPage.TipoBolsa tipo, RequestDataSharingObtenerInfo.BonusList bolsa, int step)
        {
            pantalla = new PantallaModel(CodPantalla.planesFamilia);
            init(pantalla.getEtiqueta("tituloPlanesFamilia").valor);

            Menu menu = Instantiate<Menu>();
            menu.ActualDimentions = ActualDimentions;

            this.step = step;
            if (this.step == 0) this.step = 1;
            // The cast applies to _amount before the integer division, so an amount of 10.5 with
            // step 2 gives 10 / 2 = 5 parts.
            maxPoints = (int)bolsa._amount / this.step;
            this.bolsa = bolsa;

            string title = string.Empty;
            switch (tipo)
            {
                case PlanesFamiliaPage.TipoBolsa.Datos:
                    title = pantalla.getEtiqueta("tituloDatosContratados").valor;
                    break;
                case PlanesFamiliaPage.TipoBolsa.Dinero:
                    title = pantalla.getEtiqueta("tituloDineroContratados").valor;
                    break;
                case PlanesFamiliaPage.TipoBolsa.Minutos:
                    title = pantalla.getEtiqueta("tituloMinutosContratados").valor;
                    break;
                case PlanesFamiliaPage.TipoBolsa.SMS:
                    title = pantalla.getEtiqueta("tituloSmsContratados").valor;
                    break;
            }

            HorizontalStack stack = Instantiate<HorizontalStack>();

            CybenoBoldWhiteTextBox titlTextBox = Instantiate<CybenoBoldWhiteTextBox>();
            titlTextBox.create(title, largeFontSize);
            titlTextBox.FontColor = MyColors.darkGrayText;
            stack.AddChildren(titlTextBox);

            CybenoWhiteTextBox amountTextBox = Instantiate<CybenoWhiteTextBox>();
            // Shows the amount with one decimal and its unit type, so an amount of 10 shows as
            // "10.0" followed by amountType.
            amountTextBox.create(string.Format("{0:0.0} {1}", bolsa._amount, bolsa.amountType), ActualDimentions.x / 2, 0, 0);
            amountTextBox.FontSize = largeFontSize;
            amountTextBox.MarginProperty.Left = 0.02f;
            amountTextBox.FontColor = MyColors.barGray;
            stack.AddChildren(amountTextBox);

            stack.MarginProperty.Top = Margins.MARGIN_TOP;
            stack.ActualDimentions = new Vector3(ActualDimentions.x * margin, stack.ActualDimentions.y, stack.ActualDimentions.z);
            stack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            menu.Add(stack);

            // Pending distributions win over active ones; an empty list counts the same as a null
            // one.
            List<RequestDataSharingObtenerInfo.Distributions> distribuciones = null;
            if (bolsa.pending != null && bolsa.pending.Count > 0)
            {
                distribuciones = bolsa.pending;
            }
            if (distribuciones == null)
            {
                if (bolsa.active != null && bolsa.active.Count > 0)
                {
                    distribuciones = bolsa.active;
                }
            }

            if (distribuciones != null)
            {
                stack = Instantiate<HorizontalStack>();
                // Only the first entry's distributionType sets the starting mode, and "2" means
                // individual, matching the distributionTypeId sent on save.
                esIndividual = distribuciones[0].distributionType.Equals("2");

                // The first entry's quotaType is used as the unit for every figure built in
                // create.
                string quotaType = distribuciones[0].quotaType;
                // The main line is the entry whose subscriberId is "0"; every other entry with a
                // non-null subscriberId is a secondary line.
                RequestDataSharingObtenerInfo.Distributions principal = distribuciones.FirstOrDefault(x => x.subscriberId != null && x.subscriberId.Equals("0"));
                List<RequestDataSharingObtenerInfo.Distributions> hijos = distribuciones.FindAll(x => x.subscriberId != null && !x.subscriberId.Equals("0"));
                double sum = 0;

                if (esIndividual)
                {
                    // In individual mode the left block shows the main line's own quota, and the
                    // block is skipped entirely when no entry has subscriberId "0".
                    if (principal != null)
                    {
                        EmptySpace dot = Instantiate<EmptySpace>();
                        dot.ActualDimentions = new Vector3(0.035f, 0.035f);
                        dot.setBackground("Textures/ElrevanTextures/Button/mapKnobPurple", true);
                        dot.MarginProperty.Bottom = 0.02f;
                        stack.AddChildren(dot);

                        VerticalStack stack2 = Instantiate<VerticalStack>();

                        leftUpperTextBox = Instantiate<CybenoBoldWhiteTextBox>();
                        // Each summary block is 40% of the usable width, less the width of its
                        // dot.
                        leftUpperTextBox.create(string.Format("{0:0.0} {1}", principal._quota, quotaType), ActualDimentions.x * margin * 0.4f - dot.ActualDimentions.x, 0, 0);
                        leftUpperTextBox.FontColor = MyColors.purple;
                        leftUpperTextBox.FontSize = largeFontSize;
                        stack2.AddChildren(leftUpperTextBox);

                        leftLowerTextBox = Instantiate<CybenoWhiteTextBox>();
                        leftLowerTextBox.create(pantalla.getEtiqueta("lineaPrincipal").valor, 0.1f, 0, 0);
                        leftLowerTextBox.AligmentMode = CCText.AlignmentMode.Left;
                        leftLowerTextBox.FontSize = fontSize;
                        leftLowerTextBox.FontColor = MyColors.barGray;
                        stack2.AddChildren(leftLowerTextBox);

                        stack2.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
                        stack2.MarginProperty.Left = 0.02f;
                        stack2.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
                        stack.AddChildren(stack2);
                    }
                }
                else
                {
                    // In group mode the left block is always built and shows the whole allowance
                    // as one shared figure.
                    EmptySpace dot = Instantiate<EmptySpace>();
                    dot.ActualDimentions = new Vector3(0.035f, 0.035f);
                    dot.setBackground("Textures/ElrevanTextures/Button/mapKnobPurple", true);
                    dot.MarginProperty.Bottom = 0.02f;
                    stack.AddChildren(dot);

                    VerticalStack stack2 = Instantiate<VerticalStack>();

                    leftUpperTextBox = Instantiate<CybenoBoldWhiteTextBox>();
                    leftUpperTextBox.create(string.Format("{0:0.0} {1}", bolsa._amount, quotaType), ActualDimentions.x * margin * 0.4f - dot.ActualDimentions.x, 0, 0);
                    leftUpperTextBox.FontColor = MyColors.purple;
                    leftUpperTextBox.FontSize = largeFontSize;
                    stack2.AddChildren(leftUpperTextBox);

                    leftLowerTextBox = Instantiate<CybenoWhiteTextBox>();
                    leftLowerTextBox.create(pantalla.getEtiqueta("consumoGrupal").valor, 0.1f, 0, 0);
                    leftLowerTextBox.AligmentMode = CCText.AlignmentMode.Left;
                    leftLowerTextBox.FontSize = fontSize;
                    leftLowerTextBox.FontColor = MyColors.barGray;
                    stack2.AddChildren(leftLowerTextBox);

                    stack2.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
                    stack2.MarginProperty.Left = 0.02f;
                    stack2.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
                    stack.AddChildren(stack2);
                }

                // Total quota of the secondary lines, shown in the right block and used for the
                // starting split below.
                sum = hijos.Sum(x => x._quota);
                // The right block exists only when there is at least one secondary line.
                if (hijos != null && hijos.Count > 0)
                {
                    rightDot = Instantiate<EmptySpace>();
                    rightDot.ActualDimentions = new Vector3(0.035f, 0.035f);
                    rightDot.setBackground("Textures/ElrevanTextures/Button/mapKnob", true);
                    rightDot.MarginProperty.Bottom = 0.02f;
                    stack.AddChildren(rightDot);

                    VerticalStack stack2 = Instantiate<VerticalStack>();

                    rightUpperTextBox = Instantiate<CybenoBoldWhiteTextBox>();
                    rightUpperTextBox.create(string.Format("{0:0.0} {1}", sum, quotaType), ActualDimentions.x * margin * 0.4f - rightDot.ActualDimentions.x, 0, 0);
                    rightUpperTextBox.FontColor = MyColors.blue;
                    rightUpperTextBox.FontSize = largeFontSize;
                    stack2.AddChildren(rightUpperTextBox);

                    rightLowerTextBox = Instantiate<CybenoWhiteTextBox>();
                    rightLowerTextBox.create(pantalla.getEtiqueta("lineasSecundarias").valor, 0.1f, 0, 0);
                    rightLowerTextBox.AligmentMode = CCText.AlignmentMode.Left;
                    rightLowerTextBox.FontSize = fontSize;
                    rightLowerTextBox.FontColor = MyColors.barGray;
                    stack2.AddChildren(rightLowerTextBox);

                    stack2.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
                    stack2.MarginProperty.Left = 0.02f;
                    stack2.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
                    stack.AddChildren(stack2);

                    // In group mode the right block is still built but hidden, so switching to
                    // individual can show it again.
                    if (!esIndividual)
                    {
                        rightUpperTextBox.Hidden = true;
                        rightLowerTextBox.Hidden = true;
                        rightDot.Hidden = true;
                    }
                }

                // The two summary blocks share 80% of the usable width.
                stack.ActualDimentions = new Vector3(ActualDimentions.x * margin * 0.8f, stack.ActualDimentions.y, stack.ActualDimentions.z);
                stack.MarginProperty.Top = Margins.MARGIN_TOP;
                stack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                menu.Add(stack);

                bar = Instantiate<MyBar>();
                if (esIndividual)
                {
                    // The purple share is the main quota over main plus secondary quotas, so a main
                    // quota of 3 with secondary quotas of 7 gives 30; with no main line it is 0.
                    bar.create(MyColors.purple, MyColors.blue, ActualDimentions.x * margin, 0.07f, principal != null ? (int)(100 * (principal._quota / (principal._quota + sum))) : 0, true);
                }
                else
                {
                    // Group mode has no per-line split, so the bar is shown fully in the first
                    // colour.
                    bar.create(MyColors.purple, MyColors.blue, ActualDimentions.x * margin, 0.07f, 100, true);
                }
                bar.MarginProperty.Top = Margins.MARGIN_TOP;
                menu.Add(bar);

                stack = Instantiate<HorizontalStack>();

                titlTextBox = Instantiate<CybenoBoldWhiteTextBox>();
                titlTextBox.create(pantalla.getEtiqueta("tituloDistribucion").valor, ActualDimentions.x * margin * 0.5f, 0, 0);
                titlTextBox.FontColor = MyColors.darkGrayText;
                titlTextBox.FontSize = largeFontSize;
                stack.AddChildren(titlTextBox);

                HorizontalStack stackButtons = Instantiate<HorizontalStack>();

                MyColorButton btnGuardar = Instantiate<MyColorButton>();
                btnGuardar.create(pantalla.getEtiqueta("btnGuardar").valor, MyColors.green, Color.white, 0.21f, 0.065f, fontSize);
                btnGuardar.createColiderBackground();
                btnGuardar.MarginProperty.Left = 0.02f;

                // The handler captures the same list that createDistribuciones reads and edits, so
                // Save sees the quotas as changed by the bars.
                btnGuardar.TapEvent += delegate
                {
                    this.btnGuardarTapEvent(distribuciones);
                };
                stackButtons.AddChildren(btnGuardar);

                MyColorButton btnCancelar = Instantiate<MyColorButton>();
                btnCancelar.create(pantalla.getEtiqueta("btnCancelar").valor, MyColors.green, Color.white, 0.21f, 0.065f, fontSize);
                btnCancelar.MarginProperty.Left = 0.02f;
                // Cancel only goes back. Any _quota already changed by Barra_OnChange stays
                // changed on the objects in bolsa's list, because distribuciones is that list.
                btnCancelar.TapEvent += delegate
                {
                    Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true);
                };
                stackButtons.AddChildren(btnCancelar);

                stackButtons.ActualDimentions = new Vector3(ActualDimentions.x * margin * 0.5f, stack.ActualDimentions.y, stack.ActualDimentions.z);
                stackButtons.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
                stack.AddChildren(stackButtons);

                stack.MarginProperty.Top = Margins.MARGIN_TOP * 2;
                menu.Add(stack);

                stack = Instantiate<HorizontalStack>();

                CybenoWhiteTextBox aplicaCambiosTextBox = Instantiate<CybenoWhiteTextBox>();
                aplicaCambiosTextBox.create(pantalla.getEtiqueta("aplicaCambios").valor, ActualDimentions.x * margin * 0.5f, 0, 0);
                aplicaCambiosTextBox.FontSize = fontSize;
                aplicaCambiosTextBox.FontColor = MyColors.barGray;
                aplicaCambiosTextBox.AligmentMode = CCText.AlignmentMode.Left;
                stack.AddChildren(aplicaCambiosTextBox);

                stack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                stack.ActualDimentions = new Vector3(ActualDimentions.x * margin, stack.ActualDimentions.y, stack.ActualDimentions.z);
                menu.Add(stack);

                stack = Instantiate<HorizontalStack>();

                MyColorButton btnIndividual = Instantiate<MyColorButton>();
                // The selected mode's button is green with white text, and the other is light gray
                // with dark text.
                btnIndividual.create(pantalla.getEtiqueta("tituloDistIndividual").valor, esIndividual ? MyColors.green : MyColors.lightGray, esIndividual ? Color.white : MyColors.darkGrayText, 0.37f, 0.065f, fontSize, true);
                btnIndividual.createColiderBackground();
                stack.AddChildren(btnIndividual);

                MyColorButton btnGrupal = Instantiate<MyColorButton>();
                btnGrupal.create(pantalla.getEtiqueta("tituloDistGrupal").valor, esIndividual ? MyColors.lightGray : MyColors.green, esIndividual ? MyColors.darkGrayText : Color.white, 0.37f, 0.065f, fontSize, true);
                btnGrupal.createColiderBackground();
                // Each toggle acts only when it switches away from the current mode, and only
                // after the user confirms the question box.
                btnIndividual.TapEvent += delegate
                {
                    if (!esIndividual)//está grupal
                    {
                        MyMessageBox.Question(pantalla.getEtiqueta("cambioIndividual").valor).Callback += delegate(bool response)
                        {
                                if (response)
                                {
                                    esIndividual = true;
                                    btnIndividual.setColor(MyColors.green);
                                    btnIndividual.setFontColor(Color.white);
                                    btnGrupal.setColor(MyColors.lightGray);
                                    btnGrupal.setFontColor(MyColors.darkGrayText);
                                    // These texts are set right away, but the createDistribuciones
                                    // call below recomputes the left and right figures and the
                                    // split bar from the rebuilt bars.
                                    leftUpperTextBox.Text = string.Format("{0:0.0} {1}", principal._quota, quotaType);
                                    leftLowerTextBox.Text = pantalla.getEtiqueta("lineaPrincipal").valor;

                                    // The right block is shown again through both its Hidden flag
                                    // and its GameObject's active state.
                                    rightUpperTextBox.Hidden = false;
                                    rightUpperTextBox.gameObject.SetActive(true);
                                    rightLowerTextBox.Hidden = false;
                                    rightLowerTextBox.gameObject.SetActive(true);
                                    rightDot.Hidden = false;
                                    rightDot.gameObject.SetActive(true);

                                    createDistribuciones(distribuciones);
                                }
                            };
                    }
                };
                btnGrupal.TapEvent += delegate
                {
                    if (esIndividual)//está individual
                    {
                        MyMessageBox.Question(pantalla.getEtiqueta("cambioGrupal").valor).Callback += delegate(bool response)
                        {
                                if (response)
                                {
                                    esIndividual = false;
                                    btnIndividual.setColor(MyColors.lightGray);
                                    btnIndividual.setFontColor(MyColors.darkGrayText);
                                    btnGrupal.setColor(MyColors.green);
                                    btnGrupal.setFontColor(Color.white);
                                    // The bar is set here because createDistribuciones does not
                                    // touch it in group mode.
                                    bar.setPercentage(100);
                                    leftUpperTextBox.Text = string.Format("{0:0.0} {1}", bolsa._amount, quotaType);
                                    leftLowerTextBox.Text = pantalla.getEtiqueta("consumoGrupal").valor;

                                    rightUpperTextBox.Hidden = true;
                                    rightUpperTextBox.gameObject.SetActive(false);
                                    rightLowerTextBox.Hidden = true;
                                    rightLowerTextBox.gameObject.SetActive(false);
                                    rightDot.Hidden = true;
                                    rightDot.gameObject.SetActive(false);

                                    createDistribuciones(distribuciones);
                                }
                            };
                    }
                };

                stack.AddChildren(btnGrupal);

                stack.MarginProperty.Top = Margins.MARGIN_TOP;
                stack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                stack.ActualDimentions = new Vector3(ActualDimentions.x * margin, stack.ActualDimentions.y, stack.ActualDimentions.z);
                menu.Add(stack);

                // Container for the per-line section below the toggle; it is added to the menu
                // before being filled.
                lineasDistribucion = Instantiate<VerticalStack>();
                lineasDistribucion.ActualDimentions = new Vector3(ActualDimentions.x * margin, lineasDistribucion.ActualDimentions.y, lineasDistribucion.ActualDimentions.z);
                lineasDistribucion.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                lineasDistribucion.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
                menu.Add(lineasDistribucion);

                // Fills the per-line section for the starting mode; the toggle handlers call this
                // again after each switch.
                createDistribuciones(distribuciones);
            }

            AddChildren(menu);
            // Runs once the menu, with or without the distribution rows, has been added as a
            // child.
            correctCenter(false);
        }

        /// <summary>
        /// Builds the save request from the current mode. In individual mode the quotas come from
        /// the bars, and in group mode from the allowance itself.
        /// </summary>
        private void btnGuardarTapEvent(List<RequestDataSharingObtenerInfo.Distributions> distribuciones)
        {
            // Fields shared by every save: a fixed channel, the session's country code as a
            // string, phone and token, the app version, and "2" or "1" for individual or group.
            RealizarDistribucionJsonModel.RootObject param = new RealizarDistribucionJsonModel.RootObject
            {
                canal = "ELREVAN",
                codPais = Session.codPais + string.Empty,
                distributionTypeId = esIndividual ? "2" : "1",
                numTelefono = Session.telefono,
                token = Session.token,
                version = MyHelpers.versionApp
            };
            param.distribucion = new List<RealizarDistribucionJsonModel.Distribucion>();

            if (esIndividual)
            {
                // Only editable bars, which are the secondary lines, are sent, so the main line is
                // left out of the payload. Each bar's menuPlaceHolder is the Distributions object
                // whose _quota Barra_OnChange keeps current, and the quota is sent as that
                // number's ToString().
                foreach (PlanesFamiliaBarContainer barra in lineasDistribucion.GetComponentsInChildren<PlanesFamiliaBarContainer>().Where(x => x.editable))
                {
                    RequestDataSharingObtenerInfo.Distributions distribucion = (RequestDataSharingObtenerInfo.Distributions)barra.menuPlaceHolder;
                    RealizarDistribucionJsonModel.Distribucion tmp = new RealizarDistribucionJsonModel.Distribucion
                    {
                        bonusId = distribucion.bonusId,
                        phone = distribucion.phone,
                        quota = distribucion._quota.ToString(),
                        quotaType = distribucion.quotaType,
                        subscriberId = distribucion.subscriberId
                    };
                    param.distribucion.Add(tmp);
                }
            }
            else {
                // In group mode every secondary line is sent with the allowance's full amount and
                // unit, not its own quota; the main line is again left out.
                foreach (RequestDataSharingObtenerInfo.Distributions distribucion in distribuciones.Where(x => x.subscriberId != null && !x.subscriberId.Equals("0")))
                {
                    RealizarDistribucionJsonModel.Distribucion tmp = new RealizarDistribucionJsonModel.Distribucion
                    {
                        bonusId = distribucion.bonusId,
                        phone = distribucion.phone,
                        quota = bolsa.amount,
                        quotaType = bolsa.amountType,
                        subscriberId = distribucion.subscriberId
                    };
                    param.distribucion.Add(tmp);
                }
            }

            // The request gets the manual-distribution URL, the JSON of param and a loading
            // message. Its callback shows the "msgAplicaCambios" notification and, once that is
            // dismissed, goes back to the page index held by Bootstrap.Script.
            RequestDataSharingRealizarDistribucion request = new RequestDataSharingRealizarDistribucion(Urls.getUrlDataSharingRealizarDistribucionManual(), () =>
            {
                MyMessageBox.Notification(pantalla.getEtiqueta("msgAplicaCambios").valor).Callback += delegate(bool response)
                {
                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
                };
            }, JsonMapper.ToJson(param), pantalla.getEtiqueta("msgCargando").valor);
        }

        /// <summary>
        /// Rebuilds lineasDistribucion for the current mode. Group mode gets one info row, and
        /// individual mode gets one bar per distribution and updates the summary figures and the
        /// split bar.
        /// </summary>
        private void createDistribuciones(List<RequestDataSharingObtenerInfo.Distributions> distribuciones)
        {
            // Old bars, along with their OnChange handlers, are removed before anything new is
            // added.
            lineasDistribucion.deleteAllChildren();
            if (!esIndividual)
            {
                // Group mode shows only a blue marker line beside the "infoGrupal" text.
                HorizontalStack stack1 = Instantiate<HorizontalStack>();

                EmptySpace line = Instantiate<EmptySpace>();
                line.ActualDimentions = new Vector3(0.0085f, 0.1f);
                line.setBackground(MyColors.blue, "Mobile/Particles/Alpha Blended");
                stack1.AddChildren(line);

                CybenoWhiteTextBox stackText1 = Instantiate<CybenoWhiteTextBox>();
                stackText1.create(pantalla.getEtiqueta("infoGrupal").valor, ActualDimentions.x * margin - line.ActualDimentions.x, 0.02f, 0);
                stackText1.FontSize = largeFontSize * 0.8f;
                stackText1.FontColor = MyColors.grayText;
                stack1.AddChildren(stackText1);

                stack1.MarginProperty.Top = Margins.MARGIN_TOP * 2;
                stack1.ActualDimentions = new Vector3(ActualDimentions.x * margin, stack1.ActualDimentions.y, stack1.ActualDimentions.z);
                lineasDistribucion.AddChildren(stack1);
            }
            else
            {
                // max counts the parts still unassigned as the lines are walked; sum adds up the
                // secondary lines' parts.
                int prevBarAmount = 0;
                int max = maxPoints;
                int sum = 0;

                double sumPercentages = 0;

                // Lines are budgeted in subscriberId order, so a line later in that order is the
                // one cut when the total runs over.
                foreach (RequestDataSharingObtenerInfo.Distributions distribucion in distribuciones.OrderBy(x => x.subscriberId))
                {
                    bool principal = false;
                    if (!string.IsNullOrEmpty(distribucion.subscriberId) && distribucion.subscriberId.Equals("0"))
                    {
                        principal = true;
                    }

                    // A quota of 6 with step 2 gives 3 parts.
                    prevBarAmount = (int)distribucion._quota / step;
                    max -= prevBarAmount;
                    // The line that takes the total past maxPoints is set to 0 as a whole, not
                    // trimmed. With maxPoints 10 and lines of 4, 5 and 3 parts, the third drops to
                    // 0 and max stays at 0, so each later line with parts is zeroed too. The zero
                    // is written into the distribution object itself.
                    if (max < 0)
                    {
                        prevBarAmount = 0;
                        distribucion._quota = 0;
                        max = 0;
                    }

                    PlanesFamiliaBarContainer barra = Instantiate<PlanesFamiliaBarContainer>();
                    // Only secondary lines get an editable bar, purple for the main line and
                    // blue/orange for the others; each bar shows the phone and quota and starts at
                    // prevBarAmount out of maxPoints parts.
                    barra.createDiscrete(principal ? MyColors.purple : MyColors.blue, principal ? MyColors.purple : MyColors.orange, principal ? MyColors.lightGray : MyColors.lightOrange, !principal, distribucion.phone, " ", string.Format("{0:0.0}", distribucion._quota), ActualDimentions.x * margin - 0.42f, 0.05f, 0.045f, prevBarAmount, maxPoints);
                    barra.showRight(true);
                    barra.setInitialActualParts(prevBarAmount);
                    // The assigned caption uses the bar's asignadoInicial value with the
                    // allowance's unit.
                    barra.setAsignadosText(string.Format("{0:0.0} {1}", barra.asignadoInicial, bolsa.amountType), true);

                    if (!principal)
                    {
                        sum += prevBarAmount;

                        // The bar's maximum caption is maxPoints * step, which drops any fraction
                        // of the amount: with amount 10.5 and step 2 it reads 10.0.
                        barra.setMaxText(string.Format("{0:0.0} {1}", maxPoints * step, bolsa.amountType));
                        barra.setMinText(string.Format("0 {0}", bolsa.amountType));

                        // Only secondary bars report changes, so the main bar moves only when
                        // Barra_OnChange sets it.
                        barra.OnChange += Barra_OnChange;
                    }
                    else
                    {
                        // Despite its name, this holds only the main line's quota, and it stays 0
                        // when there is no main line.
                        sumPercentages = distribucion._quota;

                        barra.showTopLegend(false);
                    }

                    barra.MarginProperty.Top = Margins.MARGIN_TOP * 2;

                    // Links the bar back to its distribution; Barra_OnChange and the save handler
                    // both read it from here.
                    barra.menuPlaceHolder = distribucion;
                    lineasDistribucion.AddChildren(barra);
                }

                leftUpperTextBox.Text = string.Format("{0:0.0} {1}", sumPercentages, bolsa.amountType);
                // Right figure is the secondary parts times step, so zeroed or rounded-down quotas
                // are not counted.
                rightUpperTextBox.Text = string.Format("{0:0.0} {1}", sum * step, bolsa.amountType);
                // The split bar is scaled against the whole allowance. With a main quota of 4 and
                // an amount of 10, it shows 40.
                bar.setPercentage((int)(100 * ((sumPercentages * 1d) / (bolsa._amount * 1d))));
            }

            // Called again because the section's height can change with the mode.
            correctCenter(false);
        }

        /// <summary>
        /// Handles a move of a secondary bar to newVal parts. It either rolls the move back or
        /// stores it and moves the remainder onto the main line, then refreshes the summary texts
        /// and split bar.
        /// </summary>
        void Barra_OnChange(PlanesFamiliaBarContainer barra, int newVal)
        {
            RequestDataSharingObtenerInfo.Distributions distribucion = (RequestDataSharingObtenerInfo.Distributions)barra.menuPlaceHolder;

            // The previous position comes from the stored quota, which is only updated when a
            // change is accepted.
            int prevAmount = (int)distribucion._quota / step;
            // A negative dif means the bar grew: going from 2 parts to 5 gives dif -3.
            int dif = prevAmount - newVal;
            // Total parts now shown on all editable bars, counted before the new value is written
            // to this bar.
            int sum = lineasDistribucion.GetComponentsInChildren<PlanesFamiliaBarContainer>().Where(x => x.editable).Sum(y => y.getActualBarParts());
            // The change is rolled back when the editable bars together exceed maxPoints, or when
            // a single increase, in quota units, covers more than the whole allowance. On
            // rollback the bar snaps back to its previous position and nothing else is updated.
            if (sum > maxPoints || (dif < 0 && (dif * step) * -1 > maxPoints * step))
            {
                barra.setBarActualParts(prevAmount);
                return;
            }

            // Parts become quota units again: 3 parts at step 2 store a quota of 6.
            distribucion._quota = newVal * step;
            barra.setAsignadosText(string.Format("{0:0.0} {1}", distribucion._quota, bolsa.amountType), true);
            barra.setBarActualParts(newVal);

            // First throws if no bar is non-editable, so this relies on createDistribuciones
            // having built a bar for a line with subscriberId "0".
            PlanesFamiliaBarContainer principal = lineasDistribucion.GetComponentsInChildren<PlanesFamiliaBarContainer>().First(x => !x.editable);
            RequestDataSharingObtenerInfo.Distributions distPrincipal = (RequestDataSharingObtenerInfo.Distributions)principal.menuPlaceHolder;
            // The main line gets whatever the secondary lines leave over. Here sum is a count of
            // bar parts, so it is scaled by step before being subtracted from the amount. For
            // example, with amount 10, step 1 and secondary parts 6, the main line gets 4.
            distPrincipal._quota = bolsa._amount - sum * step;

            // The main bar is redrawn in parts, so a remainder that is not a multiple of step
            // rounds down there while the text keeps the exact value.
            principal.setBarActualParts((int)distPrincipal._quota / step);
            leftUpperTextBox.Text = string.Format("{0:0.0} {1}", distPrincipal._quota, bolsa.amountType);
            // The main line's caption reuses the left summary text just set.
            principal.setAsignadosText(leftUpperTextBox.Text, false);
            rightUpperTextBox.Text = string.Format("{0:0.0} {1}", sum * step, bolsa.amountType);
            // The split bar is scaled against the whole allowance. With a main quota of 4 and an
            // amount of 10, it shows 40.
            bar.setPercentage((int)(100 * ((distPrincipal._quota * 1d) / (bolsa._amount * 1d))));
        }
    }
}
