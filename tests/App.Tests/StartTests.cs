// The start: choose a country, reach the login page, log in, come back logged in.
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// Each test opens its own AppSession in a using declaration, so the session is disposed when
	/// the test ends and no state carries over to the next test.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void FreshStartListsTheSeedCountries()
		{
			using var session = new AppSession();
			// Tapping the country placeholder opens the list, which must show all five seed
			// countries before anything else has run.
			string screen = session.Play("tap seleccionarPaisPlaceHolder");
			foreach (string country in new[] { "Guatemala", "El Salvador", "Nicaragua", "Costa Rica", "Panamá" })
				Assert.Contains(country, screen);
		}

		[Fact]
		public void ContinuingWithoutACountryAsksForOne()
		{
			using var session = new AppSession();
			// No country has been chosen yet, so the customer button must bring up the request for
			// one.
			Assert.Contains("debeSeleccionarPais", session.Play("tap soyClienteCybeno"));
		}

		[Fact]
		public void ChoosingACountryAsCustomerRunsTheCatalogueUpdateAndShowsTheLoginPage()
		{
			using var session = new AppSession();
			// The string argument "Panam" is passed to ToLogin as it stands, without the final
			// "á".
			string screen = session.Play(AppSession.ToLogin("Panam"));
			Assert.Contains("btnLoginContinuar", screen);
			// ultimasLlamadas' labels are not in the seed: only the catalogue update brings them.
			Assert.Contains("noLlamadas", File.ReadAllText(Path.Combine(session.DataFolder, "db1.box")));
		}

		[Fact]
		public void LoggingInShowsTheLinesDashboardAndARestartComesBackToIt()
		{
			using var session = new AppSession();
			string screen = session.Play(AppSession.LogIn("Panam", "ana@cybeno.pa", "Cybeno123"));
			Assert.Contains("$ 14.50", screen);
			Assert.Contains("61110001", session.Play("screen"));
		}

		[Fact]
		public void UntouchedFieldsAskForTheIdentifierAndThePasswordWithoutAskingTheBackend()
		{
			using var session = new AppSession();
			var screens = session.Screens(AppSession.ToLogin("Panam").Concat(new[] { "tap btnLoginContinuar", "tap ACEPTAR", "tap Número Cybeno", "type ana@cybeno.pa", "tap btnLoginContinuar", "tap ingresar" }).ToArray());
			Assert.Contains("ingreseNumeroEmail", screens[3]);
			Assert.Contains("Contraseña vacia", screens[^1]);
			// The backend's message must be absent, so the empty fields are refused before any
			// call reaches the backend.
			Assert.DoesNotContain("Usuario o contraseña incorrectos", screens[^1]);
		}

		[Fact]
		public void AWrongPasswordShowsTheBackendsMessage()
		{
			using var session = new AppSession();
			Assert.Contains("Usuario o contraseña incorrectos", session.Play(AppSession.LogIn("Panam", "ana@cybeno.pa", "Wrong999")));
		}
	}
}
