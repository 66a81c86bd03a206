/*
 * Builds a form from a list of Seccao objects, one fieldset per section with a labelled input per
 * item. Setting Seccoes marks the child controls as stale, so ASP.NET rebuilds them in
 * CreateChildControls the next time they are needed. The sections are a plain field, not view
 * state, so they must be assigned on every request before the children are created, or the form
 * renders only Text.
 */
using System; 
using System.Collections.Generic; 
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CustomComponents
{
    [DefaultProperty("Text"), ToolboxData("<{0}:FormBuilder runat=server></{0}:FormBuilder>")]
    public class FormBuilder : System.Web.UI.WebControls.WebControl, INamingContainer
    {
        private List<Seccao> _seccoes;

        public List<Seccao> Seccoes
        {
            get { return this._seccoes; }
            // Resetting ChildControlsCreated makes the next EnsureChildControls call run
            // CreateChildControls again with the new list.
            set { this._seccoes = value; ChildControlsCreated = false; }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public string Text {
            get {
                String s = (String)ViewState["Text"];
                return ((s == null) ? String.Empty : s);
            }

            set {
                ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// One fieldset per section; each item is its label (a '*' marks the mandatory ones) and a
        /// text box, check box or CC_ComboBox by Control_Type, with the item's DataField as its ID.
        /// </summary>
        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (_seccoes == null)
                return;
            foreach (Seccao seccao in _seccoes)
            {
                // Section names are HTML-encoded here; item descriptions go into Label text as
                // given.
                Controls.Add(new LiteralControl("<fieldset><legend>" + System.Web.HttpUtility.HtmlEncode(seccao.Nome) + "</legend>"));
                foreach (SeccaoItem item in seccao.SeccaoItems)
                {
                    WebControl campo;
                    if (item.Control_Type == ControlType.CheckBox)
                        campo = new CheckBox();
                    else if (item.Control_Type == ControlType.CC_ComboBox)
                        campo = new CC_ComboBox { TipoDados = (TD)Enum.Parse(typeof(TD), item.TipoDadosCC),
                                                  LinhaEmBranco = item.LinhaBrancoCC ? CC_ComboBox.BlankLine.Sim : CC_ComboBox.BlankLine.Não };
                    else
                        campo = new TextBox();
                    // DataField becomes both the control ID and the label's AssociatedControlID,
                    // so it must be unique within this naming container and must not be empty.
                    campo.ID = item.DataField;
                    Controls.Add(new Label { Text = item.Description + (item.Obrigatorio ? " *" : ""), AssociatedControlID = item.DataField });
                    Controls.Add(campo);
                    Controls.Add(new LiteralControl("<br />"));
                }
                Controls.Add(new LiteralControl("</fieldset>"));
            }
        }

        /// <summary>
        /// Text is written ahead of the generated fieldsets and is not encoded.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write(Text);
            base.RenderContents(output);
        }
    }
}
