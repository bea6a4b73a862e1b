using Autofac;
using Melranex.Communication.Ipc;

namespace LorbeRel.Service.Tests
{
    // The app's side of a callback pipe: serves the given recorder on the pipe the service calls for TContract.
    internal sealed class AppCallbackPipe<TContract> : IDisposable
        where TContract : class
    {
        private readonly IContainer _container;
        private readonly IpcServer _server;

        public AppCallbackPipe(TContract app)
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance(app).As<TContract>();
            _container = builder.Build();
            _server = new IpcServer(_container, "DraviRel\\LorbeRel\\" + typeof(TContract).Name);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
            _container.Dispose();
        }
    }
}
