/*
 * Numeric codes for screens; PantallaModel and EtiquetasModel take a value to fetch that screen's
 * labels, so renumbering a member changes what they receive.
 */
namespace Scripts.DataModels{

	public enum CodPantalla
	{
		/// <summary>
		/// Implicit numbering starts at 1, so login is 2 and configuracion is 29.
		/// </summary>
		barraNavegacion = 1,
		login ,
		recuperacionContrasena ,
		registro ,
		menuPrincipal ,
		miCuenta ,
		saldoPrepago ,
		compraSaldo ,
		saldoPostpago ,
		pagoFactura ,
		recargas ,
		ultimasRecargas ,
		paquetesContratados ,
		paquetesDisponibles ,
		compraPaquetes ,
		activacionServicio ,
		ultimasLlamadas ,
		consultasAbiertas ,
		resumenCuenta ,
		novedades ,
		roaming ,
		ayuda ,
		serviciosAdicionales ,
		consultaServicios ,
		solicitudes ,
		loginPais,
		errores ,
		paquetes ,
		configuracion ,
		/// <summary>
		/// The count jumps to 47 here, so buzonNotificaciones is 48.
		/// </summary>
		numerosFavoritos = 47 ,
		buzonNotificaciones ,
		/// <summary>
		/// No member has 49 or 50; implicit counting resumes from 51 up to subMenuPage at 68.
		/// </summary>
		estadoConsultasAbiertas = 51 ,
		encuestaServicio ,
		cambioContrasena ,
		redesSociales ,
		numerosAfiliados ,
		agregarNumeroAfiliado ,
		ValidarPinNuevoUsuario ,
		RecordarPinNumerosAfiliados ,
		ElegirPiloto ,
		SeleccionarAfiliado ,
		smartControl ,
		misConsumos,
		historialCompras ,
		tuGo,
		referidos,
		pasaSaldo,
		recargaSOS,
		subMenuPage,
		/// <summary>
		/// No member takes 69, and values from here are explicit, with 77, 83 and 84 unused.
		/// </summary>
		dataSharing = 70,
		planesAlaMedida = 71,
		formasPagoPage = 72,
		editarFormasPago = 73,
		beneficiosPage = 74,
		suscripcionesPagoRecurrente = 75,
		suscripcionRecargas = 76,
		historialPagos = 78,
		ofertaPersonalizada = 79,
		valoracionApp = 80,
		codigoCybenoPage = 81,
		contratacionDTH = 82,
		loginMC = 85,
		planesFamilia = 86,
		principalFactura = 87,
		principalSaldo = 88,
		principalConsumo = 89
	}

}
