/*
 * Base for dropdown form controls: it shows the chosen option's text over one of four state
 * sprites and opens or closes on tap. A derived control calls initialize, which clones the
 * sprites, builds the label and a tap area wired to toggleDropdown, then stores the options
 * through _setOptions. showDropDownList and hideDropDownList add and remove a transparent backdrop
 * that closes the dropdown when tapped. Both are virtual, so a derived control can add the list
 * itself. correctCenter and both setOptions overloads keep the label and sprites in line with
 * options, defaultKey and defaultLabel, and OptionsChanged lets derived controls react to new
 * options.
 */
using Gui3D.Base;
using Scripts.MyLibs.MyStyle;

using System;
using System.Collections.Generic;
using Gui3D.Controls;
using UnityEngine;

namespace Scripts.Controls
{

    public class BaseDropDown : FormElement
    {
        /// <summary>
        /// One list entry. key identifies it, value is the text shown, and mappedObject is the
        /// object it stands for, falling back to value when null.
        /// </summary>
        public class DropDownOption
        {
            public DropDownOption(string key, string value, object obj)
            {
                this.key = key;
                this.value = value;
                this.mappedObject = obj;
                if (this.mappedObject == null)
                {
                    this.mappedObject = value;
                }
            }
            public DropDownOption(string key, string value)
            {
                this.key = key;
                this.value = value;
                this.mappedObject = value;
            }

            public string key
            {
                get;
                set;
            }

            public string value
            {
                get;
                set;
            }

            public object mappedObject
            {
                get;
                set;
            }
        }

        public enum ButtonConfiguration
        {
            SmallWhite,
            RegularWhite,
            RegularBlue,
            MediumWhite,
            SimpleWhite,
            SimpleBlue, 
            SmallBlue,
            MediumBlue,
            SmallBorderWhite
        };

        public ButtonConfiguration configuration { get; set; }
        public bool isEditable { get; set; }
        public bool resetValues { get; set; }

        protected Dictionary<string, string> options;
        protected System.Collections.Generic.Dictionary<string, object> reference;
        protected List<DropDownOption> dropDownOptions;

        /// <summary>
        /// Set by initialize. ActualDimentions returns it, so it reads as zero until then.
        /// </summary>
        private UnityEngine.Vector3 actualDimentions = UnityEngine.Vector3.zero;

        private string defaultLabel;

        protected float textureScale;
        protected float fontScale;

        protected TextBox label;
        protected string defaultKey;

        /// <summary>
        /// Null or empty options count as disabled: toggleDropdown ignores taps and correctCenter
        /// shows the disabled sprite.
        /// </summary>
        public virtual bool isEnabled
        {
            get
            {
                return this.options != null && options.Count > 0;
            }
        }

        private bool _isOpen;
        /// <summary>
        /// Setting it also swaps the pushed and normal sprites, so initialize must have created
        /// them first.
        /// </summary>
        protected bool IsOpen
        {
            get
            {
                return this._isOpen;
            }
            set
            {
                this.mouseDownTextureGo.SetActive(value);
                this.mouseUpTextureGo.SetActive(!value);
                this._isOpen = value;
            }
        }

        protected CCText labelCCText;
        public override UnityEngine.Vector3 ActualDimentions
        {
            get { return actualDimentions; }
        }

        public BaseDropDown() : base()
        {

        }

        /// <summary>
        /// Replaces the options and defaults, then lays the control out again. Exactly one of
        /// defaultKey and defaultLabel must be non-null. OptionsChanged runs inside _setOptions,
        /// before the layout.
        /// </summary>
        public void setOptions(Dictionary<string, string> options,
                               Dictionary<string, System.Object> reference, string defaultKey, string defaultLabel, float textureScale, float fontScale)
        {
            this._setOptions(options, reference, defaultKey, defaultLabel, textureScale, fontScale);
            this.correctCenter(false);
        }

        /// <summary>
        /// Replaces only the options and keeps the earlier defaults unless presetKey replaces
        /// defaultKey. The label shows options[defaultKey] when that key exists, else defaultLabel,
        /// else it keeps its text. OptionsChanged runs after the layout. Example: presetKey "b"
        /// with options {a: "One", b: "Two"} shows "Two".
        /// </summary>
        public void setOptions(Dictionary<string, string> options, String presetKey=null)
        {
            this.options = options;
            if (presetKey != null)
            {
                this.defaultKey = presetKey;
            }

            if (this.defaultKey != null && this.options != null && options.ContainsKey(this.defaultKey))
            {
                this.label.Text = options[this.defaultKey];
            }
            else if (this.defaultLabel != null)
            {
                this.label.Text = this.defaultLabel;
            }
            this.correctCenter(false);
            this.OptionsChanged();
        }

        public GameObject mouseDownTextureGo
        {
            get;
            set;
        }

        public GameObject mouseUpTextureGo
        {
            get;
            set;
        }

        public GameObject disabledTextureGo
        {
            get;
            set;
        }

        public GameObject valueSelectedTextureGo
        {
            get;
            set;
        }


        /// <summary>
        /// Sets both the TextBox colour and its inner CCText colour; labelCCText is found in
        /// initialize.
        /// </summary>
        public UnityEngine.Color labelColor
        {
            set
            {
                this.label.FontColor = value;
                this.labelCCText.Color = value;
            }
        }

        protected void setLabel(string label)
        {
            this.label.Text = label;
        }

        /// <summary>
        /// After the base layout, resetValues puts the default text back. With no options, all
        /// state sprites except the disabled one are hidden and defaultLabel is shown. When options
        /// return and the disabled sprite is still active, the pushed or normal sprite comes back
        /// according to _isOpen.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);

            if (this.resetValues)
            {
                if (this.defaultKey != null && this.options != null && options.ContainsKey(this.defaultKey))
                {
                    this.label.Text = options[this.defaultKey];
                }
                else if (this.defaultLabel != null)
                {
                    this.label.Text = this.defaultLabel;
                }
            }


            if (!this.isEnabled)
            {
                this.mouseDownTextureGo.SetActive(false);
                this.mouseUpTextureGo.SetActive(false);
                this.disabledTextureGo.SetActive(true);
                this.valueSelectedTextureGo.SetActive(false);
                if (this.defaultLabel != null)
                {
                    this.label.Text = this.defaultLabel;
                }
            }
            else if (this.disabledTextureGo.activeSelf)
            {
                this.disabledTextureGo.SetActive(false);
                this.mouseDownTextureGo.SetActive(this._isOpen);
                this.mouseUpTextureGo.SetActive(!this._isOpen);
            }

        }

        /// <summary>
        /// Called by a derived control with its TextBox type, four state sprites and the size ad.
        /// Order matters: the size is stored before the tap area reads ActualDimentions, and the
        /// label exists before _setOptions writes its text.
        /// </summary>
        protected void initialize<TextBoxType>(Dictionary<string, string> options,
                                       Dictionary<string, System.Object> reference, string defaultKey, string defaultLabel, float textureScale,float fontScale,
                                       UnityEngine.GameObject mouseDownSprite,
                                        UnityEngine.GameObject mouseUpSprite,
                                        UnityEngine.GameObject disabledSprite,
                                        UnityEngine.GameObject valueSelectedSprite,
                                       Vector3 ad)
            where TextBoxType : TextBox, new()
        {
            this.name = "BaseSpriteDropDown";

            UnityEngine.GameObject mouseDownTextureGo = mouseDownSprite;
            UnityEngine.GameObject mouseUpTextureGo = mouseUpSprite;
            this.disabledTextureGo = disabledSprite;
            UnityEngine.GameObject valueSelectedTextureGo = valueSelectedSprite;

            isEditable = true;

            // Clones the sprites under this control, scaled by textureScale on x and z and a fixed
            // 0.115 on y.
            this.initializeTexturesFromGo(mouseDownTextureGo, mouseUpTextureGo, this.disabledTextureGo, valueSelectedTextureGo,
                                          new UnityEngine.Vector3(textureScale, 0.115f, textureScale));

            this.actualDimentions = ad;


            this.label = MyGameObject.Instantiate<TextBoxType>();

            this.label.FontColor = MyColors.blueInput;
            this.labelCCText = label.GetComponentInChildren<CCText>();

            // The label is 0.1 narrower than the control: an ad.x of 1.0 gives a label 0.9 wide.
            UnityEngine.Vector3 labelSize = ad;
            labelSize.x -= 0.1f;

            this.label.ActualDimentions = labelSize;
            this.label.AligmentMode = CCText.AlignmentMode.Left;
            this.label.FontSize = fontScale;
            this.label.FontColor = MyColors.blueMenu;
            // The label has no collider of its own. Taps are taken by m's collider background,
            // which is wired to toggleDropdown below.
            this.label.UseBoxCollider = false;

            EmptySpace m = MyGameObject.Instantiate<EmptySpace>();

            m.ActualDimentions = ActualDimentions;
            m.createColiderBackground();
            m.AddChildren(this.label);

            this.AddChildren(m);

            this._setOptions(options, reference, defaultKey, defaultLabel, textureScale, fontScale);

            m.TapEvent += toggleDropdown;
        }

        /// <summary>
        /// Ignores taps when isEditable is false or there are no options. Otherwise it flips
        /// IsOpen, which swaps the sprites, and shows or hides the list.
        /// </summary>
        protected virtual void toggleDropdown(MyGameObject sender, EventArgs e)
        {
            if (!this.isEditable)
            {
                return;
            }

            if (this.isEnabled)
            {
                if (!IsOpen)
                {
                    IsOpen = true;
                    this.showDropDownList();
                }
                else
                {
                    IsOpen = false;
                    this.hideDropDownList();
                }
            }
        }
        BlackTransparentBackground backGround;

        /// <summary>
        /// Adds a fully transparent backdrop as a child at local z 0.11. Tapping it closes the
        /// dropdown the same way a second tap on the control does.
        /// </summary>
        protected virtual void showDropDownList()
        {
            backGround = MyGameObject.Instantiate<BlackTransparentBackground>();
            backGround.create();
            backGround.BackgroundColor = new Color(0, 0, 0, 0);

            backGround.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                this.IsOpen = false;
                this.hideDropDownList();
            };

            this.AddChildren(backGround);

            backGround.transform.localPosition = new Vector3(0, 0, 0.11f);
        }

        /// <summary>
        /// Removes the backdrop from this control and destroys it, if one was shown.
        /// </summary>
        public virtual void hideDropDownList()
        {
            if (backGround != null)
            {
                this.RemoveChildren(backGround);
                GameObject.Destroy(backGround.gameObject);
            }
        }

        /// <summary>
        /// Clones each given sprite, parents the clone to this control at local origin with the
        /// given scale, and leaves only the normal mouse-up sprite visible.
        /// </summary>
        private void initializeTexturesFromGo(UnityEngine.GameObject mouseDownTextureGoA, UnityEngine.GameObject mouseUpTextureGoA, UnityEngine.GameObject disabledTextureGoA, UnityEngine.GameObject valueSelectedGoA, UnityEngine.Vector3 scale)
        {
            this.disabledTextureGo = UnityEngine.Object.Instantiate(disabledTextureGoA) as UnityEngine.GameObject;
            this.mouseDownTextureGo = GameObject.Instantiate(mouseDownTextureGoA) as UnityEngine.GameObject;
            this.mouseUpTextureGo = GameObject.Instantiate(mouseUpTextureGoA) as UnityEngine.GameObject;
            this.valueSelectedTextureGo = UnityEngine.Object.Instantiate(valueSelectedGoA) as UnityEngine.GameObject;

            this.mouseDownTextureGo.transform.localPosition = new UnityEngine.Vector3(0.0f, 0, 0.0f);
            this.mouseUpTextureGo.transform.localPosition = new UnityEngine.Vector3(0.0f, 0, 0.0f);
            this.disabledTextureGo.transform.localPosition = new UnityEngine.Vector3(0.0f, 0, 0.0f);
            this.valueSelectedTextureGo.transform.localPosition = new UnityEngine.Vector3(0.0f, 0, 0.0f);

            this.mouseDownTextureGo.gameObject.transform.parent = base.gameObject.transform;
            this.mouseUpTextureGo.gameObject.transform.parent = base.gameObject.transform;
            this.disabledTextureGo.gameObject.transform.parent = base.gameObject.transform;
            this.valueSelectedTextureGo.gameObject.transform.parent = base.gameObject.transform;

            this.mouseDownTextureGo.transform.localScale = scale;
            this.mouseUpTextureGo.transform.localScale = scale;
            this.disabledTextureGo.transform.localScale = scale;
            this.valueSelectedTextureGo.transform.localScale = scale;

            this.mouseDownTextureGo.SetActive(false);
            this.mouseUpTextureGo.SetActive(true);
            this.disabledTextureGo.SetActive(false);
            this.valueSelectedTextureGo.SetActive(false);
        }




        /// <summary>
        /// Stores every setting before the check, so a call that throws has already replaced them.
        /// It throws when both or neither of defaultKey and defaultLabel are given. Example: a
        /// defaultKey "x" missing from options, with defaultLabel null, leaves the label text
        /// unchanged.
        /// </summary>
        private void _setOptions(Dictionary<string, string> options,
                                       Dictionary<string, System.Object> reference, string defaultKey, string defaultLabel, float textureScale, float fontScale
                                       )
        {
            this.options = options;
            this.reference = reference;
            this.defaultLabel = defaultLabel;
            this.defaultKey = defaultKey;
            this.fontScale = fontScale;
            this.textureScale = textureScale;

            if ((defaultKey == null && defaultLabel == null) ||
                (defaultKey != null && defaultLabel != null))
            {
                throw new Exception("Se debe especificar defaultKey o defaultLabel, no pueden ser ambos nulos y debe de haber 1 que no sea nulo.");
            }

            if (this.defaultKey != null && this.options != null && options.ContainsKey(this.defaultKey))
            {
                this.label.Text = options[this.defaultKey];
            }
            else if (this.defaultLabel != null)
            {
                this.label.Text = this.defaultLabel;
            }
            this.OptionsChanged();
        }

        /// <summary>
        /// Empty hook, run by both setOptions overloads and by initialize after options are stored.
        /// </summary>
        protected virtual void OptionsChanged()
        {
        }
    }
}
