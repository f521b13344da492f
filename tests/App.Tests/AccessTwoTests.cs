// Access, second group: line switch, affiliated numbers, password change, settings,
// logout and session expiry, news, the portal of apps, FAQ and roaming, stores and payment points.
using System.Text.Json.Nodes;
using Xunit;

namespace App.Tests
{
	public class AccessTwoTests
	{
		// The bottom icons of the left menu (MyLeftMenuBar) when logged in: add line, inbox, settings, help, logout.
		const string Settings = "tap 270 1246", Help = "tap 338 1246", Logout = "tap 406 1246";
		/// <summary>
		/// Opens the left menu; Settings, Help and Logout are taps on its icons, so every use puts
		/// Menu first.
		/// </summary>
		const string Menu = "tap Images";

		/// <summary>
		/// Appends more commands to a prepared array such as LogIn's, which takes no trailing
		/// commands itself; With(LogIn(...), "tap NO") gives LogIn's nine commands and then a
		/// tenth.
		/// </summary>
		static string[] With(string[] first, params string[] then)
		{
			return first.Concat(then).ToArray();
		}

		[Fact]
		public void TheLinePickerAtLoginAndTheTopBarNumberSwitchTheActiveLine()
		{
			using var session = new AppSession();
			// LogIn is used instead of Home because the line picker comes before the notifications
			// question. The first pick, Continue and NO reach the dashboard with 54440004. Tapping
			// that number again reopens the picker, where 53330003 is chosen and the question is
			// answered again.
			string screen = session.Play(With(AppSession.LogIn("Guatemala", "fer@cybeno.gt", "Cybeno123"),
				"tap 54440004", "tap botonContinuar", "tap NO", "tap 54440004", "tap 53330003", "tap botonContinuar", "tap NO"));
			// After the switch, the screen must show the new number and not the old one.
			Assert.Contains("53330003", screen);
			Assert.Contains("Q 14.50", screen);
			Assert.DoesNotContain("54440004", screen);
		}

		[Fact]
		public void ThePickerAsksForALineResendsThePinOfAPendingLineAndDeletesALine()
		{
			// Ana has one line, 61110001, and one pending, 61110005.
			using var session = new AppSession();
			// Typing 999 into the picker's search field matches no line, and pressing Continue
			// with no line chosen must give errorDebeElegirPiloto.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa",
				"tap 61110001", "tap MyCybenoTextInput", "type 999", "tap 572 502", "tap botonContinuar"));
			Assert.Contains("noCoincidencias", screen);
			Assert.Contains("errorDebeElegirPiloto", screen);

			// Choosing the pending line and confirming must make the backend send 61110005 a
			// message with 4321. The backend's state is read under its lock, like every access to
			// it in these tests.
			session.Play("tap 61110001", "tap 61110005", "tap botonContinuar", "tap SÍ");
			lock (session.Backend.State)
				Assert.Contains(session.Backend.State["mensajesEnviados"].AsArray(), m => (string)m["destino"] == "61110005" && ((string)m["texto"]).Contains("4321"));

			// Deleting the pending line clears only its usuario; Ana's other line keeps its owner.
			screen = session.Play("tap 61110001", "tap 61110005", "tap 496 874", "tap SÍ");
			Assert.Contains("eliminacionExitosa", screen);
			Assert.Null(session.Backend.Line("61110005")["usuario"]);
			Assert.Equal("ana@cybeno.pa", (string)session.Backend.Line("61110001")["usuario"]);
		}

		[Fact]
		public void DeletingWithATvOrderChosenInThePickerAsksForALine()
		{
			using var session = new AppSession();
			// The order is written straight into the backend's state before the first Play, so the
			// app finds it at login.
			lock (session.Backend.State)
				session.Backend.User("tv@cybeno.cr")["ordenesServicio"] = JsonNode.Parse("[{\"id_orden_servicio\": \"OS501\", \"id_venta\": \"880501\", \"estado\": \"PENDIENTE\", \"creado_el\": \"30/05/2025\"}]");
			// The picker lists the line 22220001, then the order; the delete icon is the second beside Continue.
			string screen = session.Play(AppSession.Home("Costa Rica", "tv@cybeno.cr", "tap tituloCybenoTv", "tap 350 735", "tap 496 874"));
			// Deletion is refused while the order is selected, and the line keeps its owner.
			Assert.Contains("errorDebeElegirPiloto", screen);
			Assert.Equal("tv@cybeno.cr", (string)session.Backend.Line("22220001")["usuario"]);
		}

		[Fact]
		public void TheAffiliatedNumbersPageSearchesAndDeletesALine()
		{
			using var session = new AppSession();
			// The search for 5444 narrows the list to the line that is then deleted and confirmed.
			string screen = session.Play(With(AppSession.LogIn("Guatemala", "fer@cybeno.gt", "Cybeno123"),
				"tap 53330003", "tap botonContinuar", "tap NO", Menu, Help, "tap numerosAfiliados",
				"tap MyCybenoTextInput", "type 5444", "tap 635 251", "tap 665 354", "tap SÍ", "tap ACEPTAR"));
			Assert.Contains("informacionAfiliados", screen);
			// Only the text from the informacionAfiliados marker on is searched, so the kept
			// number must appear within the page itself.
			Assert.Contains("53330003", screen.Substring(screen.IndexOf("informacionAfiliados")));
			Assert.DoesNotContain("54440004", screen);
			Assert.Null(session.Backend.Line("54440004")["usuario"]);
		}

		[Fact]
		public void DeletingTheOnlyLineFromTheAffiliatedNumbersFreesItAndLogsOut()
		{
			using var session = new AppSession();
			// Beto has only 62220002, and two SÍ confirmations are needed. Afterwards the app is
			// back on the page that offers soyClienteCybeno, and the line has no owner.
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa", Menu, Help, "tap numerosAfiliados", "tap 665 354", "tap SÍ", "tap SÍ", "tap ACEPTAR"));
			Assert.Contains("soyClienteCybeno", screen);
			Assert.Null(session.Backend.Line("62220002")["usuario"]);
		}

		[Fact]
		public void AnAccountLeftWithoutLinesIsLoggedOutFromTheAffiliatedNumbers()
		{
			using var session = new AppSession();
			session.Play(AppSession.Home("Panam", "ana@cybeno.pa"));
			// Both lines are taken off the account elsewhere (another device, the call centre).
			lock (session.Backend.State)
				foreach (string tel in new[] { "61110001", "61110005" })
					session.Backend.State["lineas"][tel]["usuario"] = null;
			// With no lines left on the account, the page shows the backend's refusal along with
			// its code.
			string screen = session.Play(Menu, Help, "tap numerosAfiliados");
			Assert.Contains("Su cuenta no tiene líneas asociadas MSJ: -9502", screen);
			// A fresh start with no commands still lands on the same page, so the logout after
			// ACEPTAR was saved, not just shown.
			Assert.Contains("soyClienteCybeno", session.Play(Menu, Help, "tap numerosAfiliados", "tap ACEPTAR"));
			Assert.Contains("soyClienteCybeno", session.Play());
		}

		[Fact]
		public void ChangingThePasswordFromTheSettingsKeepsTheNewOneInTheBackend()
		{
			using var session = new AppSession();
			// Each tap on a field's coordinates focuses it, and the type after it fills it:
			// current password, then new, then repeat.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", Menu, Settings, "tap botonCambiarContrasena",
				"tap 528 466", "type Cybeno123", "tap 528 558", "type Nueva456A", "tap 528 649", "type Nueva456A", "tap botonCambioContrasena"));
			Assert.Contains("confirmacionCambio", screen);
			// The confirmation must not show the literal @valor text.
			Assert.DoesNotContain("@valor", screen);
			Assert.Equal("Nueva456A", (string)session.Backend.User("ana@cybeno.pa")["clave"]);
		}

		[Fact]
		public void ThePasswordChangeChecksTheFieldsAndShowsTheBackendsRefusal()
		{
			using var session = new AppSession();
			// Submitting the empty form must give contrasenaError.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", Menu, Settings, "tap botonCambiarContrasena", "tap botonCambioContrasena"));
			Assert.Contains("contrasenaError", screen);
			screen = session.Play(Menu, Settings, "tap botonCambiarContrasena",
				"tap 528 466", "type Wrong999", "tap 528 558", "type Nueva456A", "tap 528 649", "type Nueva456A", "tap botonCambioContrasena");
			// A wrong current password must show the backend's own refusal text.
			Assert.Contains("La contraseña actual es incorrecta", screen);
			// The keyboard adds to what the field holds: the repeat becomes Nueva456AX.
			screen = session.Play(Menu, Settings, "tap botonCambiarContrasena",
				"tap 528 466", "type Cybeno123", "tap 528 558", "type Nueva456A", "tap 528 649", "type Nueva456AX", "tap botonCambioContrasena");
			Assert.Contains("contrasenaNoCoincidenError", screen);
			// None of the three attempts may change the stored password.
			Assert.Equal("Cybeno123", (string)session.Backend.User("ana@cybeno.pa")["clave"]);
		}

		[Fact]
		public void AForcedPasswordChangeAfterSignInReturnsToTheLoginPage()
		{
			using var session = new AppSession();
			// Hugo's sign-in leads to a change form after ACEPTAR. Its fields sit at other heights
			// than the ones in the settings form.
			string screen = session.Play(With(AppSession.LogIn("Guatemala", "hugo@cybeno.gt", "Cybeno123"), "tap ACEPTAR",
				"tap 528 435", "type Cybeno123", "tap 528 526", "type Nueva456", "tap 528 618", "type Nueva456", "tap botonCambioContrasena", "tap ACEPTAR"));
			Assert.Contains("btnLoginContinuar", screen);
			JsonObject hugo = session.Backend.User("hugo@cybeno.gt");
			// The backend keeps the new password and moves the account to ACTIVO.
			Assert.Equal("Nueva456", (string)hugo["clave"]);
			Assert.Equal("ACTIVO", (string)hugo["estado"]);
		}

		[Fact]
		public void TheSettingsSwitchPushNotificationsAndRestoreTheAppWithoutLosingTheSession()
		{
			using var session = new AppSession();
			// SÍ accepts notifications at login, and the check button in the settings then turns
			// them off; the backend must drop the line's pushToken.
			string screen = session.Play(With(AppSession.LogIn("Panam", "ana@cybeno.pa", "Cybeno123"), "tap SÍ", Menu, Settings, "tap MyCheckButton"));
			Assert.Contains("descripcionNotificaciones", screen);
			Assert.Null(session.Backend.Line("61110001")["pushToken"]);
			// Turning notifications back on gives the line a token again. The restore is confirmed
			// in the same run.
			screen = session.Play(Menu, Settings, "tap MyCheckButton", "tap restaurarApp", "tap SÍ");
			Assert.Contains("notificacionesAsociadas 61110001", screen);
			Assert.False(string.IsNullOrEmpty((string)session.Backend.Line("61110001")["pushToken"]));
			Assert.Contains("Restauracion completada", screen);
			// The restore wiped the app's files and reloaded the catalogues; the session (preferences) stays.
			screen = session.Play();
			Assert.Contains("61110001", screen);
			Assert.Contains("$ 14.50", screen);
		}

		[Fact]
		public void LoggingOutFromTheLeftMenuShowsTheCountryPageAgain()
		{
			using var session = new AppSession();
			// Logging out must show the country page with Panamá. A further start must stay there.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", Menu, Logout, "tap SÍ"));
			Assert.Contains("soyClienteCybeno", screen);
			Assert.Contains("Panamá", screen);
			Assert.Contains("soyClienteCybeno", session.Play());
		}

		[Fact]
		public void ASessionTheBackendNoLongerKnowsExpiresAtTheNextStart()
		{
			using var session = new AppSession();
			session.Play(AppSession.Home("Panam", "ana@cybeno.pa"));
			// Removing the backend's sessions leaves the app's saved session unknown to it. The
			// next start must therefore report sesionExpirada, and after ACEPTAR show the customer
			// choice.
			lock (session.Backend.State)
				session.Backend.State.Remove("sesiones");
			string screen = session.Play();
			Assert.Contains("sesionExpirada", screen);
			Assert.Contains("soyClienteCybeno", session.Play("tap ACEPTAR"));
		}

		[Fact]
		public void TheNewsShowTheLinesOwnBannerAndOpenItsLink()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", Menu, "tap novedades", "tap 360 713"));
			// Ana's line is prepaid (codUso 3): its own banner is "Prepago: paquetes", linked to promo4.
			Assert.Contains("[browser] " + session.Backend.BaseUrl + "/web/promo4", screen);
		}

		[Fact]
		public void ThePortalOfAppsUnderTheInboxOpensAStoreOrComesBackToTheApp()
		{
			using var session = new AppSession();
			// Carla (63330003) has a pop-up notification whose button opens the inbox over the portal of apps.
			string screen = session.Play(AppSession.Home("Panam", "carla@cybeno.pa",
				"tap irABuzon", "back", "back", "tap Cybeno TV"));
			// The portal's entry for Cybeno TV hands a store address to the browser.
			Assert.Contains("[browser] market://details?id=com.cybeno.tv", screen);
			// The pop-up comes back at each start while unread; the portal's own entry leads to the dashboard.
			screen = session.Play("tap irABuzon", "back", "back", "tap Cybeno");
			Assert.Contains("$ 20.00", screen);
		}

		[Fact]
		public void TheRoamingAndFaqTreesFollowTheCataloguesOrder()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", Menu, "tap roaming"));
			// The screen is passed as the assertion's message, so a failed order check prints
			// everything that was shown.
			Assert.True(screen.IndexOf("Tarifas de roaming") < screen.IndexOf("Activar roaming"), screen);
			screen = session.Play(Menu, "tap roaming", "tap Tarifas", "tap Centroam");
			Assert.Contains("Llamadas a $0.25 el minuto", screen);
			screen = session.Play(Menu, Help, "tap Preguntas Frecuentes");
			Assert.True(screen.IndexOf("Recargas") < screen.IndexOf("Paquetes") && screen.IndexOf("Paquetes") < screen.IndexOf("Factura"), screen);
			screen = session.Play(Menu, Help, "tap Preguntas Frecuentes", "tap Recargas", "tap recargo");
			Assert.Contains("Desde la app en Recargas y pagos, con tarjeta o en puntos de venta.", screen);
		}

		[Fact]
		public void AFaqAnswerWithALinkKeepsTheTextAfterIt()
		{
			using var session = new AppSession();
			// The first answer's text is replaced by one with an a element, so the text after the
			// link can be checked.
			lock (session.Backend.State)
				session.Backend.State["faq"][0]["opciones"][0]["hijos"][0]["descripcion"] = "Visite <a>www.cybeno.pa</a> o llame al 123.";
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", Menu, Help, "tap Preguntas Frecuentes", "tap Recargas", "tap recargo"));
			Assert.Contains("www.cybeno.pa", screen);
			Assert.Contains("o llame al 123.", screen);
		}

		[Fact]
		public void TheStoresAreSearchedAndMappedAndTheStoresAppIsOpened()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", Menu, Help, "tap tiendasYPagos", "tap Tiendas"));
			Assert.Contains("Tienda Central", screen);
			Assert.Contains("Avenida Central, calle 1", screen);
			Assert.Contains("Tienda Mall", screen);
			screen = session.Play(Menu, Help, "tap tiendasYPagos", "tap Tiendas", "tap MyCybenoTextInput", "type Mall", "tap 635 181");
			Assert.Contains("Tienda Mall", screen);
			Assert.DoesNotContain("Tienda Central", screen);
			// Each store's map is opened by its own tap and confirmation, with back in between.
			screen = session.Play(Menu, Help, "tap tiendasYPagos", "tap Tiendas", "tap 360 693", "tap SÍ", "back", "tap 360 1040", "tap SÍ");
			Assert.Contains("Map", screen);
			lock (session.Backend.State)   // each store's map is asked for at its own place
				Assert.Equal(new[] { "9.9333,-84.0833", "9.9400,-84.1000" }, session.Backend.State["mapas"].AsArray().Select(c => (string)c));
			screen = session.Play(Menu, Help, "tap tiendasYPagos", "tap tiendasRA");
			// The stores' app is reached through the browser, with the store address shown.
			Assert.Contains("[browser] https://play.google.com/store/apps/details?id=com.ralvenor.miRA", screen);
		}
	}
}
