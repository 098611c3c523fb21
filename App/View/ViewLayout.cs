using System.Drawing;
using System.Windows.Forms;

namespace App.View
{
    /// <summary>
    /// Compact placement helpers shared by the view forms: one line per control.
    /// </summary>
    internal static class ViewLayout
    {
        /// <summary>
        /// Sets Name and Bounds of a control, applies the view conventions for its type
        /// (ComboBox: DropDownList; ListView: Details, FullRowSelect, no HideSelection; Label: MiddleLeft)
        /// and adds it to the parent. Returns the control.
        /// </summary>
        internal static T Place<T>(Control parent, T control, string name, int x, int y, int w, int h) where T : Control
        {
            control.Name = name;
            control.Bounds = new Rectangle(x, y, w, h);
            ComboBox cbo = control as ComboBox;
            if (cbo != null) cbo.DropDownStyle = ComboBoxStyle.DropDownList;
            ListView lstv = control as ListView;
            if (lstv != null) { lstv.View = System.Windows.Forms.View.Details; lstv.FullRowSelect = true; lstv.HideSelection = false; }
            Label lbl = control as Label;
            if (lbl != null) lbl.TextAlign = ContentAlignment.MiddleLeft;
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Like Place, but docks the control to fill its parent.
        /// </summary>
        internal static T Fill<T>(Control parent, T control, string name) where T : Control
        {
            Place(parent, control, name, 0, 0, 100, 100).Dock = DockStyle.Fill;
            return control;
        }

        /// <summary>
        /// Creates a named ColumnHeader of the given width and appends it to the ListView.
        /// </summary>
        internal static ColumnHeader Column(ListView list, string name, int width)
        {
            ColumnHeader clm = new ColumnHeader();
            clm.Name = name;
            clm.Width = width;
            list.Columns.Add(clm);
            return clm;
        }

        /// <summary>
        /// Makes a form a panel form (shown inside frmMain.pnlMain): no border, docked to fill.
        /// </summary>
        internal static void AsPanel(Form form, int w, int h)
        {
            form.ClientSize = new Size(w, h);
            form.FormBorderStyle = FormBorderStyle.None;
            form.Dock = DockStyle.Fill;
        }
    }
}
