/*
 * Checks how the client channel for the core services contract is built from a WCF profile file.
 * The binding limits come from the profile's named binding configuration, while the host and port
 * come from the player configuration. A second test creates the internal endpoint logger by name
 * through reflection and checks that it leaves the fault message unset. Each instance works in its
 * own temporary folder, which Dispose deletes.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using LORSADEX.Configuration;
using LorvoDex.Services;
using SolriTro.Connection;
using Xunit;

namespace Tests.SolriTro
{
    public class ConnectionTests : IDisposable
    {
        private readonly DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));

        public void Dispose()
        {
            dir.Delete(true);
        }

        /// <summary>A WCF profile with the core services endpoint on the given binding configuration.</summary>
        [Theory]
        [InlineData("", 65536)]
        [InlineData("<bindings><basicHttpBinding><binding name='Other' maxReceivedMessageSize='1000'/></basicHttpBinding></bindings>", 65536)]
        [InlineData("<bindings><basicHttpBinding><binding name='Server' maxReceivedMessageSize='1000'/></basicHttpBinding></bindings>", 1000)]
        public void ChannelIsBuiltFromTheProfilesEndpoint(string bindings, long maxReceived)
        {
            // The endpoint names bindingConfiguration 'Server', so only a binding with that exact
            // name sets the limit. With no bindings, or with one named 'Other', the
            // BasicHttpBinding default of 65536 bytes stays.
            string profile = Path.Combine(dir.FullName, "profile.config");
            File.WriteAllText(profile, "<configuration><system.serviceModel>" + bindings + "<client>"
                + "<endpoint address='http://localhost/CoreServices' binding='basicHttpBinding' bindingConfiguration='Server' contract='LorvoDex.Services.ICoreServices'/>"
                + "</client></system.serviceModel></configuration>");
            PlayerConfigurationBase conf = new PlayerConfigurationBase();
            conf.ServerConnectionSection.Host = "server.example";
            conf.ServerConnectionSection.Port = 8081;

            SS7ClientChannel<ICoreServices> channel = new SS7ClientChannel<ICoreServices>(conf, profile);

            Assert.Equal(maxReceived, Assert.IsType<BasicHttpBinding>(channel.Endpoint.Binding).MaxReceivedMessageSize);
            // The profile's address says localhost, but the expected URI carries server.example
            // and 8081 from the configuration and keeps the /CoreServices path.
            Assert.Equal("http://server.example:8081/CoreServices", channel.Endpoint.Address.Uri.ToString());
        }

        [Fact]
        public void ErrorLoggerProvidesNoFaultWhenAskedFirst()
        {
            // EndpointLogger isn't public, so it is looked up by full name in the channel's
            // assembly and created with nonPublic set to true.
            IErrorHandler logger = (IErrorHandler)Activator.CreateInstance(typeof(SS7ClientChannel<>).Assembly.GetType("SolriTro.Connection.EndpointLogger"), true);
            Message fault = null;

            // fault starts as null and must still be null afterwards when ProvideFault is the
            // first call the logger gets.
            logger.ProvideFault(new InvalidOperationException("service failed"), MessageVersion.Soap11, ref fault);

            Assert.Null(fault);
        }
    }
}
