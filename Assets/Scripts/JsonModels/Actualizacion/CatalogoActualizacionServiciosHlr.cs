/*
 * Replaces the stored HLR service list for the catalog's country with the services returned by the
 * server. startUpdate converts every retorno entry into a ServiciosModel first. Only then does it
 * delete the country's rows and insert the new ones. The catalogo record is deleted after a pass
 * without exceptions, and webRequestParsedCallback notifies the caller once.
 */
using System;
using System.Collections.Generic;
using Scripts.Data;
using Scripts.DataModels;
using iBoxDB.LocalServer;
namespace Scripts.JsonModels.Actualizacion
{
    public class CatalogoActualizacionServiciosHlr : RequestActualizacion
    {
        public class Retorno
        {
            public string tcamtserviciohlrid { get; set; }
            public string areaPais { get; set; }
            public string nombrePais { get; set; }
            public string codigoServicio { get; set; }
            public string descripcionServicio { get; set; }
            public string nombreServicio { get; set; }
            public string accion { get; set; }
        }


        public class RootObject
        {
            public int registros { get; set; }
            public string estado { get; set; }
            public string descripcionError { get; set; }
            public string fecha { get; set; }
            public List<Retorno> retorno { get; set; }
        }

        public CatalogoActualizacionServiciosHlr(string uri, Action callback)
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
                    var servicios_hlr = (RootObject)rootObject;
                    // A missing or empty list skips the replacement, so the stored services stay
                    // as they are. The catalogo record is still removed.
                    if (servicios_hlr != null && servicios_hlr.retorno != null && servicios_hlr.retorno.Count > 0)
                    {
                        var nuevos = new List<ServiciosModel>();
                        foreach (var servicio_hlr in servicios_hlr.retorno)
                        {
                            ServiciosModel sm = new ServiciosModel();
                            // accion and the service id arrive as strings; a non-numeric value
                            // throws and aborts the update before anything is deleted.
                            sm.accion = int.Parse(servicio_hlr.accion);
                            sm.codPais = catalogo.codPais;
                            // codServicio comes from the numeric catalog id, while codigo below
                            // keeps the service's own text code. For example, an id of "15"
                            // becomes 15.
                            sm.codServicio = int.Parse(servicio_hlr.tcamtserviciohlrid);
                            sm.nombre = servicio_hlr.nombreServicio;
                            sm.descripcion = servicio_hlr.descripcionServicio;
                            // Each inserted service starts with estado 0 and with activo and
                            // visible set to 1, whatever its state was before.
                            sm.estado = 0;
                            sm.activo = 1;
                            sm.codigo = servicio_hlr.codigoServicio;
                            sm.visible = 1;
                            nuevos.Add(sm);
                        }
                        // The list is replaced, not merged. Services missing from this response
                        // disappear from local storage for the country.
                        ServiciosModel.deleteAll(catalogo.codPais);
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
