/*
 * Reads one configuration record from a parsed response and copies its password rules and area
 * into the country settings through PaisesModel.actualizarConfiguracion. The constructor passes
 * RootObject to init, and startUpdate casts rootObject back to that same type.
 * webRequestParsedCallback only fires the stored callback and then clears it; all writing happens
 * in startUpdate. The catalog entry is deleted when the pass completes and kept when it throws.
 */
using System;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionConfiguraciones : RequestActualizacion
    {
        public CatalogoActualizacionConfiguraciones(string uri, Action callback) : base(uri, callback) { this.init<CatalogoActualizacionConfiguraciones.RootObject>(); }

        /// <summary>
        /// The callback is cleared after it runs, so a second parse notification does nothing.
        /// </summary>
        public override void webRequestParsedCallback()
        {
            if (callback != null)
            {
                callback();
            }
            callback = null;
        }

        /// <summary>
        /// When rootObject is null, nothing here sets updateCompleted, so whether the catalog entry
        /// is deleted depends on the value it already holds.
        /// </summary>
        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionConfiguraciones.RootObject auxObject = (CatalogoActualizacionConfiguraciones.RootObject)rootObject;

                    // A response with no retorno still counts as completed: the catalog entry is
                    // deleted and the stored configuration is left unchanged.
                    if (auxObject != null && auxObject.retorno != null)
                    {
                        // Each check below copies only a nonzero value, and the default is also 0,
                        // so every local ends up equal to its field. For example,
                        // clave_longitud_min 8 gives l_min 8, and 0 gives 0.
                        int sn_num = 0;
                        int sn_letra = 0;
                        int sn_mayus = 0;
                        int sn_minus = 0;
                        int sn_espec = 0;
                        int l_min = 0;
                        int l_max = 0;

                        // A missing area is passed on as the string "0" rather than null.
                        string area = "0";

                        if (auxObject.retorno.clave_requiere_numero != 0)
                        {
                            sn_num = auxObject.retorno.clave_requiere_numero;
                        }
                        if (auxObject.retorno.clave_requiere_letra != 0)
                        {
                            sn_letra = auxObject.retorno.clave_requiere_letra;
                        }
                        if (auxObject.retorno.clave_requiere_mayuscula != 0)
                        {
                            sn_mayus = auxObject.retorno.clave_requiere_mayuscula;
                        }
                        if (auxObject.retorno.clave_requiere_especial != 0)
                        {
                            sn_espec = auxObject.retorno.clave_requiere_especial;
                        }
                        if (auxObject.retorno.clave_longitud_min != 0)
                        {
                            l_min = auxObject.retorno.clave_longitud_min;
                        }
                        if (auxObject.retorno.clave_requiere_minuscula != 0)
                        {
                            sn_minus = auxObject.retorno.clave_requiere_minuscula;
                        }
                        if (auxObject.retorno.clave_longitud_max != 0)
                        {
                            l_max = auxObject.retorno.clave_longitud_max;
                        }
                        if (auxObject.retorno.area != null)
                        {
                            area = auxObject.retorno.area;
                        }

                        // The arguments go in this order: number, letter, uppercase, lowercase,
                        // special, minimum length, maximum length, area. sn_minus is read after
                        // l_min above but is passed fourth.
                        PaisesModel.actualizarConfiguracion(sn_num, sn_letra, sn_mayus, sn_minus, sn_espec, l_min, l_max, area);
                    }
                    updateCompleted = true;
                }
                catch (Exception)
                {
                    // Any exception, including a failed cast of rootObject, keeps the catalog
                    // entry so the update can run again.
                    updateCompleted = false;
                }
            }
            if (updateCompleted)
            {
                catalogo.delete();
            }
        }

        /// <summary>
        /// The JSON envelope; only retorno is read by startUpdate.
        /// </summary>
        public class RootObject
        {
            public int cod_error { get; set; }
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public Retorno retorno { get; set; }
            public RootObject()
            {
            }

        }
        /// <summary>
        /// A single configuration record. Only the password-rule fields and area are passed on to
        /// PaisesModel.
        /// </summary>
        public class Retorno
        {
            public int intentos_fallidos { get; set; }
            public int ciclo_cambio_clave { get; set; }
            public int max_historico_clave { get; set; }
            public int tiempo_reciclaje_clave { get; set; }
            public int clave_requiere_numero { get; set; }
            public int clave_requiere_letra { get; set; }
            public int clave_requiere_mayuscula { get; set; }
            public int clave_requiere_minuscula { get; set; }
            public int clave_requiere_especial { get; set; }
            public int clave_longitud_min { get; set; }
            public int clave_longitud_max { get; set; }
            public string area { get; set; }
            public Retorno()
            {
            }

        }

    }
}
