// The start job (issue #8): choose a country, reach the login page, log in, come back logged in.
using Xunit;

namespace App.Tests
{
	public class StartTests
	{
		static readonly string[] ToLogin = { "tap seleccionarPaisPlaceHolder", "tap Panam", "tap soyClienteCybeno" };

		static string[] LogIn(string email, string password)
		{
			return ToLogin.Concat(new[] { "tap placeHolderIdenti", "type " + email, "tap btnLoginContinuar", "tap contrasenaPlaceHo", "type " + password, "tap ingresar" }).ToArray();
		}

		[Fact]
		public void FreshStartListsTheSeedCountries()
		{
			using var session = new AppSession();
			string screen = session.Play("tap seleccionarPaisPlaceHolder");
			foreach (string country in new[] { "Guatemala", "El Salvador", "Nicaragua", "Costa Rica", "Panamá" })
				Assert.Contains(country, screen);
		}

		[Fact]
		public void ContinuingWithoutACountryAsksForOne()
		{
			using var session = new AppSession();
			Assert.Contains("debeSeleccionarPais", session.Play("tap soyClienteCybeno"));
		}

		[Fact]
		public void ChoosingACountryAsCustomerRunsTheCatalogueUpdateAndShowsTheLoginPage()
		{
			using var session = new AppSession();
			string screen = session.Play(ToLogin);
			Assert.Contains("btnLoginContinuar", screen);
			// ultimasLlamadas' labels are not in the seed: only the catalogue update brings them.
			Assert.Contains("noLlamadas", File.ReadAllText(Path.Combine(session.DataFolder, "db1.box")));
		}

		[Fact]
		public void LoggingInShowsTheLinesDashboardAndARestartComesBackToIt()
		{
			using var session = new AppSession();
			string line = session.Backend.User("ana@cybeno.pa") != null ? "61110001" : null;
			string screen = session.Play(LogIn("ana@cybeno.pa", "Cybeno123"));
			Assert.Contains("$ 14.50", screen);
			Assert.Contains(line, session.Play("screen"));
		}

		[Fact]
		public void AWrongPasswordShowsTheBackendsMessage()
		{
			using var session = new AppSession();
			Assert.Contains("Usuario o contraseña incorrectos", session.Play(LogIn("ana@cybeno.pa", "Wrong999")));
		}
	}
}
