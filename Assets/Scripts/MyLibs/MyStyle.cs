/*
 * Defines one shared palette of Unity colors, each a static readonly field built once through
 * Helpers.RGBColor from channel values given as whole numbers from 0 to 255. Most calls pass three
 * values; a few pass a fourth, which gives variants of an existing hue.
 */
using Scripts.MyLibs;
using UnityEngine;

namespace Scripts.MyLibs.MyStyle
{
        public static class MyColors{
            public static readonly Color blue = Helpers.RGBColor(22, 168, 225);
            public static readonly Color green = Helpers.RGBColor(99, 187, 69);
            public static readonly Color greenText = Helpers.RGBColor(91, 197, 0);
            public static readonly Color blueInput = Helpers.RGBColor(45, 177, 228);
            /// <summary>
            /// Shares its three channels, 0, 154, 224, with blueLollipop, which only adds 127 as a
            /// fourth value, so changing one of the two does not move the other.
            /// </summary>
            public static readonly Color blueHeader = Helpers.RGBColor(0, 154, 224);
            public static readonly Color grayInput = Helpers.RGBColor(120, 121, 126);
            public static readonly Color lightGray = Helpers.RGBColor(221, 221, 223);
            public static readonly Color facturasGray = Helpers.RGBColor(233, 233, 231);
            /// <summary>
            /// Differs from facturasGray by one step in the second and third channels (233, 234,
            /// 232 against 233, 233, 231), so the two are kept as separate fields.
            /// </summary>
            public static readonly Color backgroundGray = Helpers.RGBColor(233, 234, 232);
            public static readonly Color axisChartGray = Helpers.RGBColor(145, 144, 143);
            public static readonly Color purple = Helpers.RGBColor(145, 75, 147);
            public static readonly Color facturasBlue = Helpers.RGBColor(7, 168, 224);
            public static readonly Color darkGrayText = Helpers.RGBColor(80, 83, 90);
            public static readonly Color grayText = Helpers.RGBColor(102, 102, 103);
            public static readonly Color darkGray = Helpers.RGBColor(71, 75, 85);
            public static readonly Color barGray = Helpers.RGBColor(134, 136, 140);
            public static readonly Color blueMenu = Helpers.RGBColor(0, 92, 132);
            public static readonly Color blueLollipop = Helpers.RGBColor(0, 154, 224, 127);
            public static readonly Color blueFAQ = Helpers.RGBColor(77, 184, 233, 160);
            public static readonly Color pinkMenu = Helpers.RGBColor(230, 17, 135);
            public static readonly Color tableBackground = Helpers.RGBColor(233, 233, 233, 179);
            public static readonly Color lightBlue = Helpers.RGBColor(0, 154, 204, 179);
            public static readonly Color orange = Helpers.RGBColor(245, 156, 0);
            public static readonly Color lightOrange = Helpers.RGBColor(252, 230, 191);
        }
}
