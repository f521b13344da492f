/*
 * Upserts each product in the response with insertOrUpdate and deletes nothing first, so a product
 * missing from the response keeps its previous stored state. estado is 1 only for the exact,
 * case-sensitive string "ALTA" and 0 otherwise, including null. A non-numeric areaPais or coduso
 * throws, keeps the catalog entry and leaves the rows already written. webRequestParsedCallback
 * only fires the callback once.
 */
using System;
using System.Collections.Generic;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionProductos : RequestActualizacion
    {
        #region CONSTRUCTOR
        public CatalogoActualizacionProductos(string uri, Action callback) : base(uri, callback) { this.init<CatalogoActualizacionProductos.RootObject>(); }
        #endregion

        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionProductos.RootObject auxObject = (CatalogoActualizacionProductos.RootObject)rootObject;

                    if (auxObject != null && auxObject.retorno != null && auxObject.retorno.Count > 0)
                    {
                        // Each record is written as soon as it is read, so a failure halfway
                        // leaves the earlier products updated.
                        foreach (CatalogoActualizacionProductos.Retorno itemRetorno in auxObject.retorno)
                        {
                            new ProductosModel
                            {
                                nombre = itemRetorno.nombreProducto,
                                codPais = Int32.Parse(itemRetorno.areaPais),
                                codEquipo = Int32.Parse(itemRetorno.coduso),
                                estado = itemRetorno.estado != null && itemRetorno.estado.Equals("ALTA") ? 1 : 0
                            }.insertOrUpdate();
                        }
                    }
                    // An empty retorno counts as completed and deletes the catalog entry without
                    // touching any product.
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
        /// One product record; areaPais and coduso arrive as strings and must parse as integers.
        /// </summary>
        public class Retorno
        {
            public string tcElrevanProductoId { get; set; }
            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            public string nombreProducto { get; set; }
            public string estado { get; set; }
            public string coduso { get; set; }

            public Retorno()
            {
            }

        }

        /// <summary>
        /// The JSON envelope; retorno holds the products.
        /// </summary>
        public class RootObject
        {
            public int registros { get; set; }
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
