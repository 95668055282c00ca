using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace torbetra.Common.ControlModel.Editors
{
    /// <summary>
    /// Collection editor of grid columns; keeps each form's OK button so that a derived editor
    /// can enable it only for a valid collection.
    /// </summary>
    public abstract class GridCollectionEditor : CollectionEditor
    {
        protected Dictionary<CollectionForm, Button> okayButtons = new Dictionary<CollectionForm, Button>();
        protected CollectionForm collectionForm;

        public GridCollectionEditor(Type type) : base(type) { }

        protected override CollectionForm CreateCollectionForm()
        {
            collectionForm = base.CreateCollectionForm();
            Button ok = collectionForm.AcceptButton as Button;
            if (ok != null)
                okayButtons[collectionForm] = ok;
            collectionForm.Load += collectionForm_Load;
            collectionForm.FormClosed += (s, e) => okayButtons.Remove((CollectionForm)s);
            return collectionForm;
        }

        public virtual void collectionForm_Load(object sender, EventArgs e)
        {
            ValidateEditValue((CollectionForm)sender);
        }

        protected abstract void ValidateEditValue(CollectionForm collectionForm);
    }
}
