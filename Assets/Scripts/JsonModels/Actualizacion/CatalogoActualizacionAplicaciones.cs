namespace Scripts.JsonModels.Actualizacion
{
    using Scripts.Data;
    using Scripts.DataModels;
    using Scripts.MyLibs;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The catalogo actualizacion aplicaciones.
    /// </summary>
    public class CatalogoActualizacionAplicaciones : RequestActualizacion
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CatalogoActualizacionAplicaciones"/> class.
        /// </summary>
        /// <param name="uri">
        /// The uri.
        /// </param>
        /// <param name="callback">
        /// The callback.
        /// </param>
        public CatalogoActualizacionAplicaciones(string uri, Action callback)
            : base(uri, callback)
        {
            // The request starts from the constructor; parsing ends in webRequestParsedCallback,
            // which only reports back, and the data is stored later in startUpdate.
            this.init<RootObject>();
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The web request parsed callback.
        /// </summary>
        public override void webRequestParsedCallback()
        {
            // Only reports that the response is parsed; nothing is written until the parent calls
            // startUpdate.
            if (this.callback != null)
            {
                this.callback();
            }
        }

        /// <summary>
        /// The start update.
        /// </summary>
        public override void startUpdate()
        {
            // With no response or an empty list, updateCompleted keeps its earlier value and the
            // catalog row stays, so it is tried again on a later update.
            if (this.rootObject != null)
            {
               try
               {
                  // All apps of the country taken from the first record's area are deleted, so
                  // every record is expected to carry the same area; a non-numeric area throws and
                  // the update is marked as failed.
                  RootObject aplicaciones = (RootObject)this.rootObject;
                  if (aplicaciones != null && aplicaciones.retorno != null && aplicaciones.retorno.Count > 0)
                  {
                     List<AplicacionesModel> nuevasApps = new List<AplicacionesModel>();
                     List<AppBundlesModel> nuevosBundles = new List<AppBundlesModel>();

                     foreach (Retorno retorno in aplicaciones.retorno)
                     {
                        // APP
                        if (retorno.bundles != null && retorno.bundles.Count > 0)
                        {
                           // Apps with no bundles are skipped, and since the country's apps are
                           // all deleted below, they are left out of the table.
                           AplicacionesModel ap = new AplicacionesModel
                                                     {
                                                        codAplicacion = retorno.tcamtportalappid,
                                                        codPais = int.Parse(retorno.area),
                                                        descripcion = retorno.descripcion,
                                                        nombre = retorno.nombre_app,
                                                        pathIcono = retorno.icono,
                                                        urlIcono = retorno.icono,
                                                        orden = retorno.orden ?? 0
                                                     };

                           // orden defaults to 0 when the server sends none. pathIcono starts as
                           // the remote icon address so processCompleted downloads it and writes
                           // back a local path.
                           nuevasApps.Add(ap);

                           // APP BUNDLES
                           foreach (Bundle b in retorno.bundles)
                           {
                              AppBundlesModel abm = new AppBundlesModel
                                                      {
                                                         codAplicacion = ap.codAplicacion,
                                                         idBundle = b.bundle,
                                                         sisop = b.nombre_sisop,
                                                         url = b.tienda
                                                      };
                              // Bundles are only ever inserted, and nothing shown deletes them, so
                              // a repeated update may store the same bundle more than once.
                              nuevosBundles.Add(abm);
                           }
                        }
                     }

                     // ELIMINA TODAS LAS APPS DE DICHO PAIS.
                     AplicacionesModel.deleteAll(int.Parse(aplicaciones.retorno[0].area));
                     foreach (AplicacionesModel nuevaApp in nuevasApps)
                     {
                        nuevaApp.insertOrUpdate();
                     }
                     foreach (AppBundlesModel nuevoBundle in nuevosBundles)
                     {
                        nuevoBundle.insert();
                     }

                     this.updateCompleted = true;
                  }
               }
               catch (Exception)
               {
                  // A bad record throws before anything is deleted; a store failure partway can
                  // still leave the apps partly written. The catalog row stays so the update is
                  // tried again.
                  this.updateCompleted = false;
               }
            }

            if (this.updateCompleted)
            {
               // The catalog row is removed only after a full write, so a failed catalog is
               // fetched again on the next update.
               this.catalogo.delete();
            }
      }
      #endregion

      #region JSON Classes

      /// <summary>
      /// The bundle.
      /// </summary>
      public class Bundle
      {
         #region Properties

         /// <summary>
         /// Gets or sets the nombre_sisop.
         /// </summary>
         public string nombre_sisop { get; set; }

         /// <summary>
         /// Gets or sets the bundle.
         /// </summary>
         public string bundle { get; set; }

         /// <summary>
         /// Gets or sets the tienda.
         /// </summary>
         public string tienda { get; set; }
         #endregion
      }

      /// <summary>
      /// The retorno.
      /// </summary>
      public class Retorno
      {
         #region Properties

         /// <summary>
         /// Gets or sets the area.
         /// </summary>
         public string area { get; set; }

         /// <summary>
         /// Gets or sets the nombre.
         /// </summary>
         public string nombre { get; set; }

         /// <summary>
         /// Gets or sets the tcamtportalappid.
         /// </summary>
         public int tcamtportalappid { get; set; }

         /// <summary>
         /// Gets or sets the nombre_app.
         /// </summary>
         public string nombre_app { get; set; }

         /// <summary>
         /// Gets or sets the icono.
         /// </summary>
         public string icono { get; set; } // PATH

         /// <summary>
         /// Gets or sets the descripcion.
         /// </summary>
         public string descripcion { get; set; }

         /// <summary>
         /// Gets or sets the orden.
         /// </summary>
         public int? orden { get; set; }

         /// <summary>
         /// Gets or sets the bundles.
         /// </summary>
         public List<Bundle> bundles { get; set; }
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
         /// Gets or sets the cod resultado.
         /// </summary>
         public int codResultado { get; set; }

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
