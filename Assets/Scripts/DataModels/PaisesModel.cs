/*
 * Stores per-country settings in the local iBoxDB "paises" table, keyed by codPais, and reads them
 * back as a whole record, the active list, a password-rule table or a single maximum. Each method
 * takes the shared connection from iBoxConnector and logs exceptions through WriteLog rather than
 * passing them on, so failures show up as null, -1, empty collections or rows left unchanged.
 * Calling setInactiveAll before a series of insertOrUpdate calls leaves active only the countries
 * whose written activo is 1. realizarEncuesta uses the stored transaction percentage to decide at
 * random whether to ask the server about a survey, then drives the survey prompt through nested
 * request callbacks.
 */
using Scripts.JsonModels.Actualizacion;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Scripts.DataModels
{
    public class PaisesModel
    {
        /// <summary>
        /// Used by every key lookup and write in this class, but the query strings in
        /// setInactiveAll and getPaises spell "paises" literally, so renaming the table means
        /// changing both places.
        /// </summary>
        private static string TABLENAME = "paises";
        public int codPais { get; set; }
        public string nombre { get; set; }
        public int maxNumero { get; set; }
        public int activo { get; set; }
        public string url { get; set; }
        public int cantVencimiento { get; set; }
        public int muestraRegistro { get; set; }
        /// <summary>
        /// Compared against Random.NextDouble, which returns a value in [0, 1), so this works as a
        /// fraction: 0.25 lets about a quarter of realizarEncuesta calls through.
        /// </summary>
        public double porcentajeTransacciones { get; set; }
        /// <summary>
        /// The clave_ fields hold the password rules. Only actualizarConfiguracion writes them and
        /// only obtenerConfiguracion and obtenerConfiguracionPais read them; the key constructor
        /// and the update branch of insertOrUpdate leave them alone.
        /// </summary>
        public int clave_requiere_numero { get; set; }
        public int clave_requiere_letra { get; set; }
        public int clave_requiere_mayuscula { get; set; }
        public int clave_requiere_minuscula { get; set; }
        public int clave_requiere_especial { get; set; }
        public int clave_longitud_min { get; set; }
        public int clave_longitud_max { get; set; }

        public PaisesModel() { }

        /// <summary>
        /// Loads the stored row only when it exists and has activo == 1. Otherwise every field
        /// keeps its default (codPais 0, nombre null, porcentajeTransacciones 0). Null nombre and
        /// url are replaced with empty strings, and the password-rule fields are never copied.
        /// </summary>
        public PaisesModel(int codPais)
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                PaisesModel pais = connection.SelectKey<PaisesModel>(TABLENAME, codPais);

                if (pais != null && pais.activo == 1)
                {
                    this.codPais = pais.codPais;
                    this.nombre = pais.nombre != null ? pais.nombre : string.Empty;
                    this.maxNumero = pais.maxNumero;
                    this.activo = 1;
                    this.url = pais.url != null ? pais.url : string.Empty;
                    this.cantVencimiento = pais.cantVencimiento;
                    this.muestraRegistro = pais.muestraRegistro;
                    this.porcentajeTransacciones = pais.porcentajeTransacciones;
                }
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        /// <summary>
        /// Sets activo to 0 on every stored country with one Update per row. The rows stay in the
        /// table, so insertOrUpdate can reactivate them later.
        /// </summary>
        public static void setInactiveAll()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                List<PaisesModel> listado = connection.Select<PaisesModel>("from paises");

                foreach (PaisesModel item in listado)
                {
                    item.activo = 0;
                    connection.Update(TABLENAME, item.codPais, item);
                }

            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
        }

        /// <summary>
        /// Upserts by codPais. A new row stores this whole object, including its password-rule
        /// fields. An existing row gets only nombre through porcentajeTransacciones copied onto it,
        /// so its stored clave_ values survive.
        /// </summary>
        public void insertOrUpdate()
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                PaisesModel pais = connection.SelectKey<PaisesModel>(TABLENAME, codPais);

                if (pais == null)
                {
                    connection.Insert<PaisesModel>(TABLENAME, this);
                }
                else
                {
                    pais.nombre = nombre;
                    pais.maxNumero = maxNumero;
                    pais.activo = activo;
                    pais.url = url;
                    pais.cantVencimiento = cantVencimiento;
                    pais.muestraRegistro = muestraRegistro;
                    pais.porcentajeTransacciones = porcentajeTransacciones;

                    connection.Update(TABLENAME, this.codPais, pais);
                }

            }
            catch (Exception e)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(e);
            }
        }

        /// <summary>
        /// codPais arrives as text and goes through Int32.Parse, so non-numeric input throws
        /// FormatException, which is caught and logged, and nothing is written. An unknown country
        /// is a silent no-op. The row is updated whether or not it is active.
        /// </summary>
        public static void actualizarConfiguracion(int clave_requiere_numero, int clave_requiere_letra, int clave_requiere_mayuscula, int clave_requiere_minuscula, int clave_requiere_especial, int clave_longitud_min, int clave_longitud_max, string codPais)
        {
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                PaisesModel pais = connection.SelectKey<PaisesModel>(TABLENAME, Int32.Parse(codPais));

                if (pais != null)
                {
                    pais.clave_requiere_numero = clave_requiere_numero;
                    pais.clave_requiere_letra = clave_requiere_letra;
                    pais.clave_requiere_mayuscula = clave_requiere_mayuscula;
                    pais.clave_requiere_minuscula = clave_requiere_minuscula;
                    pais.clave_requiere_especial = clave_requiere_especial;
                    pais.clave_longitud_max = clave_longitud_max;
                    pais.clave_longitud_min = clave_longitud_min;

                    connection.Update(TABLENAME, pais.codPais, pais);
                }

            }
            catch (Exception e)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(e);
            }
        }

        /// <summary>
        /// Unlike the key constructor, this returns the stored row whatever its activo value. It
        /// returns null for an unknown country, unparseable text or any database error.
        /// </summary>
        public static PaisesModel obtenerConfiguracionPais(string codPais)
        {
            PaisesModel pais = null;
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                pais = connection.SelectKey<PaisesModel>(TABLENAME, Int32.Parse(codPais));

                if (pais != null)
                {
                    return pais;
                }
            }
            catch (Exception e)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(e);
            }
            return null;
        }

        /// <summary>
        /// Returns a Hashtable with seven keys named after the clave_ fields, with boxed int
        /// values. An unknown or unparseable country gives an empty table rather than null, so
        /// callers must check that a key is present before reading it.
        /// </summary>
        public static System.Collections.Hashtable obtenerConfiguracion(string codPais)
        {
            System.Collections.Hashtable diccionarioPassword = new System.Collections.Hashtable();
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                PaisesModel pais = connection.SelectKey<PaisesModel>(TABLENAME, Int32.Parse(codPais));

                if (pais != null)
                {
                    diccionarioPassword.Add("clave_requiere_numero", pais.clave_requiere_numero);
                    diccionarioPassword.Add("clave_requiere_letra", pais.clave_requiere_letra);
                    diccionarioPassword.Add("clave_requiere_mayuscula", pais.clave_requiere_mayuscula);
                    diccionarioPassword.Add("clave_requiere_minuscula", pais.clave_requiere_minuscula);
                    diccionarioPassword.Add("clave_requiere_especial", pais.clave_requiere_especial);
                    diccionarioPassword.Add("clave_longitud_min", pais.clave_longitud_min);
                    diccionarioPassword.Add("clave_longitud_max", pais.clave_longitud_max);
                }

            }
            catch (Exception e)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(e);
            }
            return diccionarioPassword;
        }

        /// <summary>
        /// Returns only rows with activo == 1, sorted by codPais. Results are copied into a list
        /// created up front, so a failure returns an empty list instead of null.
        /// </summary>
        public static List<PaisesModel> getPaises()
        {
            List<PaisesModel> listado = new List<PaisesModel>();
            try
            {
                iBoxDB.LocalServer.DB.AutoBox connection = null;

                connection = Scripts.Data.iBoxConnector.getConnection();

                var parametros = new object[1];
                int x = 0;
                parametros[x++] = 1;

                List<PaisesModel> resultado = connection.Select<PaisesModel>("from paises where activo == ? order by codPais", parametros);

                foreach (PaisesModel item in resultado)
                {
                    listado.Add(item);
                }
            }
            catch (Exception ex)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(ex);
            }
            return listado;
        }

        /// <summary>
        /// Returns the maxNumero of the first active row with this codPais. It returns -1 when no
        /// active row matches or when the lookup fails.
        /// </summary>
        public static int maxNumeroPorPais(int codPais)
        {
            int maxNumero = -1;
            try
            {
                var connection = Scripts.Data.iBoxConnector.getConnection();

                List<PaisesModel> paises = connection.Select<PaisesModel>("from paises where activo == ? & codPais == ?",1,codPais );
                if(paises.Any()){
                     var totales = paises.FirstOrDefault();
                   
                     maxNumero = totales.maxNumero;
                }
            }
            catch (Exception e)
            {
                Scripts.MyLibs.MyHelpers.WriteLog(e);
            }
            return maxNumero;
        }

        public static void realizarEncuesta(int codPais)
        {
            // The key constructor leaves porcentajeTransacciones at 0 for a missing or inactive
            // country. The test below then passes only if NextDouble returns exactly 0.
            PaisesModel pais = new PaisesModel(codPais);
            Random r = new Random();
            double rd = r.NextDouble();
            // Example: with porcentajeTransacciones 0.3, a draw of 0.12 goes on to query the
            // server and a draw of 0.5 ends the method with nothing done.
            if (rd <= pais.porcentajeTransacciones)
            {
                try
                {
                    // Declared as null first so the callback lambda can refer to the very request
                    // object it is handed to. The lambda reads rootObject only when it runs.
                    RequestRealizarEncuesta realizarEncuestaRequest = null;
                    realizarEncuestaRequest = new RequestRealizarEncuesta(MyLibs.Urls.getUrlRealizarEncuesta(codPais, Session.numAbonado), () =>
                    {
                        if (realizarEncuestaRequest != null && realizarEncuestaRequest.rootObject != null)
                        {
                            RequestRealizarEncuesta.RootObject rootObjectRealizarEncuesta = (RequestRealizarEncuesta.RootObject)realizarEncuestaRequest.rootObject;

                            // The survey is offered only when estado is "OK", retorno has at least
                            // one entry, and that first entry has realizar_encuesta == 1 and a
                            // nonzero tcamtencuestaid.
                            if (rootObjectRealizarEncuesta != null && rootObjectRealizarEncuesta.estado != null && rootObjectRealizarEncuesta.estado.Equals("OK") && rootObjectRealizarEncuesta.retorno != null && rootObjectRealizarEncuesta.retorno.Count > 0 && rootObjectRealizarEncuesta.retorno[0].realizar_encuesta == 1 && rootObjectRealizarEncuesta.retorno[0].tcamtencuestaid != 0)
                            {
                                // The question text comes from the participarLabel label of the
                                // encuestaServicio screen.
                                var EtiquetasModel = new Scripts.DataModels.EtiquetasModel(CodPantalla.encuestaServicio, "participarLabel");
                                Controls.MyMessageBox.Question(EtiquetasModel.valor).Callback += (response) =>
                                {
                                    // On acceptance, the survey detail is fetched and shown when
                                    // Encuesta.isValid accepts it. Otherwise the errorResp label
                                    // is shown as a notification.
                                    if (response)
                                    {
                                        RequestDetalleEncuesta request = null;
                                        request = new RequestDetalleEncuesta(MyLibs.Urls.getUrlDetalleEncuesta(), () =>
                                        {
                                            if (request != null)
                                            {
                                                RequestDetalleEncuesta.RootObject rootObjectEncuesta = (RequestDetalleEncuesta.RootObject)request.rootObject;

                                                if (Scripts.Controls.Encuesta.isValid(rootObjectEncuesta))
                                                {
                                                    Scripts.Controls.Encuesta.Show(rootObjectEncuesta);
                                                }
                                                else
                                                {
                                                    Controls.MyMessageBox.Notification(new Scripts.DataModels.EtiquetasModel(CodPantalla.errores, "errorResp").valor, "Aceptar", "Cybeno");
                                                }
                                            }
                                            else
                                            {
                                                Scripts.Controls.MyMessageBox.Notification(new Scripts.DataModels.EtiquetasModel(CodPantalla.errores, "errorResp").valor, "Aceptar", "Cybeno");
                                            }
                                        });
                                    }
                                    else
                                    {
                                        // On refusal, the survey is saved for this tcamtencuestaid
                                        // with the literal answer "-999" and the current Session
                                        // values. The null callback means the response is not
                                        // examined.
                                        new RequestGuardarEncuesta(MyLibs.Urls.getUrlGuardarEncuesta(Session.codPais, rootObjectRealizarEncuesta.retorno[0].tcamtencuestaid, Session.codCliente, Session.numAbonado, Session.nombre, Session.telefono, Session.codSituacion, "-999"), null);
                                    }
                                };
                            }
                        }
                    });
                }
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// Wrapper holding a batch of country rows in its RECORDS list.
        /// </summary>
        public class RootObject
        {
            public List<PaisesModel> RECORDS { get; set; }
        }
    }
}
