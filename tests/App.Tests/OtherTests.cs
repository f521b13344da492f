// Other self-care features and the help pages through the Player against the backend stand-in.
using System.Text.Json.Nodes;
using Xunit;

namespace App.Tests
{
	public class OtherTests
	{
		/// <summary>Carla's line (the "a la medida" group's pilot): logged in, with the bill notice that greets her closed.</summary>
		static string[] CarlaIn(params string[] commands)
		{
			// Each helper run starts with Carla's login. tap 653 321 closes her bill notice, the
			// menu then reaches the a la medida page, and the caller's commands follow.
			return AppSession.Home("Panam", "carla@cybeno.pa", new[] { "tap 653 321", "tap Images", "tap consultaServicios", "tap botonPlanesAlaMedida" }.Concat(commands).ToArray());
		}

		static JsonNode State(AppSession session, Func<JsonObject, JsonNode> read)
		{
			lock (session.Backend.State)
				return read(session.Backend.State)?.DeepClone();
		}

		// ------------------------------------------------------------------ Smart Control

		static readonly string[] ToSmartControl = { "tap saldosTab", "drag 360 1100 360 500", "tap smartControl" };

		[Fact]
		public void SmartControlTurnsBalanceIntoData()
		{
			using var session = new AppSession();
			// Screens are counted from the end. ^4 follows typing 2, so the quote appears before
			// botonCambio. ^3 follows botonCambio with the $ 2.00 confirmation, and ^1 follows the
			// final ACEPTAR.
			var screens = session.Screens(AppSession.Home("El Salvador", "ines@cybeno.sv",
				ToSmartControl.Concat(new[] { "tap MyCybenoTextInput", "type 2", "tap botonCambio", "tap SÍ", "tap ACEPTAR" }).ToArray()));
			Assert.Contains("200 MB", screens[^4]);            // the quote for $ 2.00
			Assert.Contains("mensajeConfirmacionHeader $ 2.00", screens[^3]);
			Assert.Contains("operacionExitosa", screens[^1]);
			var line = session.Backend.Line("71110001");
			// The main bolsa drops from 12.50, its value when nothing is converted (see the next
			// test), to 10.50, that is 12.50 minus 2.00.
			Assert.Equal(10.5, (double)line["bolsas"][0]["saldo"]);
			Assert.Equal(2248, (double)line["consumos"].AsArray().First(c => (string)c["tipoConsumo"] == "DATOS")["inicial"]);
		}

		[Fact]
		public void SmartControlAsksForAnAmountAndQuotesNoMoreThanTheBalance()
		{
			using var session = new AppSession();
			// botonCambio with no amount gives errorCantidadRequerida at ^4. After Aceptar closes
			// it, typing 99 is checked against the balance and refused at ^1 without any button
			// being tapped.
			var screens = session.Screens(AppSession.Home("El Salvador", "ines@cybeno.sv",
				ToSmartControl.Concat(new[] { "tap botonCambio", "tap Aceptar", "tap MyCybenoTextInput", "type 99" }).ToArray()));
			Assert.Contains("errorCantidadRequerida", screens[^4]);
			Assert.Contains("Saldo insuficiente para la conversión", screens[^1]);
			Assert.Equal(12.5, (double)session.Backend.Line("71110001")["bolsas"][0]["saldo"]);
		}

		// ------------------------------------------------------------------ Referrals

		static readonly string[] ToReferralForm = { "tap Images", "tap referidos", "tap botonIngresoReferido" };

		[Fact]
		public void AReferralIsSavedAndListedAmongTheNumbersNotYetPorted()
		{
			using var session = new AppSession();
			// Saving asks for confirmation, so ^6 is the screen after SÍ with the registration
			// message. The referrals query then opens the list of numbers not yet ported.
			var screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa", ToReferralForm.Concat(new[] {
				"tap 553 432", "type 66554433", "tap 553 502", "type Pedro Gomez", "tap botonGuardarReferido", "tap SÍ", "tap ACEPTAR",
				"tap Images", "tap referidos", "tap botonConsultaReferidos", "tap labelNumerosSinPortar" }).ToArray()));
			Assert.Contains("Referido Pedro Gomez registrado", screens[^6]);
			Assert.Contains("66554433", screens[^1]);
			var referido = State(session, s => s["lineas"]["61110001"]["referidos"].AsArray().FirstOrDefault(r => (string)r["numero"] == "66554433"));
			Assert.Equal("Pedro Gomez", (string)referido["nombre"]);
			Assert.Equal("1", (string)referido["premio"]);
		}

		[Fact]
		public void AReferralNeedsAFullNumberOfSomeoneWhoIsNotACustomer()
		{
			using var session = new AppSession();
			// There are twelve commands after the form. ^12 is the empty save, and ^9 comes right
			// after typing the short 6655. ^1 follows the SÍ that sends 62220002, beto's line in
			// these tests, which the backend refuses as an existing customer.
			var screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa", ToReferralForm.Concat(new[] {
				"tap botonGuardarReferido", "tap ACEPTAR",
				"tap 553 432", "type 6655", "tap ACEPTAR",
				"tap 553 432", "clear", "type 62220002", "tap 553 502", "type Beto", "tap botonGuardarReferido", "tap SÍ" }).ToArray()));
			Assert.Contains("errorTelefonoVacio", screens[^12]);
			Assert.Contains("errorTelefono", screens[^9]);
			Assert.DoesNotContain("errorTelefonoVacio", screens[^9]);
			Assert.Contains("El número 62220002 ya es cliente Cybeno", screens[^1]);
			// Exactly one referral stays on the line after the refused save.
			Assert.Single(session.Backend.Line("61110001")["referidos"].AsArray());
		}

		// ------------------------------------------------------------------ Benefits

		[Fact]
		public void RequestingTheBenefitOfThePlanIsConfirmed()
		{
			using var session = new AppSession();
			// botonSolicitar requests the plan's offer, and ofertaPrepago is then listed among the
			// line's requested benefits.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap Images", "tap misBeneficios", "tap botonSolicitar"));
			Assert.Contains("mensajeConfirmacionPrepago", screen);
			Assert.Contains("ofertaPrepago", session.Backend.Line("61110001")["beneficiosSolicitados"].AsArray().Select(b => (string)b));
		}

		[Fact]
		public void ABenefitAlreadyRequestedShowsTheErrorMessage()
		{
			using var session = new AppSession();
			// A second request for the same benefit, made after ACEPTAR, gives mensajeError, and
			// the list keeps a single entry.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap Images", "tap misBeneficios", "tap botonSolicitar", "tap ACEPTAR",
				"tap Images", "tap misBeneficios", "tap botonSolicitar"));
			Assert.Contains("mensajeError", screen);
			Assert.Single(session.Backend.Line("61110001")["beneficiosSolicitados"].AsArray());
		}

		// ------------------------------------------------------------------ Cybeno code

		static readonly string[] ToCybenoCode = { "tap Images", "tap consultaServicios", "tap codigoCybeno" };

		[Fact]
		public void ACybenoCodeIsAssignedAndThenChanged()
		{
			using var session = new AppSession();
			// The popup's own button sits below the page's button of the same name.
			var screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa", ToCybenoCode.Concat(new[] { "tap botonCrearCodigo", "tap 360 793", "tap ACEPTAR" })
				.Concat(ToCybenoCode).Concat(new[] { "tap botonModificarCodigo" }).ToArray()));
			// The backend keeps the current code, which after botonModificarCodigo is the changed
			// one. ^2 is the page reopened before that tap, and ^1 is the change's confirmation.
			string codigo = (string)session.Backend.Line("61110001")["codigoCybeno"];
			Assert.Contains("labelCodigoCybeno", screens[^2]);
			Assert.Contains("mensajeConfirmacion " + codigo, screens[^1]);
			Assert.DoesNotContain(codigo, screens[^2]);          // the page showed the first code, the change gave another
		}

		[Fact]
		public void ACybenoCodeNeedsTheTermsAccepted()
		{
			using var session = new AppSession();
			// In the test above, with no check tap, the code is created; here one tap on
			// MyCheckButton unticks the terms before the popup's button at 360 793.
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", ToCybenoCode.Concat(new[] { "tap botonCrearCodigo", "tap MyCheckButton", "tap 360 793" }).ToArray()));
			Assert.Contains("errorDebeAceptarTerminos", screen);
			Assert.Null(session.Backend.Line("61110001")["codigoCybeno"]);
		}

		// ------------------------------------------------------------------ Data sharing

		static readonly string[] ToAssociation = { "tap Images", "tap consultaServicios", "tap botonDataSharing", "tap botonModificar" };

		[Fact]
		public void SharingTheBonusWithAnAddedNumberLeavesItPending()
		{
			using var session = new AppSession();
			// tap 397 434 focuses the number field and tap 649 434 adds the number, and ^8 is the
			// screen after SÍ. No screen may still show the literal @valor, so every message had
			// its value filled in.
			var screens = session.Screens(AppSession.Home("Panam", "beto@cybeno.pa", ToAssociation.Concat(new[] {
				"tap 397 434", "type 63330007", "tap 649 434", "tap botonSiguiente", "tap Bolsa compartida", "tap botonSiguiente",
				"tap botonAceptar", "tap SÍ", "tap ACEPTAR", "tap ACEPTAR",
				"tap Images", "tap consultaServicios", "tap botonDataSharing", "tap Bolsa compartida", "tap tabDistribucionPendiente" }).ToArray()));
			Assert.Contains("Distribución registrada", screens[^8]);
			Assert.Contains(screens, s => s.Contains("mensajeConfirmacion"));
			Assert.DoesNotContain(screens, s => s.Contains("@valor"));
			Assert.Contains("63330007", screens[^1]);
			var reparto = State(session, s => s["lineas"]["62220002"]["dataSharing"]["bolsas"][0]["distribuciones"]).AsArray();
			var nuevo = reparto.First(d => (string)d["phone"] == "63330007");
			Assert.Equal("PENDING", (string)nuevo["estado"]);
			Assert.Equal(10240, (double)nuevo["quota"]);
		}

		[Fact]
		public void SharedNumbersMustBeOtherLinesOnceEachAndNoMoreThanThePlanAllows()
		{
			using var session = new AppSession();
			// Errors show right after typing. ^18 follows beto's own 62220002, and ^14 follows
			// 61110006, which is already on the list. The three numbers then added with tap 649
			// 434 give mensajeNumerosExcedentes 3 only once the bolsa is chosen, at ^1.
			var screens = session.Screens(AppSession.Home("Panam", "beto@cybeno.pa", ToAssociation.Concat(new[] {
				"tap 397 434", "type 62220002", "tap ACEPTAR",
				"tap 397 434", "clear", "type 61110006", "tap ACEPTAR",
				"tap 397 434", "clear", "type 63330007", "tap 649 434",
				"tap 397 434", "type 64440004", "tap 649 434",
				"tap 397 434", "type 61110005", "tap 649 434",
				"tap botonSiguiente", "tap Bolsa compartida" }).ToArray()));
			Assert.Contains("mensajeErrorLineaPrincipal", screens[^18]);
			Assert.Contains("mensajeNumeroYaExiste", screens[^14]);
			Assert.Contains("mensajeNumerosExcedentes 3", screens[^1]);
		}

		// ------------------------------------------------------------------ Plans a la medida

		[Fact]
		public void BalanceIsAssignedToAGroupLineAndTheGroupRedistributed()
		{
			using var session = new AppSession();
			// ^15 is botonGuardar asking to confirm $ 5.00 for 63330007. The group page is
			// reopened through the menu before the distribution, where 10 and 25 are typed into
			// two amount fields and saved with SÍ at ^1.
			var screens = session.Screens(CarlaIn(
				"tap botonAsignacionSaldo", "tap 497 485", "type 63330007", "tap 497 588", "type 5", "tap botonGuardar", "tap SÍ", "tap ACEPTAR",
				"tap Images", "tap consultaServicios", "tap botonPlanesAlaMedida", "tap botonDistribucionSaldo",
				"tap 594 658", "clear", "type 10", "tap 594 574", "clear", "type 25", "tap botonGuardar", "tap SÍ"));
			Assert.Contains("mensajeConfirmacionAsignacion 63330007 $ 5.00", screens[^15]);
			Assert.Contains("$35.00", screens[^9]);                 // the group page: the bonus grew by what was assigned
			Assert.Contains("Distribución aplicada", screens[^1]);
			var plan = State(session, s => s["lineas"]["63330003"]["planMedida"]);
			// The available balance falls from 20, its value when nothing is assigned (see the
			// next test), to 15, that is 20 minus the 5 assigned.
			Assert.Equal(15, (double)plan["disponible"]);
			var numeros = plan["grupos"][0]["numeros"].AsArray();
			Assert.Equal(25, (double)numeros.First(n => (string)n["telefono"] == "63330003")["saldo"]);
			Assert.Equal(10, (double)numeros.First(n => (string)n["telefono"] == "63330007")["saldo"]);
		}

		[Fact]
		public void AssigningAndDistributingAreCheckedAgainstTheGroupAndTheBalance()
		{
			using var session = new AppSession();
			// Each refusal shows just after typing. ^17 is the pilot's own 63330003 and ^13 is
			// ana's 61110001, outside the group. ^7 is 21 against 20 available. back leaves the
			// assignment page, and ^1 is 11 typed into a distribution field.
			var screens = session.Screens(CarlaIn(
				"tap botonAsignacionSaldo", "tap 497 485", "type 63330003", "tap ACEPTAR",
				"tap 497 485", "clear", "type 61110001", "tap ACEPTAR",
				"tap 497 485", "clear", "type 63330007", "tap 497 588", "type 21", "tap ACEPTAR",
				"back", "tap botonDistribucionSaldo", "tap 594 574", "clear", "type 11"));
			Assert.Contains("mensajeLineaPiloto", screens[^17]);
			Assert.Contains("mensajeLineaIncorrecta", screens[^13]);
			Assert.Contains("mensajeSaldoExcedente", screens[^7]);
			Assert.Contains("mensajeMontoExcedido", screens[^1]);
			// None of the refused inputs changes the 20 available.
			Assert.Equal(20, (double)State(session, s => s["lineas"]["63330003"]["planMedida"]["disponible"]));
		}

		// ------------------------------------------------------------------ Satisfaction survey

		/// <summary>Inés buys the one-day Internet package from her balance; El Salvador offers the survey after every purchase.</summary>
		static readonly string[] BuyAPackage = { "tap Images", "tap paquetes", "tap Internet", "tap botonCompra", "tap botonConSaldo", "tap SÍ", "tap ACEPTAR" };

		[Fact]
		public void TheSurveyAfterAPurchaseIsAnsweredAndSaved()
		{
			using var session = new AppSession();
			// ^7 is the purchase's final ACEPTAR, where the survey is offered, and ^6 follows SÍ
			// and shows the first question.
			var screens = session.Screens(AppSession.Home("El Salvador", "ines@cybeno.sv", BuyAPackage.Concat(new[] {
				"tap SÍ", "tap Satisfecho", "tap 585 901", "tap CybenoTextInput", "type Todo bien", "tap botonEnviar" }).ToArray()));
			Assert.Contains("participarLabel", screens[^7]);
			Assert.Contains("¿Qué tan satisfecho está con la transacción?", screens[^6]);
			Assert.Contains("confirmacionEncuesta", screens[^1]);
			var respuestas = State(session, s => s["respuestasEncuesta"]).AsArray();
			// Answers are stored as question number=answer, each ended by |: Satisfecho for
			// question 1 and the typed text for question 2.
			Assert.Equal("1=Satisfecho|2=Todo bien|", (string)Assert.Single(respuestas)["respuestas"]);
		}

		[Fact]
		public void AnOpenAnswerThatDoesNotMatchTheQuestionsPatternIsNotSent()
		{
			using var session = new AppSession();
			// The second question's pattern is set to letters and spaces before the run, under the
			// state lock through State, so the answer 123 fails it.
			State(session, s => s["encuesta"]["preguntas"][1]["expresion_regular"] = "^[A-Za-z ]+$");
			string screen = session.Play(AppSession.Home("El Salvador", "ines@cybeno.sv", BuyAPackage.Concat(new[] {
				"tap SÍ", "tap Satisfecho", "tap 585 901", "tap CybenoTextInput", "type 123", "tap botonEnviar" }).ToArray()));
			Assert.Contains("errorRespusestaInvalida", screen);
			// Nothing is saved, so respuestasEncuesta does not exist at all.
			Assert.Null(State(session, s => s["respuestasEncuesta"]));
		}

		[Fact]
		public void TheSurveyWantsAnAnswerAndDecliningItIsRecorded()
		{
			using var session = new AppSession();
			// Closed unanswered, the survey is offered again after the next purchase; declined, it is saved as "-999".
			var screens = session.Screens(AppSession.Home("El Salvador", "ines@cybeno.sv", BuyAPackage.Concat(new[] { "tap SÍ", "tap 585 901", "tap ACEPTAR", "tap 609 366" })
				.Concat(BuyAPackage).Concat(new[] { "tap NO" }).ToArray()));
			// ^11 follows tap 585 901 with no answer chosen. ^2 is the final ACEPTAR of the second
			// purchase, where the survey is offered again, and ^1 is the NO.
			Assert.Contains("errorEncuesta", screens[^11]);
			Assert.Contains("participarLabel", screens[^2]);
			var respuestas = State(session, s => s["respuestasEncuesta"]).AsArray();
			// Only the decline is stored; closing the survey unanswered left no entry.
			Assert.Equal("-999", (string)Assert.Single(respuestas)["respuestas"]);
		}

		// ------------------------------------------------------------------ Social networks, About, Support chat

		[Fact]
		public void ASocialNetworkOpensInTheBrowserOnceTheChargeNoticeIsAccepted()
		{
			using var session = new AppSession();
			// ^4 follows the first Facebook tap and shows the charge notice, and declining with NO
			// opens nothing at ^3. Accepting with SÍ prints a browser line whose address starts
			// with this session's backend URL.
			var screens = session.Screens(AppSession.Home("Panam", "ana@cybeno.pa", "tap Images", "tap 338 1246", "tap redesSociales",
				"tap Facebook", "tap NO", "tap Facebook", "tap SÍ"));
			Assert.Contains("avisoCobro", screens[^4]);
			Assert.DoesNotContain("[browser]", screens[^3]);
			Assert.StartsWith("[browser] " + session.Backend.BaseUrl + "/web/facebook", screens[^1]);
		}

		[Fact]
		public void AboutShowsTheVersion()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap Images", "tap 338 1246", "tap Acerca de"));
			Assert.Contains("Ralvenor Moviles Centroamerica", screen);
			Assert.Contains("Version 3.8.0", screen);
		}

		[Fact]
		public void OpeningTheSupportChatLogsTheVisit()
		{
			using var session = new AppSession();
			// Only opening the chat is needed, and one visit is logged with ana's number.
			session.Play(AppSession.Home("Panam", "ana@cybeno.pa", "tap soporteChat"));
			var visita = State(session, s => s["ingresosChat"]).AsArray();
			Assert.Equal("61110001", (string)Assert.Single(visita)["telefono"]);
		}
	}
}
