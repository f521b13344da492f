/*
 * Rebuilds the FAQ option tree for one channel from a parsed response. Each top-level record
 * becomes a TipoOpcionesModel row plus an OpcionesModel node whose parent is the negated type id.
 * insertarNodo then walks listadoHijos recursively and writes every node with insertOrUpdate under
 * the channel given to the constructor. Before this, the children of the first record's negated
 * type and country are deleted for that channel. The catalog entry is deleted only when the whole
 * pass ends without an exception.
 */
using System;
using System.Collections.Generic;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionFaq : RequestActualizacion
    {
        /// <summary>
        /// The channel defaults to 0. It scopes the deleteChild call and is stored on every option
        /// node written.
        /// </summary>
        private readonly int canal;

        public CatalogoActualizacionFaq(string uri, Action callback, int canal = 0) : base(uri, callback)
        {
            this.canal = canal;
            // canal is assigned before init, so it is already set for any later parsing or update.
            this.init<CatalogoActualizacionFaq.RootObject>();
        }


        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionFaq.RootObject auxObject = (CatalogoActualizacionFaq.RootObject)rootObject;

                    if (auxObject != null && auxObject.retorno != null && auxObject.retorno.Count > 0)
                    {
                        // The type id is negated. Type 3 gives -3, the same value used below as
                        // tcamtfaqid_padre for top-level nodes, so the delete covers the nodes of
                        // that type. Only the first record's type and country are cleared; records
                        // of other types are not cleared first.
                        int codTipoOpcion = -1 * auxObject.retorno[0].tcamtfaqtipoid;
                        int codPais = Int32.Parse(auxObject.retorno[0].areapais);

                        OpcionesModel.deleteChild(codTipoOpcion, codPais, this.canal);
                    }
                    // The loop reads rootObject again. If retorno is null, it passes the check
                    // above but throws here, so the pass ends in the catch with updateCompleted
                    // false.
                    foreach (CatalogoActualizacionFaq.Retorno itemRetorno in ((CatalogoActualizacionFaq.RootObject)rootObject).retorno)
                    {
                        // A blank name skips the record's type row, its node and its whole
                        // subtree. A null name throws and ends the pass.
                        if (itemRetorno == null || itemRetorno.nombre.Trim().Length == 0)
                        {
                            continue;
                        }
                        // The type row uses insert, not insertOrUpdate.
                        new TipoOpcionesModel
                        {
                            codTipoOpcion = itemRetorno.tcamtfaqtipoid,
                            codPais = Int32.Parse(itemRetorno.areapais),
                            nombre = itemRetorno.nombre,
                            tipo = itemRetorno.tipo_vista
                        }.insert();

                        // The record is copied into a ListadoHijo so the top-level node goes
                        // through the same recursion as its children. Only this copy gets its
                        // parent set here; deeper nodes keep the tcamtfaqid_padre from the JSON.
                        CatalogoActualizacionFaq.ListadoHijo rootHijo = new CatalogoActualizacionFaq.ListadoHijo
                        {
                            tcamtfaqid = itemRetorno.tcamtfaqid,
                            areapais = itemRetorno.areapais,
                            nombre = itemRetorno.nombre,
                            descripcion = itemRetorno.descripcion,
                            tipo_vista = itemRetorno.tipo_vista,
                            tcamtfaqid_padre = -1 * itemRetorno.tcamtfaqtipoid,
                            listadoTotalHijos = itemRetorno.listadoTotalHijos,
                            listadoHijos = itemRetorno.listadoHijos,
                            latitud = itemRetorno.latitud,
                            longitud = itemRetorno.longitud,
                            orden = itemRetorno.orden
                        };

                        insertarNodo(rootHijo, canal);
                    }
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
        /// Writes depth first, each parent before its children, so the recursion goes as deep as
        /// the tree. Null coordinates are stored as empty strings. Each node parses its own
        /// areapais: a non-numeric value throws and stops the pass, and the nodes already written
        /// stay in place.
        /// </summary>
        private void insertarNodo(CatalogoActualizacionFaq.ListadoHijo nodo, int canal)
        {
            new OpcionesModel
            {
                codOpcion = nodo.tcamtfaqid,
                opcionPadre = nodo.tcamtfaqid_padre,
                etiqueta = nodo.nombre,
                descripcion = nodo.descripcion,
                tipo = nodo.tipo_vista,
                codPais = Int32.Parse(nodo.areapais),
                latitud = nodo.latitud == null ? string.Empty : nodo.latitud,
                longitud = nodo.longitud == null ? string.Empty : nodo.longitud,
                orden = nodo.orden,
                canal = canal,
            }.insertOrUpdate();

            if (nodo.listadoHijos != null && nodo.listadoHijos.Count > 0)
            {
                foreach (CatalogoActualizacionFaq.ListadoHijo item in nodo.listadoHijos)
                {
                    insertarNodo(item, canal);
                }
            }
        }

        /// <summary>
        /// A tree node. listadoHijos nests the same type, and tcamtfaqid_padre links each node to
        /// its parent option.
        /// </summary>
        public class ListadoHijo
        {
            public string areapais { get; set; }
            public string nombrepais { get; set; }
            public int tcamtfaqtipoid { get; set; }
            public string nombretipo { get; set; }
            public int tcamtfaqid { get; set; }
            public int tcamtfaqid_padre { get; set; }
            public string nombre { get; set; }
            public string descripcion { get; set; }
            public int tipo_vista { get; set; }
            public int listadoTotalHijos { get; set; }
            public int orden { get; set; }
            public string latitud { get; set; }
            public string longitud { get; set; }
            public List<CatalogoActualizacionFaq.ListadoHijo> listadoHijos { get; set; }

            public ListadoHijo()
            {
            }
        }

        /// <summary>
        /// A top-level FAQ record. It has no parent field, because its parent is derived from
        /// tcamtfaqtipoid.
        /// </summary>
        public class Retorno
        {
            public string areapais { get; set; }
            public string nombrepais { get; set; }
            public int tcamtfaqtipoid { get; set; }
            public string nombretipo { get; set; }
            public int tcamtfaqid { get; set; }
            public string nombre { get; set; }
            public string descripcion { get; set; }
            public int tipo_vista { get; set; }
            public int listadoTotalHijos { get; set; }
            public int orden { get; set; }
            public string latitud { get; set; }
            public string longitud { get; set; }
            public List<CatalogoActualizacionFaq.ListadoHijo> listadoHijos { get; set; }

            public Retorno()
            {
            }
        }

        /// <summary>
        /// The JSON envelope; retorno holds the top-level records.
        /// </summary>
        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<CatalogoActualizacionFaq.Retorno> retorno { get; set; }

            public RootObject()
            {
            }
        }
    }
}
