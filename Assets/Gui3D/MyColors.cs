/*
 * Named colour palette for the GUI. Each colour is built with Helpers.RGBColor from 0–255 channel
 * values, and the translucent entries pass a fourth value. The class is partial, so more colours
 * can be declared in other files.
 */
using UnityEngine;

public static partial class MyColors
{
    public static readonly Color Blue = Helpers.RGBColor(0, 92, 132);
    public static readonly Color BlueHighlight = Helpers.RGBColor(255, 255, 255, 60);
    public static readonly Color TransparentBlack = Helpers.RGBColor(0, 0, 0, 200);
    /// <summary>
    /// Kept as an alias, while the attribute steers callers to TRANSPARENT through compiler
    /// warnings.
    /// </summary>
    [System.ObsoleteAttribute("Use TRANSPARENT")]
    public static readonly Color Transparent = TRANSPARENT;

    /// <summary>
    /// This private value is published as DARKER_GREY. It is declared first so that it is already
    /// set when DARKER_GREY copies it.
    /// </summary>
    private static readonly Color DARKER_GRAY = Helpers.RGBColor(170, 170, 170);
    public static readonly Color DARKER_GREY = DARKER_GRAY;
    public static readonly Color GREY = Helpers.RGBColor(205, 205, 205);
    public static readonly Color TEXT_GREY = Helpers.RGBColor(60, 60, 60);
    public static readonly Color MENU_BUTTON_GREY = Helpers.RGBColor(70, 70, 70);
    public static readonly Color LIGHTER_GREY = Helpers.RGBColor(229, 229, 229);


    public static readonly Color PERCENTAGE_BAR = Helpers.RGBColor(190, 214, 0);

    public static readonly Color GREY_MENU_OPTIONS = Helpers.RGBColor(65, 65, 65);

    public static readonly Color TEXT_BLUE = Helpers.RGBColor(0, 65, 91);

    public static readonly Color TRANSPARENT = Helpers.RGBColor(0, 0, 0, 0);


}
