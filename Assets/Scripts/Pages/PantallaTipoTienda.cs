/*
 * Shows the children of an option as a searchable list. Each child becomes a bold heading over a
 * two-column grid of its own children, with the label on the left and the description on the
 * right, plus an optional location icon. create places a search box above a Scrollable and fills
 * it once with no filter. Each tap on the search button shows a loading box and calls drawResults
 * again with the typed text, which throws away the previous result stack and builds a new one. The
 * scroll and resultStack fields keep that state between calls.
 */
using Gui3D.Base;
using Gui3D.Controls;
using Scripts.Controls;
using Scripts.DataModels;
using Scripts.MyLibs;
using Scripts.MyLibs.MyStyle;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Pages
{
    public class PantallaTipoTienda : MyPage
    {
        /// <summary>
        /// Created in create before the first drawResults, which reads its size, so drawResults
        /// cannot run before it exists.
        /// </summary>
        private Scrollable scroll;
        /// <summary>
        /// Null until the first drawResults. After that it holds the stack shown in the scroll, so
        /// the next call knows there is one to remove.
        /// </summary>
        private VerticalStack resultStack;

        public PantallaTipoTienda()
        {
        }

        /// <summary>
        /// Runs the base centering, then moves the scroll's child named "Window C" right by 0.2937
        /// and the scroll bar right by 0.025, each only when it is found.
        /// </summary>
        public override void correctCenter(bool animated = false)
        {
            base.correctCenter(animated);

            if (scroll != null)
            {
                Transform t = scroll.transform.FindChild("Window C");
                if (t != null)
                    t.transform.localPosition = new Vector3(t.transform.localPosition.x + 0.2937f,
                                                            t.transform.localPosition.y,
                                                            t.transform.localPosition.z);
                if (scroll.scrollBar != null)
                    scroll.scrollBar.transform.position = new Vector3(scroll.scrollBar.transform.position.x + 0.025f,
                                                 scroll.scrollBar.transform.position.y,
                                                 scroll.scrollBar.transform.position.z);
            }

        }

        public void create(OpcionesModel opcion)
        {
            this.init(opcion.etiqueta);

            VerticalStack stackPage = MyGameObject.Instantiate<VerticalStack>();
            stackPage.ActualDimentions = ActualDimentions;

            BuscadorAzul buscador = MyGameObject.Instantiate<BuscadorAzul>();
            buscador.create(ActualDimentions.x * 0.85f);
            buscador.MarginProperty.Top = Margins.MARGIN_TOP_FORMS;

            scroll = MyGameObject.Instantiate<Scrollable>();
            // Height leaves room for the search box plus 0.04, e.g. a page height of 5 and a box
            // height of 0.5 give 4.46.
            scroll.ActualDimentions = new Vector3(ActualDimentions.x,
                                                  ActualDimentions.y - buscador.ActualDimentions.y - 0.04f);

            buscador.button.TapEvent += delegate(MyGameObject sender, EventArgs e)
            {
                // The search runs inside the loading box callback, so the message is on screen
                // while the list is rebuilt.
                MyMessageBox.Loading("Cargando", delegate
                {
                    drawResults(opcion, buscador.textInput.Text);
                });
            };

            // The first fill uses the default empty query, so every item is shown.
            drawResults(opcion);

            stackPage.AddChildren(buscador);
            buscador.MarginProperty.Top = 0.35f;
            buscador.MarginProperty.Bottom = 0.06f;
            stackPage.AddChildren(scroll);

            this.AddChildren(stackPage);
            correctCenter();
        }

        private void drawResults(OpcionesModel opcion, string query = "")
        {
            // The query and every searched text are upper-cased with the invariant culture, which
            // makes the match case-insensitive, e.g. "centro" matches "Centro Norte".
            query = query.ToUpperInvariant();


            // On a repeat search, this removes the old rows from the scroll and destroys the old
            // stack before the new one is built.
            if (resultStack != null)
            {
                scroll.deleteAllChildren();
                resultStack.deleteAllChildren();
                GameObject.Destroy(resultStack.gameObject);
            }

            resultStack = MyGameObject.Instantiate<VerticalStack>();
            resultStack.ActualDimentions = scroll.ActualDimentions;

            int countVisible = 0;
            foreach (OpcionesModel item in opcion.hijos())
            {
                // An item is shown when the query is blank, or when its heading, any child label
                // or any child description contains the query. The flag starts true only for a
                // blank query and is then OR-ed with each text's match.
                bool enabled = true;
                if (query.Trim().Length > 0)
                {
                    enabled = false;
                }

                string title = item.etiqueta;

                CybenoBlackBoldTextBox tit = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                tit.create(title, Helpers.getScreenWorldDimentions().x * 0.9f, 0, 0.04f);
                tit.MarginProperty.Top = 0.04f;
                tit.MarginProperty.Bottom = 0.04f;
                tit.FontSize = 0.07f;
                tit.FontColor = MyColors.grayText;

                enabled = enabled || title.ToUpperInvariant().Contains(query);

                List<OpcionesModel> hijos = item.hijos();
                StaticGrid grid = MyGameObject.Instantiate<StaticGrid>();
                // Two columns and one row per child, and r walks the rows.
                grid.create(2, hijos.Count);

                int r = 0;
                foreach (OpcionesModel hijo in hijos)
                {
                    string left = hijo.etiqueta;
                    CybenoBlackBoldTextBox leftTxt = MyGameObject.Instantiate<CybenoBlackBoldTextBox>();
                    // The left column gets a quarter of 90% of the screen width. The right column
                    // gets the other three quarters minus 0.04, so a screen width of 4 gives 0.9
                    // and 2.66.
                    leftTxt.create(left, Helpers.getScreenWorldDimentions().x * 0.9f / 4f, 0.04f, 0);
                    leftTxt.MarginProperty.Top = 0.02f;
                    leftTxt.FontColor = MyColors.grayText;
                    leftTxt.FontSize = 0.07f;
                    grid.addChildren(0, r, leftTxt);

                    StaticGrid.ChildrenSetting s = new StaticGrid.ChildrenSetting();
                    s.VerticalAligment = StaticGrid.ChildrenSetting.VerticalAligmentOption.Top;
                    grid.addChildrenSetting(0, r, s);

                    enabled = enabled || left.ToUpperInvariant().Contains(query);

                    string direccion = hijo.descripcion;
                    CybenoBlackTextBox rightTxt = MyGameObject.Instantiate<CybenoBlackTextBox>();
                    rightTxt.create(direccion, 3f * (Helpers.getScreenWorldDimentions().x * 0.9f) / 4f - 0.04f, 0.04f, 0.04f);
                    rightTxt.FontColor = MyColors.grayText;
                    rightTxt.FontSize = 0.07f;
                    // Takes the larger of the box size and ccTextYellowDimentions on each axis, so
                    // the grid lays out the description with the bigger of the two.
                    rightTxt.ActualDimentions = new Vector3(Mathf.Max(rightTxt.ActualDimentions.x, rightTxt.ccTextYellowDimentions.x),
                                                            Mathf.Max(rightTxt.ActualDimentions.y, rightTxt.ccTextYellowDimentions.y),
                                                            rightTxt.ActualDimentions.z);
                    grid.addChildren(1, r, rightTxt);


                    enabled = enabled || direccion.ToUpperInvariant().Contains(query);

                    r++;
                }

                // Items that do not match still build their controls, which are destroyed here
                // instead of being added.
                if (enabled)
                {
                    resultStack.AddChildren(tit);
                    resultStack.AddChildren(grid);


                    // The location icon appears only when both latitude and longitude are
                    // non-blank strings.
                    if (item.latitud != null && item.latitud.Trim().Length > 0 && item.longitud != null && item.longitud.Trim().Length > 0)
                    {
                        EmptySpace space = MyGameObject.Instantiate<EmptySpace>();
                        space.ActualDimentions = new Vector3(0.15f, 0.15f);
                        space.setBackground("Textures/ElrevanTextures/Icons/iconGpsAyuda", true);
                        space.MarginProperty.Top = 0.04f;
                        space.MarginProperty.Bottom = 0.04f;
                        space.menuPlaceHolder = item;

                        space.createColiderBackground();

                        // Tapping the icon first asks a yes/no question with the "avisoCobro"
                        // label. Only a yes opens a map page at the item's coordinates, and both
                        // answers close the question box.
                        space.TapEvent += delegate(MyGameObject sender, EventArgs e)
                        {
                            MyMessageBox q = MyMessageBox.Question(new EtiquetasModel(CodPantalla.ayuda, "avisoCobro").valor);
                            q.Callback += delegate(bool response)
                            {
                                if (response)
                                {
                                    q.destroy();
                                    OpcionesModel o = (OpcionesModel)sender.menuPlaceHolder;

                                    GoogleMapSingleLandmark mapS = MyGameObject.Instantiate<GoogleMapSingleLandmark>();
                                    mapS.create(o.latitud, o.longitud);
                                    Navigation.navigateForwardTo(mapS);
                                }
                                else
                                {
                                    q.destroy();
                                }
                            };
                        };
                        resultStack.AddChildren(space);

                        space = MyGameObject.Instantiate<EmptySpace>();
                        space.ActualDimentions = new Vector3(Helpers.getScreenWorldDimentions().x, 0.005f);
                        space.setBackground(MyColors.lightGray, "Mobile/Particles/Alpha Blended");
                        space.MarginProperty.Top = 0.12f;
                        resultStack.AddChildren(space);
                    }

                    countVisible++;
                }
                else
                {
                    GameObject.Destroy(tit.gameObject);
                    GameObject.Destroy(grid.gameObject);
                }
            }

            // When nothing matched, or the option has no children, a centred "noCoincidencias"
            // message is shown instead, with its label looked up by the session country code.
            if (countVisible == 0)
            {
                CybenoBlackTextBox noResults = MyGameObject.Instantiate<CybenoBlackTextBox>();
                noResults.create(new EtiquetasModel(CodPantalla.barraNavegacion, Session.codPais, "noCoincidencias").valor, Helpers.getScreenWorldDimentions().x * 0.95f, 0.04f, 0.04f);
                noResults.AligmentMode = CCText.AlignmentMode.Center;
                noResults.FontColor = MyColors.grayText;
                noResults.MarginProperty.Top = 0.5f;
                resultStack.AddChildren(noResults);
            }


            scroll.AddChildren(resultStack);
            scroll.MarginProperty.Bottom = 0.14f;
            // The content has changed, so centering runs again.
            resultStack.VerticalAligment = VerticalStack.VerticalAligmentOption.Center;
            correctCenter();


        }

    }
}
