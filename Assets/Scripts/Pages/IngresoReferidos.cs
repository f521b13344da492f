/*
 * Builds the referral entry screen and submits a new referral to the server. create takes the
 * response object, stores its token in Session and turns its prize list into dropdown options. It
 * then lays out a menu with a description, a two-column grid of labels and inputs, and a send
 * button. Every input registers its validators on one Form, which the button's tap handler checks
 * before asking for confirmation and issuing a RequestIngresarReferidos; completion calls
 * callbackIngresoReferido to navigate back. The muestraPremios flag, set at the start, decides
 * both whether the prize row is built and what prize key is sent.
 */
using UnityEngine;
using System.Collections.Generic;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestConsultaBeneficios;
using Scripts.JsonModels.Operacion;
using static CCText;
using static Scripts.Controls.BaseDropDown;

namespace Scripts.Pages{
    public class IngresoReferidos : MyPage{

        /// <summary>
        /// Labels for the referidos screen; every caption, error text and confirmation message
        /// below is read from it by key.
        /// </summary>
        private PantallaModel p;
        /// <summary>
        /// Collects validators for the referred person's fields; the send button checks it before
        /// any request is made.
        /// </summary>
        private Form formulario;

        /// <summary>
        /// True only when the response held at least one usable prize; create sets it before
        /// layout, and the tap handler reads it again at send time.
        /// </summary>
        private bool muestraPremios;
        private SingleSpriteDropDown productos;
        /// <summary>
        /// Assigned only when muestraPremios is true; the send handler reads it only under that
        /// same flag.
        /// </summary>
        private SingleSpriteDropDown premios;

        /// <summary>
        /// Font size and right margin shared by every label in the left column of the grid.
        /// </summary>
        private readonly float font = 0.06f;
        private readonly float right = 0.05f;

        public IngresoReferidos(){}

        /// <summary>
        /// Builds all controls in one pass. r may be null, in which case Session.token keeps its
        /// previous value and no prize row is shown.
        /// </summary>
        public void create(RootObject r){
            p = new PantallaModel(CodPantalla.referidos);
            formulario = new Form();

            EtiquetasModel e;
            PaisesModel pais = new PaisesModel(Session.codPais);

            // The token stored here is read back from Session when the request URL is built on
            // send, not captured now.
            if(r!=null && r.token != null){
                Session.token = r.token;
            }

            List<DropDownOption> pr = new List<DropDownOption>();
            // Prize options are collected before layout because row 5 of the grid depends on
            // whether any of them survive filtering.
            if(r != null && r.premioResponse!=null && r.premioResponse.Count >0){
                muestraPremios = true;
                foreach (PremioResponse premio in r.premioResponse)
	            {
                    // Prizes with a null or whitespace-only id or description are dropped. If
                    // every prize is dropped, the check after the loop turns the prize row back off.
                    if(premio.tcreferidopremioid != null && premio.tcreferidopremioid.Trim().Length > 0
                        && premio.descripcion != null  && premio.descripcion.Trim().Length > 0){
		                pr.Add(new DropDownOption(premio.tcreferidopremioid, premio.descripcion));
                    }
	            }
                // This covers a non-empty response whose entries were all rejected. Without it,
                // the prize dropdown below would index an empty list (pr[0]).
                if(pr.Count == 0){
                    muestraPremios = false;
                }
            }

            VerticalStack vs = MyGameObject.Instantiate<VerticalStack>();

            // The title label is fetched through its own EtiquetasModel and passed to init before
            // the menu copies this page's ActualDimentions.
            e = new EtiquetasModel(CodPantalla.referidos, "tituloPantalla");
            init(e.valor);

            Menu m = MyGameObject.Instantiate<Menu>();
            m.ActualDimentions = ActualDimentions;

            // Spacer sized by MARGIN_TOP_FORMS, added to the menu ahead of the content stack so
            // the form starts below it.
            EmptySpace es = MyGameObject.Instantiate<EmptySpace>();
            es.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            m.Add(es);

            CybenoBlackTextBox tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // The width is the full screen width in world units, as returned by Helpers.
            tb.create(p.getEtiqueta("descripcionPantalla").valor, Helpers.getScreenWorldDimentions().x, 0.05f, 0.04f);
            tb.AligmentMode = AlignmentMode.Left;
            tb.MarginProperty.Left = 0.14f;
            tb.MarginProperty.Bottom = 0.15f;
            tb.FontColor = MyColors.grayInput;
            vs.AddChildren(tb);

            StaticGrid.ChildrenSetting cs = new StaticGrid.ChildrenSetting();
            cs.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Left;

            StaticGrid sg = MyGameObject.Instantiate<StaticGrid>();
            sg.MarginProperty.Bottom = 0.15f;
            // Two columns by six rows: column 0 holds the labels and column 1 the values. Rows 0
            // to 4 are always filled, and row 5 only when prizes are shown. Each filled cell also
            // gets the same left-aligned ChildrenSetting.
            sg.create(2, 6);

            CybenoBlackBoldTextBox mbb = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            mbb.create(p.getEtiqueta("labelNumeroBeneficiario").valor, 0.46f);
            mbb.FontSize = font;
            mbb.AligmentMode = AlignmentMode.Left;
            mbb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            mbb.MarginProperty.Right = right;
            mbb.FontColor = MyColors.darkGray;
            sg.addChildren(0,0,mbb);
            sg.addChildrenSetting(0,0,cs);
            

            CybenoBlackTextBox num = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // The beneficiary number is shown read-only from Session.telefono; it is sent as the
            // referrer's phone and is not taken from any input.
            num.create(Session.telefono, font);
            num.AligmentMode = AlignmentMode.Left;
            num.MarginProperty.Left = 0.02f;
            num.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            num.FontColor = MyColors.grayInput;
            num.FontSize = 0.0735f;
            sg.addChildren(1,0, num);
            sg.addChildrenSetting(1,0,cs);

            mbb = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            mbb.create(p.getEtiqueta("labelReferidoPor").valor, 0.46f);
            mbb.FontSize = font;
            mbb.AligmentMode = AlignmentMode.Left;
            mbb.MarginProperty.Right = right;
            mbb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            mbb.FontColor = MyColors.darkGray;
            sg.addChildren(0,1,mbb);
            sg.addChildrenSetting(0,1,cs);

            MyCybenoTextInput referido = MyGameObject.Instantiate<MyCybenoTextInput>();
            referido.create(MyCybenoTextInput.BackgroundColor.Gray);
            referido.InputTypeProperty = TextInput.InputType.AlphaNumeric;
            referido.AligmentMode = AlignmentMode.Left;
            // Prefilled with Session.nombre but still editable and required, so clearing it blocks
            // sending.
            referido.Text = Session.nombre;
            referido.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            referido.FontColor = MyColors.blue;
            referido.MarginProperty.Left = 0.02f;
            CCText t = referido.transform.GetComponentInChildren<CCText>();
            // The text area inside the input is narrowed by 2 units; the same adjustment is
            // repeated for the other two text inputs.
            t.Width = t.Width - 2.0f;
            sg.addChildren(1,1, referido);
            sg.addChildrenSetting(1,1,cs);
            formulario.addValidator(referido, new RequiredValidator(p.getEtiqueta("errorReferidoPorVacio").valor));

            mbb = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            mbb.create(p.getEtiqueta("labelNumReferido").valor, 0.46f);
            mbb.FontSize = font;
            mbb.AligmentMode = AlignmentMode.Left;
            mbb.MarginProperty.Right = right;
            mbb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            mbb.FontColor = MyColors.darkGray;
            sg.addChildren(0,2,mbb);
            sg.addChildrenSetting(0,2,cs);

            MyCybenoTextInput numReferido = MyGameObject.Instantiate<MyCybenoTextInput>();
            numReferido.create(MyCybenoTextInput.BackgroundColor.Gray);
            numReferido.InputTypeProperty = TextInput.InputType.Numeric;
            numReferido.AligmentMode = AlignmentMode.Left;
            numReferido.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            numReferido.FontColor = MyColors.blue;
            numReferido.MarginProperty.Left = 0.02f;
            t = numReferido.transform.GetComponentInChildren<CCText>();
            t.Width = t.Width - 2.0f;
            sg.addChildren(1,2, numReferido);
            sg.addChildrenSetting(1,2,cs);
            formulario.addValidator(numReferido, new RequiredValidator(p.getEtiqueta("errorTelefonoVacio").valor));
            // Both length arguments are the country's maxNumero from PaisesModel for
            // Session.codPais. The required check is registered before this one.
            formulario.addValidator(numReferido, new LengthValidator(pais.maxNumero, pais.maxNumero, p.getEtiqueta("errorTelefono").valor));

            mbb = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            mbb.create(p.getEtiqueta("labelNombreReferido").valor, 0.46f);
            mbb.FontSize = font;
            mbb.AligmentMode = AlignmentMode.Left;
            mbb.MarginProperty.Right = right;
            mbb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            mbb.FontColor = MyColors.darkGray;
            sg.addChildren(0,3,mbb);
            sg.addChildrenSetting(0,3,cs);

            MyCybenoTextInput nomReferido = MyGameObject.Instantiate<MyCybenoTextInput>();
            nomReferido.create(MyCybenoTextInput.BackgroundColor.Gray);
            nomReferido.InputTypeProperty = TextInput.InputType.AlphaNumeric;
            nomReferido.AligmentMode = AlignmentMode.Left;
            nomReferido.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            nomReferido.FontColor = MyColors.blue;
            nomReferido.MarginProperty.Left = 0.02f;
            t = nomReferido.transform.GetComponentInChildren<CCText>();
            t.Width = t.Width - 2.0f;
            sg.addChildren(1,3, nomReferido);
            sg.addChildrenSetting(1,3,cs);
            formulario.addValidator(nomReferido, new RequiredValidator(p.getEtiqueta("errorNomReferidoVacio").valor));

            mbb = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            mbb.create(p.getEtiqueta("labelProductoInteres").valor, 0.46f);
            mbb.FontSize = font;
            mbb.AligmentMode = AlignmentMode.Left;
            mbb.MarginProperty.Right = right;
            mbb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            mbb.FontColor = MyColors.darkGray;
            sg.addChildren(0,4,mbb);
            sg.addChildrenSetting(0,4,cs);

            // Each option uses the product name as both key and label, so the chosen key sent to
            // the server is the name.
            List<DropDownOption> lProds = new List<DropDownOption>();
            // parity is 0 only on the first iteration, so firstValue ends up as the first
            // product's name; with no products it stays string.Empty.
            int parity = 0;
            string firstValue = string.Empty;
            ProductosModel[] prods = ProductosModel.getProductosByCodPais(Session.codPais).ToArray();
            foreach (ProductosModel prod in prods)
	        {
		        lProds.Add(new DropDownOption(prod.nombre, prod.nombre));
                if(parity == 0){
                    firstValue = prod.nombre;
                }
                parity++;
	        }

            // The first product is preselected both at creation and through setKey, so the
            // required validator passes unless the list is empty.
            productos = SingleSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(lProds, firstValue, null, ButtonConfiguration.RegularWhite);
            productos.setKey(firstValue);
            productos.labelColor = MyColors.blue;
            productos.MarginProperty.Top = 0.015f;
            sg.addChildren(1,4,productos);
            sg.addChildrenSetting(1,4,cs);
            formulario.addValidator(productos, new RequiredValidator(p.getEtiqueta("errorProductosInteresVacio").valor));


            if(muestraPremios){
                mbb = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                mbb.create(p.getEtiqueta("labelPremio").valor, 0.46f);
                mbb.FontSize = font;
                mbb.AligmentMode = AlignmentMode.Left;
                mbb.MarginProperty.Right = right;
                mbb.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                mbb.FontColor = MyColors.darkGray;
                sg.addChildren(0,5,mbb);
                sg.addChildrenSetting(0,5,cs);

                // pr[0] is reachable here because muestraPremios is true only when pr has at least
                // one entry; the first prize is preselected.
                premios = SingleSpriteDropDown.create<SingleSpriteDropDown,CybenoBlackTextBox>(pr, pr[0].key, null, ButtonConfiguration.RegularWhite);
                premios.labelColor = MyColors.blue;
                premios.setKey(pr[0].key);
                premios.MarginProperty.Top = 0.02f;
                sg.addChildren(1,5,premios);
                sg.addChildrenSetting(1,5,cs);
                formulario.addValidator(premios, new RequiredValidator(p.getEtiqueta("errorPemiosVacio").valor));
            }

            vs.AddChildren(sg);

            MyColorButton enviar = MyGameObject.Instantiate<MyColorButton>();
            enviar.create(p.getEtiqueta("botonGuardarReferido").valor, MyColorButton.ButtonColor.Green, 0.74f);
            enviar.MarginProperty.Top = 0.05f;
            // Runs on each tap. All inputs are read at tap time, not when the screen was built.
            enviar.TapEvent += delegate(MyGameObject sender, System.EventArgs ex) {

                if(formulario.isValid()){

                    string mensajeConfirmacion = p.getEtiqueta("mensajeConfirmacion").valor;
                    // Example: a message "Refer @valor?" with 5551234 typed in becomes "Refer
                    // 5551234?". Every "@valor" occurrence is replaced.
                    mensajeConfirmacion = mensajeConfirmacion.Replace("@valor", numReferido.Text);

                    // The request is sent only when the user answers yes; a no leaves the form as
                    // it is.
                    MyMessageBox.Question(mensajeConfirmacion).Callback += delegate (bool response) {
                        if(response){
                            // The URL carries, in this order, the country code, the beneficiary
                            // phone, the three text inputs, the prize key, the product key and the
                            // session token. Without a prize row, a single space is sent as the
                            // prize key. The request object isn't stored; completion is reported
                            // through callbackIngresoReferido, with the loading text shown
                            // meanwhile.
                            new RequestIngresarReferidos(
                                Urls.getUrlIngresarReferido(
                                    Session.codPais,
                                    Session.telefono,
                                    referido.Text,
                                    numReferido.Text,
                                    nomReferido.Text,
                                    muestraPremios ? premios.chosenKey : " ",
                                    productos.chosenKey,
                                    Session.token
                                ),
                                callbackIngresoReferido,
                                p.getEtiqueta("loadingEnvioReferido").valor
                            );
                        }
                    };


                }else{
                    // Only the first failing validator's message is shown, with a single "Aceptar"
                    // button.
                    MyMessageBox.Notification(formulario.getFirstErrorMessage(),"Aceptar");
                }
            };
            enviar.MarginProperty.Bottom = 0.03f;
            vs.AddChildren(enviar);

            m.Add(vs);
            AddChildren(m);
            // Called after the menu is attached to the page, once all controls exist.
            correctCenter(false);

        }

        /// <summary>
        /// Completion handler for the send request: it returns to the page index held by
        /// Bootstrap.Script. If navigating back isn't possible, it does nothing and the screen
        /// stays as it is.
        /// </summary>
        private void callbackIngresoReferido(){
            if (Navigation.CanNavigateBack){
                Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex);
            }
        }

    }


}
