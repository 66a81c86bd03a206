using System; 
using System.Collections.Generic; 
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CustomComponents
{
    [DefaultProperty("Text"), ToolboxData("<{0}:FormBuilder runat=server></{0}:FormBuilder>")]
    public class FormBuilder : System.Web.UI.WebControls.WebControl
    {
        /// <summary>
        /// Kept only in a field, not in view state, so it must be set again on every request.
        /// </summary>
        private List<Seccao> _seccoes;

        public List<Seccao> Seccoes
        {
            get { return this._seccoes; }
            set { this._seccoes = value; }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public string Text {
            get {
                // An unset Text reads as an empty string, never null.
                String s = (String)ViewState["Text"];
                return ((s == null) ? String.Empty : s);
            }

            set {
                ViewState["Text"] = value;
            }
        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write("<b>oi</b>");
        }
    }
}
