/*
 * Writes the package catalog from a parsed response. The work is done in webRequestParsedCallback;
 * startUpdate is empty. For a hybrid DTH login session it creates a
 * RequestObtenerPaquetesPostpagoDTH, and that request's completion delegate keeps only the catalog
 * packages matching one of the subscriber's keywords. Otherwise every package is kept.
 * processPackages inserts each package and its bag links, then takes the callback, clears it and
 * runs it. This update never deletes the catalog entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Scripts.DataModels;
using Scripts.Data;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionPaquetes : RequestActualizacion
    {
        #region PROPERTIES
        public bool isDone { private set; get; }
        public float progress { private set; get; }

        #endregion

        #region CONSTRUCTOR
        public CatalogoActualizacionPaquetes(string uri, Action callback) : base(uri, callback)
        {
            // The loading text is the main menu label keyed "paquetesLoading". It is handed to the
            // postpaid DTH request below.
            this.loadingLabel = new EtiquetasModel(Scripts.DataModels.CodPantalla.menuPrincipal, "paquetesLoading").valor;
            this.init<CatalogoActualizacionPaquetes.RootObject>();
        }

        #endregion

        /// <summary>
        /// Empty: packages are written when the response is parsed, not here.
        /// </summary>
        public override void startUpdate()
        {
        }

        public override void webRequestParsedCallback()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionPaquetes.RootObject auxObject = (CatalogoActualizacionPaquetes.RootObject)rootObject;

                    // A null or empty retorno goes to processPackages with an empty list. That
                    // inserts nothing but still fires the callback.
                    if (auxObject != null && auxObject.retorno != null && auxObject.retorno.Count > 0)
                    {
                        // Only a loginDTH session whose client type is exactly "HIBRIDO" has its
                        // packages filtered. Every other session gets the full response.
                        if (Session.esCybenoTv == esCybenoTvState.loginDTH && Session.tipoClienteDTH.Equals("HIBRIDO"))
                        {
                            // The variable is declared null first so the delegate can refer to it.
                            // The delegate reads requestPaquetes.rootObject only when it runs,
                            // after the constructor has assigned the variable.
                            RequestObtenerPaquetesPostpagoDTH requestPaquetes = null;
                            requestPaquetes = new RequestObtenerPaquetesPostpagoDTH(Urls.getUrlObtenerPaquetesPospagoDTH(), delegate
                            {
                                // resultado starts empty. If the postpaid request returns nothing
                                // usable, no packages are written, but the callback still fires.
                                List<Retorno> resultado = new List<Retorno>();
                                if (requestPaquetes != null && requestPaquetes.rootObject != null)
                                {
                                    RequestObtenerPaquetesPostpagoDTH.RootObject obtenerPaquetesResult = (RequestObtenerPaquetesPostpagoDTH.RootObject)requestPaquetes.rootObject;
                                    if (obtenerPaquetesResult.paquetesDisponibles != null && obtenerPaquetesResult.paquetesDisponibles.Count > 0)
                                    {
                                        foreach (RequestObtenerPaquetesPostpagoDTH.PaquetesDisponible pq in obtenerPaquetesResult.paquetesDisponibles)
                                        {
                                            if (pq.palabraClave != null)
                                            {
                                                // The && applies before the ||, so a package matches
                                                // only when clave_credito is non-null and either
                                                // clave_credito or sms_cargo equals the keyword. For
                                                // example, with clave_credito "A", sms_cargo "B" and
                                                // keyword "B", it matches. With clave_credito null
                                                // it never matches, even by sms_cargo. The first
                                                // match in catalog order is taken.
                                                Retorno paqueteEncontrado = auxObject.retorno.FirstOrDefault(x => x.clave_credito != null && (!string.IsNullOrEmpty(x.clave_credito) && x.clave_credito.Equals(pq.palabraClave) || !string.IsNullOrEmpty(x.sms_cargo) && x.sms_cargo.Equals(pq.palabraClave)));
                                                if (paqueteEncontrado != null)
                                                {
                                                    // Two keywords that hit the same tcamtpaqueteid add
                                                    // it once. The result follows the order of
                                                    // paquetesDisponibles.
                                                    if (resultado.FirstOrDefault(x => x.tcamtpaqueteid == paqueteEncontrado.tcamtpaqueteid) == null)
                                                    {
                                                        resultado.Add(paqueteEncontrado);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // In this branch the packages are written and the callback fires
                                // only when the postpaid response arrives, after updateCompleted
                                // has already been set below.
                                processPackages(resultado);
                            }, this.loadingLabel);
                        }
                        else
                        {
                            processPackages(auxObject.retorno);
                        }
                    }
                    else
                    {
                        processPackages(new List<Retorno>());
                    }
                    // This is set as soon as the branch is dispatched. On the hybrid path it is
                    // set before any package is written.
                    updateCompleted = true;
                }
                catch (Exception)
                {
                    // The callback is still taken and run once, so the caller continues even when
                    // parsing or inserting throws. Packages inserted before the exception stay
                    // stored.
                    updateCompleted = false;
                    if (callback != null)
                    {
                        Action pendingCallback = callback;
                        callback = null;
                        pendingCallback();
                    }
                }
            }
            else
            {
                // A null rootObject is treated like an empty catalog: nothing is inserted and the
                // callback fires.
                processPackages(new List<Retorno>());
            }
        }

        /// <summary>
        /// Rows are inserted, not updated, and nothing is deleted first. A null subtype becomes 0.
        /// aplicaCompraDirecta is set to 1 only when tipo_compra_paquete is 1; any other value
        /// leaves the model's default. Bag links are inserted after their package, with the
        /// package's id.
        /// </summary>
        private void processPackages(List<Retorno> retorno)
        {
            foreach (Retorno itemRetorno in retorno)
            {
                PaquetesModel paquete = new PaquetesModel();
                paquete.codPaquete = itemRetorno.tcamtpaqueteid;
                paquete.codTipoPaquete = itemRetorno.tcamttipopaqueteid;
                paquete.subtipo = (itemRetorno.tcamtsubtipopaqueteid.HasValue) ? itemRetorno.tcamtsubtipopaqueteid.Value : 0;
                paquete.nombreSubtipo = itemRetorno.nombre_subtipo;
                paquete.nombre = itemRetorno.titulo;
                paquete.descripcion = itemRetorno.descripcion;
                paquete.precio = itemRetorno.precio;
                paquete.preciof = itemRetorno.preciof;
                paquete.orden = itemRetorno.orden;
                paquete.bolsa = itemRetorno.nivel_bolsa;
                paquete.ordenSubTipo = itemRetorno.orden_subtipo;
                paquete.aplicaCargoFactura = itemRetorno.sn_factura;
                if (itemRetorno.tipo_compra_paquete == 1)
                {
                    paquete.aplicaCompraDirecta = 1;
                }
                paquete.aplicaCompraRecurrente = itemRetorno.sn_recurrente;
                paquete.aplicaCompraRecurrenteyTarjetaCredito = itemRetorno.sn_recurrente_credito;
                paquete.aplicaCompraTercero = itemRetorno.sn_terceros;
                paquete.sms_cargo = itemRetorno.sms_cargo;
                paquete.clave_credito = itemRetorno.clave_credito;
                paquete.clave_factura = itemRetorno.clave_factura;
                paquete.clave_tercero = itemRetorno.clave_tercero;
                paquete.aplicaTarjetaCredito = itemRetorno.sn_credito;
                paquete.insert();

                if (itemRetorno.listadoBolsa != null && itemRetorno.listadoBolsa.Count > 0)
                {
                    foreach (ListadoBolsa itemBolsa in itemRetorno.listadoBolsa)
                    {
                        new PaquetesBolsaModel
                        {
                            codBolsa = itemBolsa.cod_bolsa,
                            codPaquete = itemRetorno.tcamtpaqueteid
                        }.insert();
                    }
                }
            }

            // The callback is cleared before it runs, so a call that comes back into this method
            // during the callback finds it null.
            if (callback != null)
            {
                Action pendingCallback = callback;
                callback = null;
                pendingCallback();
            }
        }

        /// <summary>
        /// A bag linked to a package; only cod_bolsa is stored.
        /// </summary>
        public class ListadoBolsa
        {
            public int tcamtpaqueteid { get; set; }
            public int tcamtbolsaid { get; set; }
            public int cod_bolsa { get; set; }
            public string nombre { get; set; }
            public ListadoBolsa()
            {
            }
        }
        /// <summary>
        /// One catalog package. The keyword fields clave_credito and sms_cargo drive the hybrid DTH
        /// matching.
        /// </summary>
        public class Retorno
        {
            public string areapais { get; set; }
            public string nombrepais { get; set; }
            public int tcamtpais { get; set; }
            public int tcamtcanalid { get; set; }
            public string sistemaoperativo { get; set; }
            public string nivel_so { get; set; }
            public int tcamttipopaqueteid { get; set; }
            public string nombretipopaquete { get; set; }
            public string descripciontipopaquete { get; set; }
            /// <summary>
            /// Nullable because a package may have no subtype; processPackages stores 0 in that
            /// case.
            /// </summary>
            public int? tcamtsubtipopaqueteid { get; set; }
            public string nombre_subtipo { get; set; }
            public int orden_subtipo { get; set; }
            public int tcamtpaqueteid { get; set; }
            public string titulo { get; set; }
            public string descripcion { get; set; }
            public string sms_cargo { get; set; }
            public double precio { get; set; }
            public string preciof { get; set; }
            public int nivel_bolsa { get; set; }
            public int orden { get; set; }
            public int sn_req_sub_tipo_paquete { get; set; }
            public string nombresubtipopaquete { get; set; }
            public int tipo_compra_paquete { get; set; }
            public int sn_recurrente { get; set; }
            public int sn_terceros { get; set; }
            public int sn_credito { get; set; }
            public int sn_recurrente_credito { get; set; }
            public int sn_factura { get; set; }
            public int listadoTotalBolsa { get; set; }
            public List<ListadoBolsa> listadoBolsa { get; set; }

            public string clave_tercero { get; set; }
            public string clave_factura { get; set; }
            public string clave_credito { get; set; }
            public Retorno()
            {
            }
        }

        /// <summary>
        /// The JSON envelope; retorno holds the packages.
        /// </summary>
        public class RootObject
        {
            public int registros { get; set; }
            public int codResultado { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
            public RootObject()
            {
            }
        }
    }
}
