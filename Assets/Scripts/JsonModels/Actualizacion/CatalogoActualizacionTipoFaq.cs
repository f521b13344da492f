/*
 * Replaces the stored FAQ types for the catalog's country with those returned by the server.
 * startUpdate converts each retorno entry into a TipoOpcionesModel holding the type id, name and
 * numeric view type. Only then does it delete the country's rows and insert the new ones. The
 * catalogo record is deleted after a pass without exceptions, and webRequestParsedCallback
 * notifies the caller once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;
namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionTipoFaq : RequestActualizacion
    {

        public class Retorno
        {
            public int tcamtpais { get; set; }
            public string areapais { get; set; }
            public int tcamtfaqtipoid { get; set; }
            public string nombretipo { get; set; }
            public string tipo_vista { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public CatalogoActualizacionTipoFaq(string uri, Action callback)
            : base(uri, callback, string.Empty)
        {
            init<RootObject>();
        }

        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    var tipoFaq = (RootObject)rootObject;
                    // A missing or empty list keeps the stored FAQ types. The catalogo record is
                    // still removed.
                    if (tipoFaq != null && tipoFaq.retorno != null && tipoFaq.retorno.Count > 0)
                    {
                        var nuevos = new List<TipoOpcionesModel>();
                        foreach (var t in tipoFaq.retorno)
                        {
                            TipoOpcionesModel pm = new TipoOpcionesModel();
                            // The stored country is catalogo.codPais, not the tcamtpais value in
                            // the entry.
                            pm.codPais = catalogo.codPais;
                            pm.codTipoOpcion = t.tcamtfaqtipoid;
                            pm.nombre = t.nombretipo;
                            // tipo_vista is sent as text; a non-numeric value throws before the old
                            // rows are deleted.
                            pm.tipo = int.Parse(t.tipo_vista);
                            nuevos.Add(pm);
                        }
                        // The rows are replaced, not merged, so a type absent from the response
                        // disappears locally.
                        TipoOpcionesModel.deleteAll(catalogo.codPais);
                        foreach (var nuevo in nuevos)
                        {
                            nuevo.insert();
                        }
                    }
                    updateCompleted = true;
                }
                catch (Exception e)
                {
                    updateCompleted = false;
                }
            }
            //en caso de éxito eliminar el cátalogo
            if (updateCompleted)
                catalogo.delete();
        }

        public override void webRequestParsedCallback()
        {//se ejecuta on main thread
            if (callback != null)
            {
                callback();
                // Clearing callback means a second call does not notify the caller again.
                callback = null;
            }
        }

    }
}
