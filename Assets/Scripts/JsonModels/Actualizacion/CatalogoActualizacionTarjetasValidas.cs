/*
 * Replaces the stored list of accepted credit cards for the catalog's country. startUpdate
 * converts every retorno entry into a TarjetasModel, including the card id, state flag and digit
 * limits. Only then does it delete the country's cards and insert the new ones. The catalogo
 * record is deleted after a pass without exceptions, and webRequestParsedCallback notifies the
 * caller once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;
namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionTarjetasValidas : RequestActualizacion
    {
        public class Retorno
        {
            public string areapais { get; set; }
            public string nombrepais { get; set; }
            public string tcamttarjetacreditoid { get; set; }
            public string nombre { get; set; }
            public string estado { get; set; }
            public string longitud_tarjeta { get; set; }
            public string longitud_cvv { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public CatalogoActualizacionTarjetasValidas(string uri, Action callback)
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
                    var tarjetasObject = (RootObject)rootObject;
                    // A missing or empty list leaves the stored cards untouched. The catalogo
                    // record is still removed.
                    if (tarjetasObject != null && tarjetasObject.retorno != null && tarjetasObject.retorno.Count > 0)
                    {
                        var nuevos = new List<TarjetasModel>();
                        foreach (var tarjeta in tarjetasObject.retorno)
                        {
                            TarjetasModel tm = new TarjetasModel();
                            tm.codPais = catalogo.codPais;
                            tm.codTarjeta = int.Parse(tarjeta.tcamttarjetacreditoid);
                            tm.nombre = tarjeta.nombre;
                            // Only the exact text "ALTA" marks a card as 1. Any other value gives
                            // 0, and a null estado throws.
                            tm.estado = tarjeta.estado.Equals("ALTA") ? 1 : 0;
                            // The card and CVV lengths arrive as strings; for example, "16" and
                            // "3" give 16 and 3. Blank or non-numeric text throws before the old
                            // cards are deleted.
                            tm.maxNumero = int.Parse(tarjeta.longitud_tarjeta);
                            tm.maxCVV = int.Parse(tarjeta.longitud_cvv);
                            nuevos.Add(tm);
                        }
                        // Cards for the country are replaced wholesale. A card missing from the
                        // response is removed locally.
                        TarjetasModel.deleteAll(catalogo.codPais);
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
