/*
 * Backs the OPC UA server settings screen. The port, enable, password and tag-tree-mode properties
 * pass straight through to a ConfigurationOpcUa model. The model keeps the server certificate as
 * raw bytes plus a password. MapCertificate rebuilds an X509Certificate2 from those, and the
 * CertificateOpc setter extracts issuer and subject names for the display properties. Loading and
 * exporting use Windows Forms dialogs, generation asks the model for new bytes, and Save persists
 * the model and then its device through the core.
 */
using System;

using Jaldevan.Bastion.Logger;

using OPCUASrvDriver.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Jaldevan.Bastion.Com;
using System.Security.Cryptography;
using OPCUASrvDriver.Properties;

namespace OPCUASrvDriver.UI.ViewModel
{
    public class SettingsViewModel
    {
        #region Private Fields
        /// <summary>
        /// Issuer and subject display strings, filled only by the CertificateOpc setter.
        /// </summary>
        private string _commonNameIssuer = string.Empty;
        private string _commonNameSubject = string.Empty;

        private readonly ConfigurationOpcUa _configurationOpc;
        private readonly IBCore _core;
        #endregion

        #region Properties
        /// <summary>
        /// Сертификат OPC UA сервера
        /// </summary>
        private X509Certificate2 _certificate = null;
        /// <summary>
        /// Setting null is ignored and keeps the previous certificate. Names come from
        /// space-separated tokens with only quotes trimmed. So a Subject of "CN=Srv, O=Plant"
        /// splits into "CN=Srv," and "O=Plant" and yields "CN=Srv,", key prefix and comma included.
        /// </summary>
        private X509Certificate2 CertificateOpc
        {
            get
            {
                return _certificate;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                _certificate = value;
                _commonNameIssuer = string.Empty;
                _commonNameSubject = string.Empty;
                var pairs = _certificate.Issuer.Split(' ');
                foreach (var parPair in pairs)
                {
                    if (parPair.IndexOf("O=") != -1)
                    {
                        _commonNameIssuer = parPair.Trim('"');
                        break;
                    }
                }

                var pairs2 = _certificate.Subject.Split(' ');
                foreach (var parPair in pairs2)
                {
                    if (parPair.IndexOf("CN=") != -1)
                    {
                        _commonNameSubject = parPair.Trim('"');
                        break;
                    }
                }


                // When the issuer has no O= token, the publisher shown falls back to the subject's
                // CN token.
                if (_commonNameIssuer == string.Empty)
                {
                    _commonNameIssuer = _commonNameSubject;
                }
            }
        }
        public bool IsEnabled
        {
            get
            {
                return _configurationOpc.IsEnabled;
            }
            set
            {
                _configurationOpc.IsEnabled = value;
            }
        }

        public int PortHttps
        {
            get
            {
                return _configurationOpc.PortHttps;
            }
            set
            {
                _configurationOpc.PortHttps = value;
            }
        }

        /// <summary>
        /// Read-only; the model decides whether it has unsaved edits.
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return _configurationOpc.HasChanges;
            }
        }
        public int PortOpcTcp
        {
            get
            {
                return _configurationOpc.PortOpcTcp;
            }
            set
            {
                _configurationOpc.PortOpcTcp = value;
            }
        }
        public string Password
        {
            get
            {
                return _configurationOpc.Password;
            }
            set
            {
                _configurationOpc.Password = value;
            }
        }
        public TagsMode TreeMode
        {
            get
            {
                return _configurationOpc.TreeMode;
            }
            set
            {
                _configurationOpc.TreeMode = value;
            }
        }

        #region Certificate Info
        /// <summary>
        /// The three display properties return Resources.Unknown until a certificate has been
        /// mapped.
        /// </summary>
        public string Publisher
        {
            get
            {
                if (_certificate != null)
                {
                    return _commonNameIssuer;
                }
                return Resources.Unknown;
            }
        }
        public string Subject
        {
            get
            {
                if (_certificate != null)
                {
                    return _commonNameSubject;
                }
                return Resources.Unknown;
            }
        }
        public string ValidityPeriod
        {
            get
            {
                if (_certificate != null)
                {
                    return $"{Resources.From}{_certificate.NotBefore}{Resources.To}{_certificate.NotAfter}";
                }
                return Resources.Unknown;
            }
        }
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Only the model is checked for null; core is used later by Save. MapCertificate runs
        /// last, so any certificate already stored in the model is shown at once.
        /// </summary>
        public SettingsViewModel(ConfigurationOpcUa model, IBCore core)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            _configurationOpc = model;
            _core = core;
            MapCertificate();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Saves the configuration first, then hands its device to the core's device manager, then
        /// calls Finalize on that device.
        /// </summary>
        public void Save()
        {
            _configurationOpc.Save();
            _core.DeviceManager.SaveSubDevice(_configurationOpc.Device);
            _configurationOpc.Device.Finalize();

        }
        public void ShowInformationAboutCertificate()
        {
            string inf = Resources.HaveNotCertificate;
            if (_certificate != null)
            {
                inf = "Субъект: " + _certificate.Subject + "\n";
                inf += "Издатель: " + _certificate.Issuer + "\n";
                inf += "Версия сертификата: " + _certificate.Version + "\n";
                inf += "Срок действия: " + $"{Resources.From}{_certificate.NotBefore}{Resources.To}{_certificate.NotAfter}" + "\n";
                inf += "Алгоритм подписи: " + _certificate.SignatureAlgorithm.FriendlyName + "\n";
                // GetRSAPublicKey returns null for a non-RSA key. The null-conditional then yields
                // null, which string concatenation turns into nothing, so the line stays blank
                // after its label.
                inf += "Длина публичного ключа: " + _certificate.GetRSAPublicKey()?.KeySize + "\n";
                inf += "Алгоритм обмена публичного ключа: " + _certificate.GetRSAPublicKey()?.KeyExchangeAlgorithm + "\n";
                inf += "Отпечаток: " + _certificate.Thumbprint + "\n";
                inf += "Серийный номер: " + _certificate.SerialNumber + "\n";
            }
            MessageBox.Show(inf, "Информация о сертификате", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Nothing changes if either dialog is cancelled. A null or empty password becomes
        /// string.Empty for loading.
        /// </summary>
        public void LoadCertificate()
        {
            var openFile = new OpenFileDialog();
            openFile.Filter = "Certificate|*.pfx;*.p12";
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                var password = new PasswordForm();
                password.StartPosition = FormStartPosition.CenterParent;
                password.TopMost = true;
                if (password.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        if (password.Password != null && password.Password.Length > 0)
                        {
                            // Exportable lets the private key be exported into the PFX bytes
                            // stored in the model below.
                            CertificateOpc = new X509Certificate2(openFile.FileName, password.Password, X509KeyStorageFlags.Exportable);
                        }
                        else
                        {
                            CertificateOpc = new X509Certificate2(openFile.FileName, string.Empty, X509KeyStorageFlags.Exportable);
                        }
                        // The model keeps the certificate re-exported as PFX under the entered
                        // password. Password is saved alongside it so MapCertificate can reopen
                        // the bytes.
                        _configurationOpc.CertificateOpcUaServer = _certificate.Export(X509ContentType.Pfx, password.Password);
                        Password = password.Password;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("При загрузке сертификата возникла ошибка: " + ex.Message);
                    }

                    // Runs whether or not loading threw, rebuilding the certificate from the
                    // model's stored bytes when there are any.
                    MapCertificate();
                }
                password.Dispose();
            }
            openFile.Dispose();
        }

        private void MapCertificate()
        {
            // When no bytes are stored, the current certificate, if any, is left as it is.
            if (_configurationOpc.CertificateOpcUaServer == null || _configurationOpc.CertificateOpcUaServer.Length == 0)
            {
                return;
            }
            // Reads the password from the model through the Password property to choose between
            // the password and no-password constructors.
            if (Password != null && Password.Length > 0)
            {
                CertificateOpc = new X509Certificate2(_configurationOpc.CertificateOpcUaServer, _configurationOpc.Password);
            }
            else
            {
                CertificateOpc = new X509Certificate2(_configurationOpc.CertificateOpcUaServer);
            }
        }

        public void ExportCertificate()
        {
            if (_certificate == null)
            {
                return;
            }
            var saveFile = new SaveFileDialog();
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                // The Cert content type writes only the public certificate in DER form. ".der" is
                // always appended, so choosing "server" writes "server.der" and "a.der" writes
                // "a.der.der".
                File.WriteAllBytes(saveFile.FileName + ".der", _certificate.Export(X509ContentType.Cert, Password));
            }
            saveFile.Dispose();
        }
        public void GenerateCertificate()
        {
            _configurationOpc.CertificateOpcUaServer = _configurationOpc.GenerateCertificate();
            // Generated bytes are opened without a password, and Password is cleared to match, so
            // later MapCertificate calls use the no-password constructor.
            CertificateOpc = new X509Certificate2(_configurationOpc.CertificateOpcUaServer);
            Password = null;
        }
        #endregion
    }
}
