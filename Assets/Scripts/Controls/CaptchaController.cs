/*
 * Shows a server-issued captcha image beside a refresh icon and a text input, and asks the server
 * whether the typed text matches. create must run first: it builds the 2x2 grid holding the label,
 * the image space, the refresh button and the input, and ends by requesting the first image.
 * getCaptchaCode fills the image and captchaId, and validateCaptcha later sends that id with the
 * input text, so the id and the picture on screen stay paired. A new image is fetched on creation,
 * on refresh and after every failed check. All validation and error-state calls are forwarded to
 * the single text input.
 */
namespace Scripts.Controls
{
    using Gui3D;
    using Gui3D.Controls;
    using System;
    using Scripts.JsonModels.Actualizacion;
    using Scripts.MyLibs.MyStyle;
    using UnityEngine;
    using Scripts;

    /// <summary>
    /// Captcha controller.
    /// </summary>
    public class CaptchaController : FormElement
    {
        /// <summary>
        /// Root layout built by create; it stays null until then, which is why ActualDimentions has
        /// to check it.
        /// </summary>
        private StaticGrid grid;

        /// <summary>
        /// Receives the decoded captcha bytes as its background; its backgroundPlaneGo is also
        /// cloned when the input is tapped.
        /// </summary>
        private EmptySpace iconoCaptcha;

        private MyCybenoPlaceholderTextInput captcha;

        /// <summary>
        /// Id returned with the current image and sent back with the typed text by validateCaptcha.
        /// It is replaced only when a response carries image data, so it stays matched to the
        /// picture shown.
        /// </summary>
        private string captchaId = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="Scripts.Controls.CaptchaController"/> class.
        /// </summary>
        public CaptchaController()
            : base()
        {
        }

        /// <summary>
        /// Gets the actual dimentions.
        /// </summary>
        /// <value>The actual dimentions.</value>
        /// <remarks>read-only</remarks>
        public override Vector3 ActualDimentions
        {
            get
            {
                // Before create has built the grid there is nothing to measure, so a zero size is
                // reported.
                if (this.grid != null)
                {
                    return this.grid.ActualDimentions;
                }

                return Vector3.zero;
            }
        }

        /// <summary>
        /// Create the specified containerWidth, formLabel and loadingLabel.
        /// </summary>
        /// <param name="containerWidth">Container width.</param>
        /// <param name="formLabel">Form label.</param>
        /// <param name="loadingLabel">Loading label.</param>
        public void create(float containerWidth, string formLabel, string loadingLabel)
        {
            // Shared setting applied to cell (1,0) below, so the image-and-refresh row is centred
            // horizontally in its cell.
            StaticGrid.ChildrenSetting centerActual = new StaticGrid.ChildrenSetting();
            centerActual.HorizontalAligment = StaticGrid.ChildrenSetting.HorizontalAligmentOption.Center;

            this.grid = StaticGrid.Instantiate<Gui3D.Controls.StaticGrid>();
            this.grid.create(2, 2);

            CybenoBlackBoldTextBox tbLabelSecurityCheck = StaticGrid.Instantiate<Gui3D.Controls.CybenoBlackBoldTextBox>();
            // The label gets a single space as its text and a quarter of the container width, e.g.
            // 0.5 for a container width of 2.
            tbLabelSecurityCheck.create(" ", containerWidth * 0.25f);
            tbLabelSecurityCheck.FontSize = 0.08f;
            tbLabelSecurityCheck.AligmentMode = CCText.AlignmentMode.Left;
            tbLabelSecurityCheck.MarginProperty.Right = 0.15f;
            tbLabelSecurityCheck.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            tbLabelSecurityCheck.FontColor = Helpers.RGBColor(0, 92, 132);
            grid.addChildren(0, 0, tbLabelSecurityCheck);

            HorizontalStack captchaHs = StaticGrid.Instantiate<Gui3D.Controls.HorizontalStack>();
            captchaHs.HorizontalAligment = HorizontalStack.HorizontalAligmentOption.Left;

            this.iconoCaptcha = StaticGrid.Instantiate<Gui3D.Controls.EmptySpace>();
            // Fixed size for the captcha picture, 0.5 by about 1/6, because setBackgroundFromBytes
            // later fills it with whatever image the server sends.
            this.iconoCaptcha.ActualDimentions = new Vector3(0.5f, 0.16666666f, 1);

            captchaHs.AddChildren(this.iconoCaptcha);
            EmptySpace refreshButton = StaticGrid.Instantiate<Gui3D.Controls.EmptySpace>();
            refreshButton.ActualDimentions = new Vector3(0.125f, 0.125f, 1);
            refreshButton.setBackground("Textures/ElrevanTextures/Icons/iconRefrescar", true);
            // The collider is what lets the icon receive the TapEvent wired below.
            refreshButton.createColiderBackground();
            // Each tap requests a fresh image, using the loading label passed to create, which the
            // closure keeps.
            refreshButton.TapEvent += (sender, e) => {
                this.getCaptchaCode(loadingLabel);
            };

            captchaHs.AddChildren(refreshButton);

            grid.addChildren(1, 0, captchaHs);
            grid.addChildrenSetting(1, 0, centerActual);

            this.captcha = StaticGrid.Instantiate<MyCybenoPlaceholderTextInput>();
            this.captcha.create(formLabel, MyColors.grayInput, MyColors.grayInput);
            this.captcha.MarginProperty.Top = Margins.SEPARACION_CAMPOS_FORMULARIOS;
            // When the input is tapped and a BlackTransparentBackground exists under the
            // orthographic camera, a copy of the captcha plane is placed on it, on its layer and
            // 0.12 above its origin, so the image can still be seen over that background. If
            // either object is missing, nothing happens.
            this.captcha.TapEvent += (sender, e) =>
            {
                BlackTransparentBackground bkg = BaseConfiguration.Script.orthographicCamera.transform.GetComponentInChildren<BlackTransparentBackground>();
                if (bkg != null
                    && this.iconoCaptcha != null
                    && this.iconoCaptcha.backgroundPlaneGo != null)
                {
                    GameObject secondCaptcha = Instantiate(this.iconoCaptcha.backgroundPlaneGo) as GameObject;
                    secondCaptcha.transform.parent = bkg.transform;
                    secondCaptcha.layer = bkg.gameObject.layer;
                    Vector3 secondPosition = Vector3.zero;
                    secondPosition.y += 0.12f;
                    secondCaptcha.transform.localPosition = secondPosition;
                }
            };
            
            grid.addChildren(1,1, this.captcha);

            this.AddChildren(grid);

            // The first image is requested only once the layout exists, because the response
            // handler writes to captcha and iconoCaptcha.
            this.getCaptchaCode(loadingLabel);
        }

        /// <summary>
        /// Gets the captcha code.
        /// </summary>
        /// <param name="loadingLabel">Loading label.</param>
        public void getCaptchaCode(string loadingLabel)
        {
            // Declared before assignment so the callback can reach the request's rootObject
            // through the captured variable. If the callback ran before the constructor returned,
            // the null check below would simply skip it.
            RequestCodigoCaptcha getCaptcha = null;

            getCaptcha = new RequestCodigoCaptcha(MyLibs.Urls.getUrlObtenerCodigoCaptcha(), () =>
            {
                if (getCaptcha != null
                    && getCaptcha.rootObject != null)
                {
                    RequestCodigoCaptcha.RootObject response = getCaptcha.rootObject as RequestCodigoCaptcha.RootObject;
                    // Only a response carrying image data changes state: the typed text is
                    // cleared, the id is stored and the Base64 string is decoded into the image.
                    // Any other result leaves the old image and id in place.
                    // Convert.FromBase64String throws FormatException on text that is not valid
                    // Base64.
                    if (response != null
                        && response.retorno != null
                        && response.retorno.captchabase64 != null)
                    {
                        this.captcha.Text = string.Empty;
                        this.captchaId = response.retorno.captchaid;
                        this.iconoCaptcha.setBackgroundFromBytes(Convert.FromBase64String(response.retorno.captchabase64));
                    }
                }
            }, loadingLabel);
        }

        /// <summary>
        /// Validates the captcha.
        /// </summary>
        /// <param name="callback">Callback.</param>
        /// <param name="loadingLabel">Loading label.</param>
        public void validateCaptcha(Action<bool> callback, string loadingLabel)
        {
            RequestValidaCodigoCaptcha validaCaptcha = null;

            // The URL carries the stored id and the current input text, so the check runs against
            // the image last shown.
            validaCaptcha = new RequestValidaCodigoCaptcha(MyLibs.Urls.getUrlValidarCodigoCaptcha(this.captchaId, this.captcha.Text),
                                                            () =>
                                                            {
                                                                if (validaCaptcha != null
                                            && validaCaptcha.rootObject != null)
                                                                {
                                                                    RequestValidaCodigoCaptcha.RootObject response = (validaCaptcha.rootObject) as RequestValidaCodigoCaptcha.RootObject;
                                                                    // Only an estado equal to "EXITOSO" (ordinal,
                                                                    // case-sensitive Equals) counts as success and
                                                                    // reports true. A different estado, a missing
                                                                    // retorno or a missing response all fetch a new
                                                                    // image first and then report false, so the user
                                                                    // retries against a fresh captcha.
                                                                    if (response != null
                                                && response.retorno != null
                                                && response.retorno.estado.Equals("EXITOSO"))
                                                                    {
                                                                        callback(true);
                                                                    }
                                                                    else
                                                                    {
                                                                        this.getCaptchaCode(loadingLabel);
                                                                        callback(false);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    this.getCaptchaCode(loadingLabel);
                                                                    callback(false);
                                                                }
                                                            }, loadingLabel);
        }

        /// <summary>
        /// Customs the validation.
        /// </summary>
        /// <returns><c>true</c>, if validation was customed, <c>false</c> otherwise.</returns>
        /// <param name="customValidatorDelegate">Custom validator delegate.</param>
        public override bool customValidation(CustomValidator.CustomValidatorDelegate customValidatorDelegate)
        {
            // This and the remaining overrides forward to the text input, so the form treats this
            // control as that input; none of them contacts the server.
            return this.captcha.customValidation(customValidatorDelegate);
        }

        /// <summary>
        /// Requireds the validation.
        /// </summary>
        /// <returns><c>true</c>, if validation was required, <c>false</c> otherwise.</returns>
        public override bool requiredValidation()
        {
            return this.captcha.requiredValidation();
        }

        /// <summary>
        /// Lengths the validation.
        /// </summary>
        /// <returns><c>true</c>, if validation was lengthed, <c>false</c> otherwise.</returns>
        /// <param name="minLength">Minimum length.</param>
        /// <param name="maxLength">Max length.</param>
        public override bool lengthValidation(int minLength, int maxLength)
        {
            return this.captcha.lengthValidation(minLength, maxLength);
        }

        /// <summary>
        /// Regexps the validation.
        /// </summary>
        /// <returns><c>true</c>, if validation was regexped, <c>false</c> otherwise.</returns>
        /// <param name="regExp">Reg exp.</param>
        public override bool regexpValidation(string regExp)
        {
            return this.captcha.regexpValidation(regExp);
        }

        /// <summary>
        /// Sets the state of the error.
        /// </summary>
        /// <param name="errorMsg">Error message.</param>
        public override void setErrorState(string errorMsg)
        {
            this.captcha.setErrorState(errorMsg);
        }

        /// <summary>
        /// Clears the state of the error.
        /// </summary>
        public override void clearErrorState()
        {
            this.captcha.clearErrorState();
        }
    }
}
