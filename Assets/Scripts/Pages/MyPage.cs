/*
 * A page base that keeps the shared top bar in step with its lifecycle: each activation and
 * navigation override runs the base Page logic first, then refreshTopBar shows the bar, sets the
 * back icon from the stack depth and writes the title, which init copies from the page name.
 */
namespace Scripts.Pages {
    using Scripts.DataModels;
    using UnityEngine;

    public class MyPage: Page {

        public MyPage() : base() {
        }

        public string Title { get; set; }

        protected override void init(string pageName = "") {
            base.init(pageName);
            this.Title = pageName;
        }

        /// <summary>
        /// The x and z come from the orthographic camera's screen world dimensions, while y is
        /// replaced by Bootstrap's page height.
        /// </summary>
        public override Vector3 ActualDimentions
        {
            get
            {
                Vector3 bounds = Helpers.getScreenWorldDimentions(BaseConfiguration.Script.orthographicCamera);
                bounds.y = Bootstrap.Script.PageHeight;
                return bounds;
            }
        }

        public override void activateAll() {
            base.activateAll();

            //Set Title and icon
            this.refreshTopBar();
        }

        public override void navigatedToPage() {
            base.navigatedToPage();

            //Set Title and icon
            this.refreshTopBar();
        }

        public override void navigatedBackToPage() {
            base.navigatedBackToPage();

            //Set Title and icon
            this.refreshTopBar();
        }

        public override void navigatedBackFromPage(bool destroy) {
            base.navigatedBackFromPage(destroy);

            //Set Title and icon
            this.refreshTopBar();
        }

        public override void navigatedFromPage() {
            base.navigatedFromPage();

            //Set Title and icon
            this.refreshTopBar();
        }

        public void refreshTopBar(bool forceRedrawIcon=false) {

			Bootstrap.Script.topBar.Hidden = false;
			// The icon is redrawn only on request: iconCybenoTv when esCybenoTv is not noCybenoTv
			// or the current page is a CybenoTvEstadoPage, otherwise the phone icon.
			if (forceRedrawIcon) {
                if (Session.esCybenoTv != esCybenoTvState.noCybenoTv || Navigation.CurrentPage is CybenoTvEstadoPage) {
                    Controls.TopBar.icono.setBackground("Textures/ElrevanTextures/Icons/iconCybenoTv", true);
                }
                else {
                    Controls.TopBar.icono.setBackground("Textures/ElrevanTextures/Icons/iconTelefonoCirculo", true);
                }
            }

            // With exactly one page on the stack there is nothing to return to, so the back icon
            // is hidden.
            if(Navigation.CurrentNavigationStack.Count == 1) {
                Bootstrap.Script.topBar.setBackIconVisible(false);
            }
            else {
                Bootstrap.Script.topBar.setBackIconVisible(true);
            }

			Bootstrap.Script.topBar.setPageTitle(this.Title);
		}
    }
}
