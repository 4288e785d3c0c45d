using System;
using System.Drawing;
using System.Windows.Forms;

namespace Configurator
{
    /// <summary>
    /// A ListView whose cells can be edited in place: a click on a cell raises SubItemClicked, the
    /// handler calls StartEditing with an editor control (placed over the cell), and EndEditing
    /// raises SubItemEndEditing and writes the editor's text into the cell unless cancelled.
    /// </summary>
    public class ListViewEx : ListView
    {
        private Control editor;
        private ListViewItem editItem;
        private int editSubItem;

        public bool DoubleClickActivation { get; set; }

        public event SubItemEventHandler SubItemClicked;
        public event SubItemEndEditingEventHandler SubItemEndEditing;

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!DoubleClickActivation) ClickAt(e.Location);
        }

        private void ClickAt(Point p)
        {
            var item = GetItemAt(p.X, p.Y) ?? GetItemAt(2, p.Y);
            if (item == null) return;
            var left = 0;
            for (var i = 0; i < Columns.Count; i++)
            {
                left += Columns[i].Width;
                if (p.X < left)
                {
                    OnSubItemClicked(new SubItemEventArgs(item, i));
                    return;
                }
            }
        }

        protected virtual void OnSubItemClicked(SubItemEventArgs e)
        {
            SubItemClicked?.Invoke(this, e);
        }

        /// <summary>Places the editor over the cell, shows and focuses it.</summary>
        public void StartEditing(Control editor, ListViewItem item, int subItem)
        {
            EndEditing(true);
            var left = 0;
            for (var i = 0; i < subItem; i++) left += Columns[i].Width;
            var cell = new Rectangle(left, item.Bounds.Top, Columns[subItem].Width, item.Bounds.Height);
            var bounds = editor.Parent.RectangleToClient(RectangleToScreen(cell));
            editor.SetBounds(bounds.X, bounds.Y, bounds.Width, Math.Max(bounds.Height, editor.Height), BoundsSpecified.All);
            if (!(editor is ComboBox))
                editor.Text = item.SubItems[subItem].Text;
            this.editor = editor;
            editItem = item;
            editSubItem = subItem;
            editor.Leave += Editor_Leave;
            editor.KeyPress += Editor_KeyPress;
            editor.Visible = true;
            editor.BringToFront();
            editor.Focus();
        }

        private void Editor_Leave(object sender, EventArgs e)
        {
            EndEditing(true);
        }

        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter) EndEditing(true);
            else if (e.KeyChar == (char)Keys.Escape) EndEditing(false);
            else return;
            e.Handled = true;
        }

        /// <summary>Ends the edit in progress, if any, keeping or dropping the editor's text.</summary>
        public void EndEditing(bool acceptChanges)
        {
            if (editor == null) return;
            var control = editor;
            editor = null;
            control.Leave -= Editor_Leave;
            control.KeyPress -= Editor_KeyPress;
            var e = new SubItemEndEditingEventArgs(editItem, editSubItem, acceptChanges ? control.Text : editItem.SubItems[editSubItem].Text, !acceptChanges);
            SubItemEndEditing?.Invoke(this, e);
            if (!e.Cancel && editItem.ListView == this)
                editItem.SubItems[editSubItem].Text = e.DisplayText;
            control.Visible = false;
        }
    }
}
