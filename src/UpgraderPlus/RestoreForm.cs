/*
 * A modal picker. The caller builds it with the version names, shows it, and calls GetValue when
 * the result is OK. The OK and Cancel buttons set DialogResult, and AcceptButton and CancelButton
 * map Enter and Esc to them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace UpgraderPlus
{
    /// <summary>
    /// Lets the user choose one of the backed-up releases to restore.
    /// </summary>
    public class RestoreForm : Form
    {
        private ListBox lstVersions = new ListBox();

        public RestoreForm(String strTitle, List<String> versions)
        {
            Text = strTitle;
            ClientSize = new System.Drawing.Size(260, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            lstVersions.SetBounds(10, 10, 240, 140);
            lstVersions.Items.AddRange(versions.ToArray());
            // The list must not be empty: setting index 0 on an empty ListBox throws
            // ArgumentOutOfRangeException.
            lstVersions.SelectedIndex = 0;

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(90, 160, 75, 28);
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(175, 160, 75, 28);

            Controls.AddRange(new Control[] { lstVersions, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        public String GetValue()
        {
            // The first entry is preselected, so OK returns it unless the user picks another.
            return (String)lstVersions.SelectedItem;
        }
    }
}
