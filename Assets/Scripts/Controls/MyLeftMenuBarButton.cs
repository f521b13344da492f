/*
 * Builds one row of the left menu: an icon, a vertically centered white bold label and, when
 * asked, a hidden alert badge, all in one horizontal stack 1.1 wide and 0.25 high. The alert parts
 * are stored in static fields of TopBar, so other code can reach them and show them. Each row
 * created with notificacion 1 replaces the parts stored before it. ActualDimentions reads and
 * writes the stack, so create must run before it is used.
 */
using System;
using UnityEngine;
using Gui3D.Controls;
using Gui3D.Base;
using Scripts.Controls;
using Scripts.MyLibs.MyStyle;
using Scripts;

namespace Scripts.Controls
{
    public class MyLeftMenuBarButton : MyGameObject
    {
        private HorizontalStack horizontalStack;

        public static HorizontalStack horizontalStackOfertas;


        public MyLeftMenuBarButton()
            : base()
        {
        }

        public override Vector3 ActualDimentions
        {
            get { return horizontalStack.ActualDimentions; }
            set { horizontalStack.ActualDimentions = value; }
        }

        public void create(string iconPath, string titleStr, int notificacion = 0)
        {
            float width = 1.1f;
            float height = 0.25f;
            this.horizontalStack = HorizontalStack.Instantiate<HorizontalStack>();
            this.horizontalStack.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;
            this.horizontalStack.VerticalAligment = HorizontalStack.VerticalAligmentOption.Top;
            this.horizontalStack.ActualDimentions = new Vector3(width, height, this.horizontalStack.ActualDimentions.z);
            EmptySpace icon = EmptySpace.Instantiate<EmptySpace>();
            // The icon is 60% of the row height, 0.25 × 0.6 = 0.15 square, set 0.25 in from the
            // left edge.
            icon.ActualDimentions = new Vector3(height * 0.6f, height * 0.6f, 0.1f);
            icon.MarginProperty.Left = 0.25f;
            icon.setBackground(iconPath, true);
            this.horizontalStack.AddChildren(icon);

            CybenoBoldWhiteTextBox label = CybenoBoldWhiteTextBox.Instantiate<CybenoBoldWhiteTextBox>();
            label.FontColor = Color.white;
            label.FontSize = 0.06f;

            // The label gets the width left after the icon and its margins: 1.1 - 0.15 - 0.25 -
            // right margin, which is 0.7 if that margin is zero.
            label.create(titleStr, width - icon.ActualDimentions.x - icon.MarginProperty.Left - icon.MarginProperty.Right, 0.145f, 0f);
            EmptySpace labelBox = EmptySpace.Instantiate<EmptySpace>();
            // The label sits in a box as tall as the row, which centers it vertically.
            labelBox.ChildVerticalAlignmentProperty = EmptySpace.VerticalAlignment.Center;
            labelBox.ActualDimentions = new Vector3(label.ActualDimentions.x, horizontalStack.ActualDimentions.y, 0.01f);
            label.FontSize = 0.06f;
            labelBox.AddChildren(label);
            this.horizontalStack.AddChildren(labelBox);

            // Only the value 1 adds the badge; any other value leaves the row without one.
            if (notificacion == 1)
            {
                string ruta = "Textures/ElrevanTextures/Icons/alert_icon";

                // A one-by-one grid holds the badge label, and the grid is nested inside the alert
                // icon.
                TopBar.gridOfertas = StaticGrid.Instantiate<StaticGrid>();
                TopBar.gridOfertas.create(1, 1);

                TopBar.labelOfertas = CybenoWhiteTextBox.Instantiate<CybenoWhiteTextBox>();

                TopBar.labelOfertas.Text = String.Empty;

                TopBar.alert_icon = Image.Instantiate<Image>();
                TopBar.alert_icon.createFromResources(ruta, 0.09f);
                TopBar.gridOfertas.AddChildren(TopBar.labelOfertas);
                TopBar.alert_icon.AddChildren(TopBar.gridOfertas);
                TopBar.alert_icon.MarginProperty.Left = -0.02f;
                // The badge starts hidden with empty text, and its -0.02 left margin pulls it
                // against the label.
                TopBar.alert_icon.active = false;
                this.horizontalStack.AddChildren(TopBar.alert_icon);
            }
            this.AddChildren(this.horizontalStack);
        }
    }
}
