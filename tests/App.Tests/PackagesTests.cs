// Packages and services through the Player against the backend stand-in.
using System.Text.Json.Nodes;
using Xunit;

namespace App.Tests
{
	public class PackagesTests
	{
		/// <summary>
		/// Returns the named array of a line. A missing name gives a null node, so AsArray throws
		/// and fails the test instead of reading the list as empty.
		/// </summary>
		static JsonArray List(JsonObject line, string name) => line[name].AsArray();

		/// <summary>
		/// True when any element of the named list holds the given value under the key, compared as
		/// strings. An element without the key converts to null and does not match.
		/// </summary>
		static bool Has(JsonObject line, string list, string key, string value) => List(line, list).Any(x => (string)x[key] == value);

		[Fact]
		public void BuyingAPackageFromTheBalanceTakesItsPriceAndActivatesIt()
		{
			// Each test builds its own session and disposes it at the end, so backend changes made
			// here never reach another test.
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa",
				"tap botonesCompra", "tap Internet", "tap botonCompra", "tap botonConSaldo", "tap SÍ"));
			Assert.Contains("labelCompraExitosa", screen);
			// Backend.Line gives the line's data as the backend keeps it after the taps, so the
			// checks below see what the purchase stored.
			var line = session.Backend.Line("61110001");
			Assert.True(Has(line, "paquetesContratados", "codPaquete", "101"));
			// The first pocket falls from 12.5, the figure the card purchase leaves untouched, to
			// 11.5, so this package costs 1.00 from the balance.
			Assert.Equal(11.5, (double)line["bolsas"][0]["saldo"]);
		}

		[Fact]
		public void APackageDearerThanTheBalanceIsRefusedBeforeItIsBought()
		{
			using var session = new AppSession();
			// Internet 30 días 10 GB costs $ 15.00; the line has $ 14.50.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa",
				"tap botonesCompra", "tap Internet", "tap 124 1063", "tap botonConSaldo", "tap SÍ"));
			Assert.Contains("botonCompraError", screen);
			// A refused purchase adds nothing to the contracted packages.
			Assert.Empty(List(session.Backend.Line("61110001"), "paquetesContratados"));
		}

		[Fact]
		public void BuyingAPackageByCardIsDeclinedUnlessTheCardIsCharged()
		{
			using var session = new AppSession();
			string[] byCard = { "tap botonesCompra", "tap Internet", "tap botonCompra", "tap botonTarjetaCredito", "tap botonCompra", "tap SÍ" };
			// Without PayCards the issuer declines the card, and the asserted screen carries the
			// word for a declined payment.
			Assert.Contains("denegada", session.Play(AppSession.Home("Panam", "ana@cybeno.pa", byCard)));
			Assert.Empty(List(session.Backend.Line("61110001"), "paquetesContratados"));

			// Setting PayCards lets the same commands succeed in a later Play on the same backend.
			session.Backend.PayCards = true;
			session.Play(byCard);
			var line = session.Backend.Line("61110001");
			Assert.True(Has(line, "paquetesContratados", "codPaquete", "101"));
			// Paying by card leaves the balance at 12.5, unlike the 11.5 after buying from the
			// balance.
			Assert.Equal(12.5, (double)line["bolsas"][0]["saldo"]);
		}

		[Fact]
		public void ARecurrentPackageIsScheduledListedAndCancelled()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa",
				"tap botonesCompra", "tap Internet", "tap botonCompraRecurrente", "tap botonGuardar", "tap SÍ", "tap NO", "tap ACEPTAR",
				"tap Images", "tap consultaServicios", "drag 360 1000 360 300", "tap botonVerHistorial", "tap labelPaquetesAlta"));
			Assert.Contains("Internet 1 día 500 MB", screen);
			// Single fails unless the line holds exactly one package subscription.
			var suscripcion = List(session.Backend.Line("61110001"), "suscripcionesPaquetes").Single();
			Assert.Equal("ALTA", (string)suscripcion["estado"]);
			Assert.Equal("101", (string)suscripcion["codPaquete"]);
			// Scheduling the recurrent package does not buy it now, so the contracted list stays
			// empty.
			Assert.Empty(List(session.Backend.Line("61110001"), "paquetesContratados"));

			// The second run opens the subscribed packages again, switches the subscription from
			// active to inactive and confirms.
			screen = session.Play("tap Images", "tap consultaServicios", "drag 360 1000 360 300", "tap botonVerHistorial", "tap labelPaquetesAlta",
				"tap botonEditar", "tap labelActivo", "tap labelInactivo", "tap botonGuardar", "tap SÍ");
			Assert.Contains("mensajeCancelacionPaquete Internet 1 día 500 MB", screen);
			// suscripcion still points to the node read before cancelling, so this passes only if
			// the backend changes that object in place rather than replacing it.
			Assert.Equal("BAJA", (string)suscripcion["estado"]);
		}

		[Fact]
		public void AGiftNeedsTheOtherNumberAndPutsThePackageOnThatLine()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa",
				"tap botonesCompra", "tap Internet", "tap botonCompraTercero", "tap botonEnviarPaqueteTercero"));
			// Sending with the number field left empty stops at the empty-number error and sends
			// nothing.
			Assert.Contains("errorTelefonoTerceroVacio", screen);

			screen = session.Play("tap botonesCompra", "tap Internet", "tap botonCompraTercero", "tap MyCybenoTextInput", "type 61110005",
				"tap botonEnviarPaqueteTercero", "tap SÍ");
			Assert.Contains("enviado a 61110005", screen);
			Assert.True(Has(session.Backend.Line("61110005"), "paquetesContratados", "codPaquete", "101"));
			// The package lands on the other line while its price leaves the sender's balance,
			// 12.5 down to 11.5.
			Assert.Equal(11.5, (double)session.Backend.Line("61110001")["bolsas"][0]["saldo"]);
		}

		[Fact]
		public void AcceptingAPersonalizedOfferAppliesItsPackage()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap Images", "tap misOfertas", "tap botonSolicitarBono", "tap SÍ"));
			Assert.Contains("mensajeConfirmacionBono", screen);
			var line = session.Backend.Line("61110001");
			// Single requires exactly one offer on the line, and accepting it marks it and adds
			// its package.
			Assert.Equal("ACEPTADA", (string)List(line, "ofertas").Single()["estado"]);
			Assert.True(Has(line, "paquetesContratados", "codPaquete", "102"));
		}

		[Fact]
		public void TheAdditionalServicesShowTheirUsage()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap Images", "tap consultaServicios", "tap botonServicios"));
			Assert.Contains("Spotify", screen);
			Assert.Contains("300 MB/1024 MB", screen);
		}

		[Fact]
		public void SwitchingOnAServiceIsKeptOnTheLine()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa",
				"tap Images", "tap consultaServicios", "tap misServicios", "tap Roaming internacional", "tap MyCheckButton", "tap SÍ"));
			Assert.Contains("Solicitud aplicada al servicio Roaming internacional", screen);
			// Single picks the one service with that code and fails if the code is missing or
			// repeated.
			Assert.Equal("ACTIVO", (string)List(session.Backend.Line("61110001"), "servicios").Single(s => (string)s["codigo"] == "ROAMING")["estado"]);
		}

		[Fact]
		public void ABlockedLineInElSalvadorIsOfferedOnlyTheUnblockingAndUnblocksIt()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("El Salvador", "ines@cybeno.sv", "tap Images", "tap consultaServicios", "tap misServicios"));
			// The blocked line's services page offers the navigation button and leaves out the
			// other services, such as roaming.
			Assert.Contains("botonNavegacion", screen);
			Assert.DoesNotContain("Roaming internacional", screen);

			screen = session.Play("tap Images", "tap consultaServicios", "tap misServicios", "tap botonNavegacion", "tap botonBloquear", "tap SÍ");
			Assert.Contains("labelOperacionExitosa", screen);
			// The value is read with an explicit string conversion, so this holds only while the
			// backend stores the flag as the text "false".
			Assert.Equal("false", (string)session.Backend.Line("71110001")["aplicaBloqueoNav"]);
		}
	}
}
