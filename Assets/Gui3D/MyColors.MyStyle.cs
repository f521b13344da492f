/*
 * Gives the app's colours short global names. Each read-only Color field takes its value from the
 * field of the same name in Scripts.MyLibs.MyStyle.MyColors when this class is first initialized,
 * and keeps that value from then on. Nothing here is computed or changed. The class only forwards
 * the values, so calling code can write MyColors.blue instead of the full namespace path.
 */
using UnityEngine;

/// <summary>
/// The app's colours of Scripts.MyLibs.MyStyle.MyColors, reached through the bare name MyColors,
/// which binds to this global class before any imported one.
/// </summary>
public static partial class MyColors
{
    /// <summary>
    /// Color is a struct, so each field holds a copy made once at initialization. A later change to
    /// the source field, where one is allowed, does not show here.
    /// </summary>
    public static readonly Color blue = Scripts.MyLibs.MyStyle.MyColors.blue;
    public static readonly Color green = Scripts.MyLibs.MyStyle.MyColors.green;
    public static readonly Color greenText = Scripts.MyLibs.MyStyle.MyColors.greenText;
    public static readonly Color blueInput = Scripts.MyLibs.MyStyle.MyColors.blueInput;
    public static readonly Color blueHeader = Scripts.MyLibs.MyStyle.MyColors.blueHeader;
    public static readonly Color grayInput = Scripts.MyLibs.MyStyle.MyColors.grayInput;
    public static readonly Color lightGray = Scripts.MyLibs.MyStyle.MyColors.lightGray;
    public static readonly Color facturasGray = Scripts.MyLibs.MyStyle.MyColors.facturasGray;
    public static readonly Color backgroundGray = Scripts.MyLibs.MyStyle.MyColors.backgroundGray;
    public static readonly Color axisChartGray = Scripts.MyLibs.MyStyle.MyColors.axisChartGray;
    public static readonly Color purple = Scripts.MyLibs.MyStyle.MyColors.purple;
    public static readonly Color facturasBlue = Scripts.MyLibs.MyStyle.MyColors.facturasBlue;
    public static readonly Color darkGrayText = Scripts.MyLibs.MyStyle.MyColors.darkGrayText;
    public static readonly Color grayText = Scripts.MyLibs.MyStyle.MyColors.grayText;
    public static readonly Color darkGray = Scripts.MyLibs.MyStyle.MyColors.darkGray;
    public static readonly Color barGray = Scripts.MyLibs.MyStyle.MyColors.barGray;
    public static readonly Color blueMenu = Scripts.MyLibs.MyStyle.MyColors.blueMenu;
    public static readonly Color blueFAQ = Scripts.MyLibs.MyStyle.MyColors.blueFAQ;
    public static readonly Color pinkMenu = Scripts.MyLibs.MyStyle.MyColors.pinkMenu;
    public static readonly Color tableBackground = Scripts.MyLibs.MyStyle.MyColors.tableBackground;
    public static readonly Color lightBlue = Scripts.MyLibs.MyStyle.MyColors.lightBlue;
    public static readonly Color orange = Scripts.MyLibs.MyStyle.MyColors.orange;
    /// <summary>
    /// A colour added here needs a field of the same name in the source class, or this line does
    /// not compile.
    /// </summary>
    public static readonly Color lightOrange = Scripts.MyLibs.MyStyle.MyColors.lightOrange;
}
