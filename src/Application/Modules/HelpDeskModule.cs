/*
 * Registers the help-desk components. A manager and a client are singletons, and IHelpDesk is a
 * singleton Zendesk API wrapper whose HTTP client is built with certificate validation, DNS
 * resolving and an extra-header handler.
 */
using Autofac;
using Liberation.HelpDesk;
using Liberation.HelpDesk.Zendesk;
using Melranex.Logging;
using LorbeRel.Core.Interfaces.Certificates;
using LorbeRel.Core.Interfaces.Settings;
using LorbeRel.Infrastructure.Resiliency;
using LorbeRel.Infrastructure.Windows.HttpHandlers;
using LorbeRel.Service.HelpDesk;
using LorbeRel.Shared.Extensions.Autofac;
using System.Net.Http;
using HttpClientFactory = LorbeRel.Infrastructure.Common.HttpClientFactory;

namespace LorbeRel.Service.Application.Modules
{
    internal class HelpDeskModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.Singletons().Add<HelpDeskManager>()
                .Add<HelpDeskClient, IHelpDeskClient>();

            // Because of SingleInstance this factory runs once, so the HTTP client and its
            // handlers are shared for the lifetime of the container.
            builder.Register(c =>
                {
                    // The certificate validator and IStaticAppSettings are resolved once here and
                    // fixed into their handlers. Later changes to the registrations do not reach
                    // an already-built client.
                    return new ZendeskApi(HttpClientFactory.CreateZendeskClient(
                        new CertificatesValidationHandler(c.Resolve<IComponentContext>().Resolve<ICertificateValidator>()),
                        new DelegatingHandler[]
                        {
                            new DnsResolvingHandler(),
                            new Infrastructure.HttpHandlers.AdditionalHeaderHandler(c.Resolve<IStaticAppSettings>())
                        }
                    ));
                })
                .As<IHelpDesk>()
                .SingleInstance();
        }
    }
}
