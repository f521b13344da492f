/*
 * Sends a request without a post body and parses a reply holding a list of PaqueteList entries,
 * each of which holds its own BonoList entries. The constructor sets conReintentos and registers
 * RootObject with init. webRequestParsedCallback has three outcomes. For one exact codResultado it
 * calls the callback directly. For any other mensaje it hands the token and status fields to
 * genericHandler. For a missing reply or a missing mensaje it passes an all-null result. In every
 * case the callback is cleared at the end.
 */
using System;
using System.Collections.Generic;

namespace Scripts.JsonModels.Operacion
{
    public class RequestConsumoPaquetes : Scripts.Data.RequestOperacion
    {
        public RequestConsumoPaquetes(string uri, Action callback, string loadingLabel) :
            base(uri, callback, loadingLabel, null, false)
        {
            this.conReintentos = true;
            // This base's init takes an argument, passed here as null; the cast in
            // webRequestParsedCallback relies on RootObject being the type registered.
            init<RootObject>(null);
        }

        public override void webRequestParsedCallback()
        {
            RootObject res = (RootObject)this.rootObject;

            if (res != null && res.mensaje != null)
            {
                // The comparison is exact and ordinal, so "-7205" takes the direct path, while
                // "-7205 " or "7205" goes on to genericHandler. The null check comes first so that
                // Equals is never called on a null code.
                if (res.mensaje.codResultado != null && res.mensaje.codResultado.Equals("-7205"))
                {
                    if (this.callback != null)
                    {
                        // On this path genericHandler is skipped, so the token and message fields
                        // are not passed anywhere; the callback has to read rootObject itself if
                        // it needs them.
                        this.callback();
                    }
                }
                else
                {
                    // Every code other than "-7205", including a null code, goes through
                    // genericHandler along with the callback.
                    genericHandler(new Data.RequestOperacion.GenericRootObject(res.token, res.mensaje.codResultado, res.mensaje.mostrar, res.mensaje.descripcion), callback);
                }
            }
            else
            {
                genericHandler(new Data.RequestOperacion.GenericRootObject(null, null, null, null), callback);
            }

            // The callback is cleared on all three paths, so a repeated run on this instance
            // neither invokes it nor passes it on.
            callback = null;
        }

        public class Mensaje
        {

            public Mensaje()
            {
            }

            public string codResultado { get; set; }

            public string mostrar { get; set; }

            public string descripcion { get; set; }

            public string origen { get; set; }

            public string clase { get; set; }

            public string metodo { get; set; }

            public string modulo { get; set; }

            public string excepcion { get; set; }

            public string tuxedoEjecutado { get; set; }

            public string tuxedoRespuesta { get; set; }

            public string estadoRecarga { get; set; }

            public string tipoExcepcion { get; set; }
        }

        public class BonoList
        {

            public BonoList()
            {
            }

            public string codBono { get; set; }

            public string desBono { get; set; }

            /// <summary>
            /// The quantities arrive as strings, each in two forms, a raw value and a formato*
            /// value. Nothing in this class converts or compares them.
            /// </summary>
            public string cantidadInicial { get; set; }

            public string cantidadConsumida { get; set; }

            public string cantidadExcedente { get; set; }

            public string formatoCantidadInicial { get; set; }

            public string formatoCantidadConsumida { get; set; }

            public string formatoCantidadExcedente { get; set; }
        }

        public class PaqueteList
        {

            public PaqueteList()
            {
            }

            public string codPaquete { get; set; }

            public string desPaquete { get; set; }

            public string fechaCompra { get; set; }

            public string fechaVence { get; set; }

            public string palabraClave { get; set; }

            public List<BonoList> bonoList { get; set; }
        }

        public class RootObject
        {

            public RootObject()
            {
            }

            public Mensaje mensaje { get; set; }

            public List<PaqueteList> paqueteList { get; set; }

            public string token { get; set; }
        }

    }

}
