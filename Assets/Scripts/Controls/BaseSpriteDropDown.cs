/*
 * Builds sprite-backed drop-down controls from a list of options and a named button configuration.
 * The public create splits each DropDownOption into a key-to-label map and a key-to-mappedObject
 * map. It then picks sizing values and a sprite name for the configuration and passes them to the
 * protected create, which instantiates the control and hands it the matching sprite GameObjects.
 * Those sprites come from a static name-to-GameObject map shared by every instance and filled once
 * by initialize. That happens the first time any instance runs AwakeContent, and the lookup in the
 * protected create depends on it having happened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Controls
{
    public class BaseSpriteDropDown : BaseDropDown
    {
        /// <summary>
        /// Shared by all drop-downs; each key is the name of a direct child of the dropDown sprite
        /// container, and the map is filled once by initialize.
        /// </summary>
        private static Dictionary<string, GameObject> sprites;
        /// <summary>
        /// Guards initialize so the static map is built only on the first AwakeContent call.
        /// </summary>
        private static bool initialized = false;
        public System.Action<System.Type> onChangeCallback { get; set; }

        /// <summary>
        /// Each configuration maps to a textureScale, a fontScale, one sprite name used for all
        /// four visual states, and a Vector3 passed through as the last argument. For example,
        /// SmallWhite gives 0.125, 0.08, dropDownWhiteSmall and (0.32, 0.12, 0.1). Any
        /// configuration without a branch below yields null.
        /// </summary>
        public static T create<T, TextBoxType>(
            List<DropDownOption> optionsList,
            string defaultKey, string defaultLabel,
            ButtonConfiguration conf)
            where T : BaseSpriteDropDown, new()
            where TextBoxType : Gui3D.Base.TextBox, new()
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            Dictionary<string, object> reference = new Dictionary<string, object>();

            // Keys must be unique: Dictionary.Add throws ArgumentException on a repeated key, so
            // two options sharing a key fail before any control is built.
            foreach (DropDownOption ddOp in optionsList)
            {
                options.Add(ddOp.key, ddOp.value);
                reference.Add(ddOp.key, ddOp.mappedObject);
            }

            if (conf == ButtonConfiguration.RegularWhite || conf == ButtonConfiguration.RegularBlue)
            {
                // RegularWhite and RegularBlue share every size and differ only in the background
                // sprite name.
                String backgroundSprite = (conf == ButtonConfiguration.RegularWhite ? "dropDownRegularSmall" : "dropDownBlueRegular");
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.149f, 0.08f, backgroundSprite, backgroundSprite, backgroundSprite, backgroundSprite, new Vector3(0.8f, 0.11f, 0.1f));
                dd.configuration = conf;
                return dd;
            }
            else if (conf == ButtonConfiguration.MediumWhite)
            {
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.132f, 0.08f, "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", new Vector3(0.68f, 0.11f, 0.1f));
                dd.configuration = conf;
                return dd;
            }
            else if (conf == ButtonConfiguration.SmallWhite)
            {
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.125f, 0.08f, "dropDownWhiteSmall", "dropDownWhiteSmall", "dropDownWhiteSmall", "dropDownWhiteSmall", new Vector3(0.32f, 0.12f, 0.1f));
                dd.configuration = conf;
                return dd;
            }
            else if (conf == ButtonConfiguration.SimpleWhite)
            {
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.149f, 0.08f, "dropDownSimpleSmall", "dropDownSimpleSmall", "dropDownSimpleSmall", "dropDownSimpleSmall", new Vector3(0.8f, 0.11f, 0.1f));
                dd.configuration = conf;
                return dd;
            }
            else if (conf == ButtonConfiguration.SimpleBlue)
            {
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.149f, 0.08f, "dropDownSimpleBlue", "dropDownSimpleBlue", "dropDownSimpleBlue", "dropDownSimpleBlue", new Vector3(0.8f, 0.11f, 0.1f));
                dd.configuration = conf;
                return dd;
            }
            else if (conf == ButtonConfiguration.SmallBlue)
            {
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.105f, 0.08f, "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", new Vector3(0.52f, 0.11f, 0.1f));
                dd.configuration = ButtonConfiguration.RegularWhite;
                return dd;
            }
            else if (conf == ButtonConfiguration.MediumBlue)
            {
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.18f, 0.08f, "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", new Vector3(0.92f, 0.11f, 0.1f));
                dd.configuration = ButtonConfiguration.RegularWhite;
                return dd;
            }
            else if (conf == ButtonConfiguration.SmallBorderWhite)
            {
                T dd = create<T, TextBoxType>(options, reference, defaultKey, defaultLabel, 0.055f, 0.08f, "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", "dropDownRegularSmall", new Vector3(0.32f, 0.102f, 0.1f));
                dd.configuration = ButtonConfiguration.SmallWhite;
                return dd;
            }
            // Reached for any configuration without a branch above, so callers get null rather
            // than an exception.
            return null;
        }

        /// <summary>
        /// Collects every direct child of ObjetosPreinicializados/Sprites/dropDown into the static
        /// map by its name; two children with the same name make Add throw.
        /// </summary>
        private static void initialize()
        {
            initialized = true;
            GameObject obj = GameObject.Find("ObjetosPreinicializados").transform.FindChild("Sprites").FindChild("dropDown").gameObject;
            sprites = new Dictionary<string, GameObject>();
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                GameObject go = obj.transform.GetChild(i).gameObject;
                sprites.Add(go.name, go.gameObject);
            }
        }

        /// <summary>
        /// Each sprite name is resolved through the static map, so it must match a child name
        /// collected by initialize, or the indexer throws KeyNotFoundException. The four names
        /// select the mouse-down, mouse-up, disabled and value-selected sprites.
        /// </summary>
        protected static T create<T, TextBoxType>(
            Dictionary<string, string> options,
            Dictionary<string, object> reference,
            string defaultKey, string defaultLabel,
            float textureScale, float fontScale,
            string mouseDownSprite, string mouseUpSprite, string disabledSprite, string valueSelectedSprite, Vector3 ad)
            where T : BaseSpriteDropDown, new()
            where TextBoxType : Gui3D.Base.TextBox, new()
        {
            T dropDown = Instantiate<T>();
            dropDown.initialize<TextBoxType>(options, reference, defaultKey, defaultLabel, textureScale, fontScale, sprites[mouseDownSprite], sprites[mouseUpSprite], sprites[disabledSprite], sprites[valueSelectedSprite], ad);
            return dropDown;
        }

        /// <summary>
        /// Only RegularWhite, MediumWhite and SmallWhite lead to a setOptions call, with
        /// textureScale 0.149, 0.132 or 0.125 and fontScale 0.08. For any other configuration the
        /// maps are built but never applied.
        /// </summary>
        public void setOptions(List<DropDownOption> optionsList, string defaultKey, string defaultLabel, ButtonConfiguration conf)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            Dictionary<string, object> reference = new Dictionary<string, object>();

            foreach (DropDownOption ddOp in optionsList)
            {
                options.Add(ddOp.key, ddOp.value);
                reference.Add(ddOp.key, ddOp.mappedObject);

                if (conf == ButtonConfiguration.RegularWhite)
                {
                    setOptions(options, reference, defaultKey, defaultLabel, 0.149f, 0.08f);
                }
                else if (conf == ButtonConfiguration.MediumWhite)
                {
                    setOptions(options, reference, defaultKey, defaultLabel, 0.132f, 0.08f);
                }
                else if (conf == ButtonConfiguration.SmallWhite)
                {
                    setOptions(options, reference, defaultKey, defaultLabel, 0.125f, 0.08f);
                }
            }
        }

        /// <summary>
        /// The first instance to wake builds the shared sprite map, and later instances reuse it.
        /// </summary>
        public override void AwakeContent()
        {
            if (!initialized) initialize();
            return;
        }


    }
}
