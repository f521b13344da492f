/*
 * Replaces the whole local server list with the entries from a server catalog. startUpdate wipes
 * every ServidoresModel row, with no country filter. It then inserts one row per retorno entry,
 * built from that entry's ip and tipo. The catalogo record is deleted after a pass without
 * exceptions, and webRequestParsedCallback notifies the caller once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionServidores : RequestActualizacion
    {
        public class Retorno
        {
            public string ip { get; set; }
            public string puerto { get; set; }
            public int tipo { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public CatalogoActualizacionServidores(string uri, Action callback)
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
                    var servidoresObject = (RootObject)rootObject;
                    // An empty retorno never reaches the delete. The device keeps its current
                    // servers instead of being left with none.
                    if (servidoresObject != null && servidoresObject.retorno != null && servidoresObject.retorno.Count > 0)
                    {
                        ServidoresModel.deleteAll();
                        foreach (var servidor in servidoresObject.retorno)
                        {
                            // Only ip goes through the constructor, and tipo is set afterwards.
                            // Other requests select servers by this type, as RequestCodigoCaptcha
                            // does with traerServidorTipo.
                            ServidoresModel sm = new ServidoresModel(servidor.ip);
                            sm.tipo = servidor.tipo;

                            sm.insert();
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
