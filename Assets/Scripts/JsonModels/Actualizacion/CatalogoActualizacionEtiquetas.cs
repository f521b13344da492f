/*
 * Replaces the stored labels for one screen, country and channel with the labels in a parsed
 * response. startUpdate first builds EtiquetasModel objects in memory, one for each product entry
 * of each usable record, and only then deletes the old labels and inserts the new ones. Records
 * are skipped when their screen id is 0, when PantallaModel does not know the screen, or when they
 * have no product list. webRequestParsedCallback only fires the callback once; the catalog entry
 * is deleted only after a pass with no exception.
 */
using System;
using System.Collections.Generic;
using Scripts.DataModels;
using Scripts.Data;

namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionEtiquetas : RequestActualizacion
    {
        public CatalogoActualizacionEtiquetas(string uri, Action callback) : base(uri, callback) { this.init<CatalogoActualizacionEtiquetas.RootObject>(); }

        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    CatalogoActualizacionEtiquetas.RootObject auxObject = (CatalogoActualizacionEtiquetas.RootObject)rootObject;

                    if (auxObject != null && auxObject.retorno != null && auxObject.retorno.Count > 0)
                    {
                        // The existing labels are removed using the first record's screen, country
                        // and channel, so every record in one response is assumed to share them.
                        // The channel is 0 for "ELREVAN", compared without case, and 1 for anything
                        // else. If areapais is not numeric, the exception is thrown before
                        // anything is deleted.
                        List<EtiquetasModel> nuevas = new List<EtiquetasModel>();
                        foreach (Retorno etiqueta in auxObject.retorno)
                        {
                            // A record with screen id 0 contributes no labels.
                            if (etiqueta.id_dispositivo_pantalla != 0)
                            {
                                if (!PantallaModel.exists(etiqueta.id_dispositivo_pantalla))
                                {
                                    continue;
                                }

                                if (etiqueta.listadoProducto == null)
                                {
                                    continue;
                                }

                                foreach (ListadoProducto detalle in etiqueta.listadoProducto)
                                {
                                    // The id_dispositivo check sits inside the product loop, so a
                                    // record without it adds nothing, yet it still goes through
                                    // the loop.
                                    if (etiqueta.id_dispositivo != null)
                                    {
                                        // Each product entry gives its own label. The label shares
                                        // the record's code, name, screen and channel, and takes
                                        // its text and order from the entry. orden is parsed only
                                        // when the text is not blank: text "  " with orden "x"
                                        // gives 0 without parsing. A null nombrecanal throws here
                                        // and ends the pass in the catch.
                                        nuevas.Add(new EtiquetasModel
                                        {
                                            codEtiqueta = Int32.Parse(etiqueta.id_dispositivo),
                                            codPais = Int32.Parse(etiqueta.areapais),
                                            valor = detalle.etiqueta,
                                            orden = (detalle.etiqueta != null && detalle.etiqueta.Trim().Length > 0) ? Int32.Parse(detalle.orden) : 0,
                                            codEquipo = detalle.cod_uso,
                                            nombre = etiqueta.nombre,
                                            nombrePantalla = etiqueta.nombrepantalla,
                                            codPantalla = etiqueta.id_dispositivo_pantalla,
                                            canal = (etiqueta.nombrecanal.ToUpperInvariant().Equals("ELREVAN") ? 0 : 1),
                                            activoLateral = etiqueta.activoLateral,
                                            activo = etiqueta.activo
                                        });
                                    }
                                }
                            }
                        }
                        // This delete also runs when nuevas is empty, for example when every
                        // record's screen is unknown. In that case the first record's screen is
                        // left with no labels.
                        EtiquetasModel.deleteAll(auxObject.retorno[0].nombrepantalla, Int32.Parse(auxObject.retorno[0].areapais), auxObject.retorno[0].nombrecanal.ToUpperInvariant().Equals("ELREVAN") ? 0 : 1);
                        foreach (EtiquetasModel nueva in nuevas)
                        {
                            // insertOrUpdate is used, so two entries with the same key are merged
                            // by the model rather than duplicated here.
                            nueva.insertOrUpdate();
                        }
                    }
                    // A bad record throws before the old labels are deleted; a store failure
                    // partway leaves the labels already inserted in place, but the catalog entry
                    // is kept so the update runs again.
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

        /// <summary>
        /// The callback is cleared only when it was set, and it is cleared after it has run.
        /// </summary>
        public override void webRequestParsedCallback()
        {
            if (callback != null)
            {
                callback();
                callback = null;
            }
        }

        /// <summary>
        /// One product entry of a label record. Only cod_uso, etiqueta and orden are stored; orden
        /// arrives as a string.
        /// </summary>
        public class ListadoProducto
        {
            public int tcamtproductoid { get; set; }
            public int cod_uso { get; set; }
            public string etiqueta { get; set; }
            public string orden { get; set; }
            public ListadoProducto()
            {
            }

        }

        /// <summary>
        /// The JSON envelope; retorno holds the label records.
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

        /// <summary>
        /// A label record. areapais and id_dispositivo are strings that must parse as integers.
        /// </summary>
        public class Retorno
        {
            public int tcamtpais { get; set; }
            public string areapais { get; set; }
            public string nombrecanal { get; set; }
            public int tcamtpantallaid { get; set; }
            public int id_dispositivo_pantalla { get; set; }
            public string nombrepantalla { get; set; }
            public int tcamtopetid { get; set; }
            public string id_dispositivo { get; set; }
            public string nombre { get; set; }
            public string etiqueta { get; set; }
            public string tipo { get; set; }
            public string activo { get; set; }
            public string activoLateral { get; set; }
            public List<ListadoProducto> listadoProducto { get; set; }
            public int cantListadoProducto { get; set; }
            public Retorno()
            {
            }

        }
    }
}
