/*
 * A full-screen-width header row with a title on the left and a plus/minus icon on the right,
 * toggling between Normal and Expanded on each tap. The create overloads fall through to the one
 * taking a height and colour, using 0.25 and the style green by default. Only the state and the
 * icon change; nothing is shown or hidden here.
 */
using Gui3D.Controls;
using UnityEngine;

namespace Scripts.Controls
{
    public class OpcionPaquete : MyGameObject
    {
        public enum State {
            Normal,
            Expanded
        }

        HorizontalStack wrapper;
        EmptySpace icono;
        State _state;

        public override UnityEngine.Vector3 ActualDimentions
        {
            get
            {
                return this.wrapper.ActualDimentions;
            }
        }
        public State state {
            get {
                return _state;
            }
        }

        public void create(string title) {
            this.create(title, Scripts.MyLibs.MyStyle.MyColors.green);
        }
        public void create(string title, float height, Color backgroundColor) {
            this.wrapper = Instantiate<HorizontalStack>();
            this.wrapper.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            // The row spans the screen's full world width at the requested height.
            this.wrapper.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x, height, 1);

            this.icono = Instantiate<EmptySpace>();
            // The icon is a square of 40 percent of the row height, and the title takes the
            // remaining width after the left margin.
            this.icono.ActualDimentions = Vector3.one * wrapper.ActualDimentions.y * 0.4f;
            this.icono.setBackground("Textures/ElrevanTextures/Icons/iconMas", true);

            CybenoBoldWhiteTextBox text = Instantiate<CybenoBoldWhiteTextBox>();
            text.create(title, this.wrapper.ActualDimentions.x - Margins.MARGIN_LEFT_PAGES - this.icono.ActualDimentions.x, Margins.MARGIN_LEFT_PAGES, 0);
            text.FontSize = 0.08f;

            this.wrapper.AddChildren(text);
            this.wrapper.AddChildren(this.icono);

            this.wrapper.setBackground(backgroundColor);
            base.AddChildren(this.wrapper);

            this.createColiderBackground();
            this.TapEvent += (sender, e) => {
                this.changeState();
            };
        }
        public void create(string title, Color backgroundColor) {
            this.create(title, 0.25f, backgroundColor);
        }

       
        /// <summary>
        /// Saves the icon's layer before swapping its texture and applies it again afterwards; only
        /// the switch to Expanded also applies it to the whole row.
        /// </summary>
        public void changeState() {
            if (this._state == State.Normal) {
                this._state = State.Expanded;
                int layer = this.icono.gameObject.layer;
                this.icono.setBackground("Textures/ElrevanTextures/Icons/iconMenos", true);
                Helpers.setLayerRecursively(this.icono.gameObject, layer);
                Helpers.setLayerRecursively(this.wrapper.gameObject, layer);
            } else {
                this._state = State.Normal;
                int layer = this.icono.gameObject.layer;
                this.icono.setBackground("Textures/ElrevanTextures/Icons/iconMas", true);
                Helpers.setLayerRecursively(this.icono.gameObject, layer);
            }
        }
    }
}
