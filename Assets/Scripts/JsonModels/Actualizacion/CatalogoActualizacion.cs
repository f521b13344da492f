/*
 * Refreshes a country's locally stored catalogs from a server listing. The constructor starts one
 * request; webRequestParsedCallback records the listed catalogs and builds one updater per known
 * catalog name. startUpdating counts each updater's response and, once all have answered, has
 * every updater write its data; processCompleted then queues image downloads and may start a
 * second run for the enterprise or DTH channel. A static flag shared by all instances blocks a new
 * run while one is in progress. The canal field, 0 for the normal channel, decides which extra
 * catalogs are added and where the update date is stored.
 */
namespace Scripts.JsonModels.Actualizacion
{
   using iBoxDB.LocalServer;
   using Scripts.Data;
   using Scripts.DataModels;
   using Scripts.MyLibs;
   using System;
   using System.Collections.Generic;

   /// <summary>
   /// The catalogo actualizacion.
   /// </summary>
   public class CatalogoActualizacion : RequestActualizacion
   {
      #region Fields

      /// <summary>
      /// The actualizacion en proceso.
      /// </summary>
      private static bool actualizacionEnProceso = false;

      /// <summary>
      /// The cod pais.
      /// </summary>
      private readonly int codPais;

      /// <summary>
      /// The actualizaciones pendientes.
      /// </summary>
      private List<RequestActualizacion> actualizacionesPendientes;

      /// <summary>
      /// The catalogos pendientes.
      /// </summary>
      private int catalogosPendientes = 0;

      /// <summary>
      /// The requests.
      /// </summary>
      private int requests = 0;

      /// <summary>
      /// The canal.
      /// </summary>
      private readonly int canal;
      #endregion

      #region Constructors and Destructors

      /// <summary>
      /// Initializes a new instance of the <see cref="CatalogoActualizacion"/> class.
      /// </summary>
      /// <param name="codPais">
      /// The cod pais.
      /// </param>
      public CatalogoActualizacion(int codPais)
      {
         // Sets only the country: no request is started and the shared in-progress flag is left as
         // it is, so this form runs no update by itself.
         this.codPais = codPais;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="CatalogoActualizacion"/> class.
      /// </summary>
      /// <param name="uri">
      /// The uri.
      /// </param>
      /// <param name="codPais">
      /// The cod pais.
      /// </param>
      /// <param name="callback">
      /// The callback.
      /// </param>
      /// <param name="canal">
      /// The canal.
      /// </param>
      public CatalogoActualizacion(string uri, int codPais, System.Action callback, int canal = 0)
         : base(uri, callback)
      {
            // Si el codigo de pais es 0, es porque no se ha elegido ningun pais y no se debe realizar la actualizacion...
            if (codPais == 0)
            {
               // Returns before the flag is set or the callback is called, so with no country
               // chosen the caller's callback never runs and the readonly country and canal stay
               // 0.
               return;
            }

            // Offline, the flag is cleared rather than left as found, and the callback still runs
            // so the caller can go on without catalogs.
            if (Bootstrap.Script.offline)
            {
               CatalogoActualizacion.actualizacionEnProceso = false;
               if (callback != null)
               {
                  callback();
               }

               return;
            }

            // Another instance is mid-update: this one reports done at once through the callback
            // and leaves the running update to finish; the flag is static, so every instance sees
            // it.
            if (CatalogoActualizacion.actualizacionEnProceso)
            {
               if (callback != null)
               {
                  callback();
               }

               return;
            }

            // Set before the request starts so any instance built from now on takes the branch
            // above; startUpdating clears it again once all catalog updaters have run.
            CatalogoActualizacion.actualizacionEnProceso = true;

            this.codPais = codPais;
            this.canal = canal;
            if (!Bootstrap.Script.offline)
            {
               // RootObject is the type the response is read into; webRequestParsedCallback later
               // casts this.rootObject back to that type.
               this.init<RootObject>();
            }
            else
            {
               // Runs the completion step directly, with no listing fetched.
               this.processCompleted(); // CATALOGOS OFFLINE
            }
      }
      #endregion

      #region Public Methods and Operators

      /// <summary>
      /// The start update.
      /// </summary>
      public override void startUpdate()
      {
      }

      /// <summary>
      /// The web request parsed callback.
      /// </summary>
      public override void webRequestParsedCallback()
      {
         // Counters and the updater list are reset on each parsed response, so startUpdating
         // counts only the updaters built below.
         this.catalogosPendientes = 0;
         this.requests = 0;
         this.actualizacionesPendientes = new List<RequestActualizacion>();

            if (this.rootObject != null)
            {
               RootObject rootObject = (RootObject)this.rootObject;
               // A response missing its date or its list adds no catalogs from the server, but the
               // channel-0 entries further down and the call to getCatalogosPais still run.
               if (rootObject != null && rootObject.fecha != null && rootObject.retorno != null)
               {
                  foreach (CatalogoActualizacion.Retorno f in rootObject.retorno)
                  {
                        // Solo se agregan catalogos de Admon.
                        if (!f.servicioCatalogo.StartsWith("/admon/", StringComparison.InvariantCulture))
                        {
                           // The match is case-sensitive, so a service path starting with
                           // "/Admon/" is skipped as well.
                           continue;
                        }

                     // A missing or blank areaPais or cod_uso, or text that is not a whole number,
                     // is stored as 0.
                     CatalogosModel ca = new CatalogosModel(
                                                                f.nombreCatalogo,
                                                                f.servicioCatalogo,
                                                                parseEntero(f.areaPais),
                                                                parseEntero(f.cod_uso));
                     // The inserted row holds the catalog's name and service path; each updater
                     // built below is given a row's url and the row itself.
                     ca.insert();
                  }

                  if (this.canal == 0)
                  {
                     // Only the normal channel adds the recharge-amount catalog; its lowercase
                     // name still reaches the MONTORECARGA branch below because names are
                     // upper-cased before matching.
                     CatalogosModel cm = new CatalogosModel("montorecarga", Urls.getUrlActualizacionMontoRecarga(this.codPais), this.codPais, 0);
                     cm.insert();
                  }

                  // The delete runs before the update date is saved and before any updater writes
                  // its data.
                  if (Session.logueado)
                  {
                        // BORRAR SOLO SI HAY QUE ACTUALIZAR
                        PaquetesModel.deleteAll();
                  }

                  // The date is keyed by country plus a channel offset: country 503 is stored
                  // under 1503 on canal 0 and under 2503 on canal 1 or 2, since every non-zero
                  // canal adds 2000.
                  FechaActualizacionModel fa = new FechaActualizacionModel(
                                                                               rootObject.fecha,
                                                                               this.codPais + (this.canal == 0 ? 1000 : 2000));
                  // Written here, before any catalog updater has answered or stored its data.
                  fa.update();
               }
            }

            // These entries are added on every channel-0 run, whether or not the response above
            // was usable.
            if (this.canal == 0)
            {
                // Solo se actualizaran horas en el segmento de operacion normal.
                foreach (PaisesModel pais2 in PaisesModel.getPaises())
                {
                    // One configuration catalog is added for each known country, not only this
                    // one, each keyed by its own country code.
                    CatalogosModel cm23 = new CatalogosModel("configuracion", Urls.getUrlObtenerConfiguracion(pais2.codPais.ToString()), pais2.codPais, 0);
                    cm23.insert();
                }

                CatalogosModel cm2 = new CatalogosModel("horasPaquetes",
                            Urls.getUrlActualizacionHorasPaquetes(this.codPais), this.codPais, 0);
                cm2.insert();

                // Stored with country 0 and an upper-case name; below it is matched by an exact,
                // case-sensitive comparison, unlike the other names.
                CatalogosModel cm3 = new CatalogosModel("OBTENERTIEMPOSCACHE", Urls.getUrlObtenerTiemposCache(), 0, 0);
                cm3.insert();
            }

            List<CatalogosModel> cats = CatalogosModel.getCatalogosPais(this.codPais);
            // The expected number of callbacks starts at the number of rows; each row with no
            // matching updater takes one off below, so startUpdating waits for one callback per
            // updater built.
            this.catalogosPendientes = cats.Count;

            // Each recognised name gets its own updater, given the row's URL and startUpdating as
            // its callback, and keeps the row in catalogo so it can delete the row after a
            // successful write, as the applications updater does.
            foreach (CatalogosModel cm in cats)
            {
               // Names are compared after ToUpperInvariant, so "faq", "Faq" and "FAQ" all take
               // this branch.
               if (cm.nombre.ToUpperInvariant().Equals("FAQ"))
               {
                  CatalogoActualizacionFaq faqActualizacion = new CatalogoActualizacionFaq(cm.url, this.startUpdating);
                  faqActualizacion.catalogo = cm;
                  this.actualizacionesPendientes.Add(faqActualizacion);
               }
               else
               {
                  if (cm.nombre.ToUpperInvariant().Equals("OPCIONESETIQUETAS"))
                  {
                     CatalogoActualizacionEtiquetas etiquetasActualizacion = new CatalogoActualizacionEtiquetas(cm.url, this.startUpdating);
                     etiquetasActualizacion.catalogo = cm;
                     this.actualizacionesPendientes.Add(etiquetasActualizacion);
                  }
                  else
                  {
                     if (cm.nombre.ToUpperInvariant().Equals("PAISES"))
                     {
                        CatalogoActualizacionPaises paisesActualizacion = new CatalogoActualizacionPaises(cm.url, this.startUpdating);
                        paisesActualizacion.catalogo = cm;
                        this.actualizacionesPendientes.Add(paisesActualizacion);
                     }
                     else
                     {
                        if (cm.nombre.ToUpperInvariant().Equals("PRODUCTO"))
                        {
                           CatalogoActualizacionProductos productosActualizacion = new CatalogoActualizacionProductos(cm.url, this.startUpdating);
                           productosActualizacion.catalogo = cm;
                           this.actualizacionesPendientes.Add(productosActualizacion);
                        }
                        else
                        {
                           if (cm.nombre.ToUpperInvariant().Equals("MONTORECARGA"))
                           {
                              CatalogoActualizacionMontosRecarga montosRecargaActualizacion = new CatalogoActualizacionMontosRecarga(cm.url, this.startUpdating);
                              montosRecargaActualizacion.catalogo = cm;
                              this.actualizacionesPendientes.Add(montosRecargaActualizacion);
                           }
                           else
                           {
                              if (cm.nombre.ToUpperInvariant().Equals("SERVICIOSHLR"))
                              {
                                 CatalogoActualizacionServiciosHlr serviciosHlrActualizacion = new CatalogoActualizacionServiciosHlr(cm.url, this.startUpdating);
                                 serviciosHlrActualizacion.catalogo = cm;
                                 this.actualizacionesPendientes.Add(serviciosHlrActualizacion);
                              }
                              else
                              {
                                 if (cm.nombre.ToUpperInvariant().Equals("SERVIDORES"))
                                 {
                                    CatalogoActualizacionServidores servidoresActualizacion = new CatalogoActualizacionServidores(cm.url, this.startUpdating);
                                    servidoresActualizacion.catalogo = cm;
                                    this.actualizacionesPendientes.Add(servidoresActualizacion);
                                 }
                                 else
                                 {
                                    if (cm.nombre.ToUpperInvariant().Equals("TARJETASVALIDAS"))
                                    {
                                       CatalogoActualizacionTarjetasValidas tarjetasValidasAct = new CatalogoActualizacionTarjetasValidas(
                                          cm.url,
                                          this.startUpdating);
                                       tarjetasValidasAct.catalogo = cm;
                                       this.actualizacionesPendientes.Add(tarjetasValidasAct);
                                    }
                                    else
                                    {
                                       if (cm.nombre.ToUpperInvariant().Equals("TIPOPAQUETE"))
                                       {
                                          CatalogoActualizacionTiposPaquete tiposPaquete = new CatalogoActualizacionTiposPaquete(cm.url, this.startUpdating);
                                          tiposPaquete.catalogo = cm;
                                          this.actualizacionesPendientes.Add(tiposPaquete);
                                       }
                                       else
                                       {
                                          if (cm.nombre.ToUpperInvariant().Equals("TIPOFAQ"))
                                          {
                                             CatalogoActualizacionTipoFaq tipoFaq = new CatalogoActualizacionTipoFaq(cm.url, this.startUpdating);
                                             tipoFaq.catalogo = cm;
                                             this.actualizacionesPendientes.Add(tipoFaq);
                                          }
                                          else
                                          {
                                             if (cm.nombre.ToUpperInvariant().Equals("TIPOLOGIAS"))
                                             {
                                                CatalogoActualizacionTipologias tipologias = new CatalogoActualizacionTipologias(cm.url, this.startUpdating);
                                                tipologias.catalogo = cm;
                                                this.actualizacionesPendientes.Add(tipologias);
                                             }
                                             else
                                             {
                                                if (cm.nombre.ToUpperInvariant().Equals("PUBLICIDAD"))
                                                {
                                                   CatalogoActualizacionPublicidad publicidad = new CatalogoActualizacionPublicidad(cm.url, this.startUpdating);
                                                   publicidad.catalogo = cm;
                                                   this.actualizacionesPendientes.Add(publicidad);
                                                }
                                                else
                                                {
                                                   if (cm.nombre.ToUpperInvariant().Equals("REDES"))
                                                   {
                                                      CatalogoActualizacionRedesSociales redesSociales = new CatalogoActualizacionRedesSociales(cm.url, this.startUpdating);
                                                      redesSociales.catalogo = cm;
                                                      this.actualizacionesPendientes.Add(redesSociales);
                                                   }
                                                   else
                                                   {
                                                      if (cm.nombre.ToUpperInvariant().Equals("CONFIGURACION"))
                                                      {
                                                         CatalogoActualizacionConfiguraciones configs = new CatalogoActualizacionConfiguraciones(cm.url, this.startUpdating);
                                                         configs.catalogo = cm;
                                                         this.actualizacionesPendientes.Add(configs);
                                                      }
                                                      else
                                                      {
                                                         if (cm.nombre.ToUpperInvariant().Equals("PORTALAPLICACIONES"))
                                                         {
                                                            CatalogoActualizacionAplicaciones aplicaciones = new CatalogoActualizacionAplicaciones(cm.url, this.startUpdating);
                                                            aplicaciones.catalogo = cm;
                                                            this.actualizacionesPendientes.Add(aplicaciones);
                                                         }
                                                         else
                                                         {
                                                            if (cm.nombre.ToUpperInvariant().Equals("HORASPAQUETES"))
                                                            {
                                                               CatalogoActualizacionHorasPaquetes horasPaquetes = new CatalogoActualizacionHorasPaquetes(cm.url, this.startUpdating);
                                                               horasPaquetes.catalogo = cm;
                                                               this.actualizacionesPendientes.Add(horasPaquetes);
                                                            }
                                                            else
                                                            {
                                                               // Only this comparison skips ToUpperInvariant, so
                                                               // only the exact text "OBTENERTIEMPOSCACHE" reaches
                                                               // this updater.
                                                               if (cm.nombre.Equals("OBTENERTIEMPOSCACHE"))
                                                               {
                                                                  CatalogoActualizacionObtenerTiemposCache tiemposCache = new CatalogoActualizacionObtenerTiemposCache(cm.url, this.startUpdating);
                                                                  tiemposCache.catalogo = cm;
                                                                  this.actualizacionesPendientes.Add(tiemposCache);
                                                               }
                                                               else
                                                               {
                                                                  // A row with no updater is taken out of the expected
                                                                  // count and deleted, so it does not hold up
                                                                  // startUpdating or come back on the next run.
                                                                  this.catalogosPendientes--;

                                                                  cm.delete();
                                                               }
                                                            }
                                                         }
                                                      }
                                                   }
                                                }
                                             }
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
      }
      #endregion

      #region Methods

      /// <summary>
      /// The start updating.
      /// </summary>
      private void startUpdating()
      {
         // Called once per updater when that updater's response has been parsed; the applications
         // updater calls it from its webRequestParsedCallback.
         this.requests++;

         // With ==, the block runs only on the call that brings the count level: with 3 updaters,
         // the first two calls only count and the third starts the writes.
         if (this.requests == this.catalogosPendientes)
         {
            foreach (RequestActualizacion u in this.actualizacionesPendientes)
            {
               // No updater writes its data until every response is in; they then write one after
               // another in the order they were added.
               u.startUpdate();
            }

            // Cleared before processCompleted so the enterprise or DTH run it may start is not
            // turned away by the in-progress check in the constructor.
            CatalogoActualizacion.actualizacionEnProceso = false;
            this.processCompleted();
         }
      }

      /// <summary>
      /// Parses a whole number, giving 0 for missing, blank or non-numeric text.
      /// </summary>
      private static int parseEntero(string valor)
      {
         int resultado;
         // Spaces at either end are trimmed first: " 503 " gives 503, while "5.0", "abc", a number
         // too large for int, or null give 0.
         return valor != null && int.TryParse(valor.Trim(), out resultado) ? resultado : 0;
      }

      /// <summary>
      /// The process completed.
      /// </summary>
      public void processCompleted()
      {
            // Descargando imagenes de forma asincronica...
        try
            {
                // The save callbacks below capture this same connection and use it when each
                // download finishes.
                var db = Scripts.Data.iBoxConnector.getConnection();

                // aplicaciones
                foreach (AplicacionesModel a in db.Select<AplicacionesModel>("from aplicaciones where codPais == ?", codPais))
                {
                    if (a != null)
                    {
                        // Only rows whose icon path is empty or still a web address are
                        // downloaded; once the callback stores the local path, the row no longer
                        // starts with "http" and is skipped next time. Newly written apps start
                        // this way, because their path is set to the icon URL.
                        if (string.IsNullOrEmpty(a.pathIcono) || a.pathIcono.StartsWith("http"))
                        {
                            RequestSaveImageFromURL request = null;

                            // request is declared first and assigned here so the callback can read
                            // request.refObject, the row passed in, when the download finishes.
                            request = new RequestSaveImageFromURL(
                               MyHelpers.URLFriendly(a.pathIcono),
                               "aplicaciones",
                               a.pathIcono,
                               a,
                               (newPath) =>
                               {
                                   AplicacionesModel a2 = (AplicacionesModel)request.refObject;
                                   a2.pathIcono = newPath;
                                   // The row is written back under its application code, now
                                   // holding the local path.
                                   db.Update<AplicacionesModel>("aplicaciones", (object)a2.codAplicacion, a2);
                               });
                        }
                    }
                }

                // novedades
                foreach (NovedadesModel n in db.Select<NovedadesModel>("from novedades where codPais == ?", this.codPais))
                {
                    if (n != null)
                    {
                        // The check is on path but the download source is url, so a news item
                        // whose path is empty or still a web address has its url image saved and
                        // its path set to the result.
                        if (string.IsNullOrEmpty(n.path) || n.path.StartsWith("http"))
                        {
                            RequestSaveImageFromURL request = null;

                            request = new RequestSaveImageFromURL(
                               MyHelpers.URLFriendly(n.url),
                               "novedades",
                               n.url,
                               n,
                               (newPath) =>
                               {
                                   NovedadesModel n2 = (NovedadesModel)request.refObject;
                                   n2.path = newPath;
                                   db.Update<NovedadesModel>("novedades", (object)n2.codNovedad, n2);
                               });
                        }
                    }
                }

                // redes sociales
                foreach (RedesModel r in db.Select<RedesModel>("from redes_sociales where codPais == ?", this.codPais))
                {
                    if (r != null)
                    {
                        // Same pattern as above: imagen is both the download source and, after the
                        // callback, the local path written back under idRed.
                        if (string.IsNullOrEmpty(r.imagen) || r.imagen.StartsWith("http"))
                        {
                            RequestSaveImageFromURL request = null;

                            request = new RequestSaveImageFromURL(
                                MyHelpers.URLFriendly(r.imagen),
                                "redes_sociales",
                                r.imagen,
                                r,
                                (newPath) =>
                                {
                                    RedesModel r2 = (RedesModel)request.refObject;
                                    r2.imagen = newPath;
                                    db.Update<RedesModel>("redes_sociales", (object)r2.idRed, r2);
                                });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure here is only logged, and the channel step and the callback below still
                // run.
                MyHelpers.WriteLog(e);
            }

         // Validacion de versionado Empresas y DTH...            
         if ((this.canal == 0) && Session.logueado && Session.esUsuarioEmpresas)
         {
            // Runs only from a channel-0 run, so the chained run on canal 1 does not chain again;
            // it has no callback of its own, and an enterprise user gets this run instead of the
            // DTH one.
            new CatalogoActualizacion(
               Urls.getUrlActualizacion(Session.codPais, "EMPRESAS"),
               Session.codPais,
               null,
               1);
         }
         else
         {
            if ((this.canal == 0) && Session.logueado && Session.esCybenoTv != esCybenoTvState.noCybenoTv)
            {
               // Canal 2 is used for DTH users who are not enterprise users; like the enterprise
               // run, it has no callback of its own.
               new CatalogoActualizacion(Urls.getUrlActualizacion(Session.codPais, "DTH"), Session.codPais, null, 2);
            }
         }

         // The caller's callback is not passed on to the chained run, so it runs here without
         // waiting for that run to finish.
         if (this.callback != null)
         {
            this.callback();
         }

         // Cleared so a later call to processCompleted on this instance does not run the callback
         // a second time.
         this.callback = null;
      }
      #endregion

      #region JSON Classes

      /// <summary>
      /// The retorno.
      /// </summary>
      public class Retorno
      {
         #region Properties

         /// <summary>
         /// Gets or sets the nombre pais.
         /// </summary>
         public string nombrePais { get; set; }

         /// <summary>
         /// Gets or sets the area pais.
         /// </summary>
         public string areaPais { get; set; }

         /// <summary>
         /// Gets or sets the nombre catalogo.
         /// </summary>
         public string nombreCatalogo { get; set; }

         /// <summary>
         /// Gets or sets the servicio catalogo.
         /// </summary>
         public string servicioCatalogo { get; set; }

         /// <summary>
         /// Gets or sets the version catalogo.
         /// </summary>
         public string versionCatalogo { get; set; }

         /// <summary>
         /// Gets or sets the cod_uso.
         /// </summary>
         public string cod_uso { get; set; }
         #endregion
      }

      /// <summary>
      /// The root object.
      /// </summary>
      public class RootObject
      {
         #region Properties

         /// <summary>
         /// Gets or sets the registros.
         /// </summary>
         public int registros { get; set; }

         /// <summary>
         /// Gets or sets the estado.
         /// </summary>
         public string estado { get; set; }

         /// <summary>
         /// Gets or sets the descripcion error.
         /// </summary>
         public string descripcionError { get; set; }

         /// <summary>
         /// Gets or sets the fecha.
         /// </summary>
         public string fecha { get; set; }

         /// <summary>
         /// Gets or sets the retorno.
         /// </summary>
         public List<Retorno> retorno { get; set; }
         #endregion
      }
      #endregion
   }
}
