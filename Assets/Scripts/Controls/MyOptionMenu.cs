/*
 * Builds a 0.55 square menu tile with a 0.2 icon near the top and a centered grey title under it,
 * all on a shared menu background. The tile gets a 0.02 margin on each side and a collider for
 * taps. Its size is read from the stack, so create must run before ActualDimentions is used.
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
    public class MyOptionMenu:MyGameObject
    {
        private VerticalStack verticalStack;

        public MyOptionMenu():base()
        {
        }
        public override Vector3 ActualDimentions
        {
            get { return this.verticalStack.ActualDimentions; }
        }

        public void create(String texto,String iconPath)
        {
            this.verticalStack = VerticalStack.Instantiate<VerticalStack>();
            verticalStack.ActualDimentions = new Vector3(0.55f, 0.55f, 0.1f);
            this.verticalStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

            Images icon = Images.Instantiate<Images>();
            icon.ActualDimentions = new Vector3(0.2f, 0.2f, 0.1f);
            // The suffix Azul is appended to the icon path; with a null path the icon keeps its
            // size but gets no texture, so the layout stays the same.
            if (iconPath != null)
            {
                icon.setBackground(iconPath + "Azul", true);
            }
            icon.MarginProperty.Top = 0.1f;
            verticalStack.AddChildren(icon);
            CybenoBlackTextBox labelTitle = CybenoBlackTextBox.Instantiate<CybenoBlackTextBox>();
            // The title spans the full tile width, so center alignment centers it on the tile.
            labelTitle.create(texto, verticalStack.ActualDimentions.x, 0.1f, 0.1f);
            labelTitle.FontColor = Helpers.RGBColor(134f, 136f, 140f);
            labelTitle.AligmentMode = CCText.AlignmentMode.Center;
            verticalStack.AddChildren(labelTitle);
            

            verticalStack.setBackground("Textures/ElrevanTextures/Backgrounds/menuPrincipal", true);

            this.AddChildren(verticalStack);
            // The margin is set after the content is built and applies equally on all four sides.
            this.MarginProperty = new Margin(0.02f);
            this.createColiderBackground();
        }


    }
}
