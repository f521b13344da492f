/*
 * Builds a page telling the user that associating lines needs administrator permission. The title
 * and message come from the numerosAfiliados screen labels and are shown as an info icon beside a
 * text box, inside a Menu sized to the page.
 */
using System;
using UnityEngine;
using Gui3D.Controls;

using Scripts.Controls;
using Gui3D.Base;
using Scripts.JsonModels.Operacion;
using Scripts.Pages;
using Scripts.DataModels;
using LitJson;
using Scripts.MyLibs;


public class SolicitaPermisoAsociarLineas: Scripts.Pages.MyPage
{
	public void create()
	{ 
        PantallaModel pantalla = new PantallaModel(CodPantalla.numerosAfiliados);
		// The title is trimmed before init, while the message label below is passed untrimmed.
		init(pantalla.getEtiqueta("titulo").valor.Trim());

        Menu menu = MyGameObject.Instantiate<Menu>();
        menu.ActualDimentions = this.ActualDimentions;

        HorizontalStack stack = MyGameObject.Instantiate<HorizontalStack>();

        EmptySpace eSpace = MyGameObject.Instantiate<EmptySpace>();
        // The icon spacer is a fixed 0.08 square and keeps its own depth.
        eSpace.ActualDimentions = new Vector3(0.08f, 0.08f, eSpace.ActualDimentions.z);
        eSpace.setBackground("Textures/ElrevanTextures/Icons/iconInfo", true);
        stack.AddChildren(eSpace);
        
        CybenoWhiteTextBox text = MyGameObject.Instantiate<CybenoWhiteTextBox>();
        // The text box is 80% of the page width; for example, a page 1.0 wide gives a box 0.8
        // wide.
        text.create(pantalla.getEtiqueta("solicitarPermisosAdmin").valor, this.ActualDimentions.x * 0.8f, 0, 0);
        text.FontColor = Scripts.MyLibs.MyStyle.MyColors.barGray;
        stack.MarginProperty.Top = 0.1f;
        text.MarginProperty.Left = 0.03f;
        stack.ActualDimentions = new UnityEngine.Vector3(this.ActualDimentions.x * 0.8f,
           stack.ActualDimentions.y,
           stack.ActualDimentions.z);
        stack.HorizontalAligment = Gui3D.Controls.HorizontalStack.HorizontalAligmentOption.Left;
        stack.AddChildren(text);

        menu.Add(stack);

        this.AddChildren(menu);
        // The stack's width is set to the same 80% of the page, and its children are aligned to
        // the left.
        this.correctCenter(true);
    }  
}
