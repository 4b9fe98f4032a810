/*
 * Builds a fixed-size password prompt in code: a text box with watermark text, and OK and cancel
 * buttons registered as the form's accept and cancel buttons, so Enter and Escape press them.
 */
using System.Drawing;
using System.Windows.Forms;
using OPCUASrvDriver.Properties;
using OPCUASrvDriver.UI.Common;

namespace OPCUASrvDriver.UI
{
	/// <summary>
	/// Окно ввода пароля сертификата
	/// </summary>
	public class PasswordForm : Form
	{
		private readonly WatermarkTextBox _passwordBox;

		public PasswordForm() {
			Text = Resources.PasswordForCertificate;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(440, 110);

			_passwordBox = new WatermarkTextBox { WaterMark = Resources.EnterPasswordForCertificate, Location = new Point(12, 36), Width = 416 };
			// Подсказка видна открытым текстом, пароль скрыт
			_passwordBox.TextChanged += (s, e) => _passwordBox.PasswordChar = _passwordBox.Text == _passwordBox.WaterMark ? '\0' : '*';

			// When the form is opened with ShowDialog, clicking a button that has a DialogResult
			// sets the form's result to that value and closes the form.
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(272, 72) };
			var cancel = new Button { Text = Resources.UndoChanges, DialogResult = DialogResult.Cancel, Location = new Point(353, 72) };
			AcceptButton = ok;
			CancelButton = cancel;

			Controls.AddRange(new Control[] {
				new Label { Text = Resources.InputPassword, Location = new Point(12, 12), AutoSize = true },
				_passwordBox, ok, cancel
			});
		}

		/// <summary>
		/// Введённый пароль; пустой, пока в поле подсказка
		/// </summary>
		public string Password => _passwordBox.Text == _passwordBox.WaterMark ? string.Empty : _passwordBox.Text;
	}
}
