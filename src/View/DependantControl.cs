/*
 * Maps each source control name to the SimpleEdit and ComboBox controls that name it as their
 * SourceControlName, and copies a source editor's value into those dependants when it changes.
 * Init rebuilds the map from a report, while AddRange and RemoveRange adjust it for the controls
 * under a parent. AddEditValueHandler subscribes an editor only if its field name is already a
 * key, so the map must be filled before editors are wired. On each change, only dependants whose
 * name postfix equals the editor's are updated.
 */
using System;
using System.Collections.Generic;
using torbetra.Common.ControlModel;
using torbetra.Common.Control;

namespace torbetra.Common.View
{
    public class DependantControl
    {
        /// <summary>
        /// Keyed by SourceControlName. Each list holds a control at most once because Add skips
        /// duplicates. Remove empties lists but never drops keys, so a key with an empty list still
        /// passes the ContainsKey checks.
        /// </summary>
        private Dictionary<string, List<BaseControl>> Source2Controls = new Dictionary<string, List<BaseControl>>();

        public void Init(Report report)
        {
            // Clearing first lets Init be called again for another report without keeping
            // dependants from the previous one.
            Source2Controls.Clear();
            ReportUtils.DoAction(report.Children, new Action<BaseControl>((BaseControl bs) =>
            {
                if (bs is SimpleEdit && !string.IsNullOrEmpty((bs as SimpleEdit).SourceControlName))
                {
                    Add(bs as SimpleEdit);
                    // Returning skips the ComboBox test for a control already registered as a
                    // SimpleEdit.
                    return;
                }
                if (bs is torbetra.Common.ControlModel.ComboBox && !string.IsNullOrEmpty((bs as torbetra.Common.ControlModel.ComboBox).SourceControlName))
                    Add(bs as torbetra.Common.ControlModel.ComboBox);
            }));
        }

        public void AddRange(BaseControl parent)
        {
            // Unlike Init and RemoveRange, this adds only SimpleEdit controls, so ComboBox
            // dependants under parent are not registered here.
            ReportUtils.DoAction(parent.Children, new Action<BaseControl>((BaseControl bs) =>
            {
                if (bs is SimpleEdit && !string.IsNullOrEmpty((bs as SimpleEdit).SourceControlName))
                    Add(bs as SimpleEdit);
            }));
        }

        private bool Add(SimpleEdit edit)
        {
            // Adds when the key is missing or its list lacks this control. Adding the same edit a
            // second time returns false and changes nothing.
            if (!Source2Controls.ContainsKey(edit.SourceControlName) || !Source2Controls[edit.SourceControlName].Contains(edit))
            {
                if (!Source2Controls.ContainsKey(edit.SourceControlName))
                    Source2Controls.Add(edit.SourceControlName, new List<BaseControl>());
                Source2Controls[edit.SourceControlName].Add(edit);
                return true;
            }
            return false;
        }

        private bool Add(torbetra.Common.ControlModel.ComboBox edit)
        {
            if (!Source2Controls.ContainsKey(edit.SourceControlName) || !Source2Controls[edit.SourceControlName].Contains(edit))
            {
                if (!Source2Controls.ContainsKey(edit.SourceControlName))
                    Source2Controls.Add(edit.SourceControlName, new List<BaseControl>());
                Source2Controls[edit.SourceControlName].Add(edit);
                return true;
            }
            return false;
        }

        public void RemoveRange(BaseControl parent)
        {
            ReportUtils.DoAction(parent.Children, new Action<BaseControl>((BaseControl bs) =>
            {
                if (bs is SimpleEdit && !string.IsNullOrEmpty((bs as SimpleEdit).SourceControlName))
                    Remove(bs as SimpleEdit);
                if (bs is torbetra.Common.ControlModel.ComboBox && !string.IsNullOrEmpty((bs as torbetra.Common.ControlModel.ComboBox).SourceControlName))
                    Remove(bs as torbetra.Common.ControlModel.ComboBox);
            }));
        }

        private bool Remove(torbetra.Common.ControlModel.ComboBox edit)
        {
            // Returns false when the key or the control is absent. The key stays even when its
            // list becomes empty.
            if (Source2Controls.ContainsKey(edit.SourceControlName) && Source2Controls[edit.SourceControlName].Contains(edit))
            {
                Source2Controls[edit.SourceControlName].Remove(edit);
                return true;
            }
            return false;
        }

        private bool Remove(SimpleEdit edit)
        {
            if (Source2Controls.ContainsKey(edit.SourceControlName) && Source2Controls[edit.SourceControlName].Contains(edit))
            {
                Source2Controls[edit.SourceControlName].Remove(edit);
                return true;
            }
            return false;
        }

        public void AddEditValueHandler(BaseControl se, torbetraBaseEdit editor)
        {
            // The key checked is the field name from GetFieldName of se.Name, not the full name.
            // The handler later reads the name of the sending editor instead.
            if (Source2Controls.ContainsKey(torbetra.Utils.Utils.GetFieldName(se.Name)))
                editor.EditValueChanged += new EventHandler(editor_EditValueChanged);
        }

        /// <summary>
        /// Sender must be a torbetraBaseEdit.
        /// </summary>
        private void editor_EditValueChanged(object sender, EventArgs e)
        {
            torbetraBaseEdit editor = sender as torbetraBaseEdit;
            string editorName = editor.Name;
            if (Source2Controls.ContainsKey(torbetra.Utils.Utils.GetFieldName(editorName)))
            {
                // For example, an editor whose field name is F and whose postfix is P updates only
                // dependants under key F whose own postfix is also P. A dependant with any other
                // postfix keeps its value.
                foreach (BaseControl dependant in Source2Controls[torbetra.Utils.Utils.GetFieldName(editorName)])
                {
                    if (torbetra.Utils.Utils.GetNamePostfix(dependant.Name) == torbetra.Utils.Utils.GetNamePostfix(editorName))
                        dependant.EditValue = editor.EditValue;
                }
            }
        }
    }
}
