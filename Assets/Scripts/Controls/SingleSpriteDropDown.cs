/*
 * Single-choice dropdown built on BaseSpriteDropDown. The options dictionary maps each key to its
 * displayed text, and reference maps the same key to an object. Opening builds a
 * SingleSpriteDropDownPopup, or reactivates an existing one, under the orthographic camera.
 * Closing reads the popup's chosen key and destroys the popup; callbackSingular then stores the
 * key, shortens the label to fit, switches the state textures and raises ValueChangedEvent. A null
 * chosenKey means no value, so required validation fails until a key is set. Changing the options
 * closes and discards the popup.
 */
using System;
using UnityEngine;

namespace Scripts.Controls
{
    /// <summary>
    /// Componente que maneja la vistas y funcionalidad de selección entre las posibles opciones que puede tomar un
    /// campo de la operación ejemplo: cuenta de crédito.
    /// <para></para>
    /// Las opciones se escogen de un diccionario
    /// de (llave, valor) donde el valor es el texto de la opción y la llave es la posición en el arreglo de iconos.
    /// </summary>
    public class SingleSpriteDropDown : BaseSpriteDropDown
    {
        private SingleSpriteDropDownPopup popup;

        ///<summary> funcionan como evento </summary>
        public delegate void ValueChanged(SingleSpriteDropDown sender);
        ///<summary> ejecuta una funcion cuando el valor cambia </summary>
        public event ValueChanged ValueChangedEvent;

        /// <summary>
        /// Holds the selected options key, or null while nothing is selected.
        /// </summary>
        public string chosenKey { get; set; }
        public CCText.AlignmentMode textAlignment
        {
            get
            {
                return this.label.AligmentMode;
            }
            set
            {
                this.label.AligmentMode = value;
            }
        }

        public float fontSize
        {
            get
            {
                return this.label.FontSize;
            }
            set
            {
                this.label.FontSize = value;
            }
        }

        /// <summary>
        /// borra la llave guardada
        /// </summary>
        /// <param name="labelText">Texto inicial para el label.</param>
        public void clearChosenKey(string labelText)
        {
            this.chosenKey = null;
            this.label.Text = labelText;
        }

        /// <summary>
        /// Passes only when a key is chosen.
        /// </summary>
        public override bool requiredValidation()
        {
            return this.isValueSet;
        }
        public bool isValueSet
        {
            get
            {
                return this.ChosenKey != null;
            }
        }
        public string ChosenKey
        {
            get
            {
                return this.chosenKey;
            }
        }
        /// <summary>
        /// Null keys, and keys not in options, are ignored silently. A valid key becomes both the
        /// default and the current choice. No event is raised.
        /// </summary>
        public void setKey(string key)
        {
            if (key != null && this.options != null && this.options.ContainsKey(key))
            {
                this.defaultKey = key;
                this.chosenKey = key;
                this.setLabel(this.options[key]);
            }
        }

        /// <summary>
        /// Requires isValueSet; a null key makes the dictionary indexer throw.
        /// </summary>
        public string ChosenValue
        {
            get
            {
                return this.options[this.chosenKey];
            }
        }

        /// <summary>
        /// Looks up the chosen key in reference, so that map must contain every key that can be
        /// chosen.
        /// </summary>
        public object ChosenObject
        {
            get
            {
                return this.reference[this.chosenKey];
            }
        }

        /// <summary>
        /// Raises the event, and then the callback with null, only when there is a subscriber and a
        /// value is set.
        /// </summary>
        public void OnValueChanged()
        {
            if (this.ValueChangedEvent != null && this.isValueSet)
            {
                this.ValueChangedEvent(this);

                if (this.onChangeCallback != null)
                {
                    this.onChangeCallback(null);
                }
            }
        }

        public override void setErrorState(string errorMsg)
        {
            this.setError();
        }

        public void setError()
        {
        }

        public override void clearErrorState()
        {
            this.clearError();
        }

        public void clearError()
        {
        }

        /// <summary>
        /// clearError runs after the base call on every open.
        /// </summary>
        protected override void showDropDownList()
        {
            base.showDropDownList();
            this.clearError();

            if (this.popup == null)
            {
                this.popup = Instantiate<SingleSpriteDropDownPopup>();
                this.popup.create(this.options, this.fontScale, this);
                this.AddChildren(this.popup);

                // After AddChildren, the popup is reparented to the orthographic camera so it
                // appears in camera space, at world position (0, 0, 95).
                this.popup.transform.parent = BaseConfiguration.Script.orthographicCamera.transform;
                this.popup.transform.position = new Vector3(0, 0, 95);
                this.popup.correctCenter(false);
            }
            else
            {
                // A popup that still exists is only reactivated and unhidden, not rebuilt.
                this.popup.activateAll();
                this.popup.Hidden = false;
            }
        }

        public override void hideDropDownList()
        {
            base.hideDropDownList();

            this.clearError();
            if (this.popup != null)
            {
                // The popup's choice is read before the popup is destroyed, because it is lost
                // with it.
                var tmpChosenKey = this.popup.getChosenKey();
                this.RemoveChildren(this.popup);
                UnityEngine.Object.DestroyImmediate(this.popup.gameObject);

                this.callbackSingular(tmpChosenKey);
            }
        }

        /// <summary>
        /// A null key keeps the earlier choice. For example, tapping the popup's backdrop closes it
        /// with no choice, and the previous selection stays.
        /// </summary>
        protected void callbackSingular(string chosenKey)
        {
            this.IsOpen = false;

            if (this.chosenKey == null)
            {
                this.chosenKey = chosenKey;
            }
            else if (chosenKey != null)
            {
                this.chosenKey = chosenKey;
            }

            if (this.chosenKey != null)
            {
                var newLabel = this.options[this.chosenKey];

                this.label.Text = newLabel;
                this.label.correctCenter(false);

                var labelScale = 1;
                // maxLength = floor(Width * 2 + 1). For Width 5.3 that is floor(11.6) = 11, so a
                // longer label becomes its first 8 characters plus "...". Because labelScale is 1,
                // maxWordLength equals maxLength.
                var maxLength = Mathf.FloorToInt(this.labelCCText.Width * 2 * labelScale + 1);
                var maxWordLength = maxLength / labelScale;

                var finalLabel = new System.Text.StringBuilder();

                if (newLabel.Length > maxLength)
                {
                    this.label.Text = newLabel.Substring(0, maxLength - 3) + "...";
                }

                // Each word of maxWordLength - 3 characters or more is cut to that many characters
                // plus "...". The rebuilt label ends with a trailing space.
                foreach (var w in this.label.Text.Split(' '))
                {
                    var temp = w;

                    if (w.Length >= maxWordLength - 3)
                    {
                        temp = temp.Substring(0, maxWordLength - 3) + "...";
                    }
                    finalLabel.Append(temp);
                    finalLabel.Append(" ");
                }

                this.label.Text = finalLabel.ToString();

                // Only the valueSelected texture is shown once a value exists; otherwise only the
                // mouse-up texture is shown.
                this.valueSelectedTextureGo.SetActive(true);
                this.mouseDownTextureGo.SetActive(false);
                this.mouseUpTextureGo.SetActive(false);
            }
            else
            {
                this.valueSelectedTextureGo.SetActive(false);
                this.mouseDownTextureGo.SetActive(false);
                this.mouseUpTextureGo.SetActive(true);
            }

            // Raised on every close, even when nothing is chosen, unlike OnValueChanged, which
            // needs a value.
            if (this.ValueChangedEvent != null)
            {
                this.ValueChangedEvent(this);
            }
        }

        private GameObject createWindow(Vector2 planeDimentions, Vector3 planePosition, string name, Transform parent)
        {
            var go = this.gameObject.transform.FindChild(name);
            if (go != null)
            {
                UnityEngine.Object.Destroy(go.gameObject);
            }

            var planeGo = new GameObject(name);
            planeGo.transform.parent = parent;
            planeGo.transform.localPosition = planePosition;
            planeGo.transform.localScale = Vector3.one;
            planeGo.transform.Rotate(0, 180, 0);
            var meshFilter = (MeshFilter)planeGo.AddComponent(typeof(MeshFilter));
            meshFilter.mesh = Helpers.CreateMesh(planeDimentions.x, planeDimentions.y);
            var renderer = ((planeGo.AddComponent(typeof(MeshRenderer))) as MeshRenderer);
            renderer.material.shader = Shader.Find("Depth Mask");
            var tex = new Texture2D(1, 1);
            tex.SetPixel(0, 0, Color.green);
            tex.Apply();
            renderer.material.mainTexture = tex;
            renderer.material.color = Color.green;

            planeGo.AddComponent<BoxCollider>();

            var d = planeDimentions;
            var s = planeGo.transform.localScale;

            var collider = planeGo.GetComponent<BoxCollider>();
            collider.size = new Vector3(d.x / s.x, d.y / s.y, 1.5f);

            return planeGo;
        }

        /// <summary>
        /// The base call activates every child, so the popup is deactivated again; reactivating the
        /// control does not reopen the list.
        /// </summary>
        public override void activateAll()
        {
            base.activateAll();
            if (this.popup != null)
            {
                this.popup.deactivateAll();
            }
        }

        /// <summary>
        /// An open list is closed first, so any choice in it is applied. The old popup is then
        /// destroyed and cleared, so the next open rebuilds it from the new options.
        /// </summary>
        protected override void OptionsChanged()
        {
            base.OptionsChanged();

            if (this.IsOpen)
            {
                this.hideDropDownList();
            }

            if (this.popup != null)
            {
                this.popup.deactivateAll();
                this.RemoveChildren(this.popup);
                GameObject.Destroy(this.popup.gameObject);
                this.popup = null;
            }
        }

    }
}
