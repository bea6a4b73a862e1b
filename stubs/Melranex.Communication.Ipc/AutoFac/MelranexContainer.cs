// Stand-in for the IPC library's container wrapper: holds the built Autofac container, resolves from it and disposes it.
using System;
using Autofac;

namespace Melranex.Communication.Ipc.AutoFac
{
    public class MelranexContainer : IDisposable
    {
        public MelranexContainer(IContainer container)
        {
            Container = container;
        }

        public IContainer Container { get; }

        public T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        public void Dispose()
        {
            Container.Dispose();
        }
    }
}
