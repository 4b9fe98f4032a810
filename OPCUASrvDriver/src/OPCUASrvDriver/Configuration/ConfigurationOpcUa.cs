/*
 * Holds the OPC UA server settings of one sub-device: two ports, a server certificate with its
 * password, the tag tree layout and an enable flag. The constructor calls Restore, which reads
 * every value from the sub-device's specific parameters straight into the backing fields. Each
 * property setter raises HasChanges when given a different value, and Save writes all values back
 * and clears the flag. GenerateCertificate builds a new self-signed certificate and returns it as
 * PFX bytes without storing it, so a caller must assign the result to CertificateOpcUaServer and
 * then call Save.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Jaldevan.Bastion.Com;
using TelnoLio.Bastion.IKDv2;

namespace OPCUASrvDriver.Configuration
{
    public class ConfigurationOpcUa
    {
        
        /// <summary>
        /// Source and target of all settings: Restore and Save both go through its SpecificParams.
        /// </summary>
        private IBSubDevice _drvSubDevice;
        
        private byte[] _certificateOpcUaServer;
        
        private string _password;

        private TagsMode _treeMode;

        /// <summary>
        /// These initial port values equal the defaults Restore passes to ReadInt, and the
        /// constructor overwrites them at once.
        /// </summary>
        private int _portHttps = 62563;
        
        private int _portOpcTcp = 62561;

        
        private bool _isEnabled;
        
        
        /// <summary>
        /// Set by any setter that receives a new value and cleared only by Save; Restore assigns
        /// the backing fields directly, so loading never sets it.
        /// </summary>
        public bool HasChanges { get; private set;  }
        
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (value != _isEnabled)
                {
                    HasChanges = true;
                }

                _isEnabled = value;
            }
        }

        public int PortHttps
        {
            get => _portHttps;
            set
            {
                if (_portHttps != value)
                {
                    HasChanges = true;
                }

                _portHttps = value;
            }
        }

        public int PortOpcTcp
        {
            get => _portOpcTcp;
            set
            {
                if (_portOpcTcp != value)
                {
                    HasChanges = true;
                }

                _portOpcTcp = value;
            }
        }

        public byte[] CertificateOpcUaServer
        {
            get => _certificateOpcUaServer;
            set
            {
                // This compares array references, not contents, so assigning a new array with
                // identical bytes still sets HasChanges.
                if (_certificateOpcUaServer != value)
                {
                    HasChanges = true;
                }

                _certificateOpcUaServer = value;
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    HasChanges = true; 
                }

                _password = value;
            }
        }

        public TagsMode TreeMode
        {
            get => _treeMode;
            set
            {
                if (_treeMode != value)
                {
                    HasChanges = true;
                }

                _treeMode = value;
            }
        }


        public IBSubDevice Device => _drvSubDevice;
        
        public ConfigurationOpcUa(IBSubDevice drvSubDevice)
        {
            _drvSubDevice = drvSubDevice;
            Restore();
        }
        
        /// <summary>
        /// Восстановление конфигурации из устройства
        /// </summary>
        public void Restore()
        {
            // If SpecificParams is not an IBSpecificParams, the cast yields null and the first
            // read below throws NullReferenceException.
            var sp = _drvSubDevice.SpecificParams as IBSpecificParams;

            _portHttps = sp.ReadInt(Consts.TagRecord.PortHttps, 62563);
            _portOpcTcp = sp.ReadInt(Consts.TagRecord.PortOpcTcp, 62561);
            // An empty stored string decodes to an empty array; a malformed one makes
            // FromBase64String throw FormatException, which escapes from the constructor.
            _certificateOpcUaServer = Convert.FromBase64String(sp.ReadStr(Consts.TagRecord.CertificateOpcUa,string.Empty));
            // Every stored value other than ByConnection maps to ByTypeDevices, so an unknown
            // stored number such as 7 also yields ByTypeDevices.
            _treeMode = sp.ReadInt(Consts.TagRecord.TreeMode, (int)TagsMode.ByConnection) == (int)TagsMode.ByConnection ? TagsMode.ByConnection : TagsMode.ByTypeDevices;
            _password = sp.ReadStr(Consts.TagRecord.PasswordCertificate, string.Empty);
            _isEnabled = sp.ReadBool(Consts.TagRecord.IsEnabled,false);
        }
        
        /// <summary>
        /// Сохранение конфигурации в устройство
        /// </summary>
        public void Save()
        {
            var sp = _drvSubDevice.SpecificParams as IBSpecificParams;

            sp.WriteInt(Consts.TagRecord.PortHttps, _portHttps);
            sp.WriteInt(Consts.TagRecord.PortOpcTcp, _portOpcTcp);
            // Convert.ToBase64String throws ArgumentNullException if the certificate property was
            // set to null.
            sp.WriteStr(Consts.TagRecord.CertificateOpcUa, Convert.ToBase64String(_certificateOpcUaServer));
            sp.WriteInt(Consts.TagRecord.TreeMode, (int)_treeMode);
            sp.WriteStr(Consts.TagRecord.PasswordCertificate, _password);
            sp.WriteBool(Consts.TagRecord.IsEnabled, _isEnabled);
            
            // The flag is cleared only after all writes return, so if any write throws it stays
            // true.
            HasChanges = false;
        }

        public byte[] GenerateCertificate()
        {
            const string ServicePrincipalName = "BastionOpcUaServer";
            const string CompanyName = "Bastion";
            
            // The alternative names list IPv4 and IPv6 loopback, localhost and the current machine
            // name as host identities of the certificate.
            var sanBuilder = new SubjectAlternativeNameBuilder();
            
            sanBuilder.AddIpAddress(IPAddress.Loopback);
            sanBuilder.AddIpAddress(IPAddress.IPv6Loopback);
            sanBuilder.AddDnsName("localhost");
            sanBuilder.AddDnsName(Environment.MachineName);
            
            // A new 2048-bit key is created on every call, and its private key ends up in the
            // exported PFX.
            var rsaKey = RSA.Create(2048);
            
            var request = new CertificateRequest(
                new X500DistinguishedName("CN=" + ServicePrincipalName + ", O=" + CompanyName),
                rsaKey,
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);
            
            // The false argument marks the key usage extension as non-critical.
            request.CertificateExtensions.Add(
                new X509KeyUsageExtension(
                    X509KeyUsageFlags.DataEncipherment |
                    X509KeyUsageFlags.KeyEncipherment |
                    X509KeyUsageFlags.DigitalSignature, false));
                    
            // Adds one enhanced key usage OID, also marked non-critical.
            request.CertificateExtensions.Add(
                new X509EnhancedKeyUsageExtension(
                    new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                    
            request.CertificateExtensions.Add(sanBuilder.Build(false));
            
            // Validity begins one day before now, so a peer whose clock is slightly behind still
            // accepts it, and it ends 3650 days from now.
            var certificate = request.CreateSelfSigned(
                new DateTimeOffset(DateTime.UtcNow.AddDays(-1)),
                new DateTimeOffset(DateTime.UtcNow.AddDays(3650)));

            certificate.FriendlyName = ServicePrincipalName;
            // Exported without a password argument; the PFX bytes hold both the certificate and
            // its private key.
            return certificate.Export(X509ContentType.Pfx);
        }
        
    }
}
