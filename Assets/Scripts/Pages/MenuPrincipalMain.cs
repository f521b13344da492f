/*
 * Partial page class that declares the state for a main menu with four menus, four vertical-stack
 * tabs, a footer of labels, and fields holding root objects for consumption, balance, subscription
 * and account data. In the lines shown, the only behaviour is teardown: when Unity destroys the
 * page, it runs the base cleanup and then stops its coroutines.
 */
using System.Globalization;
using UnityEngine;
using Scripts.JsonModels.Operacion;
using Scripts.Controls;
using Gui3D;
using Gui3D.Controls;
using Scripts.DataModels;

namespace Scripts.Pages
{
	public partial class MenuPrincipalMain : MyPage
	{
		private bool showFooter;
		private Gui3D.Controls.Menu menuConsumos;
		private Gui3D.Controls.Menu menuSaldos;
		private Gui3D.Controls.Menu menuFacturas;
		private Gui3D.Controls.Menu menuCuenta;
		private Gui3D.Controls.CybenoBlackTextBox updateLabel;
		private System.Globalization.CultureInfo culture;
		/// <summary>
		/// Each root field holds the root object of a different request model, one per data kind.
		/// </summary>
		private Scripts.JsonModels.Operacion.RequestMisConsumos.RootObject misConsumosRootObject;
		private Scripts.JsonModels.Operacion.RequestSaldoPostpago.RootObject saldoPostpagoRoot;
		private Scripts.JsonModels.Operacion.RequestSaldoPrepago.RootObject saldoPrepagoRoot;
		private Scripts.JsonModels.Operacion.RequestSaldoPostpagoPrepagado.RootObject saldoPostpagoPrepagadoRootObject;
		private Scripts.JsonModels.Operacion.RequestMisConsumosDTHBackground.RootObject misSuscripcionesRootObject;
		private Scripts.JsonModels.Operacion.RequestObtenerInfoClienteBackgroundDTH.RootObject cuentaRoot;
		private Gui3D.Controls.VerticalStack facturasTab;		
		private Gui3D.Controls.VerticalStack saldosTab;
		private Gui3D.Controls.VerticalStack cuentaTab;
		private Gui3D.Controls.VerticalStack consumosTab;
		/// <summary>
		/// One static slot shared by every instance; nothing shown here assigns it.
		/// </summary>
		public static MenuPrincipalMain instanciaMain;
		private Gui3D.Controls.HorizontalStack consumosFooter;
		private Gui3D.Controls.HorizontalStack footerDescription1;
		private Gui3D.Controls.CybenoBoldWhiteTextBox desFooter1;
		private Gui3D.Controls.CybenoWhiteFormLabel txtFooter1;
		private Gui3D.Controls.CybenoWhiteFormLabel txtFooter2;
		private Gui3D.Controls.CybenoBoldWhiteTextBox desFooter2;
		private Gui3D.Controls.HorizontalStack footerDescription2;
		/// <summary>
		/// Volatile makes these flags' reads and writes visible across threads without caching.
		/// </summary>
		private volatile bool saldosActivo = false;
		private volatile bool consumosActivo = false;
		private volatile bool saldoPospagoActivo = false;
		private volatile bool saldoPospagoPrepagadoActivo = false;
		private bool isUpdate;

		public MenuPrincipalMain.tabs selectedTab;
		protected bool forceRedrawFacturas = false;
		private readonly float animationTime = 0.25f;

		public MenuPrincipalMain()
		{
		}

		private void OnDestroy()
		{
			// The base cleanup runs before this object's coroutines are stopped.
			base.OnDestroy();
			base.StopAllCoroutines();
		}
	}
}
