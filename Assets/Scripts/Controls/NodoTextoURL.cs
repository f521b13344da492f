/*
 * Turns text containing anchor tags into a vertical list of text boxes, one per plain-text run and
 * one per link. create swaps newlines for a placeholder so the regex can run across lines, splits
 * the text into text before each tag, the optional mask attribute and the link body, and adds
 * boxes in order through addTextboxToVs and addUrlToVs, restoring the newlines. A tapped link
 * opens a section when its address contains "/app"; otherwise the user is asked first and the
 * address is opened in the browser only on confirmation.
 */
using System;
using System.Text.RegularExpressions;
using Gui3D.Controls;
using UnityEngine;

namespace Scripts.Controls
{
    public class NodoTextoURL : MyGameObject
    {
        /// <summary>
        /// The pre group lazily takes everything before the next anchor tag; mask is optional and
        /// empty when absent, and url holds the tag's inner text.
        /// </summary>
        static string pattern = @"(?<pre>(.*?))(<(\s*)a(\s*)( mask(\s*)=(\s*)""(?<mask>(.*?))"")?(\s*)>(?<url>(.*?))<(\s*)/a(\s*)>)(?<post>(.*?))";
        static Regex rgx = new Regex(pattern, RegexOptions.IgnoreCase);

        VerticalStack vs;
        float width;
        /// <summary>
        /// Chooses between wide page margins and a fixed 0.05 on both sides for every box added.
        /// </summary>
        bool useMargin = true;

        public void create(string text_a, bool useMargin, float width)
        {
            this.width = width;
            this.useMargin = useMargin;

            this.vs = Instantiate<VerticalStack>();

            // Regex "." does not match a newline without the Singleline option, so newlines become
            // this placeholder before matching and are restored in each run.
            string escapeString = "__ESCAPE_NEWLINE__";
            string text = text_a;
            if (text.Contains("\n"))
            {
                text = text.Replace("\n", escapeString);
            }


            // The lazy post group matches empty, so text after the last tag is added after the
            // loop.
            MatchCollection matches = rgx.Matches(text);
            if (matches.Count > 0)
            {
                foreach (Match m in matches)
                {
                    Group preText = m.Groups["pre"];
                    Group url = m.Groups["url"];
                    Group mask = m.Groups["mask"];
                    Group postText = m.Groups["post"];
                    // Runs that are blank after trimming get no text box, though kept runs are
                    // added untrimmed.
                    if (preText.ToString().Trim().Length > 0)
                    {
                        string tmpPre = preText.ToString();
                        if (tmpPre.Contains(escapeString))
                        {
                            tmpPre = tmpPre.Replace(escapeString, "\n");
                        }
                        this.addTextboxToVs(tmpPre);
                    }
                    if (url.ToString().Trim().Length > 0)
                    {
                        this.addUrlToVs(mask.ToString(), url.ToString());
                    }
                    if (postText.ToString().Trim().Length > 0)
                    {
                        string tmpPost = postText.ToString();
                        if (tmpPost.Contains(escapeString))
                        {
                            tmpPost = tmpPost.Replace(escapeString, "\n");
                        }
                        this.addTextboxToVs(tmpPost);
                    }
                }
                Match lastMatch = matches[matches.Count - 1];
                // Everything after the end of the last match becomes the final text box.
                string tail = text.Substring(lastMatch.Index + lastMatch.Length);
                if (tail.Trim().Length > 0)
                {
                    this.addTextboxToVs(tail.Replace(escapeString, "\n"));
                }
            }
            else
            {
                string tmp = text;
                if (tmp.Contains(escapeString))
                {
                    tmp = tmp.Replace(escapeString, "\n");
                }
                this.addTextboxToVs(tmp);
            }

            this.AddChildren(this.vs);
        }

        /// <summary>
        /// Shows the mask text when it is non-blank, otherwise the address itself. The address is
        /// kept in menuPlaceHolder and read back from the tap sender.
        /// </summary>
        public void addUrlToVs(string mask, string url)
        {
            if (mask.Trim().Length == 0)
            {
                mask = url;
            }
            CybenoBlackTextBox textLink = MyGameObject.Instantiate<CybenoBlackTextBox>();
            textLink.create(mask, width, 0, 0);
            textLink.menuPlaceHolder = url;
            textLink.Text = mask;
            textLink.FontColor = MyColors.grayText;
            if (useMargin)
            {
                textLink.MarginProperty.Left = Margins.LARGE + Margins.SMALL;
                textLink.MarginProperty.Right = Margins.LARGE + Margins.SMALL;
            }
            else
            {
                textLink.MarginProperty.Left = 0.05f;
                textLink.MarginProperty.Right = 0.05f;
            }
            textLink.MarginProperty.Top = 0.02f;
            textLink.MarginProperty.Bottom = 0.02f;
            Vector3 tmpTextLink = textLink.ActualDimentions;
            // The width is first fitted to the control width minus both margins, then replaced by
            // ccTextYellowDimentions.
            tmpTextLink.x = width - textLink.MarginProperty.Left - textLink.MarginProperty.Right;
            textLink.ActualDimentions = tmpTextLink;
            textLink.ActualDimentions = textLink.ccTextYellowDimentions;
            textLink.AligmentMode = CCText.AlignmentMode.Center;
            textLink.FontColor = MyColors.grayText;


            textLink.createColiderBackground();
            textLink.TapEvent += delegate(MyGameObject sender, System.EventArgs e)
            {
                string url2 = (string)sender.menuPlaceHolder;
                if (!url2.StartsWith("http"))
                {
                    url2 = "http://" + url2;
                }
                if (url2.Contains("/app"))
                {
                    Bootstrap.Script.loadSection(url2);
                }
                else
                {
                    MyMessageBox.Question(new Scripts.DataModels.EtiquetasModel(Scripts.DataModels.CodPantalla.ayuda, "avisoCobro").valor).Callback += delegate(bool response)
                    {
                        if (response)
                        {
                            Application.OpenURL(url2);
                        }
                        return;
                    };
                }
                return;
            };

            this.vs.AddChildren(textLink);
        }

        public void addTextboxToVs(string text_a)
        {
            CybenoBlackTextBox text = MyGameObject.Instantiate<CybenoBlackTextBox>();
            text.create(text_a, width, 0, 0);
            text.Text = text_a;
            text.FontColor = MyColors.grayText;
            if (useMargin)
            {
                text.MarginProperty.Left = Margins.LARGE + Margins.SMALL;
                text.MarginProperty.Right = Margins.LARGE + Margins.SMALL;
            }
            else
            {
                text.MarginProperty.Left = 0.05f;
                text.MarginProperty.Right = 0.05f;
            }
            text.MarginProperty.Top = 0.02f;
            text.MarginProperty.Bottom = 0.02f;
            Vector3 tmpText = text.ActualDimentions;
            tmpText.x = width - text.MarginProperty.Left - text.MarginProperty.Right;
            text.ActualDimentions = tmpText;
            text.ActualDimentions = text.ccTextYellowDimentions;
            text.AligmentMode = CCText.AlignmentMode.Left;
            text.FontColor = MyColors.grayText;


            this.vs.AddChildren(text);
        }

        /// <summary>
        /// Size comes from the list, so create must run first.
        /// </summary>
        public override UnityEngine.Vector3 ActualDimentions
        {
            get
            {
                return this.vs.ActualDimentions;
            }
        }
    }
}
