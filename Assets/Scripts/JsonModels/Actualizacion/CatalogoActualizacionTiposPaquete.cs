/*
 * Replaces the stored package types for the catalog's country, including their images. startUpdate
 * decodes each entry's base64 image and builds a TiposPaqueteModel with the id, name, description
 * and order. Only then does it delete the country's rows and insert the new ones. The catalogo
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
    public class CatalogoActualizacionTiposPaquete : RequestActualizacion
    {
        public class Retorno
        {
            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            public string tcElrevanTipoPaqueteId { get; set; }
            public string nombre { get; set; }
            public string descripcion { get; set; }
            public string nombreCanal { get; set; }
            public string img64 { get; set; }
            public int orden { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public int codResultado { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public CatalogoActualizacionTiposPaquete(string uri, Action callback)
            : base(uri, callback, string.Empty)
        {
            init<RootObject>();
        }

        public bool isDone { get; private set; }

        public float progress { get; private set; }

        public override void startUpdate()
        {
            if (rootObject != null)
            {
                try
                {
                    var tiposPaquete = (RootObject)rootObject;
                    // A missing or empty list keeps the stored package types. The catalogo record
                    // is still removed.
                    if (tiposPaquete != null && tiposPaquete.retorno != null && tiposPaquete.retorno.Count > 0)
                    {
                        var nuevos = new List<TiposPaqueteModel>();
                        foreach (var tipoPaquete in tiposPaquete.retorno)
                        {
                            byte[] imageBytes = null;
                            // A missing or blank img64 leaves image null. Otherwise the text is
                            // base64-decoded, and malformed base64 throws FormatException,
                            // aborting the update before any row is deleted.
                            if (tipoPaquete.img64 != null && tipoPaquete.img64.Trim().Length > 0)
                            {
                                imageBytes = Convert.FromBase64String(tipoPaquete.img64);
                            }
                            var tpm = new TiposPaqueteModel();
                            tpm.codPais = catalogo.codPais;
                            // The id arrives as text, so a non-numeric id throws and the old rows
                            // stay.
                            tpm.codTipoPaquete = int.Parse(tipoPaquete.tcElrevanTipoPaqueteId);
                            // A null description is stored as an empty string, while nombre is
                            // copied as it is, null included.
                            tpm.descripcion = tipoPaquete.descripcion == null? string.Empty : tipoPaquete.descripcion;
                            tpm.nombre = tipoPaquete.nombre;
                            tpm.image = imageBytes;
                            tpm.orden = tipoPaquete.orden;
                            nuevos.Add(tpm);
                        }
                        // The rows are replaced, not merged, so a package type absent from the
                        // response disappears locally.
                        TiposPaqueteModel.deleteAll(catalogo.codPais);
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
        {//se ejecuta en main thread.
            if (callback != null)
            {
                callback();
                // Clearing callback means a second call does not notify the caller again.
                callback = null;
            }
        }

    }
}
