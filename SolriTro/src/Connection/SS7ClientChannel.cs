/*
 * Creates WCF client channels for contract T, assembling the endpoint by hand from configuration
 * rather than through the base factory's usual lookup. The constructor stores the settings and
 * calls InitializeEndpoint, which makes the base class call CreateDescription. CreateDescription
 * can install a process-wide web proxy, then loads the serviceModel section from a named profile
 * file or else from a copy of the application's configuration file. It then picks the client
 * endpoint whose contract matches T and fills in its binding, address, identity and behaviors.
 */
using System;
using SolriTro.Configuration;
using System.ServiceModel.Configuration;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Net;
using log4net;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace SolriTro.Connection
{
    public class SS7ClientChannel<T> : ChannelFactory<T>
    {
        private ConfigurationBase conf;
        private string configFile;
        /// <summary>
        /// int.MinValue means no port override and a null host means no host override; in both
        /// cases the configured value is kept.
        /// </summary>
        private int customPort = int.MinValue;
        private string customHostName = null;

        private ILog log = LogManager.GetLogger("SolriTro.Connection.SS7ClientChannel<>");

        public SS7ClientChannel(ConfigurationBase config)
            : this(config, null, int.MinValue, null)
        {
        }

        public SS7ClientChannel(ConfigurationBase config, string configFile)
            : this(config, null, int.MinValue, configFile)
        {
        }

        /// <summary>
        /// The custom host, port and configFile must be set before InitializeEndpoint runs, because
        /// CreateDescription reads them while building the endpoint.
        /// </summary>
        public SS7ClientChannel(ConfigurationBase config, string host, int port, string configFile)
            : base(typeof(T))
        {
            conf = config;
            this.configFile = configFile;
            this.customHostName = host;
            this.customPort = port;
            this.InitializeEndpoint((string)null, null);
        }

        protected override ServiceEndpoint CreateDescription()
        {
            // Some runtimes call this from the base constructor, before conf is set; the
            // constructor's InitializeEndpoint then builds the real endpoint.
            if (conf == null)
            {
                return base.CreateDescription();
            }
            // WebRequest.DefaultWebProxy is process-wide, so this proxy applies to every web
            // request in the process, not only to this channel, and each new factory sets it
            // again. A failure is only logged, and the endpoint is still built.
            if (conf.ServerConnectionSection.UseCustomProxy)
            {
                log.Info("Setup custom proxy settings for connection. Using address " + conf.ServerConnectionSection.ProxyAddress + " with bypass on local set to " + conf.ServerConnectionSection.ProxyBypassOnLocal);

                try
                {
                    WebRequest.DefaultWebProxy = new WebProxy(conf.ServerConnectionSection.ProxyAddress, conf.ServerConnectionSection.ProxyBypassOnLocal);
                    if (!string.IsNullOrEmpty(conf.ServerConnectionSection.ProxyUserName))
                    {
                        log.Debug("Using credentials to setup proxy");
                        WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(conf.ServerConnectionSection.ProxyUserName, conf.ServerConnectionSection.ProxyPassword);
                    }

                }
                catch (Exception e)
                {
                    log.Error("Failed to setup proxy. Connection to server will probably not work correctly. Verify your proxy settings", e);
                }


            }

            // The base description carries the contract for T with binding and address still
            // unset; both are filled in below from the matching config entry.
            ServiceEndpoint serviceEndpoint = base.CreateDescription();

            ServiceModelSectionGroup group = null;
            // A missing or unreadable profile file is only logged; group stays null and the
            // application's configuration is used instead.
            if (configFile != null)
            {
                try
                {
                    FileInfo wcfFile = new FileInfo(configFile);
                    if (wcfFile.Exists)
                    {
                        log.Info("Use and load WCF profile " + wcfFile.Name);
                        ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                        fileMap.ExeConfigFilename = configFile;
                        System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                        group = ServiceModelSectionGroup.GetSectionGroup(config);
                    }
                    else
                    {
                        log.Warn("No WCF profile file wa found. Please make sure " + wcfFile.Name + " exists in WCF profiles folder");
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Failed to load WCF config from file " + configFile, e);
                }
            }

            if (group == null)
            {
                // Read from a copy of the file: once loaded into the shared configuration, Mono's full
                // saves of it write the WCF sections in a form it cannot read back
                group = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = ConfigurationBase.Configuration.FilePath }, ConfigurationUserLevel.None));
            }

            ChannelEndpointElement selectedEndpoint = null;
            // The first client endpoint whose contract attribute equals the contract's
            // configuration name wins; if none matches, the endpoint is returned without a binding
            // or address.
            foreach (ChannelEndpointElement endpoint in group.Client.Endpoints)
            {
                if (endpoint.Contract == serviceEndpoint.Contract.ConfigurationName)
                {
                    selectedEndpoint = endpoint;
                    break;
                }
            }
            if (selectedEndpoint != null)
            {
                if (serviceEndpoint.Binding == null)
                {
                    serviceEndpoint.Binding = this.CreateBinding(selectedEndpoint.Binding, selectedEndpoint.BindingConfiguration, group);
                }
                // The exact type check skips subclasses of BasicHttpBinding. Streamed transfers
                // get a receive limit of 100 GB, so messages larger than the default limit are
                // accepted.
                if (serviceEndpoint.Binding.GetType() == typeof(BasicHttpBinding))
                {
                    BasicHttpBinding basicHttpBinding = serviceEndpoint.Binding as BasicHttpBinding;
                    if (basicHttpBinding != null && basicHttpBinding.TransferMode == TransferMode.Streamed)
                    {
                        basicHttpBinding.MaxReceivedMessageSize = 107374182400; //100GB
                    }
                }
                if (serviceEndpoint.Address == null)
                {
                    System.Uri uri = conf.ResolveUri(selectedEndpoint.Address);
                    if (customHostName != null || customPort != int.MinValue)
                    {
                        UriBuilder uriBuilder = new UriBuilder(uri);

                        if (customHostName != null)
                            uriBuilder.Host = customHostName;

                        if (customPort != int.MinValue)
                            uriBuilder.Port = customPort;

                        uri = uriBuilder.Uri;
                    }
                    // An https address switches the binding to transport security; the cast
                    // requires such endpoints to use BasicHttpBinding.
                    if (uri.Scheme == "https")
                    {
                        ((BasicHttpBinding)serviceEndpoint.Binding).Security.Mode = BasicHttpSecurityMode.Transport;
                    }
                    serviceEndpoint.Address = new EndpointAddress(uri, this.GetIdentity(selectedEndpoint.Identity), selectedEndpoint.Headers.Headers);
                }
                // Configured behaviors are added only when the endpoint has none yet, so existing
                // behaviors are not duplicated.
                if ((serviceEndpoint.Behaviors.Count == 0) && (selectedEndpoint.BehaviorConfiguration != null))
                {
                    this.AddBehaviors(selectedEndpoint.BehaviorConfiguration, serviceEndpoint, group);
                }
                serviceEndpoint.Name = selectedEndpoint.Contract;
            }

            return serviceEndpoint;
        }

        /// <summary>
        /// Looks up the binding section by its element name, such as basicHttpBinding, then the
        /// named configuration inside it. When that configuration is found, GetBinding makes an
        /// empty binding of the matching type and ApplyConfiguration copies the configured settings
        /// onto it. When the section has no configurations, or none with that name, a default
        /// instance of the section's binding type is returned.
        /// </summary>
        private Binding CreateBinding(string bindingName, string bindingConfiguration, ServiceModelSectionGroup group)
        {
            BindingCollectionElement element = group.Bindings[bindingName];
            if (element.ConfiguredBindings.Count > 0)
            {
                IBindingConfigurationElement configuredBinding = null;
                foreach (IBindingConfigurationElement candidate in element.ConfiguredBindings)
                {
                    if (candidate.Name == bindingConfiguration)
                    {
                        configuredBinding = candidate;
                        break;
                    }
                }
                Binding binding = this.GetBinding(configuredBinding);
                if (configuredBinding != null)
                {
                    configuredBinding.ApplyConfiguration(binding);
                    return binding;
                }
            }
            // No configured binding of that name: the binding type with its defaults
            return (Binding)Activator.CreateInstance(element.BindingType);
        }

        /// <summary>
        /// Maps a binding configuration element to a new, unconfigured binding of the matching
        /// type, testing the types in the order written; any other element type, or null, gives
        /// null.
        /// </summary>
        private Binding GetBinding(IBindingConfigurationElement configurationElement)
        {
            if (configurationElement is CustomBindingElement)
            {
                return new CustomBinding();
            }
            if (configurationElement is BasicHttpBindingElement)
            {
                return new BasicHttpBinding();
            }
            if (configurationElement is NetMsmqBindingElement)
            {
                return new NetMsmqBinding();
            }
            if (configurationElement is NetNamedPipeBindingElement)
            {
                return new NetNamedPipeBinding();
            }
            if (configurationElement is NetPeerTcpBindingElement)
            {
                return new NetPeerTcpBinding();
            }
            if (configurationElement is NetTcpBindingElement)
            {
                return new NetTcpBinding();
            }
            if (configurationElement is WSDualHttpBindingElement)
            {
                return new WSDualHttpBinding();
            }
            if (configurationElement is WSHttpBindingElement)
            {
                return new WSHttpBinding();
            }
            if (configurationElement is WSFederationHttpBindingElement)
            {
                return new WSFederationHttpBinding();
            }
            return null;
        }

        /// <summary>
        /// A missing behavior name makes the indexer throw; the exception is swallowed and no
        /// behaviors are added.
        /// </summary>
        private void AddBehaviors(string behaviorConfiguration, ServiceEndpoint serviceEndpoint, ServiceModelSectionGroup group)
        {
            EndpointBehaviorElement element = null;
            try
            {
                element = group.Behaviors.EndpointBehaviors[behaviorConfiguration];
            }
            catch { }
            for (int i = 0; (element != null) && (i < element.Count); i++)
            {
                BehaviorExtensionElement extension = element[i];
                // CreateBehavior is not public on BehaviorExtensionElement, so it is invoked
                // through reflection with NonPublic binding flags; each extension yields at most
                // one behavior.
                object behavior = extension.GetType().InvokeMember("CreateBehavior", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Instance, null, extension, null);
                if (behavior != null)
                {
                    serviceEndpoint.Behaviors.Add((IEndpointBehavior)behavior);
                }
            }
        }

        /// <summary>
        /// Builds the identity from the first identity attribute set explicitly in config, checked
        /// in the order user principal name, service principal name, DNS, RSA, certificate.
        /// Attributes left at their defaults are ignored; with none set the result is null and the
        /// address carries no identity.
        /// </summary>
        private EndpointIdentity GetIdentity(IdentityElement element)
        {
            PropertyInformationCollection properties = element.ElementInformation.Properties;
            if (properties["userPrincipalName"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateUpnIdentity(element.UserPrincipalName.Value);
            }
            if (properties["servicePrincipalName"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateSpnIdentity(element.ServicePrincipalName.Value);
            }
            if (properties["dns"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateDnsIdentity(element.Dns.Value);
            }
            if (properties["rsa"].ValueOrigin != PropertyValueOrigin.Default)
            {
                return EndpointIdentity.CreateRsaIdentity(element.Rsa.Value);
            }
            if (properties["certificate"].ValueOrigin != PropertyValueOrigin.Default)
            {
                // The base64 certificate data may hold several certificates: the first becomes the
                // primary identity certificate and the rest are passed as supporting certificates.
                // An empty collection is an error.
                X509Certificate2Collection certificates = new X509Certificate2Collection();
                certificates.Import(Convert.FromBase64String(element.Certificate.EncodedValue));
                if (certificates.Count == 0)
                {
                    throw new InvalidOperationException("UnableToLoadCertificateIdentity");
                }
                X509Certificate2 primaryCertificate = certificates[0];
                certificates.RemoveAt(0);
                return EndpointIdentity.CreateX509CertificateIdentity(primaryCertificate, certificates);
            }
            return null;
        }

        /// <summary>
        /// Left empty so the base factory applies no configuration of its own; the endpoint comes
        /// only from CreateDescription.
        /// </summary>
        protected override void ApplyConfiguration(string configurationName)
        {
        }
    }
}
