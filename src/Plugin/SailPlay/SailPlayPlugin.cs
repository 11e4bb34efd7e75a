/*
 * Entry point the host constructs. The constructor calls PluginContext.Initialize first, because
 * the log level is read from PluginContext.Config. It then sends Serilog's output into the host's
 * log and starts Plugin.Run with the subscription stack. Dispose later empties that stack before
 * calling Plugin.Stop.
 */
using System;
using System.Collections.Generic;
using Resto.Front.Api;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.SailPlay
{
    /// <summary>
    /// The class the host creates: it sets up the log and runs the plug-in, and stops it when
    /// disposed.
    /// </summary>
    public sealed class SailPlayPlugin : IFrontPlugin
    {
        private const string ProjectName = "sailplay";
        private const string ReleaseType = "release";

        /// <summary>
        /// Subscriptions are disposed last-in, first-out, so what was started last is stopped
        /// first.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public SailPlayPlugin()
        {
            // Must come before the logger is built, since the minimum level below reads
            // PluginContext.Config.
            PluginContext.Initialize();

            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Is(PluginContext.Config.IsEnabledExtendedLogging ? LogEventLevel.Debug : LogEventLevel.Information)
                .WriteTo.Sink(new HostLogSink())
                .CreateLogger();

            // Passes the running assembly's own version, and the same stack that Dispose empties.
            Plugin.Run(_subscriptions, ProjectName, ReleaseType, GetType().Assembly.GetName().Version.ToString());
        }

        public void Dispose()
        {
            // A subscription whose Dispose throws is logged, and the loop goes on to the remaining
            // ones.
            while (_subscriptions.Count > 0)
            {
                var subscription = _subscriptions.Pop();

                try
                {
                    // Null entries are skipped by the null-conditional call.
                    subscription?.Dispose();
                }
                catch (Exception e)
                {
                    Log.Error(e, "Failed to stop {Subscription}: {ErrorMessage}", subscription.GetType().Name, e.Message);
                }
            }

            // Runs only after every subscription has been popped.
            Plugin.Stop();
        }

        /// <summary>
        /// Writes the plug-in's log to the host's log.
        /// </summary>
        private sealed class HostLogSink : ILogEventSink
        {
            public void Emit(LogEvent logEvent)
            {
                // When the event carries an exception, it is appended on a new line after the
                // rendered text, so the host log keeps the stack trace.
                var message = logEvent.Exception == null ? logEvent.RenderMessage() : $"{logEvent.RenderMessage()}{Environment.NewLine}{logEvent.Exception}";
                var log = PluginContext.IikoLogger;

                // Serilog's six levels fold into the host's three. Fatal and Error go to Error,
                // and Warning goes to Warn. Information, Debug and Verbose go to Info.
                switch (logEvent.Level)
                {
                    case LogEventLevel.Fatal:
                    case LogEventLevel.Error:
                        log.Error(message);
                        break;
                    case LogEventLevel.Warning:
                        log.Warn(message);
                        break;
                    default:
                        log.Info(message);
                        break;
                }
            }
        }
    }
}
