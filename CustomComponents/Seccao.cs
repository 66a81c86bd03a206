/*
 * Groups the form items that FormBuilder renders inside one fieldset under a named legend.
 */
using System;
using System.Collections.Generic;

namespace CustomComponents
{
    public class Seccao
    {
        #region Fields

        private String _nome;
        private List<SeccaoItem> _items;

        #endregion

        #region Propriedades

        public String Nome
        {
            get { return _nome; }
            set { _nome = value; }
        }

        public List<SeccaoItem> SeccaoItems
        {
            get { return _items; }
            set { _items = value; }
        }
        #endregion

        #region Construtores

        public Seccao()
        {
            // Starts with an empty list so FormBuilder can loop over a new section's items without
            // a null check.
            _items = new List<SeccaoItem>();
        }

        #endregion
    }
}
