/*
 * Endpoint behavior that, when applied to a service endpoint, registers a new EndpointLogger as
 * error handler on its channel dispatcher, so errors there are logged through log4net. The
 * client-side, binding-parameter and validation hooks do nothing.
 */
using log4net;
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
namespace SolriTro.Connection
{
    class EndpointLogger : IEndpointBehavior, IErrorHandler
    {
        private ILog log = LogManager.GetLogger(typeof(EndpointLogger));

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.EndpointDispatcher endpointDispatcher)
        {
            // Runs only on the service side; a handler is added to each endpoint's channel
            // dispatcher.
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new EndpointLogger());
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public bool HandleError(Exception error)
        {
            log.Warn("Error from wcf ", error);
            // Returning false leaves WCF's default error handling in place; the error is only
            // logged.
            return false;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Logs only; the fault message is left as it was, so the reply to the client is
            // unchanged.
            log.Warn("WCF fault error " + version + fault?.State);
            log.Warn("WC error", error);
        }
    }
}
