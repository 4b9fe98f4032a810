/*
 * Builds a fixed-size dialog, in code, that edits the driver settings held by a SettingsViewModel.
 * The constructor first copies the model's values into the controls. Only then does it hook each
 * control's change event back to the model, so later edits go straight into it. Certificate
 * buttons call the model and then refresh the three certificate labels through ShowCertificate.
 * The form calls Save in only two places: after the user confirms turning the server on, and from
 * the save button when the model reports changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OPCUASrvDriver.Properties;
using OPCUASrvDriver.UI.ViewModel;

namespace OPCUASrvDriver.UI
{
	/// <summary>
	/// Окно конфигурирования драйвера
	/// </summary>
	public class ConfigurerForm : Form
	{
		private readonly SettingsViewModel _viewModel;
		private readonly CheckBox _isEnabled = new CheckBox { Text = "Включить OPC UA сервер", AutoSize = true };
		private readonly NumericUpDown _portHttps = new NumericUpDown { Minimum = 1, Maximum = 65535, Width = 100 };
		private readonly NumericUpDown _portOpcTcp = new NumericUpDown { Minimum = 1, Maximum = 65535, Width = 100 };
		private readonly ComboBox _treeMode = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
		private readonly Label _publisher = new Label { AutoSize = true };
		private readonly Label _subject = new Label { AutoSize = true };
		private readonly Label _validityPeriod = new Label { AutoSize = true };

		public ConfigurerForm(SettingsViewModel viewModel) {
			_viewModel = viewModel;

			Text = Consts.DriverCirillicName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ClientSize = new Size(560, 330);

			// The controls are filled before the handlers below are attached, so filling them
			// neither writes back to the model nor raises the turn-on confirmation.
			_isEnabled.Checked = _viewModel.IsEnabled;
			// A Value outside the 1..65535 range set above throws ArgumentOutOfRangeException, so
			// the model's ports must already lie in that range.
			_portHttps.Value = _viewModel.PortHttps;
			_portOpcTcp.Value = _viewModel.PortOpcTcp;
			_treeMode.Items.AddRange(new object[] { Resources.ByConnection, Resources.ByType });
			// The index and the enum are cast to each other here and in the handler below, so the
			// item order must match TagsMode's values; an index past the two items throws.
			_treeMode.SelectedIndex = (int)_viewModel.TreeMode;

			_isEnabled.CheckedChanged += OnEnabledChanged;
			_portHttps.ValueChanged += (s, e) => _viewModel.PortHttps = (int)_portHttps.Value;
			_portOpcTcp.ValueChanged += (s, e) => _viewModel.PortOpcTcp = (int)_portOpcTcp.Value;
			_treeMode.SelectedIndexChanged += (s, e) => _viewModel.TreeMode = (TagsMode)_treeMode.SelectedIndex;

			AddRow(12, _isEnabled);
			AddRow(44, new Label { Text = "Номер " + Resources.PortHttps, AutoSize = true }, _portHttps);
			AddRow(76, new Label { Text = "Номер " + Resources.PortOpcTcp, AutoSize = true }, _portOpcTcp);
			AddRow(108, new Label { Text = Resources.TagTreeMode, AutoSize = true }, _treeMode);
			AddRow(150, new Label { Text = "Издатель сертификата:", AutoSize = true }, _publisher);
			AddRow(176, new Label { Text = "Субъект сертификата:", AutoSize = true }, _subject);
			AddRow(202, new Label { Text = "Срок действия:", AutoSize = true }, _validityPeriod);

			var load = AddButton(Resources.LoadCertificate, 12, 236, OnLoadCertificate);
			new ToolTip().SetToolTip(load, Resources.LoadOtherCertificate);
			AddButton("Сгенерировать", 128, 236, OnGenerateCertificate);
			AddButton("Экспортировать", 244, 236, (s, e) => _viewModel.ExportCertificate());
			AddButton("Информация", 360, 236, (s, e) => _viewModel.ShowInformationAboutCertificate());
			AddButton(Resources.SaveChanges, 328, 290, OnSaveChanges);
			// As the CancelButton, this button is clicked by Escape, and it closes the form
			// without calling Save.
			CancelButton = AddButton(Resources.UndoChanges, 444, 290, (s, e) => Close());

			ShowCertificate();
		}

		private void AddRow(int top, Control caption, Control value = null) {
			// Captions start at the left margin, 3 pixels lower than their values, which share one
			// column at x 240; a row with no value, like the checkbox, places only the caption.
			caption.Location = new Point(12, top + 3);
			Controls.Add(caption);
			if (value != null) {
				value.Location = new Point(240, top);
				Controls.Add(value);
			}
		}

		private Button AddButton(string text, int left, int top, EventHandler onClick) {
			var button = new Button { Text = text, Location = new Point(left, top), Width = 108 };
			button.Click += onClick;
			Controls.Add(button);
			return button;
		}

		private void ShowCertificate() {
			_publisher.Text = _viewModel.Publisher;
			_subject.Text = _viewModel.Subject;
			_validityPeriod.Text = _viewModel.ValidityPeriod;
		}

		private void OnEnabledChanged(object sender, EventArgs e) {
			if (!_isEnabled.Checked) {
				_viewModel.IsEnabled = false;
				return;
			}

			// Turning the server on asks for confirmation and then saves at once; turning it off
			// only updates the model.
			if (MessageBox.Show(Resources.OpcTurnOn, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
				_viewModel.IsEnabled = true;
				_viewModel.Save();
			}
			else {
				// Unchecking raises CheckedChanged again, which re-enters this handler on its
				// first branch and sets IsEnabled to false.
				_isEnabled.Checked = false;
			}
		}

		private void OnGenerateCertificate(object sender, EventArgs e) {
			try {
				_viewModel.GenerateCertificate();
				MessageBox.Show(Resources.AutoGenerateTslCertificate, Text);
			}
			catch (Exception ex) {
				MessageBox.Show("При генерации сертификата возникла ошибка: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// This runs after success and failure alike, so the labels show whatever certificate
			// the model holds afterwards.
			ShowCertificate();
		}

		private void OnLoadCertificate(object sender, EventArgs e) {
			// A new certificate is detected by comparing the subject and validity text before and
			// after loading, so a certificate with the same subject and period gets no message.
			var before = _viewModel.Subject + _viewModel.ValidityPeriod;
			_viewModel.LoadCertificate();
			ShowCertificate();
			if (_viewModel.Subject + _viewModel.ValidityPeriod != before) {
				MessageBox.Show(string.Format(Resources.TslCertificateLoaded, _viewModel.Subject), Text);
			}
		}

		private void OnSaveChanges(object sender, EventArgs e) {
			if (!_viewModel.HasChanges) {
				MessageBox.Show(Resources.NotChanges, Text);
				return;
			}
			_viewModel.Save();
		}
	}
}
