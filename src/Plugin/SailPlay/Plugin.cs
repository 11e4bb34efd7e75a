/*
 * Starts and stops the plugin. Run stores the project and release identifiers, then registers both
 * payment processors, five event handlers, the cheque task processor if enabled, and finally the
 * workers. Each resulting disposable is pushed onto the caller's stack, so the caller owns its
 * release. Stop only writes a log entry.
 */
using System;
using System.Collections.Generic;

using Plugin.SailPlay.App.Handlers;
using Plugin.SailPlay.App.Processors;
using Plugin.SailPlay.App.Workers;

using Processors.SailPlay;

using Serilog;

namespace Plugin.SailPlay
{
    public static class Plugin
    {
        public static string ProjectName { get; private set; }

        public static string ReleaseType { get; private set; }

        public static string ReleaseVersion { get; private set; }

        /// <summary>
        /// Entry point.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Log.Information("Starting...");

            ProjectName = projectName;
            ReleaseType = releaseType;
            ReleaseVersion = releaseVersion;

            // Register returns null when registration throws, so a failed processor leaves a null
            // entry on the stack.
            subscriptions.Push(SailPlayPaymentProcessor.Register());
            subscriptions.Push(SailPlayDiscountPaymentProcessor.Register());

            subscriptions.Push(new OrderEventsHandler());
            subscriptions.Push(new CafeSessionEventsHandler());
            subscriptions.Push(new NavigatingScreenEventsHandler());
            subscriptions.Push(new PluginButtonsEventsHandler());
            subscriptions.Push(new IikoBarcodeScannedHandler());

            // Config is resolved from the Ninject kernel on this read. With the flag off, no
            // cheque processor is registered.
            if (PluginContext.Config.EnabledChequeProcessor)
                subscriptions.Push(SailPlayChequeTaskProcessor.Register());

            Workers.Initialize(subscriptions);
        }

        /// <summary>
        /// Exit point.
        /// </summary>
        public static void Stop()
        {
            Log.Information("Stoping...");
        }
    }
}
