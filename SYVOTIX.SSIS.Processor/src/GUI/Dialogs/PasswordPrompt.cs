/*
 * Modal fixed-size form. A label shows PackageName above a masked box that is read back as
 * Password. OK and Cancel close it with their DialogResult, and Enter and Escape trigger them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SYVOTIX.SSIS.Processor.GUI.Dialogs
{
	/// <summary>
	/// Asks for the password that a package was saved with.
	/// </summary>
	public class PasswordPrompt : Form
	{
		private Label packageLabel;
		private TextBox passwordBox;
		private Button okButton;
		private Button cancelButton;

		public PasswordPrompt()
		{
			InitializeComponent();
		}

		public string PackageName
		{
			get { return packageLabel.Text; }
			set { packageLabel.Text = value; }
		}

		public string Password
		{
			get { return passwordBox.Text; }
		}

		private void InitializeComponent()
		{
			packageLabel = new Label();
			packageLabel.Location = new Point(12, 12);
			packageLabel.Size = new Size(360, 32);

			passwordBox = new TextBox();
			passwordBox.Location = new Point(12, 48);
			passwordBox.Size = new Size(360, 20);
			passwordBox.UseSystemPasswordChar = true;

			okButton = new Button();
			okButton.Text = "OK";
			okButton.Location = new Point(216, 80);
			okButton.DialogResult = DialogResult.OK;

			cancelButton = new Button();
			cancelButton.Text = "Cancel";
			cancelButton.Location = new Point(297, 80);
			cancelButton.DialogResult = DialogResult.Cancel;

			this.Text = "Package Password";
			this.ClientSize = new Size(384, 114);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.Controls.AddRange(new Control[] { packageLabel, passwordBox, okButton, cancelButton });
		}
	}
}
