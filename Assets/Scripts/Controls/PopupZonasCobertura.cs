/*
 * Builds a modal popup that lists coverage zones from a request result. It places a full-screen
 * translucent backdrop behind a top-aligned gray panel, and the panel holds a close-button row
 * above a Menu with one row per zone. create is called once after instantiation. It copies each
 * zonasDeCobertura entry into a private Zona record, then lays out one row per record: a lollipop
 * bar followed by three stacked text lines and a separator. Tapping the close button or pressing
 * Escape destroys the whole popup. The final correctCenter call fixes depths and camera layers
 * once all children exist.
 */
using Gui3D.Base;
using Gui3D.Controls;
using static Scripts.JsonModels.Operacion.RequestObtenerZonasCoberturaDTH;
using Scripts.MyLibs.MyStyle;
using UnityEngine;

namespace Scripts.Controls
{
    public class PopupZonasCobertura : MyGameObject
    {
        private BlackTransparentBackground background;
        private VerticalStack popUp;
        /// <summary>
        /// Both sizes come from the screen's world dimensions when the component is constructed, at
        /// 85% of the width and 60% of the height. For example, a 6 x 10 world-unit screen gives a
        /// 5.1 x 6 panel.
        /// </summary>
        private readonly float width = Helpers.getScreenWorldDimentions().x * 0.85f;
        private readonly float maxHeight = Helpers.getScreenWorldDimentions().y * 0.6f;
        /// <summary>
        /// Share of the panel width used by the close row and the menu; the remaining 9% feeds the
        /// close button's top margin.
        /// </summary>
        private readonly float widthRatio = 0.91f;
        private readonly float fontSize = 0.067f;

        public PopupZonasCobertura()
        {

        }

        /// <summary>
        /// One row's text, with the three fields shown top to bottom; each field defaults to an
        /// empty string rather than null.
        /// </summary>
        private class Zona
        {
            public string provincia = string.Empty;
            public string canton = string.Empty;
            public string distrito = string.Empty;
        }

        /// <summary>
        /// rootObject.zonasDeCobertura must be non-null, because the foreach below enumerates it
        /// directly.
        /// </summary>
        public void create(RootObject rootObject)
        {

            background = Instantiate<BlackTransparentBackground>();
            background.create(Helpers.getScreenWorldDimentions());
            background.BackgroundColor = MyColors.TransparentBlack;


            this.AddChildren(background);

            popUp = Instantiate<VerticalStack>();
            popUp.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
            popUp.ActualDimentions = new Vector3(width, this.maxHeight);
            popUp.setBackground(MyColors.backgroundGray, "Mobile/Particles/Alpha Blended");

            this.AddChildren(popUp);

            var cancelButtonStack = Instantiate<HorizontalStack>();
            cancelButtonStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Right;
            // The close row is 0.1 tall and right-aligned, so the button sits at the panel's
            // top-right corner.
            cancelButtonStack.ActualDimentions = new Vector3(popUp.ActualDimentions.x * this.widthRatio, 0.1f);
            popUp.AddChildren(cancelButtonStack);

            var cancelButton = Instantiate<EmptySpace>();
            // The button is a square whose side equals the row height of 0.1.
            cancelButton.ActualDimentions = new Vector3(cancelButtonStack.ActualDimentions.y, cancelButtonStack.ActualDimentions.y, 0.1f);
            cancelButton.setBackground("Textures/ElrevanTextures/Button/popupNovedadesCerrarButton", true);
            cancelButton.createColiderBackground();
            // The top margin is half the unused width. With a 5.1 panel that is 5.1 * 0.09 / 2 =
            // 0.2295, and the bottom margin is half of that.
            cancelButton.MarginProperty.Top = popUp.ActualDimentions.x * (1 - this.widthRatio) / 2;
            cancelButton.MarginProperty.Bottom = cancelButton.MarginProperty.Top / 2;

            cancelButton.TapEvent += (MyGameObject sender, System.EventArgs e) =>
            {
                // Destroying the root GameObject also removes the backdrop and panel, because
                // Unity destroys child objects with their parent.
                Destroy(this.gameObject);
            };

            cancelButtonStack.AddChildren(cancelButton);

            var menu = Instantiate<Menu>();
            // The menu fills the panel height that is left below the close row.
            menu.ActualDimentions = new Vector3(popUp.ActualDimentions.x * this.widthRatio, popUp.ActualDimentions.y - cancelButtonStack.ActualDimentions.y);
            menu.VerticalAlignment = VerticalStack.VerticalAligmentOption.Top;
            popUp.AddChildren(menu);

            var zonasGeografica = new System.Collections.Generic.List<Zona>();
            foreach (var zona in rootObject.zonasDeCobertura)
            {
                var z = new Zona();
                // The source's zona field fills canton and its ciudad field fills distrito;
                // provincia is copied unchanged.
                z.canton = zona.zona;
                z.provincia = zona.provincia;
                z.distrito = zona.ciudad;
                zonasGeografica.Add(z);
            }

            foreach (var zona in zonasGeografica)
            {
                // The text column leaves 0.2 of the row width for the lollipop bar that is
                // inserted before it.
                var ancho = menu.ActualDimentions.x - 0.2f;
                var hStack = Instantiate<HorizontalStack>();
                hStack.ActualDimentions = new Vector3(menu.ActualDimentions.x, 0.2f);

                menu.Add(hStack);

                var columnStack = Instantiate<VerticalStack>();
                columnStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;
                columnStack.HorizontalAligment = VerticalStack.HorizontalAligmentOption.Left;
                hStack.AddChildren(columnStack);
                columnStack.ActualDimentions = new Vector3(ancho, hStack.ActualDimentions.y);

                var provincia = Instantiate<CybenoBlackBoldTextBox>();
                provincia.create(zona.provincia, ancho * 0.8f);
                provincia.FontColor = MyColors.green;
                provincia.FontSize = this.fontSize;
                columnStack.AddChildren(provincia);

                // The second box shows canton. The variable canton is then reused for the third
                // box, which shows distrito.
                var canton = Instantiate<CybenoBlackTextBox>();
                canton.create(zona.canton, ancho * 0.8f);
                canton.FontColor = MyColors.grayText;
                canton.FontSize = this.fontSize;
                columnStack.AddChildren(canton);

                canton = Instantiate<CybenoBlackTextBox>();
                canton.create(zona.distrito, ancho * 0.8f);
                canton.FontColor = MyColors.grayText;
                canton.FontSize = this.fontSize;
                columnStack.AddChildren(canton);

                var espacioInferior = Instantiate<EmptySpace>();
                // A thin separator line, 0.003 high and 90% of the column width, with equal top
                // and bottom margins.
                espacioInferior.ActualDimentions = new Vector3(columnStack.ActualDimentions.x * 0.9f, 0.003f, 0.1f);
                espacioInferior.setBackground(Helpers.RGBColor(233, 233, 231), "Mobile/Particles/Alpha Blended");
                espacioInferior.MarginProperty.Top = Margins.MARGIN_TOP;
                espacioInferior.MarginProperty.Bottom = Margins.MARGIN_TOP;

                columnStack.AddChildren(espacioInferior);


                var lollipopBar = Instantiate<LollipopBar>();
                // The bar's height matches the row height of 0.2.
                lollipopBar.create(hStack.ActualDimentions.y, -0.03f);

                lollipopBar.MarginProperty.Right = 0.04f;
                // AddChildrenFirst places the bar to the left of the text column, even though the
                // column was added earlier.
                hStack.AddChildrenFirst(lollipopBar);
            }

            // Runs only after every row exists, so the layout is computed from the final sizes.
            this.correctCenter();
            popUp.correctCenter();
        }

        void Update()
        {
            // Unity also reports the Android back button as Escape, so either input closes the
            // popup.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Destroy(this.gameObject);
            }
        }

        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);
            // Every child, including rows added in create, is moved to the "AllOrthCameras" layer.
            Helpers.setLayerRecursively(this.gameObject, "AllOrthCameras");
            // Fixed depths keep the backdrop (z 12) and the panel (z 8) apart inside the popup,
            // and put the popup root at z 15. Layout-computed x and y are kept.
            this.background.transform.localPosition = new Vector3(0, 0, 12f);
            this.popUp.transform.localPosition = new Vector3(this.popUp.transform.localPosition.x, this.popUp.transform.localPosition.y, 8);
            this.gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y, 15);
        }

    }
}
