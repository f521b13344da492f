/*
 * Shows one service. Services with accion 0 get an on/off slider; all others get a button. An
 * optional info or terms row follows, and services flagged esMth also get a deactivation note. Any
 * tap on the slider or button goes to toggleEstado, which asks for confirmation and then sends an
 * activate, deactivate or reset request. When that request completes, callbackServicio navigates
 * back. Screen labels live in the PantallaModel field shared by create and toggleEstado, so create
 * must run before any tap can be handled.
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

namespace Scripts.Pages
{
    public class ActivacionServicio : MyPage
    {
        /// <summary>
        /// Label source looked up by key; set in create and read again by toggleEstado and its
        /// callbacks.
        /// </summary>
        PantallaModel p;
        ServiciosModel servicio;
        /// <summary>
        /// Assigned only when accion == 0, which is also the only branch of toggleEstado that
        /// touches it.
        /// </summary>
        private Scripts.Controls.MyCheckButton myCheck;

        public ActivacionServicio() { }

        public void create(ServiciosModel servicio)
        {
            p = new PantallaModel(CodPantalla.activacionServicio);

            init(p.getEtiqueta("titulo").valor);

            Menu menu = MyGameObject.Instantiate<Menu>();
            menu.ActualDimentions = this.ActualDimentions;

            this.servicio = servicio;

            /// TITULO SERVICIO
            HorizontalStack titleSection = MyGameObject.Instantiate<HorizontalStack>();
            // Only the x component (page width) is read below; it sets the width of every row.
            Vector3 buttonDim = new Vector3(this.ActualDimentions.x, 0.2f, 0);

            CybenoBlackTextBox titleUser = MyGameObject.Instantiate<CybenoBlackTextBox>();
            titleUser.create(servicio.nombre, buttonDim.x, 0, 0);
            titleUser.AligmentMode = CCText.AlignmentMode.Center;
            titleUser.FontColor = UnityEngine.Color.white;

            titleSection.AddChildren(titleUser);
            titleSection.MarginProperty.Top = 0.1f;


            menu.Add(titleSection);
            // Resized after being added to the menu: full width and 1.5 times its measured height,
            // then given the blue header background.
            titleSection.ActualDimentions = new Vector3(buttonDim.x, titleSection.ActualDimentions.y * 1.5f, titleSection.ActualDimentions.z);
            titleSection.setBackground(MyColors.blueHeader, "Mobile/Particles/Alpha Blended");

            /// SEPARACION DE 15f PARA ESTILOS
            titleSection = MyGameObject.Instantiate<HorizontalStack>();
            titleSection.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Center;
            titleSection.ActualDimentions = new Vector3(buttonDim.x * 0.85f, titleSection.ActualDimentions.y, titleSection.ActualDimentions.z);


            /// DESCRIPCIÓN
            CybenoBlackTextBox descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
            // For esMth services the terms-acceptance label replaces the service's own
            // description.
            descripcion.create(servicio.esMth ? p.getEtiqueta("labelAceptarTerminos").valor : servicio.descripcion, titleSection.ActualDimentions.x * 0.8f, 0, 0);
            descripcion.FontColor = MyColors.barGray;
            titleSection.AddChildren(descripcion);
            titleSection.MarginProperty.Top = Margins.MARGIN_TOP;

            menu.Add(titleSection);

            /// Scripts.Controls.MyCheckButtonSlider Ó BOTON
            if (servicio.accion == 0)
            {
                myCheck = MyGameObject.Instantiate<Scripts.Controls.MyCheckButton>();
                myCheck.createSlider(0.16f);
                // estado 0 shows the slider off; any other value shows it on.
                if (servicio.estado == 0) myCheck.IsChecked = false;
                else myCheck.IsChecked = true;

				myCheck.TapEvent += new TapEventHandler(toggleEstado);
                titleSection.AddChildren(myCheck);
            }
            else
            {
				Scripts.Controls.MyColorButton myBtn = MyGameObject.Instantiate<Scripts.Controls.MyColorButton>();
                // The button carries the service name and is added straight to the menu, not to
                // the description row.
                myBtn.create(servicio.nombre, Scripts.Controls.MyColorButton.ButtonColor.Green, 0.74f);
                myBtn.MarginProperty.Top = 0.05f;
                myBtn.TapEvent += new TapEventHandler(toggleEstado);
                menu.Add(myBtn);
            }

            // Third row for the info icon and notice. It is added to the menu at the end even when
            // the condition below leaves it empty.
            titleSection = MyGameObject.Instantiate<HorizontalStack>();
            titleSection.ActualDimentions = new Vector3(buttonDim.x * 0.85f, 0.12f);
            titleSection.MarginProperty.Top = 0.2f;

            if (servicio.esMth || servicio.visible == 1)
            {
                /// ICONO DE INFORMACION
                EmptySpace iconInfo = MyGameObject.Instantiate<EmptySpace>();
                iconInfo.ActualDimentions = new Vector3(0.12f, 0.12f);
                // esMth services use the gray icon; visible == 1 services use the regular one.
                iconInfo.setBackground(servicio.esMth == true ? "Textures/ElrevanTextures/Icons/iconInfoGray" : "Textures/ElrevanTextures/Icons/iconInfo", true);
                titleSection.AddChildren(iconInfo); 

                /// DESCRIPCION
                iconInfo.ActualDimentions = new Vector3(titleSection.ActualDimentions.x * 0.3f, iconInfo.ActualDimentions.y, iconInfo.ActualDimentions.z);
                descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
                descripcion.create(servicio.esMth == false ? p.getEtiqueta("avisoLabel").valor : p.getEtiqueta("labelTerminos").valor, titleSection.ActualDimentions.x * 0.6f, 0, 0);
                descripcion.AligmentMode = CCText.AlignmentMode.Left;
                descripcion.FontColor = MyColors.barGray;
                titleSection.AddChildren(descripcion);
            }

            // Because esMth also satisfies the earlier condition, descripcion here is the terms
            // text created in that block.
            if (servicio.esMth)
            {
                // Gives the text a collider so it receives taps. The tap opens the service url,
                // and any exception from opening it is swallowed.
                descripcion.createColiderBackground();
                descripcion.TapEvent += (sender, e) =>
                {
                    try
                    {
                        Application.OpenURL(servicio.url);
                    }
                    catch (Exception)
                    {

                    }
                };

                /// SUBRAYADO 
				EmptySpace lineEmpty = MyGameObject.Instantiate<EmptySpace>();
				// Underline at 90% of the text width, parented to the text so it moves with it,
				// offset slightly down and to the right.
				lineEmpty.ActualDimentions = new Vector3(descripcion.ActualDimentions.x * 0.9f, 0.005f, 0.1f);
				lineEmpty.setBackground (MyColors.grayText);
                lineEmpty.transform.parent = descripcion.transform;
                lineEmpty.transform.localPosition = new Vector3(0.03f, -0.03f, titleSection.transform.localPosition.z );
            }

            menu.Add(titleSection);

            if (servicio.esMth)
            {
                /// LABEL DE DESACTIVAR SERVICIOS
                descripcion = MyGameObject.Instantiate<CybenoBlackTextBox>();
                descripcion.create(p.getEtiqueta("labelDesactivarServicio").valor, menu.ActualDimentions.x * 0.9f, 0, 0);
                descripcion.FontColor = MyColors.barGray;
                descripcion.MarginProperty.Top = 0.08f;
                menu.Add(descripcion);
            }


            this.AddChildren(menu);
            this.correctCenter(false);
        }

        private void toggleEstado(MyGameObject sender, EventArgs e)
        {
            if (servicio.accion == 0)
            {
                string txtMsj = p.getEtiqueta("estadoConfirmacion").valor;

                if (servicio.estado == 1) txtMsj = txtMsj.Replace("@valor", p.getEtiqueta("estadoDesactivarLabel").valor);
                else txtMsj = txtMsj.Replace("@valor", p.getEtiqueta("estadoActivarLabel").valor);

                Scripts.Controls.MyMessageBox.Question(txtMsj).Callback += (response) =>
                {
                    if (response == true)
                    {
                        new RequestActivarDesactivarServicio(
                            Urls.getUrlActivarDesactivarServicio(servicio.codigo, servicio.estado == 1 ? 0 : 1),
                            callbackServicio,
                            p.getEtiqueta("estadoLoading").valor
                            );
                    }
                    else
                    {
                        // On decline, the slider is set back to match servicio.estado so the page
                        // does not show a change that was not sent.
                        myCheck.IsChecked = servicio.estado == 1 ? true : false;
                    }
                };
            }
            else
            {
                // Non-slider services always request code 2 after the reset question; a decline
                // needs no visual rollback.
                Scripts.Controls.MyMessageBox.Question( p.getEtiqueta("botonReseteo").valor).Callback += (response) =>
                {
                    if (response == true)
                    {
                        new RequestActivarDesactivarServicio(
                            Urls.getUrlActivarDesactivarServicio(servicio.codigo, 2),
                            callbackServicio,
                            p.getEtiqueta("estadoLoading").valor
                            );
                    }
                };
            }
        }

        /// <summary>
        /// Runs when the request completes. It returns to the page index stored in Bootstrap.Script
        /// only when back navigation is possible. servicio.estado is not updated here.
        /// </summary>
        private void callbackServicio()
        {
            if (Navigation.CanNavigateBack)
            {
                Navigation.navigateBackwardToPageIndex(Bootstrap.Script.NavigateBackToPageIndex, false);
            }
        }
    }
}
