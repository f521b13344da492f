/*
 * Replaces the stored recharge amounts for the catalog's country with those in a parsed response.
 * All RecargasModel objects are built before deleteAll runs, so a non-numeric tcamtrecargaid
 * throws before anything is removed. The country comes from catalogo.codPais, not from the
 * response. webRequestParsedCallback only fires the callback once.
 */
using System;
using System.Collections.Generic;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionMontosRecarga : RequestActualizacion
    {
        public CatalogoActualizacionMontosRecarga(string uri, Action callback) : base(uri, callback) { this.init<CatalogoActualizacionMontosRecarga.RootObject>(); }


        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionMontosRecarga.RootObject auxObject = (CatalogoActualizacionMontosRecarga.RootObject)rootObject;

                    if (auxObject != null && auxObject.retorno != null && auxObject.retorno.Count > 0)
                    {
                        List<RecargasModel> nuevos = new List<RecargasModel>();
                        foreach (CatalogoActualizacionMontosRecarga.Retorno itemRetorno in auxObject.retorno)
                        {
                            // monto is kept as the string received, for example "10.00". Only
                            // tcamtrecargaid is parsed.
                            nuevos.Add(new RecargasModel
                            {
                                codPais = catalogo.codPais,
                                codMonto = Int32.Parse(itemRetorno.tcamtrecargaid),
                                monto = itemRetorno.montoRecarga
                            });

                        }
                        // The delete happens after every record has parsed. A failure during the
                        // inserts leaves only the amounts inserted so far and keeps the catalog
                        // entry.
                        RecargasModel.deleteAll(catalogo.codPais);
                        foreach (RecargasModel nuevo in nuevos)
                        {
                            nuevo.insert();
                        }
                    }
                    // An empty retorno still counts as completed and leaves the old amounts
                    // stored.
                    updateCompleted = true;
                }
                catch (Exception)
                {
                    updateCompleted = false;
                }
            }

            if (updateCompleted)
            {
                catalogo.delete();
            }
        }

        public override void webRequestParsedCallback()
        {
            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        /// <summary>
        /// One recharge amount. Every field is a string, and only the id and amount are stored.
        /// </summary>
        public class Retorno
        {
            public string tcamtrecargaid { get; set; }
            public string nombrePais { get; set; }
            public string areaPais { get; set; }
            public string montoRecarga { get; set; }
            public string caduca { get; set; }
            public string inicio { get; set; }
            public string fin { get; set; }
            public Retorno()
            {
            }
        }

        /// <summary>
        /// The JSON envelope; retorno holds the amounts.
        /// </summary>
        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

    }
}
