/*
 * Shared spacing values for the 3D GUI layout. They are held as static readonly floats so that
 * every form and dialog reads the same numbers. MessageBox uses MARGIN_TOP both as vertical
 * padding around its text and as the gap beside its buttons.
 */
using UnityEngine;

public static class Margins
{
    public static readonly float SEPARACION_CAMPOS_FORMULARIOS = 0.01f;

    public static readonly float MARGIN_LEFT = 0.4f;
    public static readonly float MARGIN_RIGHT = 0.4f;
    public static readonly float MARGIN_TOP = 0.04f;
    public static readonly float MARGIN_LEFT_PAGES = 0.1f;
    public static readonly float MARGIN_RIGHT_PAGES = 0.1f;

    public static readonly float SEPARACION_CAMPOS_FORMULARIOS_LARGE = 0.06f;
    public static readonly float LARGE = 0.15f;
    public static readonly float MEDIUM = 0.75f;
    public static readonly float SMALL = 0.05f;
    public static readonly float MARGIN_TOP_FORMS = 0.10f;
    public static readonly float MARGIN_LEFT_FORMS = 0.02f;
    public static readonly float MARGIN_TOP_FORMS_FIRST = 0.3f;

}
