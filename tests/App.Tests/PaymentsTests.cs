// The payments through the Player: pay bill, top-up, last top-ups, SOS top-up and
// balance transfer. Card charges are declined unless a test sets Backend.PayCards.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace App.Tests
{
	public class PaymentsTests
	{
		/// <summary>
		/// The year three ahead, kept to two zero-padded digits so the chosen expiry stays in the
		/// future; a remainder of 5 is written "05".
		/// </summary>
		static readonly string Year = ((DateTime.Now.Year + 3) % 100).ToString("00");

		/// <summary>Fills the Panamá new-card fields below the phone: type, number, holder, expiry (drop-downs at the given points), CVV.</summary>
		static string[] NewCard(string holder, string month, string year)
		{
			// The type drop-down opens at its shown value, AMEX, and VISA is then picked. Each
			// text field is focused by tapping the next MyCybenoTextInput. Month and year are
			// opened at the given points before their values are tapped.
			return new[]
			{
				"tap AMEX", "tap VISA", "tap MyCybenoTextInput", "type 4111111111111111", "tap MyCybenoTextInput", "type " + holder,
				"tap " + month, "tap 12", "tap " + year, "tap " + Year, "tap MyCybenoTextInput", "type 123"
			};
		}

		/// <summary>Pays the shown balance of the bill with a new card on the Panamá bill page.</summary>
		static readonly string[] PayBillWithNewCard = new[] { "tap pagoFactura" }.Concat(NewCard("ALBERTO RUIZ", "367 883", "567 883")).Concat(new[] { "tap botonPagar", "tap SÍ" }).ToArray();

		/// <summary>The dashboard's balances tab scrolled to its operations (pasa saldo, SOS, last top-ups).</summary>
		static readonly string[] Operations = { "tap saldosTab", "drag 360 1000 360 400" };

		/// <summary>
		/// Reads only the first pocket's balance; a missing node throws rather than counting as
		/// zero.
		/// </summary>
		static double Saldo(JsonObject line) => line["bolsas"]![0]!["saldo"]!.GetValue<double>();

		/// <summary>
		/// Adds up the open balance of every bill of the line, so 55.5 owed less a paid 45.50
		/// leaves 10.0.
		/// </summary>
		static double Debe(JsonObject line) => line["facturas"]!.AsArray().Sum(f => f!["saldo"]!.GetValue<double>());

		[Fact]
		public void PayingABillWithANewCardInPanamaIsDeclinedUntilTheCardPays()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa").Concat(PayBillWithNewCard).ToArray());
			// The declined payment changes nothing, so the line still owes 55.5.
			Assert.Contains("Transacción denegada por el emisor de la tarjeta MSJ: -4050", screen);
			Assert.Equal(55.5, Debe(session.Backend.Line("62220002")));

			session.Backend.PayCards = true;
			// With PayCards set, the same commands pay the shown 45.50, and the first
			// authorization of the session is 1001.
			Assert.Contains("pagoExitoso numAutorizacion 1001", session.Play(PayBillWithNewCard));
			Assert.Equal(10.0, Debe(session.Backend.Line("62220002")));
		}

		[Fact]
		public void PayingTheSameBillAgainWaitsForTheCoolDownThenAsksOnTheSameDay()
		{
			using var session = new AppSession();
			session.Backend.PayCards = true;
			// Opens the bill page, replaces the shown 45.50 with 20, then runs the rest of the
			// new-card payment.
			string[] payPart = PayBillWithNewCard.Take(1).Concat(new[] { "tap 45.50", "clear", "type 20" }).Concat(PayBillWithNewCard.Skip(1)).ToArray();
			// After the partial payment, ACEPTAR closes the result. The full flow then runs again
			// without its final SÍ and stops on a wait screen that counts seconds.
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa").Concat(payPart).Concat(new[] { "tap ACEPTAR" }).Concat(PayBillWithNewCard.SkipLast(1)).ToArray());
			Assert.Contains("TituloBloqueoFacturas", screen);
			Assert.Contains("Segundos", screen);
			// Only the partial payment went through: 55.5 - 20 = 35.5.
			Assert.Equal(35.5, Debe(session.Backend.Line("62220002")));

			// Screens are numbered from 1, so the screen at PayBillWithNewCard.Length follows the
			// repeated flow's own SÍ. That screen now asks about a second payment on the same day,
			// and the appended SÍ answers yes.
			string[] screens = Screens(session, PayBillWithNewCard.Append("tap SÍ").ToArray());
			Assert.Contains("Ya se realizó hoy un pago al número 62220002. ¿Desea realizar otro?", screens[PayBillWithNewCard.Length]);
			Assert.Contains("pagoExitoso numAutorizacion 1002", screens[^1]);
			// The second payment clears the 25.50 still shown on that bill: 35.5 - 25.5 = 10.0.
			Assert.Equal(10.0, Debe(session.Backend.Line("62220002")));
		}

		[Fact]
		public void PayingABillTwiceADayWithASavedCardInPanamaAsksBeforeTheSecond()
		{
			using var session = new AppSession();
			session.Backend.PayCards = true;
			string[] pay = { "tap pagoFactura", "tap misTarjetasRegistradas", "tap botonPagar", "tap SÍ" };
			// The saved card is chosen first, then the amount is replaced with 20 before paying
			// and confirming.
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa").Concat(pay.Take(2)).Concat(new[] { "tap 45.50", "clear", "type 20" }).Concat(pay.Skip(2)).ToArray());
			Assert.Contains("Pago aplicado. Autorización 1001", screen);

			// Running the same saved-card flow again asks the same-day question after its own SÍ.
			// The appended SÍ answers it, and the authorization count moves on to 1002.
			string[] screens = Screens(session, pay.Append("tap SÍ").ToArray());
			Assert.Contains("Ya se realizó hoy un pago al número 62220002. ¿Desea realizar otro?", screens[pay.Length]);
			Assert.Contains("Pago aplicado. Autorización 1002", screens[^1]);
			Assert.Equal(10.0, Debe(session.Backend.Line("62220002")));
		}

		[Fact]
		public void PayingABillInGuatemalaGoesThroughTheCardGatewayPage()
		{
			using var session = new AppSession();
			string[] pay = { "tap pagoFactura", "tap botonPagar", "tap SÍ" };
			// In Guatemala the same three taps go through the gateway page, whose decline carries
			// code 190.
			Assert.Contains("Transacción denegada por el emisor de la tarjeta MSJ: 190", session.Play(AppSession.Home("Guatemala", "elena@cybeno.gt").Concat(pay).ToArray()));

			session.Backend.PayCards = true;
			Assert.Contains("pagoExitoso numAutorizacion 1001", session.Play(pay));
			Assert.Equal(10.0, Debe(session.Backend.Line("52220002")));
		}

		[Fact]
		public void ToppingUpInGuatemalaThroughTheGatewayPageIsDeclinedUntilTheCardPays()
		{
			using var session = new AppSession();
			string[] topUp = { "tap compraSaldo", "tap MyCybenoTextInput", "type 51110001", "tap botonComprar", "tap SÍ" };
			Assert.Contains("Transacción denegada por el emisor de la tarjeta MSJ: 190", session.Play(AppSession.Home("Guatemala", "diego@cybeno.gt").Concat(topUp).ToArray()));
			// A declined top-up leaves the balance at 12.5.
			Assert.Equal(12.5, Saldo(session.Backend.Line("51110001")));

			session.Backend.PayCards = true;
			Assert.Contains("compraExitosa numAutorizacion 1001", session.Play(topUp));
			// The accepted top-up raises the line from 12.5 to 22.5.
			Assert.Equal(22.5, Saldo(session.Backend.Line("51110001")));
		}

		[Fact]
		public void ToppingUpAnotherLineWithASavedCardInPanamaCreditsIt()
		{
			using var session = new AppSession();
			session.Backend.PayCards = true;
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa").Concat(new[]
			{
				"tap compraSaldo", "tap misTarjetasRegistradas", "tap MyCybenoTextInput", "type 61110005", "tap 1", "tap 5", "tap botonComprar", "tap SÍ"
			}).ToArray());
			Assert.Contains("Recarga aplicada. Autorización 1001", screen);
			// The other line gains 5.00 (12.5 to 17.5), while the paying line keeps 12.5 because
			// the card pays.
			Assert.Equal(17.5, Saldo(session.Backend.Line("61110005")));
			Assert.Equal(12.5, Saldo(session.Backend.Line("61110001")));
		}

		[Fact]
		public void TheNewCardTopUpFormChecksEachField()
		{
			using var session = new AppSession();
			session.Play(AppSession.Home("Panam", "ana@cybeno.pa"));
			// Every group after the first opens with ACEPTAR to close the previous error. Tapping
			// "6111" or "411111111111111" focuses a field by its current text, so the typed digits
			// are appended: 6111 plus 0001 gives the eight-digit 61110001.
			Check(session,
				(new[] { "tap compraSaldo", "tap botonComprar" }, "telefonoErrorVacio"),
				(new[] { "tap ACEPTAR", "tap MyCybenoTextInput", "type 6111" }, "telefonoError"),
				(new[] { "tap ACEPTAR", "tap 6111", "type 0001", "tap botonComprar" }, "numeroTarjetaErrorVacio"),
				(new[] { "tap ACEPTAR", "tap AMEX", "tap VISA", "tap MyCybenoTextInput", "type 411111111111111" }, "numeroTarjetaError"),
				(new[] { "tap ACEPTAR", "tap 411111111111111", "type 1", "tap botonComprar" }, "requiereNombreTitular"),
				(new[] { "tap ACEPTAR", "tap MyCybenoTextInput", "type ANA PEREZ", "tap botonComprar" }, "expiraMesErrorVacio"),
				(new[] { "tap ACEPTAR", "tap 380 750", "tap 12", "tap 520 750", "tap " + Year, "tap botonComprar" }, "cvvTarjetaError"),
				(new[] { "tap ACEPTAR", "tap MyCybenoTextInput", "type 123", "tap botonComprar" }, "confirmacionHeader 61110001confirmacionFooter 1"));
		}

		[Fact]
		public void TheLastTopUpsListTheLinesTopUpsNewestFirst()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa").Concat(Operations).Append("tap ultimasRecargas").ToArray());
			// IndexOf gives -1 for absent text. Requiring newest >= 0 and older > newest checks
			// that both entries appear with the newer first, and the screen becomes the failure
			// message.
			int newest = screen.IndexOf("28/05/2025 10:30"), older = screen.IndexOf("15/05/2025 16:05");
			Assert.True(newest >= 0 && older > newest, screen);
			Assert.Contains("Recarga en punto de venta", screen);
			Assert.Contains("$ 10.00", screen);
		}

		[Fact]
		public void AnSosTopUpInPanamaNeedsAnOfferAndCreditsTheLine()
		{
			using var session = new AppSession();
			session.Play(AppSession.Home("Panam", "ana@cybeno.pa"));
			string[] screens = Screens(session, Operations.Concat(new[]
			{
				"tap recargaSOS", "tap botonEnviarRecarga", "tap ACEPTAR", "tap Seleccionar Monto", "tap 3.00", "tap botonEnviarRecarga", "tap SÍ"
			}).ToArray());
			// With numbering from 1, Operations.Length + 2 is the screen after the first send,
			// pressed before any amount is chosen.
			Assert.Contains("errorCampoVacio", screens[Operations.Length + 2]);
			Assert.Contains("labelPreguntaMonto $ 3.00 61110001", screens[^2]);
			Assert.Contains("Se acreditaron $ 3.00 de saldo SOS", screens[^1]);
			// The line is credited 3.00 (12.5 to 15.5), and the same 3.0 is recorded as SOS debt.
			Assert.Equal(15.5, Saldo(session.Backend.Line("61110001")));
			Assert.Equal(3.0, session.Backend.Line("61110001")["deudaSOS"]!.GetValue<double>());
		}

		[Fact]
		public void AnSosTopUpOutsidePanamaChecksTheTypedAmountAgainstTheLinesLimits()
		{
			using var session = new AppSession();
			session.Play(AppSession.Home("Guatemala", "diego@cybeno.gt"));
			// Typing 0 gives the zero error, 9 exceeds the 5.00 maximum, and 2 reaches the
			// confirmation. The "tap 0" and "tap 9" steps focus the field by its text before
			// clearing it.
			Check(session,
				(Operations.Concat(new[] { "tap recargaSOS", "tap botonEnviarRecarga" }).ToArray(), "errorCampoVacio"),
				(new[] { "tap ACEPTAR", "tap MyCybenoTextInput", "type 0" }, "errorMontoCero"),
				(new[] { "tap ACEPTAR", "tap 0", "clear", "type 9" }, "errorMontoMaximo 5.00"),
				(new[] { "tap ACEPTAR", "tap 9", "clear", "type 2", "tap botonEnviarRecarga" }, "labelPreguntaMonto 2.00 51110001"),
				(new[] { "tap SÍ" }, "labelOperacionExitosa"));
			// Only the accepted 2 is credited: 12.5 + 2 = 14.5.
			Assert.Equal(14.5, Saldo(session.Backend.Line("51110001")));
		}

		[Fact]
		public void PassingBalanceMovesTheAmountAndTheFeeOutOfTheLine()
		{
			using var session = new AppSession();
			session.Play(AppSession.Home("Panam", "ana@cybeno.pa"));
			string[] screens = Screens(session, Operations.Concat(new[]
			{
				"tap botonPasaSaldo", "tap MyCybenoTextInput", "type 61110005", "tap MyCybenoTextInput", "type 2", "tap botonGuardarPasaSaldo", "tap SÍ"
			}).ToArray());
			// The screen after typing 2 already shows 10.25, which is 12.50 less the 2.00 and a
			// further 0.25 taken with it.
			Assert.Contains("$  10.25", screens[^3]);
			Assert.Contains("confirmacionLabel $  2.00 61110005", screens[^2]);
			Assert.Contains("labelOperacionExitosa", screens[^1]);
			Assert.Equal(10.25, Saldo(session.Backend.Line("61110001")));
			// The receiver gains exactly the 2.00 (12.5 to 14.5), while the sender loses 2.25 in
			// all.
			Assert.Equal(14.5, Saldo(session.Backend.Line("61110005")));
		}

		[Fact]
		public void PassingBalanceRefusesAMissingOrOwnNumberAndMoreThanTheBalance()
		{
			using var session = new AppSession();
			session.Play(AppSession.Home("Panam", "ana@cybeno.pa"));
			// The line's own number is refused. The number field is then reached at a point,
			// cleared and retyped. An amount of 12.5, the whole balance, is still refused.
			Check(session,
				(Operations.Concat(new[] { "tap botonPasaSaldo", "tap botonGuardarPasaSaldo" }).ToArray(), "errorTelefonoVacio"),
				(new[] { "tap ACEPTAR", "tap MyCybenoTextInput", "type 61110001", "tap botonGuardarPasaSaldo" }, "errorTelefonoSesion"),
				(new[] { "tap ACEPTAR", "tap 446 306", "clear", "type 61110005", "tap MyCybenoTextInput", "type 12.5", "tap botonGuardarPasaSaldo" }, "errorMontoMayor"));
			// None of the refused attempts touched the balance.
			Assert.Equal(12.5, Saldo(session.Backend.Line("61110001")));
		}

		/// <summary>Runs all the commands in one app start and checks the screen after each group shows its message as a whole line.</summary>
		static void Check(AppSession session, params (string[] Commands, string Message)[] checks)
		{
			// All groups run as one command list in a single Screens call, so each group starts
			// where the previous one left the app.
			string[] screens = Screens(session, checks.SelectMany(c => c.Commands).ToArray());
			// at adds up the group lengths: with groups of 2 and 3 commands, the checks read
			// screens 2 and 5, the screen after each group's last command.
			int at = 0;
			// The pattern wants the message right after ") " and then a newline or the end of the
			// screen, so a message that only begins a longer line does not match.
			foreach (var check in checks)
				Assert.Matches(@"\) " + Regex.Escape(check.Message) + "(\n|$)", screens[at += check.Commands.Length]);
		}

		/// <summary>The screen after each command, at the command's number counted from 1.</summary>
		static string[] Screens(AppSession session, params string[] commands)
		{
			// Prepending an empty entry shifts each screen to its command's number, so index 0 is
			// not a screen.
			return session.Screens(commands).Prepend("").ToArray();
		}
	}
}
