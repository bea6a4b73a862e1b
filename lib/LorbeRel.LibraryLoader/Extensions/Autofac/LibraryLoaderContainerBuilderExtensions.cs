/*
 * Autofac setup for the library loader: the caller's delegate fills a fresh options object at
 * once, which is then registered as one shared instance.
 */
using System;
using Autofac;

namespace LorbeRel.LibraryLoader.Extensions.Autofac
{
    public static class LibraryLoaderContainerBuilderExtensions
    {
        public static void AddLibraryLoader(this ContainerBuilder builder, Action<LibraryLoaderOptions> configure)
        {
            var options = new LibraryLoaderOptions();
            configure(options);
            builder.RegisterInstance(options).AsSelf().SingleInstance();
        }
    }
}
