// Access: log in with the phone number through Mobile Connect, recover the password, register a
// user, validate the PIN of a line added to the account.
using Xunit;

namespace App.Tests
{
	public class AccessOneTests
	{
		[Fact]
		public void LoggingInWithThePhoneNumberGoesThroughMobileConnectToTheLinesDashboard()
		{
			// Each AppSession starts its own backend and temporary data folder, so nothing a test
			// changes reaches another test.
			using var session = new AppSession();
			var screens = session.Screens(AppSession.ToLogin("Panam").Concat(new[] { "tap Número Cybeno", "type 61110001", "tap btnLoginContinuar" }).ToArray());
			Assert.Contains("$ 14.50", screens[^1]);
			Assert.Contains("61110001", screens[^1]);
			lock (session.Backend.State)
			{
				Assert.Empty(session.Backend.State["codigosMC"].AsObject());   // the code was traded for the token
				Assert.Contains(session.Backend.State["sesiones"].AsObject(), s => s.Value["telefono"].ToString() == "61110001");
			}
		}

		[Fact]
		public void ANumberOfTheWrongLengthIsNotSentToMobileConnect()
		{
			using var session = new AppSession();
			// The number is one digit short (seven digits), so the app refuses it itself. The
			// backend never creates its codigosMC entry, which is why Null is expected here rather
			// than the empty object of the test above.
			var screens = session.Screens(AppSession.ToLogin("Panam").Concat(new[] { "tap Número Cybeno", "type 6111000", "tap btnLoginContinuar" }).ToArray());
			Assert.Contains("numeroCybenoNoValido", screens[^1]);
			Assert.Null(session.Backend.State["codigosMC"]);
		}

		[Fact]
		public void RecoveringThePasswordSendsItToTheEmailAndAnUnknownEmailGetsTheBackendsMessage()
		{
			using var session = new AppSession();
			// The Número Cybeno field also takes an e-mail address. Choosing olvidoContrasena and
			// confirming with SÍ gives correoExitoso for a registered address.
			var screens = session.Screens(AppSession.ToLogin("Panam").Concat(new[] { "tap Número Cybeno", "type beto@cybeno.pa", "tap btnLoginContinuar", "tap olvidoContrasena", "tap SÍ" }).ToArray());
			Assert.Contains("correoExitoso", screens[^1]);
			// This is a second Player run on the same session data folder, and its commands begin
			// at soyClienteCybeno without choosing the country again.
			screens = session.Screens("tap soyClienteCybeno", "tap Número Cybeno", "type nadie@cybeno.pa", "tap btnLoginContinuar", "tap olvidoContrasena", "tap SÍ");
			Assert.Contains("El correo nadie@cybeno.pa no está registrado", screens[^1]);
			// The e-mail sent to beto carries Cybeno123, the password that every Home login in
			// these tests uses.
			lock (session.Backend.State)
				Assert.Contains(session.Backend.State["mensajesEnviados"].AsArray(), m => m["destino"].ToString() == "beto@cybeno.pa" && m["texto"].ToString().Contains("Cybeno123"));
		}

		[Fact]
		public void RegisteringCreatesTheUserAndAfterThePinARestartLogsInOnTheNewLine()
		{
			using var session = new AppSession();
			// The coordinate taps pick the form's fields in turn: name, surname, number, e-mail,
			// password and its confirmation, judging by what is typed into each. The Checkbox tap
			// accepts the terms before registrarmeUsuario.
			var screens = session.Screens(AppSession.ToLogin("Panam").Concat(new[]
			{
				"tap registrateUsuarioCybeno", "tap 548 323", "type Nuevo", "tap 548 409", "type Cliente", "tap 548 495", "type 61110006",
				"tap 548 581", "type nuevo@cybeno.pa", "tap 548 667", "type Clave123", "tap 548 754", "type Clave123", "tap Checkbox", "tap registrarmeUsuario", "tap ACEPTAR",
			}).ToArray());
			Assert.Contains("informacionPin", screens[^1]);
			Assert.Equal("Nuevo", session.Backend.User("nuevo@cybeno.pa")["nombre"].ToString());
			Assert.Equal("PENDIENTE DE ASIGNAR", session.Backend.Line("61110006")["estado"].ToString());

			// The app was closed before the PIN came: it starts again on the PIN page of the new line.
			string pin = session.Backend.Line("61110006")["pin"].ToString();
			// The PIN was read as a plain string between the two runs, once the first Player had
			// ended. tap 464 299 selects the PIN field, and once the PIN is confirmed the line
			// turns ASIGNADO.
			screens = session.Screens("tap 464 299", "type " + pin, "tap botonConfirmar", "tap ACEPTAR");
			Assert.Contains("$ 14.50", screens[^1]);
			Assert.Contains("61110006", screens[^1]);
			Assert.Equal("ASIGNADO", session.Backend.Line("61110006")["estado"].ToString());
		}

		[Fact]
		public void AMobileConnectUserWithoutAnAccountRegistersWithTheirNumberFromTheAddLineIcon()
		{
			using var session = new AppSession();
			// Cast<object> lets the list mix strings with a Func that reads the PIN only after the
			// commands before it have run in the same Player. The PIN does not exist until
			// registration. The Func still yields a single screen, so the indices count it as one
			// command.
			var screens = session.Screens(AppSession.ToLogin("Panam").Cast<object>().Concat(new object[]
			{
				"tap Número Cybeno", "type 64440004", "tap btnLoginContinuar", "tap Images", "tap 129 1246", "tap SÍ",
				"tap 548 323", "type Pedro", "tap 548 409", "type Movil", "tap 548 581", "type pedro@cybeno.pa", "tap 548 667", "type Clave123", "tap 548 754", "type Clave123",
				"tap Checkbox", "tap registrarmeUsuario", "tap ACEPTAR", "tap 464 299", (Func<string>)(() => "type " + session.Backend.Line("64440004")["pin"]),
				"tap botonConfirmar", "tap ACEPTAR", "tap Images", "tap 129 1246",
			}).ToArray());
			// Commands 0 to 2 are ToLogin, 3 to 5 the login and 6 opens the menu, so screen 7
			// follows tap 129 1246, which tells a user without an account to create one; screen 8,
			// after SÍ, is the form.
			Assert.Contains("necesitaCrearCuenta", screens[7]);
			Assert.Contains("(668,495) 64440004", screens[8]);   // the number is given, not typed
			// ^3 is the screen after the ACEPTAR that ends the PIN step, before the menu and icon
			// taps at ^2 and ^1.
			Assert.Contains("$ 14.50", screens[^3]);
			Assert.Contains("botonAgregar", screens[^1]);   // the account now exists: the icon adds a line
			Assert.Equal("pedro@cybeno.pa", session.Backend.Line("64440004")["usuario"].ToString());
			Assert.Equal("ASIGNADO", session.Backend.Line("64440004")["estado"].ToString());
		}

		[Fact]
		public void TheRegistrationFormChecksItsFieldsAndShowsTheBackendsRefusal()
		{
			using var session = new AppSession();
			// The form is sent four times. It fails first when empty (screen 4), then without the
			// terms (18), then with Clave123 against Clave12 (21). Typing 3 makes the confirmation
			// Clave123, and the last submit reaches the backend, which refuses ana's e-mail.
			var screens = session.Screens(AppSession.ToLogin("Panam").Concat(new[]
			{
				"tap registrateUsuarioCybeno", "tap registrarmeUsuario", "tap ACEPTAR",
				"tap 548 323", "type Otra", "tap 548 409", "type Persona", "tap 548 495", "type 61110006", "tap 548 581", "type ana@cybeno.pa",
				"tap 548 667", "type Clave123", "tap 548 754", "type Clave12",
				"tap registrarmeUsuario", "tap ACEPTAR", "tap Checkbox", "tap registrarmeUsuario", "tap ACEPTAR", "tap 548 754", "type 3", "tap registrarmeUsuario",
			}).ToArray());
			Assert.Contains("nombreError", screens[4]);
			Assert.Contains("terminosCondicionesError", screens[18]);
			Assert.Contains("contrasenaNoCoincidenError", screens[21]);
			Assert.Contains("El correo ana@cybeno.pa ya está registrado MSJ: -9406", screens[^1]);
			Assert.Null(session.Backend.Line("61110006")["usuario"]);
		}

		[Fact]
		public void AddingALineFromTheMenuAsksForThePinAndAssignsTheLineToTheAccount()
		{
			using var session = new AppSession();
			// The PIN is again wrapped in a Func, so the PIN the backend holds for 64440004 is
			// read only once the earlier commands have run.
			var screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa").Cast<object>().Concat(new object[]
			{
				"tap Images", "tap 129 1246", "tap 464 213", "type 64440004", "tap botonAgregar",
				"tap 464 299", (Func<string>)(() => "type " + session.Backend.Line("64440004")["pin"]), "tap botonAgregar",
			}).ToArray());
			Assert.Contains("operacionExitosa", screens[^1]);
			Assert.Equal("ana@cybeno.pa", session.Backend.Line("64440004")["usuario"].ToString());
			Assert.Equal("ASIGNADO", session.Backend.Line("64440004")["estado"].ToString());
		}

		[Fact]
		public void TheAddLinePageChecksThePhoneAndThePin()
		{
			using var session = new AppSession();
			// Home is ten commands: three ToLogin, six login and tap NO. Screen 12 follows
			// botonAgregar with no number, 16 the seven-digit 6444000, 21 the tap with 64440004
			// but no PIN, and the last the wrong PIN 0000.
			var screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa").Concat(new[]
			{
				"tap Images", "tap 129 1246", "tap botonAgregar", "tap ACEPTAR", "tap 464 213", "type 6444000", "tap botonAgregar", "tap ACEPTAR",
				"tap 464 213", "type 4", "tap botonAgregar", "tap botonAgregar", "tap ACEPTAR", "tap 464 299", "type 0000", "tap botonAgregar",
			}).ToArray());
			Assert.Contains("telefonoErrorVacio", screens[12]);
			Assert.Contains("telefonoError", screens[16]);
			Assert.DoesNotContain("telefonoErrorVacio", screens[16]);
			Assert.Contains("errorCodigoVacio", screens[21]);
			Assert.Contains("El PIN ingresado es incorrecto MSJ: -9412", screens[^1]);
			// None of the failed attempts assigns the line.
			Assert.Equal("PENDIENTE DE ASIGNAR", session.Backend.Line("64440004")["estado"].ToString());
		}
	}
}
