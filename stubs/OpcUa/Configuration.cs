// Stand-in for the OPC UA SDK (namespaces Opc.Ua and Opc.Ua.Configuration): the application's
// configuration file, its certificate store and the application that starts a server.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Xml.Linq;
using Opc.Ua.Server;

namespace Opc.Ua
{
    public class ApplicationConfiguration
    {
        public SecurityConfiguration SecurityConfiguration { get; set; } = new SecurityConfiguration();

        public ServerConfiguration ServerConfiguration { get; set; } = new ServerConfiguration();
    }

    public class SecurityConfiguration
    {
        public CertificateIdentifier ApplicationCertificate { get; set; } = new CertificateIdentifier();
    }

    public class ServerConfiguration
    {
        public StringCollection BaseAddresses { get; set; } = new StringCollection();
    }

    public class CertificateIdentifier
    {
        public string StorePath { get; set; }

        public X509Certificate2 Certificate { get; set; }

        /// <summary>
        /// This stub always opens a directory store, whereas the SDK chooses the store kind from
        /// the identifier and can also open Windows X509 stores.
        /// </summary>
        public ICertificateStore OpenStore() => string.IsNullOrEmpty(StorePath) ? null : new DirectoryCertificateStore(StorePath);
    }

    public interface ICertificateStore
    {
        Task Add(X509Certificate2 certificate, string password = null);
    }

    /// <summary>
    /// Keeps each certificate as certs/thumbprint.der, and its private key as private/thumbprint.pfx.
    /// </summary>
    public class DirectoryCertificateStore : ICertificateStore
    {
        private readonly string _path;

        public DirectoryCertificateStore(string path)
        {
            _path = path;
        }

        public Task Add(X509Certificate2 certificate, string password = null)
        {
            Directory.CreateDirectory(Path.Combine(_path, "certs"));
            File.WriteAllBytes(Path.Combine(_path, "certs", certificate.Thumbprint + ".der"), certificate.RawData);
            if (certificate.HasPrivateKey)
            {
                Directory.CreateDirectory(Path.Combine(_path, "private"));
                File.WriteAllBytes(Path.Combine(_path, "private", certificate.Thumbprint + ".pfx"), certificate.Export(X509ContentType.Pfx, password));
            }
            return Task.CompletedTask;
        }
    }
}

namespace Opc.Ua.Configuration
{
    public class ApplicationInstance
    {
        private static readonly XNamespace Schema = "http://opcfoundation.org/UA/SDK/Configuration.xsd";

        public ApplicationConfiguration ApplicationConfiguration { get; private set; }

        public ServerBase Server { get; private set; }

        /// <summary>
        /// Reads the certificate store's path and the server's base addresses from a file in the
        /// SDK's configuration schema.
        /// </summary>
        public Task<ApplicationConfiguration> LoadApplicationConfiguration(string filePath, bool silent)
        {
            // The SDK reads the whole configuration file, but this stub reads only these two
            // settings and ignores silent.
            var root = XDocument.Load(filePath).Root;
            var certificate = root.Element(Schema + "SecurityConfiguration")?.Element(Schema + "ApplicationCertificate");
            var baseAddresses = root.Element(Schema + "ServerConfiguration")?.Element(Schema + "BaseAddresses")?.Elements().Select(e => e.Value);

            var configuration = new ApplicationConfiguration();
            configuration.SecurityConfiguration.ApplicationCertificate.StorePath = Environment.ExpandEnvironmentVariables((string)certificate?.Element(Schema + "StorePath") ?? "");
            configuration.ServerConfiguration.BaseAddresses.AddRange(baseAddresses ?? Enumerable.Empty<string>());

            ApplicationConfiguration = configuration;
            return Task.FromResult(configuration);
        }

        public Task Start(ServerBase server)
        {
            Server = server;
            server.Start(ApplicationConfiguration);
            return Task.CompletedTask;
        }

        public void Stop()
        {
            Server?.Stop();
            Server = null;
        }
    }
}
