// The services through the Player: favourite numbers, last calls, notifications inbox and popup,
// payment methods, recurrent bill payment, recurrent top-ups and payment history.
// Card operations are declined unless a test sets Backend.PayCards.
using System.Text.Json.Nodes;
using Xunit;

namespace App.Tests
{
	public class ServicesTests
	{
		/// <summary>
		/// Two-digit year three ahead, zero-padded, used in the new-card expiry drop-down so the
		/// card is not expired.
		/// </summary>
		static readonly string Year = ((DateTime.Now.Year + 3) % 100).ToString("00");

		/// <summary>The left menu's "Consulta servicios" submenu scrolled to its end (recurrent top-ups, favourite numbers).</summary>
		static readonly string[] ConsultaServiciosEnd = { "tap Images", "tap consultaServicios", "drag 360 1000 360 400" };

		/// <summary>The favourite numbers page (the icons of its first row: edit at 558 528, delete at 652 528).</summary>
		static readonly string[] Favoritos = ConsultaServiciosEnd.Append("tap numerosFavoritos").ToArray();

		/// <summary>The payment methods page (Panamá's cards kept by the backend, the others' in the gateway).</summary>
		static readonly string[] FormasDePago = { "tap Images", "tap consultaServicios", "tap debitoautomatico" };

		/// <summary>A new Panamá card on the payment methods page: alias, number, holder, expiry drop-downs, CVV, save.</summary>
		static readonly string[] NuevaTarjeta =
		{
			"tap botonAgregar", "tap MyCybenoTextInput", "type Mi Master", "tap MyCybenoTextInput", "type 5555555555554444",
			"tap MyCybenoTextInput", "type ANA PEREZ", "tap 440 580", "tap 12", "tap 570 580", "tap " + Year, "tap MyCybenoTextInput", "type 123",
			"tap botonGuardar"
		};

		/// <summary>The bills tab's recurrent payment popup for the postpaid line, saved with the first card, day 1, 06:00.</summary>
		static readonly string[] PagoRecurrente = { "tap facturasTab", "drag 360 1100 360 300", "tap pagosRecurrentes", "tap botonGuardar", "tap SÍ" };

		/// <summary>The balances tab's recurrent top-up form (daily, first amount, first card).</summary>
		static readonly string[] RecargaRecurrente = { "tap saldosTab", "drag 360 1100 360 300", "tap recargasRecurrentes" };

		/// <summary>
		/// A missing name gives null, and the null-forgiving AsArray then throws rather than
		/// yielding an empty list.
		/// </summary>
		static JsonArray List(JsonObject owner, string name) => owner[name]!.AsArray();

		[Fact]
		public void AFavouriteNumberIsAddedToAListAndAnotherDeleted()
		{
			using var session = new AppSession();
			// Types the number, opens the list drop-down at a point, picks Familia and saves.
			string[] add = { "tap botonAgregar", "tap MyCybenoPlaceholderTextInput", "type 61234567", "tap 483 494", "tap Familia", "tap botonGuardar" };
			// After confirming and closing the result, the favourites page is opened again so its
			// refreshed rows can be read.
			string[] commands = AppSession.Home("Panam", "ana@cybeno.pa", Favoritos).Concat(add).Concat(new[] { "tap SÍ", "tap ACEPTAR" }).Concat(Favoritos).ToArray();
			// The trailing taps hit the first row's delete icon and confirm.
			string[] screens = session.Screens(commands.Concat(new[] { "tap 652 528", "tap SÍ" }).ToArray());
			// Screens here is numbered from 0. Counting back past the reopening and the SÍ and
			// ACEPTAR lands on the screen after botonGuardar: the confirmation question with list
			// and number.
			Assert.Contains("labelConfirmarAgregar Familia 61234567", screens[commands.Length - Favoritos.Length - 3]);
			// commands.Length - 1 is the reopened favourites page, already listing the new number.
			Assert.Contains("61234567", screens[commands.Length - 1]);
			Assert.Contains("Número 61119999 eliminado", screens[^1]);
			var favoritos = List(session.Backend.Line("61110001"), "favoritos");
			// The first row held the existing 61119999, so deleting it leaves only the new number.
			// Assert.Single fails on any other count.
			Assert.Equal("61234567", Assert.Single(favoritos)!["numero"]!.ToString());
			Assert.Equal("2", favoritos[0]!["codLista"]!.ToString());
		}

		[Fact]
		public void EditingAFavouriteNumberWantsTheCountrysLengthThenKeepsTheNewNumber()
		{
			using var session = new AppSession();
			// Focuses the field by its current number, clears it and types a seven-digit number
			// before saving.
			string[] edit = { "tap 558 528", "tap 61119999", "clear", "type 6111999", "tap botonGuardar" };
			string[] commands = AppSession.Home("Panam", "ana@cybeno.pa", Favoritos).Concat(edit).ToArray();
			string[] screens = session.Screens(commands.Concat(new[] { "tap ACEPTAR", "tap 6111999", "clear", "type 61119998", "tap botonGuardar", "tap SÍ" }).ToArray());
			// The seven-digit number is refused on the screen right after saving.
			Assert.Contains("telefonoError", screens[commands.Length - 1]);
			// After ACEPTAR the field is corrected to eight digits, saved and confirmed.
			Assert.Contains("Número modificado", screens[^1]);
			Assert.Equal("61119998", Assert.Single(List(session.Backend.Line("61110001"), "favoritos"))!["numero"]!.ToString());
		}

		[Fact]
		public void LastCallsListTheLinesCalls()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap saldosTab", "drag 360 1100 360 300", "tap ultimasLlamadas"));
			foreach (string text in new[] { "02/06/2025", "60001234", "09:15", "3:20 min", "60005678", "0:45 min" })
				Assert.Contains(text, screen);
		}

		[Fact]
		public void ANotificationIsReadFromTheInboxAndDeleted()
		{
			using var session = new AppSession();
			// Opens the inbox at a point, opens the message by its subject, then deletes it.
			string[] screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa", "tap Images", "tap 202 1246", "tap Bienvenido", "tap botonEliminar"));
			// The screen before the delete shows the message's body, and the one after shows the
			// inbox without it.
			Assert.Contains("Gracias por usar la app Cybeno.", screens[^2]);
			Assert.Contains("Nuevos paquetes", screens[^1]);
			Assert.DoesNotContain("Bienvenido a Cybeno", screens[^1]);
			// Deleting removes the notification from the backend too, leaving one.
			Assert.Equal("1012", Assert.Single(List(session.Backend.Line("61110001"), "notificaciones"))!["id"]!.ToString());
		}

		[Fact]
		public void AnUnreadPopupNotificationShowsAtStartAndLeadsToTheInbox()
		{
			using var session = new AppSession();
			// The popup appears on the screen reached at start, with no tap after logging in.
			string screen = session.Play(AppSession.Home("Panam", "carla@cybeno.pa"));
			Assert.Contains("Ya puedes pagar tu factura de mayo.", screen);
			screen = session.Play("tap irABuzon");
			foreach (string subject in new[] { "Bienvenido a Cybeno", "Nuevos paquetes", "Tu factura está lista" })
				Assert.Contains(subject, screen);
		}

		[Fact]
		public void ACardAddedInPanamaIsListedWithTheSavedOne()
		{
			using var session = new AppSession();
			session.Backend.PayCards = true;
			// ACEPTAR closes the save result so the refreshed card list can be read.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", FormasDePago).Concat(NuevaTarjeta).Append("tap ACEPTAR").ToArray());
			foreach (string text in new[] { "Mi Visa", "************1111", "Mi Master", "************4444", "MASTERCARD" })
				Assert.Contains(text, screen);
			// The new card is stored after the one already saved, so it sits at index 1.
			var tarjeta = List(session.Backend.User("ana@cybeno.pa"), "tarjetas")[1]!;
			Assert.Equal("Mi Master", tarjeta["alias"]!.ToString());
			Assert.Equal("ANA PEREZ", tarjeta["titular"]!.ToString());
		}

		[Fact]
		public void ACardNeedsItsAliasAndIsDeclinedUntilTheIssuerAccepts()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", FormasDePago).Concat(new[] { "tap botonAgregar", "tap botonGuardar" }).ToArray());
			// Saving an empty form stops at the missing-alias error before any card check.
			Assert.Contains("errorNombreRequerido", screen);

			screen = session.Play(FormasDePago.Concat(NuevaTarjeta).ToArray());
			Assert.Contains("Transacción denegada por el emisor de la tarjeta MSJ: -4050", screen);
			// A declined card is not stored, so the user keeps the single saved card.
			Assert.Single(List(session.Backend.User("ana@cybeno.pa"), "tarjetas"));
		}

		[Fact]
		public void AGatewayCardIsDeletedAndANewOneIsAddedOnceTheGatewayAccepts()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Guatemala", "diego@cybeno.gt", FormasDePago).Concat(new[] { "tap btnEliminarTarjeta", "tap SÍ" }).ToArray());
			Assert.Contains("Tarjeta eliminada con exito", screen);
			// The deleted card stays in the gateway list with its status changed. That is why
			// Single still holds after the failed add and the new card takes index 1.
			Assert.Equal("ELIMINADA", List(session.Backend.User("diego@cybeno.gt"), "tarjetasPGP")[0]!["estado"]!.ToString());

			string[] add = FormasDePago.Concat(new[] { "tap botonAgregar", "tap MyCybenoTextInput", "type Mi Visa", "tap botonGuardar", "tap SÍ" }).ToArray();
			Assert.Contains("errorCobro MSJ: -2", session.Play(add));
			Assert.Single(List(session.Backend.User("diego@cybeno.gt"), "tarjetasPGP"));

			session.Backend.PayCards = true;
			Assert.Contains("tarjetaAfiliada", session.Play(add));
			Assert.Equal("Mi Visa", List(session.Backend.User("diego@cybeno.gt"), "tarjetasPGP")[1]!["alias"]!.ToString());
		}

		[Fact]
		public void ARecurrentBillPaymentIsScheduledOnTheSavedCardWithoutPayingToday()
		{
			using var session = new AppSession();
			// The popup's SÍ saves the schedule and is followed by the question whether to pay the
			// 55.50 today; NO only schedules.
			string[] screens = session.Screens(AppSession.Home("Panam", "beto@cybeno.pa", PagoRecurrente).Append("tap NO").ToArray());
			Assert.Contains("mensajeAplicarPagoHoy $ 55.50", screens[^2]);
			var pago = Assert.Single(List(session.Backend.Line("62220002"), "pagosRecurrentes"))!;
			Assert.Equal("ACTIVO", pago["estado"]!.ToString());
			Assert.Equal("TK2", pago["tarjeta"]!.ToString());
			Assert.Equal(1, pago["dia"]!.GetValue<int>());
			Assert.Equal(6, pago["hora"]!.GetValue<int>());
			// No charge was made, so the charge history stays empty.
			Assert.Empty(List(session.Backend.Line("62220002"), "cobrosHistoricos"));
		}

		[Fact]
		public void ARecurrentTopUpIsListedAndAnEditKeepsItActive()
		{
			using var session = new AppSession();
			string[] save = { "tap MyCybenoTextInput", "type 61110001", "tap botonGuardar", "tap SÍ" };
			// Saving and confirming asks whether to apply the top-up today, and NO keeps it
			// scheduled only.
			string[] screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa", RecargaRecurrente).Concat(save).Append("tap NO").ToArray());
			Assert.Contains("¿Desea aplicar hoy la recarga?", screens[^2]);
			// A new Play opens the subscribed recurrences and their active top-ups, showing
			// number, daily frequency and amount.
			string screen = session.Play(ConsultaServiciosEnd.Concat(new[] { "tap recurrenciasSuscritas", "tap labelRecargasActivas" }).ToArray());
			foreach (string text in new[] { "61110001", "labelFrecuenciaDiaria 1", "1.00" })
				Assert.Contains(text, screen);

			// The edit changes the time from 06:00 AM to 10:00 AM, saves, confirms and again
			// declines applying it today.
			session.Play(ConsultaServiciosEnd.Concat(new[] { "tap recurrenciasSuscritas", "tap labelRecargasActivas", "tap botonEditar", "tap 06:00 AM", "tap 10:00 AM", "tap botonGuardar", "tap SÍ", "tap NO" }).ToArray());
			// Single shows the edit changed the one stored top-up rather than adding a second.
			var recarga = Assert.Single(List(session.Backend.Line("61110001"), "recargasRecurrentes"))!;
			Assert.Equal("ACTIVO", recarga["estado"]!.ToString());
			Assert.Equal("DIARIA", recarga["frecuencia"]!.ToString());
			Assert.Equal(10, recarga["hora"]!.GetValue<int>());
		}

		[Fact]
		public void ARecurrentTopUpWantsAValidNumber()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", RecargaRecurrente).Append("tap botonGuardar").ToArray());
			Assert.Contains("errorTelefonoRequerido", screen);
			// A four-digit number is refused with a different error than an empty one.
			screen = session.Play(RecargaRecurrente.Concat(new[] { "tap MyCybenoTextInput", "type 6111", "tap botonGuardar" }).ToArray());
			Assert.Contains("errorTelefonoIncorrecto", screen);
			// Neither refused save stored a recurrent top-up.
			Assert.Empty(List(session.Backend.Line("61110001"), "recargasRecurrentes"));
		}

		[Fact]
		public void ATodaysRecurrentChargeThatIsDeclinedShowsInThePaymentHistory()
		{
			using var session = new AppSession();
			// SÍ applies the charge today, and without PayCards the card is declined.
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa", PagoRecurrente).Append("tap SÍ").ToArray());
			Assert.Contains("cobroRecurrenteActivado - DENEGADA", screen);

			// The declined charge still appears in the payment history as rejected, with its
			// amount and the issuer's message.
			screen = session.Play("tap facturasTab", "drag 360 1100 360 300", "tap historialPagos");
			foreach (string text in new[] { "62220002", "$ 55.50", "FACTURA", "RECHAZADO", "Transacción denegada por el emisor de la tarjeta" })
				Assert.Contains(text, screen);
		}

		[Fact]
		public void APaidRecurrentChargeShowsInMyAccountsRecurrentPayments()
		{
			using var session = new AppSession();
			session.Backend.PayCards = true;
			session.Play(AppSession.Home("Panam", "beto@cybeno.pa", PagoRecurrente).Append("tap SÍ").ToArray());
			// With PayCards set, today's charge pays the whole amount, so the bills' balances add
			// up to 0.
			Assert.Equal(0, List(session.Backend.Line("62220002"), "facturas").Sum(f => f!["saldo"]!.GetValue<double>()));

			// My account's recurrent charges list the paid charge with its amount, card brand and
			// kind.
			string screen = session.Play("tap Images", "tap miCuenta", "tap botonCobroRecurrente");
			foreach (string text in new[] { "$ 55.50", "MASTERCARD", "FACTURA" })
				Assert.Contains(text, screen);
		}
	}
}
