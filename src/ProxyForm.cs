/*
 * The login dialog that the server or a proxy's request for credentials opens: the caller sets the
 * title through Text and shows it with ShowDialog; OK keeps the user name and password that were
 * typed, and Cancel or closing the window leaves it canceled.
 */
using System;
using System.Windows.Forms;

namespace browserClient
{
	internal class ProxyForm : System.Windows.Forms.Form
	{
		private TextBox usernameBox = new TextBox();
		private TextBox passwordBox = new TextBox();
		private bool canceled = true;

		protected internal ProxyForm()
		{
			Label usernameLabel = new Label();
			Label passwordLabel = new Label();
			Button okButton = new Button();
			Button cancelButton = new Button();

			usernameLabel.Text = "User name:";
			usernameLabel.SetBounds(12, 15, 80, 20);
			usernameBox.Name = "username";
			usernameBox.SetBounds(100, 12, 180, 20);
			passwordLabel.Text = "Password:";
			passwordLabel.SetBounds(12, 45, 80, 20);
			passwordBox.Name = "password";
			passwordBox.UseSystemPasswordChar = true;
			passwordBox.SetBounds(100, 42, 180, 20);
			okButton.Name = "ok";
			okButton.Text = "OK";
			okButton.SetBounds(124, 80, 75, 25);
			okButton.Click += new System.EventHandler(okClick);
			cancelButton.Name = "cancel";
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(205, 80, 75, 25);

			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new System.Drawing.Size(294, 117);
			AcceptButton = okButton;
			CancelButton = cancelButton;
			Controls.AddRange(new System.Windows.Forms.Control[]{usernameLabel, usernameBox, passwordLabel, passwordBox, okButton, cancelButton});
		}

		private void okClick(Object sender, EventArgs e)
		{
			canceled = false;
			DialogResult = DialogResult.OK;
		}

		protected internal virtual bool isCanceled()
		{
			return canceled;
		}

		protected internal virtual String getUsername()
		{
			return usernameBox.Text;
		}

		protected internal virtual String getPassword()
		{
			return passwordBox.Text;
		}
	}
}
