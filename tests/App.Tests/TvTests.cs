// Cybeno TV (DTH): sign-up of a new customer, a TV customer's account, the state of a
// pending service order.
using Xunit;

namespace App.Tests
{
	public class TvTests
	{
		/// <summary>
		/// The number is typed into the contact field of AccountForm, and LastSms filters sent
		/// messages by this same destination, so the two must stay equal.
		/// </summary>
		const string Contacto = "88887777";

		/// <summary>From the first start, as a new customer in Costa Rica, to the TV sign-up form.</summary>
		static readonly string[] ToSignUpForm = { "tap seleccionarPaisPlaceHolder", "tap Costa Rica", "tap usuarioCybenoNuevo", "tap botonContratarCybenoTv" };

		/// <summary>The account form filled in and accepted.</summary>
		static readonly string[] AccountForm =
		{
			"tap 199 306", "type Laura", "tap 521 306", "type Mora", "tap etiquetaTipoDocumentoDefault", "tap Cédula",
			"tap 268 589", "type 114560789", "tap 268 730", "type laura@correo.cr", "tap 268 871", "type " + Contacto,
			"tap 268 1153", "type Clave123", "drag 360 1000 360 500", "tap 268 1052", "type Clave123", "tap botonAceptarDatosPersonales",
		};

		/// <summary>The first plan, the installation address, one extra HD decoder, then the summary's terms accepted.</summary>
		static readonly string[] PlanAddressDecodersTerms =
		{
			"tap 190 938",
			"tap 360 506", "type Del parque 200 m norte, casa verde", "tap etiquetaProvinciaDefault", "tap Central",
			"tap etiquetaCantonDefault", "tap San José", "tap etiquetaDistritoDefault", "tap Escaz", "tap etiquetaComunaDefault",
			"tap San Rafael", "tap botonAceptarDireccion",
			"tap 583 861", "tap 360 601", "tap botonAceptarDecos",
			"tap botonAceptarResumen", "tap Checkbox", "tap etiquetaAceptarPopUpTerminos",
		};

		/// <summary>Pays the whole sale now, by card through the gateway (billing: declined unless the test sets PayCards).</summary>
		static readonly string[] PayUpFrontByCard = { "tap subMenuPagoContado", "tap botonPagarContado", "tap SÍ" };

		[Fact]
		public void ANewCustomerSignsUpForTvPaysAndLogsInToTheStateOfItsServiceOrder()
		{
			using var session = new AppSession();
			// Card charges are approved only when PayCards is set; the other sale test leaves it
			// unset to get a decline.
			session.Backend.PayCards = true;
			// The list holds objects so that it can carry the Func<string> from TypeTheSmsPin next
			// to the plain string commands.
			var steps = new List<object>(ToSignUpForm.Concat(AccountForm).Concat(PlanAddressDecodersTerms));
			steps.AddRange(TypeTheSmsPin(session));
			steps.AddRange(PayUpFrontByCard);
			// After paying, the new customer logs in with the email and password entered in
			// AccountForm.
			steps.AddRange(new[] { "tap ACEPTAR", "tap soyClienteCybeno", "tap Número Cybeno", "type laura@correo.cr", "tap btnLoginContinuar",
				"tap Contraseña", "type Clave123", "tap ingresar" });
			string screen = session.Screens(steps.ToArray())[^1];

			// Single throws unless exactly one sale was stored, so a duplicate sale fails the test
			// here.
			var venta = session.Backend.State["dth"]["ventas"].AsArray().Single();
			// The order id is generated by the backend, so the expected text is built from the
			// stored sale, not written in the test.
			Assert.Contains((string)venta["orden"]["id_orden_servicio"] + ": PENDIENTE", screen);
			Assert.Equal("TVBAS", (string)venta["detalle"]["paquetes"][0]["codPaquete"]);
			Assert.Equal(new[] { "5001", "5003" }, venta["detalle"]["decos"].AsArray().Select(d => (string)d["codArticulo"]));
			Assert.Equal("DTH", (string)session.Backend.User("laura@correo.cr")["creado_por"]);
		}

		[Fact]
		public void TheSignUpFormRefusesASymbolInTheIdABadEmailAShortNumberAWeakPasswordAndAMismatch()
		{
			using var session = new AppSession();
			// Each refused value except the last is followed by "tap ACEPTAR" before the next
			// field is tapped. The values are "114_560", whose underscore is the symbol;
			// "laura@correo", which has no domain ending; "8888777", which has seven digits
			// against Contacto's eight; "abcdef", which has no digit; and "abcdeg", which does not
			// match "abcdef".
			string[] steps = ToSignUpForm.Concat(new[]
			{
				"tap 268 589", "type 114_560", "tap ACEPTAR", "tap 268 730", "type laura@correo", "tap ACEPTAR", "tap 268 871", "type 8888777", "tap ACEPTAR",
				"tap 268 1153", "type abcdef", "tap ACEPTAR", "drag 360 1000 360 500", "tap 268 1052", "type abcdeg",
			}).ToArray();
			string[] screens = session.Screens(steps);
			// After looks up the first occurrence of a command, and each typed value occurs once
			// in these steps, so every lookup lands on its own screen.
			Assert.Contains("errorNumeroIdentificacion", After(steps, screens, "type 114_560"));
			Assert.Contains("errorEmail", After(steps, screens, "type laura@correo"));
			Assert.Contains("errorNumeroDeContacto", After(steps, screens, "type 8888777"));
			Assert.Contains("labelContrasenaRequiereNumero", After(steps, screens, "type abcdef"));
			Assert.Contains("errorConfirmarPass", After(steps, screens, "type abcdeg"));
		}

		[Fact]
		public void TheSaleNeedsTheTermsTheSmsPinAndAnApprovedCardCharge()
		{
			using var session = new AppSession();
			// SkipLast(2) drops the checkbox and the terms accept, so the summary is accepted and
			// the terms are then confirmed without the box ticked.
			var steps = new List<object>(ToSignUpForm.Concat(AccountForm).Concat(PlanAddressDecodersTerms.SkipLast(2)));
			steps.AddRange(new[] { "tap etiquetaAceptarPopUpTerminos", "tap ACEPTAR", "tap Checkbox", "tap etiquetaAceptarPopUpTerminos" });
			// The PIN 0000 is typed on purpose to get the error; cancelling then leaves the PIN
			// page.
			steps.AddRange(new[] { "tap 446 413", "type 0000", "tap botonAceptarPin", "tap ACEPTAR", "tap botonCancelarPin" });
			// The last three steps reach the PIN page again, and the lazy PIN lookup then reads
			// whichever SMS was sent last.
			steps.AddRange(PlanAddressDecodersTerms.TakeLast(3));
			steps.AddRange(TypeTheSmsPin(session));
			steps.AddRange(PayUpFrontByCard);
			string[] screens = session.Screens(steps.ToArray());
			// The first "tap etiquetaAceptarPopUpTerminos" is the unchecked one, and the first
			// "tap botonAceptarPin" is the one with 0000.
			Assert.Contains("errorPopUpTerminos", After(steps, screens, "tap etiquetaAceptarPopUpTerminos"));
			Assert.Contains("errorPinIncorrecto", After(steps, screens, "tap botonAceptarPin"));
			Assert.Contains("Transacción denegada por el emisor de la tarjeta", After(steps, screens, "tap SÍ"));
			// PayCards was never set, so the charge is declined and no sale may be stored.
			Assert.Empty(session.Backend.State["dth"]["ventas"].AsArray());
		}

		/// <summary>The TV customer of Costa Rica logs in (and declines push notifications).</summary>
		static readonly string[] TeresaLogsIn = AppSession.Home("Costa Rica", "tv@cybeno.cr");

		[Fact]
		public void ATvCustomerChangesPlanAddressAndDecodersFromItsAccount()
		{
			using var session = new AppSession();
			string screen = session.Play(TeresaLogsIn.Concat(new[]
			{
				"tap cuentaTab", "tap botonCambiarPlanDTH", "tap 530 782", "tap SÍ", "tap msgPagoProximaFactura", "tap ACEPTAR", "tap ACEPTAR", "tap ACEPTAR",
				"tap fechaActualizacion", "tap cuentaTab",
			}).ToArray());
			Assert.Contains("TV Plus", screen);
			session.Play("tap cuentaTab", "tap 441 370", "tap 360 329", "type Barrio Escalante, casa 12", "tap etiquetaProvinciaDefault", "tap Central",
				"tap etiquetaCantonDefault", "tap Heredia", "tap etiquetaDistritoDefault", "tap 360 639", "tap etiquetaComunaDefault", "tap Mercedes",
				"tap botonAceptarDireccion", "tap SÍ", "tap MSGPAGOEFECTIVO", "tap ACEPTAR", "tap ACEPTAR",
				"tap Images", "tap soporteDTH", "tap compraEquipoDTH", "tap 533 725", "tap 360 601", "tap botonAceptarEquipo", "tap MSGPAGOEFECTIVO", "tap ACEPTAR");

			var tv = session.Backend.Line("22220001")["dth"];
			Assert.Equal("TVPLUS", (string)tv["planActivo"]);
			Assert.Equal("Barrio Escalante, casa 12", (string)tv["direccion"]["direccionInstalacion"]);
			Assert.Equal("Mercedes", (string)tv["direccion"]["desComuna"]);
			Assert.Equal(new[] { "5001", "5003" }, tv["decos"].AsArray().Select(d => (string)d["codArticulo"]));
		}

		[Fact]
		public void AutomaticDebitTakesTheCardOnlyOnceTheGatewayApprovesIt()
		{
			using var session = new AppSession();
			string[] toDebit = { "tap botonMisFormasDePago", "tap botonEditar", "tap 175 604", "tap botonGuardar", "tap SÍ" };
			// PayCards is still unset here, so this first attempt is declined.
			string screen = session.Play(TeresaLogsIn.Concat(toDebit).ToArray());
			Assert.Contains("errorCobro", screen);
			// A declined charge must leave debitoAutomatico unset.
			Assert.Null(session.Backend.Line("22220001")["dth"]["debitoAutomatico"]);
			session.Backend.PayCards = true;
			// The retry runs the same steps again on the same session with card charges approved,
			// and one more "tap ACEPTAR" at the end.
			screen = session.Play(toDebit.Append("tap ACEPTAR").ToArray());
			Assert.Contains("Activado", screen);
			// The token is stored only after an approved charge.
			Assert.Equal("PGP4", (string)session.Backend.Line("22220001")["dth"]["debitoAutomatico"]["token"]);
		}

		[Fact]
		public void AServiceOrderLoginShowsTheOrderStateAndARestartComesBackToIt()
		{
			using var session = new AppSession();
			// A service order has no line: no question about the line's notifications stays on top of the state.
			string screen = session.Play(AppSession.Home("Costa Rica", "orden@cybeno.cr"));
			Assert.Contains("OS500: PENDIENTE", screen);
			Assert.DoesNotContain("preguntaNotificacion", screen);
			// A second Play must still show the order state, so the service-order login lasts
			// between Play calls.
			Assert.Contains("OS500: PENDIENTE", session.Play("screen"));
		}

		/// <summary>Types the PIN the backend sent by SMS to the contact number (known only once the PIN page is up).</summary>
		static object[] TypeTheSmsPin(AppSession session) => new object[]
		{
			"tap 446 413", (Func<string>)(() => "type " + LastSms(session, Contacto).Split(' ').Last()), "tap botonAceptarPin",
		};

		/// <summary>
		/// Last with a predicate throws if no message went to this number. The caller takes the
		/// text's last space-separated word as the PIN.
		/// </summary>
		static string LastSms(AppSession session, string telefono)
		{
			// The lock is taken on the same State object the backend holds, so reading the message
			// list cannot overlap other code that locks that object.
			lock (session.Backend.State)
				return (string)session.Backend.State["mensajesEnviados"].AsArray().Last(m => (string)m["destino"] == telefono)["texto"];
		}

		/// <summary>The screen after the first run of a command.</summary>
		static string After(IList<object> steps, string[] screens, string command) => screens[steps.IndexOf(command)];
	}
}
