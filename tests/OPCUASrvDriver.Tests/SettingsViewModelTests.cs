/*
 * Checks the settings window model for the driver's own device, SDN 1, and the watermark text box
 * it uses. Applied settings must survive reopening, the stored certificate must show in readable
 * fields, and the box must show its watermark only while empty and unfocused. Each Open builds a
 * new view model over the same core, so what one window saves is what the next one reads.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using BastionHost;
using OPCUASrvDriver.Configuration;
using OPCUASrvDriver.UI.Common;
using OPCUASrvDriver.UI.ViewModel;
using Xunit;

namespace OPCUASrvDriver.Tests
{
    public class SettingsViewModelTests
    {
        private readonly Core _core = TestHost.NewCore();

        private SettingsViewModel Open() => new SettingsViewModel(new ConfigurationOpcUa(_core.Devices.GetSubDeviceBySdn(1)), _core);

        [Fact]
        public void AppliedSettingsComeBackWhenTheWindowOpensAgain()
        {
            var window = Open();
            Assert.False(window.HasChanges);
            window.IsEnabled = true;
            window.PortHttps = 48301;
            window.PortOpcTcp = 48302;
            window.TreeMode = TagsMode.ByTypeDevices;
            Assert.True(window.HasChanges);
            // Save stores that one device into the core's Saved list; the reopened window reads
            // the same device object.
            window.Save();

            Assert.Same(_core.Devices.GetSubDeviceBySdn(1), Assert.Single(_core.Devices.Saved));
            var reopened = Open();
            Assert.False(reopened.HasChanges);
            Assert.True(reopened.IsEnabled);
            Assert.Equal(48301, reopened.PortHttps);
            Assert.Equal(48302, reopened.PortOpcTcp);
            Assert.Equal(TagsMode.ByTypeDevices, reopened.TreeMode);
        }

        [Fact]
        public void TheStoredCertificateShowsItsPublisherSubjectAndValidity()
        {
            // With no certificate stored, all three fields fall back to Неизвестно.
            Assert.Equal("Неизвестно", Open().Publisher);
            Assert.Equal("Неизвестно", Open().Subject);
            Assert.Equal("Неизвестно", Open().ValidityPeriod);

            var parameters = ((Device)_core.Devices.GetSubDeviceBySdn(1)).Params;
            // The certificate goes into the device params as Base64, with its password beside it,
            // which is where the next window reads it from.
            parameters.WriteStr(Consts.TagRecord.CertificateOpcUa, Convert.ToBase64String(TestHost.Certificate));
            parameters.WriteStr(Consts.TagRecord.PasswordCertificate, TestHost.CertificatePassword);
            var certificate = new X509Certificate2(TestHost.Certificate, TestHost.CertificatePassword);

            var window = Open();
            Assert.Equal("O=TelnoLio", window.Publisher);
            // The subject is expected with a trailing comma.
            Assert.Equal("CN=BastionOpcUaServer,", window.Subject);
            // No spaces around the dates, which interpolation formats with the current culture.
            Assert.Equal($"От{certificate.NotBefore}До{certificate.NotAfter}", window.ValidityPeriod);
        }

        [Fact]
        public void TheWatermarkBoxKeepsTypedTextAndShowsItsWatermarkOnlyWhenLeftEmpty()
        {
            using (var form = new Form())
            {
                var box = new WatermarkTextBox { WaterMark = "Пароль" };
                var button = new Button();
                form.Controls.AddRange(new Control[] { box, button });
                // Focus only moves between controls of a shown form, so the form must be shown
                // before the focus steps below.
                form.Show();

                box.Focus();
                box.Text = "secret";
                button.Focus();
                box.Focus();
                Assert.Equal("secret", box.Text);
                box.Text = string.Empty;
                Assert.Equal(string.Empty, box.Text);
                // Leaving an empty box fills it with the watermark, and focusing it again clears
                // it back to empty.
                button.Focus();
                Assert.Equal("Пароль", box.Text);
                box.Focus();
                Assert.Equal(string.Empty, box.Text);
            }
        }
    }
}
