/*
 * Builds the services page from a consultation response. HLR entries are matched to local service
 * definitions through ServiciosModel.obtenerServicios, and MTH entries become service models built
 * from the response with esMth and url set. An extra navigation-blocking item is added when
 * country 503, the blocking flag and a non-empty label all apply. Each service becomes a
 * SubMenuItem that carries its model in menuPlaceHolder, and activacionServicio reads the model
 * back on tap to open ActivacionServicio. When no service qualifies and that navigation item does
 * not apply, a no-services message is shown.
 */
using System;
using System.Linq;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using static Scripts.JsonModels.Operacion.RequestConsultaServicios;
using Scripts.MyLibs.MyStyle;
using UnityEngine;
using Servicio = Scripts.DataModels.ServiciosModel;

namespace Scripts.Pages
{
    public class ConsultaServicios : MyPage
    {
        public ConsultaServicios()
        {
        }

        /// <summary>
        /// First decides whether any service can be shown, then builds the item list; the fallback
        /// message appears only when there is none and the navigation item does not apply.
        /// </summary>
        public void create(RootObject rootObject)
        {
            var pantalla = new PantallaModel(CodPantalla.consultaServicios);
            var etiquetaPantalla = new EtiquetasModel(CodPantalla.menuPrincipal, "consultaServicios");

            init(etiquetaPantalla.valor);

            var menu = Instantiate<Menu>();
            menu.ActualDimentions = ActualDimentions;

            var listServicios = Instantiate<VerticalStack>();

            // Becomes true once an HLR entry with a non-blank code maps to at least one local
            // service for Session.codPais, or, failing that, when any MTH entry exists.
            bool someServicesCorrect = false;

            var space = Instantiate<EmptySpace>();
            space.ActualDimentions = Vector3.one * Margins.MARGIN_TOP_FORMS;
            menu.Add(space);

            // Servicios (HLR y MTH)
            if (rootObject.servicios != null && rootObject.servicios.Count > 0)
            {
                foreach (var servicioHLR in rootObject.servicios.Where(x => x.tipo != null && x.tipo.Equals("HLR")))
                {
                    if (servicioHLR.codServicio != null && servicioHLR.codServicio.Trim().Length > 0)
                    {
                        var listaServicios = Servicio.obtenerServicios(servicioHLR.codServicio, Session.codPais);

                        if (listaServicios.Count > 0)
                        {
                            someServicesCorrect = true;
                            // One match is enough, so the loop stops early.
                            break;
                        }
                    }
                }

                if (!someServicesCorrect)
                {
                    someServicesCorrect = rootObject.servicios.Any(x => x.tipo != null && x.tipo.Equals("MTH"));
                }
            }

            // && binds tighter than ||, so services are listed when any service qualified or when
            // all three navigation conditions hold together. Example: no services, but country
            // 503, blocking enabled and a non-empty botonNavegacion label still show a page
            // containing only the navigation item.
            if (someServicesCorrect
              || Session.codPais == 503 && Session.aplicaBloqueoNavegacion && pantalla.getEtiqueta("botonNavegacion").valor.Trim().Length > 0)
            {
                if (rootObject.servicios != null)
                {
                    foreach (var servicioHLR in rootObject.servicios.Where(x => x.tipo != null && x.tipo.Equals("HLR")))
                    {
                        // Both start at 0, and estado is set before the parse, so a missing or
                        // non-numeric estadoTransaccion keeps the computed estado and leaves
                        // visible at 0. Example: estado "ACTIVO" with estadoTransaccion "x" gives
                        // estado 1 and visible 0.
                        int estado = 0 , visible = 0;
                        try
                        {
                            estado = (servicioHLR.estado != null && servicioHLR.estado.Equals("ACTIVO")) ? 1 : 0;
                            visible = int.Parse(servicioHLR.estadoTransaccion);
                        }
                        catch (Exception)
                        {
                        }

                        var listaServicios = ServiciosModel.obtenerServicios(servicioHLR.codServicio, Session.codPais);

                        // Every local service returned for the code gets the same estado and
                        // visible values from its HLR entry.
                        foreach (ServiciosModel servicio in listaServicios)
                        {
                            servicio.estado = estado;
                            servicio.visible = visible;
                            var submenu = Instantiate<SubMenuItem>();
                            submenu.create(servicio.nombre, null, SubMenuItem.SubMenuItemColor.White, null);
                            submenu.MarginProperty.Bottom = 0.05f;
                            // The model travels in menuPlaceHolder; activacionServicio casts it
                            // back on tap.
                            submenu.menuPlaceHolder = servicio;
                            submenu.TapEvent += activacionServicio;
                            listServicios.AddChildren(submenu);
                        }
                    }

                    foreach (var servicioMTH in rootObject.servicios.Where(x => x.tipo != null && x.tipo.Equals("MTH")))
                    {
                        // MTH entries have no local definition, so a model is built from the
                        // response: the description serves as the name, esMth and url are set, and
                        // visible is 1.
                        var info = new Servicio()
                        {
                            accion = 0,
                            activo = 0,
                            codigo = servicioMTH.codServicio,
                            codPais = Session.codPais,
                            codServicio = 0,
                            descripcion = servicioMTH.descServicio,
                            esMth = true,
                            url = servicioMTH.url,
                            estado = 0,
                            nombre = servicioMTH.descServicio,
                            visible = 1
                        };

                        var submenu = Instantiate<SubMenuItem>();
                        submenu.create(servicioMTH.descServicio, null, SubMenuItem.SubMenuItemColor.White, null);
                        submenu.MarginProperty.Bottom = 0.05f;
                        submenu.menuPlaceHolder = info;
                        submenu.TapEvent += activacionServicio;
                        listServicios.AddChildren(submenu);
                    }
                }

                // Same three conditions as in the earlier check; this item opens
                // BloqueoNavegacionPage instead of the activation page.
                if (pantalla.getEtiqueta("botonNavegacion").valor.Trim().Length > 0 && Session.codPais == 503 && Session.aplicaBloqueoNavegacion)
                {
                    var submenu = Instantiate<SubMenuItem>();
                    submenu.create(pantalla.getEtiqueta("botonNavegacion").valor, null, SubMenuItem.SubMenuItemColor.White, null);
                    submenu.MarginProperty.Bottom = 0.05f;
                    submenu.TapEvent += (sender, e) =>
                    {
                        var apage = Instantiate<BloqueoNavegacionPage>();
                        apage.create();
                        Navigation.navigateForwardTo(apage, Navigation.Effect.HorizontalSlide);
                    };
                    listServicios.AddChildren(submenu);
                }
            }
            else
            {
                var textContainer = Instantiate<CybenoBlackTextBox>();
                textContainer.create(pantalla.getEtiqueta("noServicios").valor, ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, Margins.MARGIN_RIGHT_PAGES);
                textContainer.AligmentMode = CCText.AlignmentMode.Left;
                textContainer.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
                textContainer.FontColor = MyColors.blueMenu;
                listServicios.AddChildren(textContainer);
            }

            menu.Add(listServicios);

            AddChildren(menu);

            correctCenter(false);
        }

        private void activacionServicio(MyGameObject sender, EventArgs e)
        {
            // HLR and MTH items both store a Servicio, so the cast yields the model that
            // ActivacionServicio.create receives.
            Servicio servicio = sender.menuPlaceHolder as Servicio;

            ActivacionServicio page;
            page = Instantiate<ActivacionServicio>();

            page.create(servicio);

            Navigation.navigateForwardTo(page, Navigation.Effect.HorizontalSlide);
        }
    }
}
