/*
 * Replaces the stored social network links for the catalog's country with the list the server
 * returns. startUpdate clears every RedesModel row for catalogo.codPais and inserts one row per
 * retorno entry, copying its id, name, image URL and link. The catalogo record is deleted after a
 * pass without exceptions. webRequestParsedCallback then runs the caller's callback once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;
namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionRedesSociales : RequestActualizacion
    {
        public class Retorno
        {
            public string area { get; set; }
            public string nombre { get; set; }
            public int tcamtredesid { get; set; }
            public string nombre_red { get; set; }
            public string descripcion { get; set; }
            public string url_imagen { get; set; }
            public string url { get; set; }
        }

        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public CatalogoActualizacionRedesSociales(string uri, Action callback)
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
                    var redesSociales = (RootObject)rootObject;
                    // The count check means an empty list keeps the stored links rather than
                    // clearing them. The update is still marked complete.
                    if (redesSociales != null && redesSociales.retorno != null && redesSociales.retorno.Count > 0)
                    {
                        // The old rows are removed before the loop starts, and the loop parses no
                        // text. Any exception can therefore only come from the model calls
                        // themselves.
                        RedesModel.deleteAll(catalogo.codPais);
                        foreach (var redSocial in redesSociales.retorno)
                        {
                            RedesModel rm = new RedesModel();
                            // The country on each row comes from catalogo, not from the entry's
                            // area or nombre fields.
                            rm.idRed = redSocial.tcamtredesid;
                            rm.nombre = redSocial.nombre_red;
                            rm.imagen = redSocial.url_imagen;
                            rm.link = redSocial.url;
                            rm.codPais = catalogo.codPais;
                            rm.insert();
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
