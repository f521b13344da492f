/*
 * Collects the data a user enters across a multi-step registration in one shared object: account,
 * package, address, decoders, terms and payment. Each registrar method fills one group of
 * properties from its arguments. The getTotal methods later compute prices from the stored package
 * and decoder data. Callers reach the object through getInstance. getNewForm discards the current
 * object so a new registration starts from empty properties.
 */
using System;
using Scripts.JsonModels.Operacion;

namespace Scripts.DataModels
{
    public class FormsDataRegistroDTH
    {
        /// <summary>
        /// Single shared form: created lazily by getInstance and dropped by getNewForm.
        /// </summary>
        private static FormsDataRegistroDTH instance;

        public FormsDataRegistroDTH()
        {
        }

        public bool esReingreso { get; set; }

        //DATOS DE REGISTRO DE CUENTA
        public string cuentaNombre { get; set; }
        public string cuentaApellido { get; set; }
        public string cuentaTipoDocumento { get; set; }
        public string cuentaNombreTipoDocumento { get; set; }
        public int cuentaNumeroCybeno { get; set; }
        public string cuentaNumeroDocumento { get; set; }
        public string cuentaCorreo { get; set; }
        public string cuentaNumeroContacto { get; set; }
        public string cuentaPass { get; set; }

        //DATOS DEL PAQUETE
        public string paqueteId { get; set; }

        public string paquetePrecio { get; set; }

        public RequestObtenerTiposPlanDTH.Paquete paqueteRootObject { get; set; }

        //DATOS DE LA DIRECCION
        public string direccionDireccionExacta { get; set; }

        public string direccionProvincia { get; set; }
        public string direccionCanton { get; set; }
        public string direccionDistrito { get; set; }
        public string direccionComuna { get; set; }

        public string direccionNombreProvincia { get; set; }
        public string direccionNombreCanton { get; set; }
        public string direccionNombreDistrito { get; set; }
        public string direccionNombreComuna { get; set; }

        //DATOS DECODIFICADORES
        public RequestObtenerDecos.Deco decodificador { get; set; }

        public int decoSimple { get; set; }
        public int decoHibrido { get; set; }
        public RequestObtenerDecos.Deco[] decodificadores { get; set; }

        //TERMINOS Y CONDICIONES
        public string codigoContrato { get; set; }

        public bool terminosAceptados { get; set; }
        public bool terminosConfirmados { get; set; }

        //DATOS DE PAGO
        public string tarjetaDesToken { get; set; }

        public string tarjetaFechaVencimiento { get; set; }
        public string tarjetaTipo { get; set; }
        public string tarjetaNumero { get; set; }
        public string tarjetaToken { get; set; }
        public string codigoCuota { get; set; }
        public bool mensualidadPagada { get; set; }

        public bool usuarioCreado { get; set; }

        /// <summary>
        /// numeroCybeno is parsed to an int; null, empty or unparsable text leaves 0, since
        /// TryParse sets its out value to 0 on failure, so "12a" stores 0 and "42" stores 42.
        /// </summary>
        public void registrarCuenta(string nombre, string apellido, string tipoDocumento, string nombreDocumento, string numeroDocumento, string correo, string numeroContacto, string numeroCybeno, string pass)
        {
            this.cuentaNombre = nombre;
            this.cuentaApellido = apellido;
            this.cuentaTipoDocumento = tipoDocumento;
            this.cuentaNumeroDocumento = numeroDocumento;
            this.cuentaCorreo = correo;
            this.cuentaNumeroContacto = numeroContacto;
			int res = 0;
			if(!string.IsNullOrEmpty(numeroCybeno)){
				int.TryParse(numeroCybeno, out res); 	
			}
			cuentaNumeroCybeno = res;
            this.cuentaPass = pass;
            this.cuentaNombreTipoDocumento = nombreDocumento;
        }

        public void registrarPaquete(string id, string precio, RequestObtenerTiposPlanDTH.Paquete paqueteObject)
        {
            this.paquetePrecio = precio;
            this.paqueteId = id;
            this.paqueteRootObject = paqueteObject;
        }

        public void registrarDireccion(string direccionExacta, string provincia, string canton, string distrito, string comuna,
                                        string nombreProvincia, string nombreCanton, string nombreDistrito, string nombreComuna)
        {
            this.direccionDireccionExacta = direccionExacta;
            this.direccionProvincia = provincia;
            this.direccionCanton = canton;
            this.direccionDistrito = distrito;
            this.direccionComuna = comuna;
            this.direccionNombreProvincia = nombreProvincia;
            this.direccionNombreCanton = nombreCanton;
            this.direccionNombreDistrito = nombreDistrito;
            this.direccionNombreComuna = nombreComuna;
        }

        /// <summary>
        /// deco is the main box whose price anchors getTotalEquipo; decos is the price list that
        /// getPrecioDecoPorTipo searches by type.
        /// </summary>
        public void registrarDecodificadores(RequestObtenerDecos.Deco deco, int simples, int hibridos, RequestObtenerDecos.Deco[] decos)
        {
            this.decodificador = deco;
            this.decoSimple = simples;
            this.decoHibrido = hibridos;
            this.decodificadores = decos;
        }

        public void registrarTarjeta(string desToken, string fechaVenc, string tipo, string numero, string token)
        {
            this.tarjetaDesToken = desToken;
            this.tarjetaFechaVencimiento = fechaVenc;
            this.tarjetaTipo = tipo;
            this.tarjetaNumero = numero;
            this.tarjetaToken = token;
        }

        /// <summary>
        /// Package price (0 without a package) plus the equipment total from getTotalEquipo.
        /// </summary>
        public double getTotalCompra()
        {
            double precio = 0;
            if (paqueteRootObject != null)
            {
                precio = paqueteRootObject.precio_paquete;
            }
            precio += getTotalEquipo();
            return precio;
        }


        /// <summary>
        /// Without a main decodificador the result is 0, even when counts are set. Otherwise it
        /// adds each count times its unit price. Example: main price 10, two simple boxes at 5 and
        /// one hybrid at 8 gives 10 + 2*5 + 1*8 = 28.
        /// </summary>
        public double getTotalEquipo()
        {
            double precio = 0;
            if (decodificador != null)
            {
                precio = decodificador.precio;
            }
            else
            {
                return precio;
            }

            int cantSimples = this.decoSimple;
            int cantHibridos = this.decoHibrido;
            double precioSimple = 0 ;
            double precioHibrido = 0;

            if (cantSimples > 0 )
            {
                // Simple boxes take the unit price of the "Z" entry; getPrecioDecoPorTipo returns
                // 0 when no entry matches.
                precioSimple = cantSimples * getPrecioDecoPorTipo("Z");
            }

            if (cantHibridos > 0)
            {
                precioHibrido = cantHibridos * getPrecioDecoPorTipo("H");
            }

            precio += precioHibrido + precioSimple;

            return precio;
        }


        /// <summary>
        /// Returns the price of the first entry whose tipo_equipo is "A" and whose tipo_deco equals
        /// tipo. Returns 0 when nothing matches, so an unmatched type adds nothing to the total.
        /// </summary>
        public double getPrecioDecoPorTipo(string tipo){


			// Checks and reads this object's own array.
			if(this.decodificadores == null){
				return 0;	
			}

    		for(int i = 0; i < decodificadores.Length; i++){
    			if(decodificadores[i].tipo_equipo.Equals("A") && decodificadores[i].tipo_deco.Equals(tipo)){
    				return decodificadores[i].precio;	
    			}
			}

			return 0;
		}


        /// <summary>
        /// Package price alone, without equipment; 0 when no package has been registered.
        /// </summary>
        public double getTotalPlan()
        {
            double precio = 0;
            if (paqueteRootObject != null)
            {
                precio = paqueteRootObject.precio_paquete;
            }
            return precio;
        }


        public static FormsDataRegistroDTH getInstance()
        {
            if (instance == null)
            {
                instance = new FormsDataRegistroDTH();
            }
            return instance;
        }

        /// <summary>
        /// Clearing the field first makes getInstance build a new form; anyone still holding the
        /// old reference keeps the old data.
        /// </summary>
        public static FormsDataRegistroDTH getNewForm()
        {
            instance = null;
            return getInstance();
        }

    }
}
