// The balances: the dashboard's tabs by line profile, my account, the consumption detail, the prepaid
// balance, the postpaid bills (charges, e-mail, due-date alert) and the non-cyclic invoices.
using Xunit;

namespace App.Tests
{
	public class BalancesTests
	{
		[Fact]
		public void PostpaidAndHybridLinesGetTheirOwnDashboardTabs()
		{
			// There are two separate sessions, one per line profile, and each starts from a fresh
			// backend and data folder.
			using (var session = new AppSession())
			{
				// Postpaid: consumption, bills and operations; the footer shows the bill due.
				string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa", "tap operacionesTab"));
				foreach (string text in new[] { "consumosTab", "facturasTab", "operacionesTab", "compraSaldo", "ultimasLlamadas" })
					Assert.Contains(text, screen);
				Assert.DoesNotContain("saldosTab", screen);
				// A second Play starts the Player again on the same data folder. Its only command
				// taps consumosTab on the screen the app comes back to.
				screen = session.Play("tap consumosTab");
				Assert.Contains("7240", screen);
				Assert.Contains("$ 45.50", screen);
				Assert.Contains("25/12/2030", screen);
			}
			using (var session = new AppSession())
			{
				// Hybrid: bills and balances; the popup notification of its new bill is closed first.
				string screen = session.Play(AppSession.Home("Panam", "carla@cybeno.pa", "tap 653 321", "tap saldosTab"));
				Assert.Contains("facturasTab", screen);
				Assert.DoesNotContain("operacionesTab", screen);
				// The hybrid line's saldos tab shows $ 7.00 and a promotional balance.
				Assert.Contains("$ 7.00", screen);
				Assert.Contains("Saldo promocional", screen);
			}
		}

		[Fact]
		public void NicaraguasPostpaidPrepaidLineShowsTheAmountToPrepayAndItsDueDate()
		{
			using var session = new AppSession();
			// Nicaragua's amounts carry the C$ prefix where Panam shows $.
			string screen = session.Play(AppSession.Home("Nicaragua", "luis@cybeno.ni"));
			Assert.Contains("C$ 55.50", screen);
			Assert.Contains("25/12/2030", screen);
			screen = session.Play("tap facturasTab");
			Assert.Contains("labelSaldoAPrepagar", screen);
			// The prepaid information label is followed by the day and month, 25/12, taken from
			// the same 25/12/2030 date.
			Assert.Contains("etiquetaInformacionSaldoPrepagado4 25/12", screen);
		}

		[Fact]
		public void MyAccountShowsTheLinesCustomerPlanAndBalancesThenItsRecurrentCharges()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa", "tap Images", "tap miCuenta"));
			foreach (string text in new[] { "Alberto Ruiz", "beto@cybeno.pa", "Samsung Galaxy A15", "$ 45.50", "300104", "400104", "Pospago Ilimitado 20" })
				Assert.Contains(text, screen);
			// Each Play is a new Player run, so the path to miCuenta is tapped again before
			// botonCobroRecurrente. This line has no recurrent payments.
			screen = session.Play("tap Images", "tap miCuenta", "tap botonCobroRecurrente");
			Assert.Contains("descripcionCobrosRecurrentes", screen);
			Assert.Contains("labelNoPagosRecurrentes", screen);
		}

		[Fact]
		public void TappingAConsumptionShowsItsDetailByPlanAndPackage()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa", "tap detalleConsumo"));
			// Tapping detalleConsumo opens the Internet consumption's detail, and the plan and
			// figures are matched as displayed.
			foreach (string text in new[] { "tituloConsumosDetalle Internet", "Pospago Ilimitado 20", "3000", "7240", "29%" })
				Assert.Contains(text, screen);
		}

		[Fact]
		public void ThePrepaidBalanceTabListsTheBolsas()
		{
			using var session = new AppSession();
			// ana's available $ 14.50 is listed with its bolsas: $ 12.50 main, expiring
			// 31/12/2030, plus $ 2.00 promotional, which add up to it.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap saldosTab"));
			foreach (string text in new[] { "saldoDisponible", "$ 14.50", "Saldo principal", "$ 12.50", "31/12/2030", "Saldo promocional", "$ 2.00" })
				Assert.Contains(text, screen);
		}

		[Fact]
		public void ABillsChargesOpenInAPopupThatSendsTheBillByEmail()
		{
			using var session = new AppSession();
			// Two long upward drags scroll the bills list until the Junio 2025 entry can be
			// tapped.
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa", "tap facturasTab", "drag 360 1000 360 400", "drag 360 1000 360 400", "tap Junio 2025"));
			foreach (string text in new[] { "F-1041", "Renta mensual del plan", "$ 36.40", "Impuestos", "$ 9.10", "botonEnviarEmail" })
				Assert.Contains(text, screen);
			// This checks that no amount prints its currency sign twice.
			Assert.DoesNotContain("$ $", screen);
			Assert.Contains("labelEnvioEmail", session.Play("tap facturasTab", "drag 360 1000 360 400", "drag 360 1000 360 400", "tap Junio 2025", "tap botonEnviarEmail"));
			// Sent messages are read back from the backend as destination plus text.
			var sent = session.Backend.State["mensajesEnviados"].AsArray().Select(m => m["destino"] + " " + m["texto"]);
			Assert.Contains("beto@cybeno.pa Factura 91041 de la línea 62220002", sent);
		}

		[Fact]
		public void TheBillDueAlertIsSubscribedWithItsDaysAndCancelledAfterAQuestion()
		{
			using var session = new AppSession();
			// A shorter drag reaches the alert's check button. After tapping 1 and 5 the saved
			// alert holds 5 days, and ACEPTAR closes the confirmation.
			session.Play(AppSession.Home("Panam", "beto@cybeno.pa", "tap facturasTab", "drag 360 1000 360 800", "tap MyCheckButton", "tap 1", "tap 5", "tap botonGuardarAlerta", "tap ACEPTAR"));
			Assert.Equal("5", (string)session.Backend.Line("62220002")["alertaFacturas"]["dias"]);
			// With the alert on, tapping the check again asks before cancelling. Only the SÍ in
			// the next run cancels it and removes alertaFacturas.
			string screen = session.Play("tap facturasTab", "drag 360 1000 360 800", "tap MyCheckButton");
			Assert.Contains("preguntaCancelarAlertaFactura", screen);
			Assert.Contains("labelDesactivacionServicio", session.Play("tap facturasTab", "drag 360 1000 360 800", "tap MyCheckButton", "tap SÍ"));
			Assert.Null(session.Backend.Line("62220002")["alertaFacturas"]);
		}

		[Fact]
		public void NonCyclicInvoicesListOnlyTheOtherDocuments()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "beto@cybeno.pa", "tap facturasTab", "drag 360 1000 360 800", "tap tituloFacturasNoCiclicas"));
			foreach (string text in new[] { "D-1042", "$ 10.00", "PENDIENTE", "10/05/2025" })
				Assert.Contains(text, screen);
			// F-1041 is the cyclic bill opened in the charges test, so its absence shows that
			// cyclic bills are left out.
			Assert.DoesNotContain("F-1041", screen);
		}
	}
}
