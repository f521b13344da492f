/*
 * Builds a two-column grid of app tiles for the session's country. At most one pinned entry,
 * matched by any of three bundle ids, goes first with a fixed icon. Its own tap handler routes by
 * login state and TV-order state. The remaining entries with a non-empty bundle id outside that
 * set fill the grid row by row and open through AppTapEvent. Each tile stores its model in
 * menuPlaceHolder, which is how the shared handler knows which app was tapped.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Scripts.Controls;
using Scripts.JsonModels.Operacion;
using Scripts.Data;
using Scripts.MyLibs.MyStyle;
using Scripts.MyLibs;

namespace Scripts.Pages
{
    public class AplicacionesPage : MyPage
    {
        /// <summary>
        /// PAGINA DE APLICACIONES
        /// </summary>
        public AplicacionesPage() { }


        /// <summary>
        /// Builds the whole page when the content awakes, ending with a top bar refresh.
        /// </summary>
        public override  void AwakeContent()
        {
            init("Mi Cybeno");

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            List<AplicacionesModel> listD = AplicacionesModel.getAllByCodPais(Session.codPais);

            /// ASIGNA EL NOMBRE DE LA APP
            foreach (AplicacionesModel a in listD)
            {
                // For country code 507 the entry named "Mi Cybeno" gets this bundle id, which
                // makes it match the pinned-entry filter below.
                if (Session.codPais == 507 && a.nombre.Equals("Mi Cybeno"))
                {
                    a.getBundle().idBundle = "com.ralvenor.micybeno";
                }
            }



            StaticGrid container = MyGameObject.Instantiate<StaticGrid>();

            StaticGrid.ChildrenSetting nextLineHorizontalStack = new StaticGrid.ChildrenSetting();
            nextLineHorizontalStack.VerticalAligment = StaticGrid.ChildrenSetting.VerticalAligmentOption.Top;

            // The grid gets 2 columns and ceil(count / 2) rows, e.g. 5 entries → 3 rows. The count
            // includes entries without a bundle id, which are skipped below, so trailing cells can
            // stay empty.
            container.create(2, Mathf.CeilToInt((float)listD.Count / 2));

            // i is the column and j the row. appsInLine is incremented and wrapped to 0 at 5, but
            // placement uses only i and j.
            int i = 0;
            int j = 0;

            int appsInLine = 0;

            // Only the first match is pinned. The loop below excludes all three ids, so any
            // further matches are not shown at all.
            AplicacionesModel app = listD.FirstOrDefault(x => !string.IsNullOrEmpty(x.getBundle().idBundle) && (x.getBundle().idBundle.Equals("com.ralvenor.micybeno") || x.getBundle().idBundle.Equals("cybenoCaWidget://") || x.getBundle().idBundle.Equals("7b81c00d-3f78-4bcc-8f3a-27bb0f22f0b6")));
            if (app != null)
            {
                VerticalStack vstackApp = MyGameObject.Instantiate<VerticalStack>();
                vstackApp.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

                /// IMAGEN
                PortalAplicacionesMenu imgContenido = MyGameObject.Instantiate<PortalAplicacionesMenu>();
                // The pinned tile always uses a bundled local icon instead of the model's
                // pathIcono.
                imgContenido.create("Textures/ElrevanTextures/Icons/icon");
                vstackApp.AddChildren(imgContenido);

                /// TEXTO
                CybenoBlackTextBox labelApp = MyGameObject.Instantiate<CybenoBlackTextBox>();
                labelApp.create(app.nombre, imgContenido.ActualDimentions.x, 0.1f, 0.1f);
                labelApp.FontColor = MyColors.grayText;
                labelApp.AligmentMode = CCText.AlignmentMode.Center;
                vstackApp.AddChildren(labelApp);

                vstackApp.createColiderBackground();

                vstackApp.menuPlaceHolder = new AplicacionesPageMenuHolder { applicacion = app };
                vstackApp.TapEvent += delegate(MyGameObject sender, EventArgs e)
                {
					// Routing order: no login → country login page. TV order-service state with
					// both a stored order id and status → status page built from them. TV
					// order-service state without both → status page shown first, then filled once
					// a background order request returns. Otherwise → the main menu.
					if (Session.logueado == false) {
						LoginPaisPredeterminado nextI = MyGameObject.Instantiate<LoginPaisPredeterminado> ();
						nextI.create();
						Navigation.navigateForwardTo (nextI, Navigation.Effect.HorizontalSlide);
					}
                    else if (Session.esCybenoTv == esCybenoTvState.ordenServicio)
                    {
                        if (!string.IsNullOrEmpty(Session.ordenServicio) && !string.IsNullOrEmpty(Session.estadoOrdenServicio))
                        {
                            CybenoTvEstadoPage a = MyGameObject.Instantiate<CybenoTvEstadoPage>();
                            a.create(new RequestObtenerOrdenesServicioDTH.OrdenesServicio()
                            {
                                id_orden_servicio = Session.ordenServicio,
                                estado = Session.estadoOrdenServicio
                            });

                            Navigation.navigateForwardTo(a);

                            a.refreshTopBar();
                        }
                        else
                        {

                            CybenoTvEstadoPage a = MyGameObject.Instantiate<CybenoTvEstadoPage>();

                            Navigation.navigateForwardTo(a);

                            // Declared as null first so the completion lambda can read the
                            // request's rootObject through the captured variable.
                            RequestObtenerOrdenesServicioDTHBackground requestOrdenes = null;
                            requestOrdenes = new RequestObtenerOrdenesServicioDTHBackground(Urls.getUrlOrdenesDeServicioDTH(Session.email, false), () =>
                            {
                                try
                                {
                                    RequestObtenerOrdenesServicioDTH.RootObject resp = (requestOrdenes.rootObject as RequestObtenerOrdenesServicioDTH.RootObject);

                                    a.create(resp);

                                    a.refreshTopBar(true);

                                }
                                catch (Exception)
                                {
                                    // A failed cast or a failure to build the page shows an error
                                    // notification with the default result code; its callback does
                                    // nothing.
                                    Scripts.Controls.MyMessageBox.Notification(new EtiquetasModel(CodPantalla.errores, "errorResp").valor + " MSJ: " + Scripts.MyLibs.MyHelpers.codResultadoDefault, "Aceptar", "Cybeno").Callback += (response) =>
                                    {
                                    };
                                }
                            });
                        }
                    }
                    else
                    {
                        /// Menu Principal
                        MenuPrincipalMain f = MyGameObject.Instantiate<MenuPrincipalMain>();

                        Navigation.navigateForwardTo(f, Navigation.Effect.HorizontalSlide);
                    }


                    // Starts after whichever navigation branch ran, so the offer notification
                    // update happens on every tap of the pinned tile.
                    Coroutiner.StartCoroutine(Bootstrap.actualizarNotificacionOfertas());

                };

                container.addChildren(i, j, vstackApp);
                container.addChildrenSetting(i, j, nextLineHorizontalStack);
				
                // The pinned tile takes cell (0,0), so the loop starts at column 1. Without a
                // pinned entry the loop starts at (0,0).
                i++;

                appsInLine++;
            }

            foreach (AplicacionesModel appModel in listD.Where(x => !string.IsNullOrEmpty(x.getBundle().idBundle) && !x.getBundle().idBundle.Equals("com.ralvenor.micybeno") && !x.getBundle().idBundle.Equals("cybenoCaWidget://") && !x.getBundle().idBundle.Equals("7b81c00d-3f78-4bcc-8f3a-27bb0f22f0b6")))
            {
                // Wraps to the next row once a column index reaches 2. With a pinned tile, apps
                // land at (1,0), (0,1), (1,1), (0,2)…
                if (i >= 2)
                {
                    i = 0;
                    j++;

                }
                appsInLine++;

                if (appsInLine == 5)
                {
                    appsInLine = 0;
                }

                /// ELEMENTO
                VerticalStack vstack1 = MyGameObject.Instantiate<VerticalStack>();
                vstack1.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

                /// IMAGEN
                PortalAplicacionesMenu imgContenido1 = MyGameObject.Instantiate<PortalAplicacionesMenu>();
                imgContenido1.create(appModel.pathIcono != null && appModel.pathIcono.StartsWith("http") ? appModel.pathIcono : "file:///" + Application.persistentDataPath + appModel.pathIcono);
                vstack1.AddChildren(imgContenido1);

                /// TEXTO
                CybenoBlackTextBox label = MyGameObject.Instantiate<CybenoBlackTextBox>();
                label.create(appModel.nombre, imgContenido1.ActualDimentions.x, 0.1f, 0.1f);
                label.FontColor = MyColors.grayText;
                label.AligmentMode = CCText.AlignmentMode.Center;
                vstack1.AddChildren(label);

                vstack1.createColiderBackground();

                vstack1.menuPlaceHolder = new AplicacionesPageMenuHolder { applicacion = appModel };
                vstack1.TapEvent += AppTapEvent;

                container.addChildren(i, j, vstack1);
                container.addChildrenSetting(i, j, nextLineHorizontalStack);
                i++;
            }

            menu.Add(container);

            this.AddChildren(menu);
            this.correctCenter(false);
            // Done after the layout is attached, so the top bar reflects the finished page.
            refreshTopBar();
        }

        /// <summary>
        /// A bundle url containing "/app" loads a section inside this app; any other url opens an
        /// external app by bundle id, passing the url along.
        /// </summary>
        private void AppTapEvent(MyGameObject sender, EventArgs e)
        {
            AplicacionesPageMenuHolder apmh = (AplicacionesPageMenuHolder)sender.menuPlaceHolder;

            /// EXISTE UN LOAD SECTION ?
            if (apmh.applicacion.getBundle().url.Contains("/app"))
            {
                Bootstrap.Script.loadSection(
                    apmh.applicacion.getBundle().url

                );

                return;
            }
            else
            {
                MyHelpers.OpenApp(apmh.applicacion.getBundle().idBundle, apmh.applicacion.getBundle().url);
            }
        }

        /// <summary>
        /// Ties a tile to its app model so the tap handlers can read it back from the sender.
        /// </summary>
        public class AplicacionesPageMenuHolder
        {
            public AplicacionesModel applicacion { get; set; }
        }
    }
}
