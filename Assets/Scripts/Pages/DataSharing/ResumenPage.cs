/*
 * Builds a confirmation page that shows how one data bundle is split among phone numbers, and on
 * acceptance posts that split as a manual distribution. After the post, it looks for other bundles
 * still flagged as affected and offers to send them through an automatic distribution that sets
 * their quotas to zero. create lays out the whole page and wires both buttons. It also stores the
 * bundle-validation result and the number-to-subscriber map in fields. The accept callbacks and
 * DistribuirAutomaticamente read those fields later, so create must run before either button is
 * tapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gui3D.Base;
using Gui3D.Controls;

using Scripts.Controls;
using Scripts.DataModels;
using Scripts.JsonModels.Operacion;
using Scripts.JsonModels.Operacion.DataSharing.Post;
using Scripts.JsonModels.Operacion.DataSharing;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using static Scripts.JsonModels.Operacion.DataSharing.RequestDataSharingValidaBolsasAfectadas;

namespace Scripts.Pages.DataSharing
{
    public class ResumenPage : MyPage
    {
        /// <summary>
        /// Source of the localized labels for the data-sharing screen, read through getEtiqueta
        /// both while building the page and inside the later message-box callbacks.
        /// </summary>
        PantallaModel p;
        /// <summary>
        /// Validation result whose bolsasValidadas list is changed after a successful manual post:
        /// this bundle's entry is unflagged, and the remaining flagged entries decide whether
        /// automatic distribution is offered.
        /// </summary>
        RootObject bolsasAfectadas;
        /// <summary>
        /// Every key of cuotaPorNumero must be present here, because the payload builders use the
        /// indexer, which throws KeyNotFoundException for a missing number.
        /// </summary>
        Dictionary<string, string> numbersToSubscriberIds; //Diccionario utilizado para obtener el subscriber id de los numeros

        public ResumenPage()
        {

        }

        /// <summary>
        /// cuotaPorNumero maps each phone number to its quota in bolsa.amountType units.
        /// tipoDistribucion chooses both the main-number figure shown and the quota sent per
        /// number. The ref argument is only copied into the field.
        /// </summary>
        public void create(Dictionary<string, int> cuotaPorNumero, Scripts.JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.RootObject rootObject,Scripts.JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.BonusList bolsa, SeleccionDistribucionPage.TipoDistribucion tipoDistribucion, ref RootObject bolsasAfectadas, Dictionary<string, string> numbersToSubscriberIds)
        {
            int amountBolsa;
            // If amount does not parse, amountBolsa stays 0, so the main number's remainder shown
            // below becomes the negative of the summed quotas.
            int.TryParse(bolsa.amount, out amountBolsa);

            int sumCuotas = 0;

            // Total quota given away to the other numbers; an empty dictionary sums to 0. Example:
            // quotas 3 and 2 give 5, and with amount "10" the main number shows 5.
            sumCuotas = cuotaPorNumero.Sum(x => x.Value);

            p = new PantallaModel(CodPantalla.dataSharing);
            this.bolsasAfectadas = bolsasAfectadas;
            this.numbersToSubscriberIds = numbersToSubscriberIds;
            init(new EtiquetasModel(CodPantalla.subMenuPage, "botonDataSharing").valor);

            VerticalStack vs = MyGameObject.Instantiate<VerticalStack>();

            vs.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            // The outer stack takes 95% of the page height; the table height below is derived from
            // it.
            vs.ActualDimentions = new Vector3(this.ActualDimentions.x, this.ActualDimentions.y * 0.95f, this.ActualDimentions.z);

            CircleNavigationControl circulosIndicadores = MyGameObject.Instantiate<CircleNavigationControl>();
            circulosIndicadores.create(4, 4);
            circulosIndicadores.MarginProperty.Bottom = 0.04f;
            vs.AddChildren(circulosIndicadores);

            CybenoBlackTextBox tb = MyGameObject.Instantiate<CybenoBlackTextBox>();
            tb.create(p.getEtiqueta("informacionConfirmacion").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES / 2f, Margins.MARGIN_RIGHT_PAGES / 2f);
            tb.FontSize = 0.06f;
            tb.FontColor = MyColors.grayText;
            tb.MarginProperty.Bottom = 0.04f;
            vs.AddChildren(tb);

            // Created here but added after the table, because its height is needed in the
            // table-height calculation before it is placed.
            CybenoBlackBoldTextBox tbPhone = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            tbPhone.create(p.getEtiqueta("labelNumeroPrincipal").valor, this.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES / 2f, Margins.MARGIN_RIGHT_PAGES / 2f);
            tbPhone.FontSize = 0.06f;
            tbPhone.FontColor = MyColors.grayText;

            // Header row with the number and distribution column titles, each 0.45 wide.
            HorizontalStack hs = MyGameObject.Instantiate<HorizontalStack>();
            hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            CybenoBlackTextBox tbBonusValue;
            CybenoBlackBoldTextBox tbHBolsa = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            tbHBolsa.create(p.getEtiqueta("tablaLabelNumero").valor, 0.45f);
            tbHBolsa.FontSize = 0.06f;
            tbHBolsa.FontColor = Scripts.MyLibs.MyStyle.MyColors.grayText;
            hs.AddChildren(tbHBolsa);

            tbHBolsa = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            tbHBolsa.create(p.getEtiqueta("tablaLabelDistribucion").valor, 0.45f);
            tbHBolsa.FontSize = 0.06f;
            tbHBolsa.FontColor = Scripts.MyLibs.MyStyle.MyColors.grayText;
            hs.AddChildren(tbHBolsa);

            // Narrows the header to 90% of the stack width so it lines up with the table rows.
            hs.ActualDimentions = new Vector3(vs.ActualDimentions.x * 0.9f, hs.ActualDimentions.y, hs.ActualDimentions.z);
            hs.MarginProperty.Top = 0.05f;
            vs.AddChildren(hs);

            //Boton de atras y aceptar
            HorizontalStack hsBotonAtras = MyGameObject.Instantiate<HorizontalStack>();
            MyColorButton bAtras = MyGameObject.Instantiate<MyColorButton>();
            bAtras.create(p.getEtiqueta("botonAtras").valor, MyColorButton.ButtonColor.Green, this.ActualDimentions.x * 0.3f);
            bAtras.TapEvent += delegate
            {
                Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
            };

            bAtras.MarginProperty.Right = 0.05f;

            MyColorButton bAceptar = MyGameObject.Instantiate<MyColorButton>();
            bAceptar.create(p.getEtiqueta("botonAceptar").valor, MyColorButton.ButtonColor.Green, this.ActualDimentions.x * 0.3f);

            hsBotonAtras.AddChildren(bAtras);
            hsBotonAtras.AddChildren(bAceptar);

            Menu mDistribucion = MyGameObject.Instantiate<Menu>();
            // The table gets whatever height remains after subtracting the heights and margins of
            // the indicators, intro text, header row, buttons row and phone label. This keeps the
            // whole stack inside vs. It must run before hs is reassigned below, since it reads the
            // header row's size.
            mDistribucion.ActualDimentions = new Vector3(
                vs.ActualDimentions.x * 0.9f,
                vs.ActualDimentions.y - tb.ActualDimentions.y - tb.MarginProperty.Bottom - hs.ActualDimentions.y - hs.MarginProperty.Top - hsBotonAtras.ActualDimentions.y - circulosIndicadores.ActualDimentions.y - circulosIndicadores.MarginProperty.Bottom - tbPhone.ActualDimentions.y, 0.1f);
            mDistribucion.MarginProperty.Bottom = 0.04f;


            // hs is reused for the main number's row inside the table.
            hs = MyGameObject.Instantiate<HorizontalStack>();
            hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

            CybenoBlackBoldTextBox tbMainNumber = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            tbMainNumber.create("*"+MyHelpers.espacio+Session.telefono, 0.45f);
            tbMainNumber.FontSize = 0.06f;
            tbMainNumber.FontColor = Scripts.MyLibs.MyStyle.MyColors.grayText;
            hs.AddChildren(tbMainNumber);

            tbMainNumber = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
            // With a shared bundle, the main number still shows the full amount. Otherwise it
            // shows what is left after the per-number quotas, using the remainder computed above.
            if (tipoDistribucion == SeleccionDistribucionPage.TipoDistribucion.BolsaCompartida)
            {
                tbMainNumber.create(bolsa.amount + MyHelpers.espacio + bolsa.amountType, 0.45f);
            }
            else
            {
                tbMainNumber.create((amountBolsa - sumCuotas) + MyHelpers.espacio + bolsa.amountType, 0.45f);
            }
            
            tbMainNumber.FontSize = 0.06f;
            tbMainNumber.FontColor = Scripts.MyLibs.MyStyle.MyColors.grayText;
            hs.AddChildren(tbMainNumber);

            hs.ActualDimentions = new Vector3(mDistribucion.ActualDimentions.x * 0.95f, hs.ActualDimentions.y, hs.ActualDimentions.z);
            hs.MarginProperty.Top = 0.05f;

            mDistribucion.Add(hs);

            // A 0.005-high EmptySpace with a gray background serves as a separator line under each
            // row.
            EmptySpace linea = MyGameObject.Instantiate<EmptySpace>();
            linea.ActualDimentions = new Vector3(mDistribucion.ActualDimentions.x * 0.9f, 0.005f);
            linea.MarginProperty.Top = 0.066f;
            linea.setBackground(Helpers.RGBColor(80, 83, 90), "Mobile/Particles/Alpha Blended");
            mDistribucion.Add(linea);

            // Adds one row and one separator per number, in the dictionary's enumeration order.
            foreach (KeyValuePair<string, int> item in cuotaPorNumero)
            {
                hs = MyGameObject.Instantiate<HorizontalStack>();
                hs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
                tbBonusValue = MyGameObject.Instantiate<CybenoBlackTextBox>();
                tbBonusValue.create(item.Key, 0.45f);
                tbBonusValue.FontSize = 0.06f;
                tbBonusValue.FontColor = MyColors.grayText;
                hs.AddChildren(tbBonusValue);

                tbBonusValue = MyGameObject.Instantiate<CybenoBlackTextBox>();
                tbBonusValue.create(item.Value + MyHelpers.espacio + bolsa.amountType, 0.45f);
                tbBonusValue.FontSize = 0.06f;
                tbBonusValue.FontColor = MyColors.grayText;
                hs.AddChildren(tbBonusValue);

                hs.ActualDimentions = new Vector3(mDistribucion.ActualDimentions.x * 0.95f, hs.ActualDimentions.y, hs.ActualDimentions.z);
                hs.MarginProperty.Top = 0.05f;

                mDistribucion.Add(hs);

                linea = MyGameObject.Instantiate<EmptySpace>();
                linea.ActualDimentions = new Vector3(mDistribucion.ActualDimentions.x * 0.9f, 0.005f);
                linea.MarginProperty.Top = 0.066f;
                linea.setBackground(Helpers.RGBColor(80, 83, 90), "Mobile/Particles/Alpha Blended");
                mDistribucion.Add(linea);

            }

            mDistribucion.setBackground(MyColors.tableBackground);

            vs.AddChildren(mDistribucion);

            vs.AddChildren(tbPhone);

            vs.AddChildren(hsBotonAtras);

            // Attached after the layout is built. The handler captures cuotaPorNumero, bolsa,
            // tipoDistribucion and rootObject for use when the user confirms.
            bAceptar.TapEvent += delegate
            {
                // Asks for confirmation using the same informacionConfirmacion text shown at the
                // top of the page; nothing is sent unless the answer is true.
                MyMessageBox mg = MyMessageBox.Question(p.getEtiqueta("informacionConfirmacion").valor);
                mg.SetmessageBoxFontAlignment(CCText.AlignmentMode.Left);
                mg.Callback += delegate(bool resp)
                {
                    if (resp)
                    {
                        // distributionTypeId carries the numeric value of the enum as a string,
                        // and codPais is turned into a string by concatenation.
                        RealizarDistribucionJsonModel.RootObject distribucionAutomatica = new RealizarDistribucionJsonModel.RootObject()
                        {
                            canal = "ELREVAN",
                            codPais = Session.codPais + string.Empty,
                            distributionTypeId = Convert.ToInt32(tipoDistribucion).ToString(),
                            numTelefono = Session.telefono,
                            token = Session.token,
                            version = MyHelpers.versionApp
                        };

                        distribucionAutomatica.distribucion = new List<RealizarDistribucionJsonModel.Distribucion>();
                        RealizarDistribucionJsonModel.Distribucion item = null;
                        // Per-number distribution sends each number's own quota. Any other type
                        // sends the bundle's full amount to every number.
                        if (tipoDistribucion == SeleccionDistribucionPage.TipoDistribucion.BolsaPorNumero)
                        {
                            foreach (KeyValuePair<string, int> itm in cuotaPorNumero)
                            {
                                item = new RealizarDistribucionJsonModel.Distribucion()
                                {
                                    bonusId = bolsa.id,
                                    phone = itm.Key,
                                    quota = itm.Value.ToString(),
                                    quotaType = bolsa.amountType,
                                    subscriberId = numbersToSubscriberIds[itm.Key]
                                };

                                distribucionAutomatica.distribucion.Add(item);
                            }

                        }
                        else
                        {
                            foreach (KeyValuePair<string, int> itm in cuotaPorNumero)
                            {
                                item = new RealizarDistribucionJsonModel.Distribucion()
                                {
                                    bonusId = bolsa.id,
                                    phone = itm.Key,
                                    quota = bolsa.amount,
                                    quotaType = bolsa.amountType,
                                    subscriberId = numbersToSubscriberIds[itm.Key]
                                };

                                distribucionAutomatica.distribucion.Add(item);
                            }
                        }

                        // Posts the serialized payload to the manual-distribution URL with a
                        // loading message; the delegate holds the follow-up handling.
                        new RequestDataSharingRealizarDistribucion(Urls.getUrlDataSharingRealizarDistribucionManual(), delegate()
                        {

                            // First throws InvalidOperationException when no entry has this
                            // bundle's id; the empty catch lets the flow continue with no entry
                            // changed.
                            if(this.bolsasAfectadas.bolsasValidadas != null)
                            try
                            {
                                this.bolsasAfectadas.bolsasValidadas.First(x => x.idBolsa.Equals(bolsa.id)).afectada = false;
                            }
                            catch (Exception)
                            {
                            }

                            {

                            //Si la validacion fue correcta
                            bool existBolsaPendiente = false;

                            // Collects the ids of the other bundles that are still flagged, so
                            // they can be passed to DistribuirAutomaticamente.
                            List<string> otrasBolsasAfectadas = new List<string>();
                             
                            if(this.bolsasAfectadas.bolsasValidadas != null)
                            foreach (var bolsaAfectada in this.bolsasAfectadas.bolsasValidadas.Where(x => !x.idBolsa.Equals(bolsa.id) && x.afectada))
                            {

                                if (bolsaAfectada.afectada)
                                {
                                    existBolsaPendiente = true;
                                    otrasBolsasAfectadas.Add(bolsaAfectada.idBolsa);
                                }
                            }

                            // Any other affected bundle leads to a two-choice question. With none
                            // left, only a success notification is shown.
                            if (existBolsaPendiente)
                            {
                                // The message joins three trimmed labels with single spaces; the
                                // true and false buttons are labeled for automatic and manual
                                // distribution.
                                MyMessageBox mb = MyMessageBox.Question(p.getEtiqueta("mensajeConfirmacion").valor.Trim()
                                                                        +" "+p.getEtiqueta("mensajeBolsaPendienteDistribucion").valor.Trim()+" "+p.getEtiqueta("mensajePreguntaDistribucion").valor.Trim(), p.getEtiqueta("botonDistribucionAutomatica").valor, p.getEtiqueta("botonDistribucionManual").valor, "Cybeno", false, 0.06f);
                                mb.SetmessageBoxFontAlignment(CCText.AlignmentMode.Left);
                                mb.Callback += delegate(bool response)
                                {
                                    if (response)
                                    {
                                        // Automatic choice: sends zero quotas for the other
                                        // affected bundles, using the same numbers as this
                                        // distribution.
                                        DistribuirAutomaticamente(otrasBolsasAfectadas, rootObject, cuotaPorNumero);
                                    }
                                    else
                                    {
                                        // Manual choice: returns to the page two below the top of
                                        // the navigation stack, so the user can distribute the
                                        // other bundles by hand.
                                        Navigation.navigateBackwardToPageIndex(Navigation.CurrentNavigationStack.Count - 2, false);
                                    }
                                };
                            }
                            else
                            {
                                MyMessageBox mb = MyMessageBox.Notification(p.getEtiqueta("mensajeConfirmacion").valor, "Aceptar", "Cybeno", null);
                                mb.SetmessageBoxFontAlignment(CCText.AlignmentMode.Left);
                                mb.Callback += delegate(bool response)
                                {
                                    // Returns to the page index held by Bootstrap.Script, the same
                                    // destination used after an automatic distribution.
                                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
                                };
                            }

                        }

                        }, LitJson.JsonMapper.ToJson(distribucionAutomatica), p.getEtiqueta("mensajeCargando").valor);

                    }
                };
            };
            this.AddChildren(vs);
            this.correctCenter(false);
        }

        /// <summary>
        /// For each affected id, every bonusList entry with that id is added to the bundles to
        /// update. For each such entry, one zero-quota row is added per number. Example: 2 matching
        /// bundles and 3 numbers give 6 rows. An id with no match adds nothing, and a repeated id
        /// adds its rows twice. The parameter hides the field of the same name.
        /// </summary>
        private void DistribuirAutomaticamente(List<string> bolsasAfectadas, JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.RootObject rootObject, Dictionary<string, int> cuotaPorNumero)
        {
            List<JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.BonusList> listBolsasActualizar = new List<JsonModels.Operacion.DataSharing.RequestDataSharingObtenerInfo.BonusList>();
            List<RealizarDistribucionJsonModel.Distribucion> Distribucion = new List<RealizarDistribucionJsonModel.Distribucion>();


            foreach (var idBolsa in bolsasAfectadas)
            {
                // ToList takes a copy of the matching entries before the loop adds them to
                // listBolsasActualizar.
                foreach (var item in rootObject.infoDataSharing.bonusList.Where(x => x.id.Equals(idBolsa)).ToList())
                {
                    listBolsasActualizar.Add(item);

                    //Se le da valor 0 a todas las cuotas de las bolsas permitidas
                    foreach (KeyValuePair<string, int> itm in cuotaPorNumero)
                    {
                        // subscriberId comes from the field map, so every key in cuotaPorNumero
                        // must be present there.
                        var tmpRealizarDistribucion = new RealizarDistribucionJsonModel.Distribucion()
                        {
                            bonusId = item.id,
                            phone = itm.Key,
                            quota = "0",
                            quotaType = item.amountType,
                            subscriberId = numbersToSubscriberIds[itm.Key]
                        };
                        Distribucion.Add(tmpRealizarDistribucion);
                    }

                }

            }

            // Unlike the manual payload, this one carries the full bundle objects and no
            // distributionTypeId.
            ValidaBolsasAfectadasJsonModel.DistribucionAutomaticaRootObject distribucionAutomatica = new ValidaBolsasAfectadasJsonModel.DistribucionAutomaticaRootObject()
            {
                bolsas = listBolsasActualizar,
                distribucion = Distribucion,
                canal = "ELREVAN",
                codPais = Session.codPais.ToString(),
                numTelefono = Session.telefono,
                token = Session.token,
                version = MyHelpers.versionApp
            };

            // Uses the automatic-distribution URL. The delegate shows a success notification and
            // then navigates to the same page index as the no-pending case.
            new RequestDataSharingRealizarDistribucion(Urls.getUrlDataSharingRealizarDistribucionAutomatica(), delegate()
            {
                MyMessageBox mb = MyMessageBox.Notification(p.getEtiqueta("mensajeConfirmacion").valor, "Aceptar", "Cybeno", null);
                mb.SetmessageBoxFontAlignment(CCText.AlignmentMode.Left);
                mb.Callback += delegate(bool response)
                {
                    Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
                };
            }
            , LitJson.JsonMapper.ToJson(distribucionAutomatica), p.getEtiqueta("mensajeCargando").valor);
        }




    }
}
