/*
 * Builds the decoder-choice step of the DTH contract flow. create reads the decos response and
 * makes one selectable tile per main deco. It counts additional decos by kind to decide which
 * quantity dropdowns to show, and wires those two dropdowns so that changing one shrinks the
 * other's options. It then restores earlier choices from the FormsDataRegistroDTH singleton and
 * adds cancel and continue buttons. saveInfo writes the chosen tile and the counts back to that
 * singleton; it runs on continue and when the page is left backward. decoSelected holds a tile
 * index, and decoDeCuadro maps that index back to a deco by repeating the tile filter.
 */
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestObtenerDecos;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MyButton = Scripts.Controls.MyColorButton;

namespace Scripts.Pages
{
    public class CybenoTvDecoPage : MyPage
    {
        /// <summary>
        /// Index into imgsDecos of the chosen main decoder; -1 when the response had no decos
        /// list or no main decoder tile.
        /// </summary>
        int decoSelected;
        /// <summary>
        /// Tiles in the order their decos appear; each tile's menuPlaceHolder equals its index
        /// here.
        /// </summary>
        CuadroDeco[] imgsDecos;
        /// <summary>
        /// Stays null when the response has no simple additional deco, so every use checks for
        /// null.
        /// </summary>
        SingleSpriteDropDown txtSimple;
        SingleSpriteDropDown txtHibrido;
        /// <summary>
        /// Limit for simple plus hybrid extra decos, one below cantidadMaxima.
        /// </summary>
        int maxDecos;
        /// <summary>
        /// The whole decos list as received, all kinds included, or null when the response had no
        /// list. decoDeCuadro and the restore loop index into it by filtering.
        /// </summary>
        Deco[] decodificadores;

        public CybenoTvDecoPage()
        {

        }

        public override void navigatedToPage()
        {
            base.navigatedToPage();
            // When not logged in, the top bar icon is shown again on every navigation event of
            // this page.
            if (!Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedBackToPage()
        {
            base.navigatedBackToPage();
            if (!Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedFromPage()
        {
            base.navigatedFromPage();
            if (!Session.logueado)
                TopBar.icono.gameObject.SetActive(true);
        }

        public override void navigatedBackFromPage(bool destroy)
        {
            base.navigatedBackFromPage(destroy);
            if (!Session.logueado)
                TopBar.icono.gameObject.SetActive(true);

            // A key that is missing or not a number counts as 0. If the sum is over the limit,
            // both dropdowns go back to "0" before saving, so the stored form never keeps an
            // over-limit total. For example, with maxDecos 3, simple 2 and hybrid 2, both become
            // 0.
            int hibridos = 0;
            int simples = 0;
            if (txtHibrido != null)
            {
                int.TryParse(txtHibrido.ChosenKey, out hibridos);
            }
            if (txtSimple != null)
            {
                int.TryParse(txtSimple.ChosenKey, out simples);
            }
            if (hibridos + simples > maxDecos)
            {
                if (txtSimple != null)
                {
                    txtSimple.setKey("0");
                }
                if (txtHibrido != null)
                {
                    txtHibrido.setKey("0");
                }
            }
            // Choices are saved even when leaving backward, so the next create can restore them.
            saveInfo();
        }

        public void create(RootObject rootObject, CybenoTvStage01Page.OpType opType = CybenoTvStage01Page.OpType.Contratacion)
        {
            var pantalla = new PantallaModel(CodPantalla.contratacionDTH);
            maxDecos = 0;
            // TryParse leaves 0 on bad input, and a limit of 0 stays 0. For example,
            // cantidadMaxima "4" gives maxDecos 3, so each dropdown offers 0 to 3.
            int.TryParse(rootObject.cantidadMaxima, out maxDecos);
            if (maxDecos > 0)
            {
                maxDecos--;
            }
            init(pantalla.getEtiqueta("tituloPagina").valor.Trim());

            var menu = Instantiate<Menu>();
            var copy = Instantiate<VerticalStack>();
            copy.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            
            var secondLeter = Instantiate<EmptySpace>();
            secondLeter.ActualDimentions = new Vector3(copy.ActualDimentions.x, 0.4f);
            copy.AddChildren(secondLeter);

            var circleNavigationControl = Instantiate<CircleNavigationControl>();
            circleNavigationControl.create(5, 3);
            circleNavigationControl.transform.localScale = Vector3.one * 0.75f;
            secondLeter.AddChildren(circleNavigationControl);

            var etiqueta = Instantiate<CybenoBoldWhiteTextBox>();
            etiqueta.create(pantalla.getEtiqueta("tituloSeleccionDecodificador").valor, ActualDimentions.x * 0.8f, 0);
            etiqueta.FontColor = MyColors.facturasBlue;

            etiqueta.MarginProperty.Bottom = 0.045f;
            copy.AddChildren(etiqueta);

            var maxWith = ActualDimentions.x * 0.8f;
            var imgsDecos = new List<CuadroDeco>();
            // decoSelected is -1 without a decos list, 0 (the first tile) when one exists, and
            // reset to -1 below if no tile was built.
            decoSelected = -1;
            int cantidadSimples = 0;
            int cantidadHibridos = 0;
            if (rootObject.decos != null)
            {
                var i = 0;
                decoSelected = 0;
                decodificadores = rootObject.decos.ToArray();
                var maxHeigth = 0f;
                foreach (var deco in rootObject.decos)
                {
                    // The tile filter (non-empty title and description, tipo_equipo "P") is
                    // repeated in the restore loop and in decoDeCuadro. All three must match,
                    // because tile indexes are counted only over decos that pass it. i counts
                    // tiles, so only the first tile starts selected.
                    if (!string.IsNullOrEmpty(deco.titulo) && !string.IsNullOrEmpty(deco.descripcion) && deco.tipo_equipo.Equals("P"))
                    {
                        {
                            var imgsDeco = Instantiate<CuadroDeco>();
                            // The price is shown with two decimals after the currency text.
                            imgsDeco.create(maxWith, MyColors.barGray, deco.titulo, deco.descripcion, deco.moneda + string.Format(deco.precio.ToString("0.00")));
                            imgsDeco.Selected = i == 0;
                            imgsDeco.menuPlaceHolder = i;
                            imgsDeco.createColiderBackground();
                            imgsDeco.TapEvent += onDecoSelected;
                            imgsDecos.Add(imgsDeco);
                            copy.AddChildren(imgsDeco);
                            if (imgsDeco.ActualDimentions.y > maxHeigth)
                            {
                                maxHeigth = imgsDeco.ActualDimentions.y;
                            }
                            i++;
                        }

                    }
                    else if (deco.tipo_equipo.Equals("A"))
                    {
                        if (deco.tipo_deco.Equals("Z"))
                        {
                            cantidadSimples++;
                        }
                        else if (deco.tipo_deco.Equals("H"))
                        {
                            cantidadHibridos++;
                        }
                    }
                }
                // Every tile is stretched to the height of the tallest, so the list lines up
                // evenly.
                foreach (var imgDeco in imgsDecos)
                {
                    imgDeco.ActualDimentions = new Vector3(imgDeco.ActualDimentions.x, maxHeigth, imgDeco.ActualDimentions.z);
                }
                if (imgsDecos.Count == 0)
                {
                    decoSelected = -1;
                }
            }
            this.imgsDecos = imgsDecos.ToArray();

            etiqueta = Instantiate<CybenoBoldWhiteTextBox>();
            etiqueta.create(pantalla.getEtiqueta("condicionesDecos").valor, ActualDimentions.x * 0.78f);
            etiqueta.AligmentMode = CCText.AlignmentMode.Center;
            etiqueta.FontSize = 0.05f;
            etiqueta.FontColor = MyColors.barGray;
            copy.AddChildren(etiqueta);

            HorizontalStack horizontalStack = null;
            // The extra-decos section and its title appear only when at least one additional kind
            // exists.
            if (cantidadSimples > 0 || cantidadHibridos > 0)
            {
                etiqueta = Instantiate<CybenoBoldWhiteTextBox>();
                etiqueta.create(pantalla.getEtiqueta("tituloDecosAdicionales").valor, ActualDimentions.x * 0.8f, 0);
                etiqueta.FontColor = MyColors.facturasBlue;
                etiqueta.MarginProperty.Top = 0.05f;
                copy.AddChildren(etiqueta);
                CybenoWhiteTextBox label;
                EmptySpace icon;
                List<BaseDropDown.DropDownOption> opciones;
                if (cantidadSimples > 0)
                {
                    horizontalStack = Instantiate<HorizontalStack>();
                    icon = Instantiate<EmptySpace>();
                    icon.ActualDimentions = new Vector3(0.055f, 0.055f, icon.ActualDimentions.z);
                    icon.setBackground("Textures/ElrevanTextures/Navigation/currentStep");
                    label = Instantiate<CybenoWhiteTextBox>();
                    label.create(pantalla.getEtiqueta("tituloDecoSimples").valor, ActualDimentions.x * 0.8f * 0.6f);
                    label.FontSize = 0.08f;
                    label.FontColor = MyColors.barGray;
                    opciones = new List<BaseDropDown.DropDownOption>();
                    opciones.Add(new BaseDropDown.DropDownOption("0", "0"));
                    // The options run from 0 to maxDecos; with maxDecos 0 only "0" is offered.
                    for (int i = 1; i <= maxDecos; i++)
                    {
                        opciones.Add(new BaseDropDown.DropDownOption(i.ToString(), i.ToString()));
                    }
                    txtSimple = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(opciones, "0", null, BaseDropDown.ButtonConfiguration.SmallWhite);
                    txtSimple.labelColor = MyColors.barGray;
                    txtSimple.textAlignment = CCText.AlignmentMode.Center;

                    label.MarginProperty.Left = 0.04f;
                    txtSimple.MarginProperty.Left = 0.04f;
                    horizontalStack.AddChildren(icon);
                    horizontalStack.AddChildren(label);
                    horizontalStack.AddChildren(txtSimple);
                    horizontalStack.MarginProperty.Top = 0.05f;
                    copy.AddChildren(horizontalStack);
                }
                if (cantidadHibridos > 0)
                {
                    horizontalStack = Instantiate<HorizontalStack>();
                    icon = Instantiate<EmptySpace>();
                    icon.ActualDimentions = new Vector3(0.055f, 0.055f, icon.ActualDimentions.z);
                    icon.setBackground("Textures/ElrevanTextures/Navigation/currentStep");
                    label = Instantiate<CybenoWhiteTextBox>();
                    label.create(pantalla.getEtiqueta("tituloDecoHibridos").valor, ActualDimentions.x * 0.8f * 0.6f);
                    label.FontSize = 0.08f;
                    label.FontColor = MyColors.barGray;
                    opciones = new List<BaseDropDown.DropDownOption>();
                    opciones.Add(new BaseDropDown.DropDownOption("0", "0"));
                    for (int i = 1; i <= maxDecos; i++)
                    {
                        opciones.Add(new BaseDropDown.DropDownOption(i.ToString(), i.ToString()));
                    }
                    txtHibrido = BaseSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(opciones, "0", null, BaseDropDown.ButtonConfiguration.SmallWhite);
                    txtHibrido.labelColor = MyColors.barGray;
                    txtHibrido.textAlignment = CCText.AlignmentMode.Center;

                    label.MarginProperty.Left = 0.04f;
                    txtHibrido.MarginProperty.Left = 0.04f;
                    horizontalStack.AddChildren(icon);
                    horizontalStack.AddChildren(label);
                    horizontalStack.AddChildren(txtHibrido);
                    horizontalStack.MarginProperty.Top = 0.1f;
                    copy.AddChildren(horizontalStack);
                }
            }
            // The two dropdowns are linked only when both exist. A single dropdown is limited just
            // by its own 0..maxDecos options.
            if (txtHibrido != null && txtSimple != null)
            {
                // Picking a hybrid count rebuilds the simple options as 0..maxDecos minus that
                // count. With maxDecos 3 and hybrid 2, simple offers 0 and 1. The earlier simple
                // choice is kept if it is still listed; otherwise it falls back to "0".
                txtHibrido.ValueChangedEvent += sender =>
                {
                    if (string.IsNullOrEmpty(txtHibrido.chosenKey))
                    {
                        return;
                    }
                    string selectedSimple = txtSimple.chosenKey;
                    var newItems = new Dictionary<string, string>();
                    newItems.Add("0", "0");
                    for (int i = 1; i <= maxDecos - int.Parse(txtHibrido.chosenKey); i++)
                    {
                        newItems.Add(i.ToString(), i.ToString());
                    }
                    if (selectedSimple != null && newItems.ContainsKey(selectedSimple))
                    {
                        txtSimple.setOptions(newItems, selectedSimple);
                    }
                    else
                    {
                        txtSimple.setOptions(newItems, "0");
                    }
                };
                // Mirror of the handler above: a simple count limits the hybrid options the same
                // way.
                txtSimple.ValueChangedEvent += sender =>
                {
                    string selectedHibrido = "";
                    if (string.IsNullOrEmpty(txtSimple.chosenKey))
                    {
                        return;
                    }
                    selectedHibrido = txtHibrido.chosenKey;
                    var newItems = new Dictionary<string, string>();
                    newItems.Add("0", "0");
                    for (int i = 1; i <= maxDecos - int.Parse(txtSimple.chosenKey); i++)
                    {
                        newItems.Add(i.ToString(), i.ToString());
                    }
                    if (selectedHibrido != null && newItems.ContainsKey(selectedHibrido))
                    {
                        txtHibrido.setOptions(newItems, selectedHibrido);
                    }
                    else
                    {
                        txtHibrido.setOptions(newItems, "0");
                    }
                };
            }

            horizontalStack = Instantiate<HorizontalStack>();

            var botonVolver = Instantiate<MyButton>();
            botonVolver.create(pantalla.getEtiqueta("botonCancelarDecos").valor, MyButton.ButtonColor.Green, 0.47f);
            botonVolver.setFontSize(0.07f);
            botonVolver.TapEvent += (sender, e) =>
            {
                Navigation.navigateBackward();
            };

            var botonContinue = Instantiate<MyButton>();
            botonContinue.create(pantalla.getEtiqueta("botonAceptarDecos").valor, MyButton.ButtonColor.Green, 0.47f);
            botonContinue.setFontSize(0.07f);
            botonContinue.TapEvent += (sender, e) =>
            {
                int hibridos = 0;
                int simples = 0;
                if (txtHibrido != null)
                {
                    int.TryParse(txtHibrido.ChosenKey, out hibridos);
                }
                if (txtSimple != null)
                {
                    int.TryParse(txtSimple.ChosenKey, out simples);
                }
                // The limit is checked again on continue. The error label's "@valor" is replaced
                // with maxDecos, and the page stays put.
                if (hibridos + simples > maxDecos)
                {
                    //Message box si no puede continuar
                    MyMessageBox.Notification(new EtiquetasModel(CodPantalla.contratacionDTH, "errorDecos").valor.Replace("@valor", maxDecos.ToString()), "Aceptar", "Cybeno", null);
                    return;
                }
                // Choices are written to FormsDataRegistroDTH before the summary page is created.
                saveInfo();

                var page = Instantiate<CybenoTvResumenCompraPage>();
                page.create(opType);
                Navigation.navigateForwardTo(page);
            };

            botonVolver.MarginProperty.Right = 0.03f;
            botonContinue.MarginProperty.Left = 0.03f;
            horizontalStack.AddChildren(botonVolver);
            horizontalStack.AddChildren(botonContinue);
            horizontalStack.MarginProperty.Top = 0.06f;
            horizontalStack.MarginProperty.Bottom = 0.04f;
            copy.AddChildren(horizontalStack);

            // Restores what the form singleton holds from an earlier visit or from a back
            // navigation.
            var formsData = FormsDataRegistroDTH.getInstance();

            if (formsData != null)
            {
                var deco = formsData.decodificador;
                if (deco != null && decodificadores != null)
                {
                    var i = 0;
                    var key = deco.cod_articulo;
                    // The match is searched among the decos that got a tile, so i counts tiles
                    // and is used directly on imgsDecos.
                    foreach (var decodificador in decodificadores)
                    {
                        if (string.IsNullOrEmpty(decodificador.titulo) || string.IsNullOrEmpty(decodificador.descripcion) || !decodificador.tipo_equipo.Equals("P"))
                        {
                            continue;
                        }
                        // Matching is by cod_articulo. The first tile, which starts selected, is
                        // cleared before the matching tile is selected.
                        if (key == decodificador.cod_articulo)
                        {
                            if (decoSelected != -1)
                            {
                                imgsDecos[decoSelected].Selected = false;
                            }
                            decoSelected = i;
                            imgsDecos[i].Selected = true;
                            break;
                        }
                        i++;
                    }
                }
                var decoSimple = formsData.decoSimple;
                // A stored 0 is skipped because dropdowns already start at "0". OnValueChanged is
                // called so the linked dropdown shrinks as if the user had picked. Simple is
                // restored first, which limits the hybrid options before the hybrid key is set.
                if (txtSimple != null && decoSimple != 0)
                {
                    txtSimple.setKey(decoSimple.ToString());
                    txtSimple.OnValueChanged();
                }
                var decoHibrido = formsData.decoHibrido;
                if (txtHibrido != null && decoHibrido != 0)
                {
                    txtHibrido.setKey(decoHibrido.ToString());
                    txtHibrido.OnValueChanged();
                }

            }
            // The content is stretched to at least the page height when it is shorter.
            if (copy.ActualDimentions.y < ActualDimentions.y)
            {
                copy.ActualDimentions = new Vector3(copy.ActualDimentions.x, ActualDimentions.y, copy.ActualDimentions.z);
            }
            menu.ActualDimentions = ActualDimentions;
            menu.Add(copy);
            AddChildren(menu);


            correctCenter(true);
        }

        void onDecoSelected(MyGameObject sender, EventArgs args)
        {
            // A tile's menuPlaceHolder is its index in imgsDecos. Tapping the already selected
            // tile changes nothing, so at most one tile stays selected.
            var newIndex = (int)sender.menuPlaceHolder;
            if (newIndex != decoSelected)
            {
                imgsDecos[decoSelected].Selected = false;
                decoSelected = newIndex;
                imgsDecos[newIndex].Selected = true;
            }
        }

        void saveInfo()
        {
            int cantidadSimple;
            int cantidadHibrido;
            // No tile chosen stores a null deco. A missing dropdown or a key that is not a number
            // stores 0. The full deco list is passed along as well.
            FormsDataRegistroDTH.getInstance().registrarDecodificadores(
            decoSelected != -1 ? decoDeCuadro(decoSelected) : null,
            txtSimple != null ? (int.TryParse(txtSimple.ChosenKey, out cantidadSimple) ? cantidadSimple : 0) : 0,
            txtHibrido != null ? (int.TryParse(txtHibrido.ChosenKey, out cantidadHibrido) ? cantidadHibrido : 0) : 0, decodificadores != null ? decodificadores : null);
        }

        /// <summary>
        /// Returns the deco shown in the tile at the given index of imgsDecos.
        /// </summary>
        private Deco decoDeCuadro(int indice)
        {
            // Walks the full list with the tile filter, and indice is decremented only for decos
            // that pass it. For example, with [an "A" deco, P1, P2] and indice 1: P1 compares 1
            // with 0 and indice becomes 0, then P2 compares 0 with 0 and is returned. An index
            // past the last tile returns null.
            foreach (var deco in decodificadores)
            {
                if (!string.IsNullOrEmpty(deco.titulo) && !string.IsNullOrEmpty(deco.descripcion) && deco.tipo_equipo.Equals("P") && indice-- == 0)
                {
                    return deco;
                }
            }
            return null;
        }
    }
}
