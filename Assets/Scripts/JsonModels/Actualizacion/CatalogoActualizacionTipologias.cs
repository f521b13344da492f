/*
 * Rebuilds the stored tree of typology nodes for the catalog's country from a nested server
 * response. startUpdate passes each top-level entry to insertParent and insertChild. Together they
 * flatten the tree into one list in depth-first order and turn every node into a TipologiaModel.
 * Only after the whole tree converts does startUpdate delete the country's rows and insert the
 * list, so a conversion error leaves the old tree in place. A pass without exceptions deletes the
 * catalogo record, and webRequestParsedCallback notifies the caller once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionTipologias : RequestActualizacion
    {
        public class Retorno
        {
            public string area { get; set; }
            public string nombre { get; set; }
            public int tcamtproductoid { get; set; }
            public int cod_uso { get; set; }
            public string nombreProducto { get; set; }
            public int orden { get; set; }
            public int tcamtnodostipoid { get; set; }
            public string nombreNodo { get; set; }
            public int cnt_nodos { get; set; }
            public string tcamtnodospadreid { get; set; }
            public string tcamttipologiaid { get; set; }
            public string mascara { get; set; }
            /// <summary>
            /// Children use the same Retorno shape, so nesting can go to any depth. Each level is
            /// handled by one more insertChild recursion.
            /// </summary>
            public List<Retorno> nodosHijos { get; set; }
            public string sn_habilitado { get; set; }
            public string sn_obligatorio { get; set; }
            public string etiqueta { get; set; }
            public string longitud { get; set; }
            
            public string sn_habilitado2 { get; set; }
            public string sn_obligatorio2 { get; set; }
            public string etiqueta2 { get; set; }
            public string longitud2 { get; set; }

            public bool tieneTipologia { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public CatalogoActualizacionTipologias(string uri, Action callback)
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
                    var tipologias = (RootObject)rootObject;
                    if (tipologias != null && tipologias.retorno != null && tipologias.retorno.Count > 0)
                    {
                        var nuevos = new List<TipologiaModel>();
                        // For example, a root A whose children are B, which has a child C, and D
                        // is flattened to A, B, C, D.
                        foreach (var t in tipologias.retorno)
                        {
                            insertParent(t, nuevos);
                            insertChild(t.nodosHijos, nuevos);
                        }
                        // After flattening, the tree survives only through each row's codPadre.
                        // Every node at every depth replaces the country's rows in a single pass.
                        TipologiaModel.deleteAll(catalogo.codPais);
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

        /// <summary>
        /// Builds one node's row and adds it to nuevos. Optional numeric fields may arrive blank and then become 0; a
        /// null field throws.
        /// </summary>
        private void insertParent(Retorno t, List<TipologiaModel> nuevos)
        {
            TipologiaModel pm = new TipologiaModel();
            pm.codConsulta = t.tcamtnodostipoid;
            // codEquipo takes the node's cod_uso value.
            pm.codEquipo = t.cod_uso;
            // A blank parent id is stored as 0: "  " trims to length 0 and gives 0, while "12"
            // gives 12.
            pm.codPadre = t.tcamtnodospadreid.Trim().Length == 0 ? 0 : int.Parse(t.tcamtnodospadreid);
            pm.codPais = catalogo.codPais;
            pm.nombre = t.nombreNodo;
            
            pm.opcion1Etiqueta = t.etiqueta;
            // The fields without a suffix (etiqueta, sn_habilitado, longitud, sn_obligatorio) fill
            // the opcion1 settings. The fields ending in 2 fill opcion2. Text such as "abc" fails
            // int.Parse and aborts the whole update.
            pm.opcion1Habilitado = t.sn_habilitado.Trim().Length > 0 ? int.Parse(t.sn_habilitado) : 0;
            pm.opcion1Longitud = t.longitud.Trim().Length > 0 ? int.Parse(t.longitud) : 0;
            pm.opcion1Obligatorio = t.sn_obligatorio.Trim().Length > 0 ? int.Parse(t.sn_obligatorio) : 0;

            pm.opcion2Etiqueta = t.etiqueta2;
            pm.opcion2Habilitado = t.sn_habilitado2.Trim().Length > 0 ? int.Parse(t.sn_habilitado2) : 0;
            pm.opcion2Longitud = t.longitud2.Trim().Length > 0 ? int.Parse(t.longitud2) : 0;
            pm.opcion2Obligatorio = t.sn_obligatorio2.Trim().Length > 0 ? int.Parse(t.sn_obligatorio2) : 0;
            
            pm.orden = t.orden;
            // A blank tipologia id is stored as 0, the same way as the parent id.
            pm.tipologiaId = t.tcamttipologiaid.Trim().Length > 0 ? int.Parse(t.tcamttipologiaid) : 0;
            nuevos.Add(pm);
        }

        /// <summary>
        /// Walks the children depth-first, so a parent is always listed before its descendants. A
        /// null child list throws and fails the update.
        /// </summary>
        private void insertChild(List<Retorno> child, List<TipologiaModel> nuevos)
        {
            // Recursion ends at nodes whose nodosHijos list is empty. Its depth equals the depth
            // of the tree.
            foreach (var t in child)
            {
                insertParent(t, nuevos);
                insertChild(t.nodosHijos, nuevos);
            }
        }
    }
}
