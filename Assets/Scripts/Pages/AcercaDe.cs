/*
 * Builds a static about page: a menu sized to the page holds a top-aligned vertical stack with a
 * logo and four centered gray text lines (current year, a company name, a rights notice and the
 * app version). Each child is sized and styled before it is added. The stack takes the menu's
 * dimensions only after all its children are in place, and the page recenters once the menu is
 * attached.
 */
using System;
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.DataModels;
using Scripts.JsonModels;
using Scripts.JsonModels.Operacion;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using UnityEngine;
using Scripts.Data;
using Scripts.Controls;

namespace Scripts.Pages
{
		public class AcercaDe : MyPage
		{
				/// <summary>
				/// Top margin used to space the text lines close together under the logo.
				/// </summary>
				private readonly float padTop = 0.01f;

				public AcercaDe ()
				{
				}

				/// <summary>
				/// Must be called on an instantiated page; the title is passed to init before any
				/// layout is built.
				/// </summary>
				public void create ()
				{
						init ("Acerca De");

						Menu menu = MyGameObject.Instantiate<Menu> ();
						menu.ActualDimentions = this.ActualDimentions;

						VerticalStack vstack = MyGameObject.Instantiate <VerticalStack>();
						vstack.VerticalAligment = VerticalStack.VerticalAligmentOption.Top;

						/// LOGO
						Images logo = MyGameObject.Instantiate <Images>();
						logo.ActualDimentions = Vector3.one * 0.67f;
			logo.setBackground ("Textures/logoCybenoVerde", true);
			logo.MarginProperty.Top = 0.12f;
						vstack.AddChildren (logo);

						#region TEXTOS
						CybenoBlackTextBox copyright = MyGameObject.Instantiate<CybenoBlackTextBox> ();
						// The year comes from the local clock when the page is built, formatted as
						// four digits. Every text line spans the full screen world width.
						copyright.create ("© " + DateTime.Now.ToString ("yyyy") , Helpers.getScreenWorldDimentions().x, 0.05f, 0.05f);
						copyright.MarginProperty.Top = padTop;
						copyright.AligmentMode = CCText.AlignmentMode.Center;
						copyright.FontColor = MyColors.grayInput;
						copyright.MarginProperty.Top = 0.1f;
						vstack.AddChildren (copyright);

						CybenoBlackTextBox cybeno = MyGameObject.Instantiate<CybenoBlackTextBox>();
						cybeno.create ("Ralvenor Moviles Centroamerica", Helpers.getScreenWorldDimentions().x, 0.05f, 0.05f);
						cybeno.MarginProperty.Top = padTop;
						cybeno.AligmentMode = CCText.AlignmentMode.Center;
						cybeno.FontColor = MyColors.grayInput;
						vstack.AddChildren (cybeno);

						CybenoBlackTextBox copyright2 = MyGameObject.Instantiate<CybenoBlackTextBox> ();
						copyright2.create ("Derechos Reservados.", Helpers.getScreenWorldDimentions().x, 0.05f, 0.05f);
						copyright2.MarginProperty.Top = padTop;
						copyright2.AligmentMode = CCText.AlignmentMode.Center;
						copyright2.FontColor = MyColors.grayInput;
						vstack.AddChildren (copyright2);

						CybenoBlackTextBox version = MyGameObject.Instantiate<CybenoBlackTextBox>();
						version.create ("Version " + MyHelpers.versionApp, Helpers.getScreenWorldDimentions().x, 0.05f, 0.05f);
						version.MarginProperty.Top = padTop;
						version.AligmentMode = CCText.AlignmentMode.Center;
						version.FontColor = MyColors.grayInput;
						vstack.AddChildren(version);
						#endregion


						// Sized after all children are added, so it matches the menu rather than
						// its content.
						vstack.ActualDimentions = menu.ActualDimentions;


						menu.AddChildren (vstack);

						this.AddChildren (menu);
						// Runs only after the menu is attached, so recentering accounts for the
						// whole content.
						this.correctCenter (false);
				}
		}
}
