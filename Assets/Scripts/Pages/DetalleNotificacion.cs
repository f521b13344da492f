/*
 * Builds a notification detail page from a parsed response. isValid accepts a response only when
 * its status is "OK", and otherwise shows an error box. create lays out a Menu with a spacer, a
 * two-column grid and a delete button. With a base64 image, the first column shows it, tappable to
 * open the response URL when one is set, and the body text narrows. With offer strings, the second
 * column stacks the body text, an offer drop-down and a redeem button. create reads
 * rootObject.retorno and its cuerpo without null checks, so both must be present.
 */
namespace Scripts.Pages
{
    using Gui3D.Controls;
    using Scripts.Controls;
    using Scripts.DataModels;
    using Scripts.JsonModels.Actualizacion;
    using static Scripts.JsonModels.Actualizacion.RequestLeerNotificacion;
    using Scripts.MyLibs;
    using Scripts.MyLibs.MyStyle;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Detalle de notificación
    /// </summary>
    public class DetalleNotificacion : MyPage
    {
        /// <summary>
        /// constructor
        /// </summary>
        public DetalleNotificacion()
        {
        }

        /// <summary>
        /// Defines whether it is valid or not
        /// </summary>
        /// <param name="r">Root object</param>
        /// <returns>Whether it is valid or not</returns>
        public static bool isValid(RootObject r)
        {
            if (r != null)
            {
                // Only an exact, case-sensitive "OK" passes. A null root, a null status or any
                // other status falls through to the error box and returns false.
                if (r.estado != null && r.estado.Equals("OK"))
                {
                    return true;
                }
            }

            // The message joins the default error label with the default result code. No code is
            // read from the response itself.
            MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorDef").valor + " MSJ: " + MyHelpers.codResultadoDefault, "Aceptar", "Cybeno", null);
            return false;
        }

        /// <summary>
        /// Creates el detalle de notificatión
        /// </summary>
        /// <param name="rootObject">root object</param>
        /// <param name="ofertas">ofertas of the notificatión</param>
        public void create(RootObject rootObject, string[] ofertas = null)
        {
            Menu container = MyGameObject.Instantiate<Menu>();
            container.ActualDimentions = this.ActualDimentions;
            this.init(rootObject.retorno.asunto);
            EmptySpace spacer00 = MyGameObject.Instantiate<EmptySpace>();
            spacer00.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            container.Add(spacer00);
            // The body width comes from 95% of the container width. For example, a width of 10
            // gives widthBase 9.5, so the body is 9.215 wide without an image and 5.225 wide with
            // one.
            float widthBase = container.ActualDimentions.x * 0.95f;
            float bodyWith;
            float bodyMargin;
            float textSize;
            // A whitespace-only image string counts as no image. The check at the grid below uses
            // the same test in reverse, so the layout choice and the image box always agree.
            if (rootObject.retorno.img64 == null || rootObject.retorno.img64.Trim().Length == 0)
            {
                bodyWith = widthBase * 0.97f;
                bodyMargin = -0.03f;
                textSize = 0.04f;
            }
            else
            {
                bodyWith = widthBase * 0.55f;
                bodyMargin = 0.02f;
                textSize = 0.03f;
            }

            StaticGrid body = MyGameObject.Instantiate<StaticGrid>();
            body.create(2, 1);
            body.MarginProperty.Top = 0.04f;
            if (rootObject.retorno.img64 != null && rootObject.retorno.img64.Trim().Length > 0)
            {
                EmptySpace emptyBox = MyGameObject.Instantiate<EmptySpace>();
                emptyBox.ActualDimentions = new Vector3(0.5f, 1f);
                emptyBox.MarginProperty.Left = 0.04f;
                // Malformed base64 makes FromBase64String throw. The exception is swallowed, so
                // the box is still added to the grid, just without a background.
                try
                {
                    emptyBox.setBackgroundFromBytes(Convert.FromBase64String(rootObject.retorno.img64));
                }
                catch (Exception)
                {
                }

                body.addChildren(0, 0, emptyBox);
                // The tap handler is attached only when a URL is present. The lambda reads the URL
                // when the tap happens, and any exception from OpenURL is ignored.
                if (!string.IsNullOrEmpty(rootObject.retorno.url))
                {
                    emptyBox.createColiderBackground();
                    emptyBox.TapEvent += (sender, e) =>
                    {
                        try
                        {
                            Application.OpenURL(rootObject.retorno.url);
                        }
                        catch (Exception)
                        {
                        }
                    };
                }
            }

            CybenoBlackTextBox bodyTextBox = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // Trim throws if cuerpo is null.
            string cuerpo = rootObject.retorno.cuerpo.Trim();
            bodyTextBox.create(cuerpo, bodyWith, bodyMargin, textSize);
            bodyTextBox.FontColor = MyColors.grayText;
            bodyTextBox.MarginProperty.Top = Margins.MARGIN_TOP;

            if (ofertas != null && ofertas.Length > 0)
            {
                VerticalStack ofertaStuff = MyGameObject.Instantiate<VerticalStack>();
                ofertaStuff.AddChildren(bodyTextBox);

                List<BaseDropDown.DropDownOption> options = new List<BaseDropDown.DropDownOption>();
                // Each offer string fills both arguments of its option, so duplicate offers give
                // duplicate entries.
                foreach (string o in ofertas)
                {
                    options.Add(new BaseDropDown.DropDownOption(o, o));
                }

                // Reading ofertas[0] is safe here because the enclosing check requires at least
                // one offer. The first offer is passed both when creating the drop-down and to
                // setKey.
                var dropDown = SingleSpriteDropDown.create<SingleSpriteDropDown, CybenoBlackTextBox>(options, ofertas[0], null, BaseDropDown.ButtonConfiguration.MediumWhite);
                dropDown.setKey(ofertas[0]);
                dropDown.MarginProperty.Left = 0.05f;
                dropDown.MarginProperty.Right = 0.04f;
                dropDown.MarginProperty.Top = Margins.MARGIN_TOP;
                ofertaStuff.AddChildren(dropDown);

                MyColorButton canjear = MyGameObject.Instantiate<MyColorButton>();
                canjear.create(new EtiquetasModel(CodPantalla.buzonNotificaciones, "botonCanjear").valor, MyColorButton.ButtonColor.Green, 0.74f);
                canjear.MarginProperty.Left = 0.05f;
                canjear.MarginProperty.Right = 0.04f;
                canjear.MarginProperty.Top = Margins.MARGIN_TOP;
                canjear.TapEvent += (sender, e) =>
                {
                    // Redeeming shows only a confirmation box. Its callback ignores the bool it
                    // receives and builds the same delete request as the delete button, so the
                    // notification is removed either way.
                    MyMessageBox.Notification("Se ha enviado la solicitud de canjeo", "Aceptar", "Cybeno").Callback += (bool response) =>
                    {
                        new RequestEliminarNotificacion(Urls.getUrlEliminarNotificacion(rootObject.retorno.tcamtpushnotid), () =>
                        {
                            Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
                    }, new EtiquetasModel(CodPantalla.menuPrincipal, "buzonNotificacionesLoading").valor);
                    };
                };
                ofertaStuff.AddChildren(canjear);
                body.addChildren(1, 0, ofertaStuff);
            }
            else
            {
                // Without offers, the grid gets a negative right margin and the body text alone
                // fills the second column.
                body.MarginProperty.Right = -0.15f;
                body.addChildren(1, 0, bodyTextBox);
            }

            container.Add(body);
            MyColorButton eliminar = MyGameObject.Instantiate<MyColorButton>();
            eliminar.create(new EtiquetasModel(CodPantalla.buzonNotificaciones, "botonEliminar").valor, MyColorButton.ButtonColor.Green, 0.74f);
            eliminar.MarginProperty.Top = 0.12f;
            eliminar.TapEvent += (sender, e) =>
            {
                // The request gets the notification's delete URL, a lambda that navigates backward
                // with a horizontal slide, and a loading label from the main menu labels.
                new RequestEliminarNotificacion(Urls.getUrlEliminarNotificacion(rootObject.retorno.tcamtpushnotid), () =>
                {
                    Navigation.navigateBackward(Navigation.Effect.HorizontalSlide, true, true);
                }, new EtiquetasModel(CodPantalla.menuPrincipal, "buzonNotificacionesLoading").valor);
            };

            container.Add(eliminar);

            this.AddChildren(container);
            this.correctCenter();
        }
    }
}
