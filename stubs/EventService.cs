// Plain stand-in for the suite's event bus, whose subscribers live in Office: each published event
// is written to System.Diagnostics.Trace.
using System;
using System.Diagnostics;
using Talrotro.OfficeTools.Infrastructure.Services.Contracts;

namespace Talrotro.OfficeTools.Infrastructure.Services.Contracts
{
    /// <summary>
    /// Publishes events to the suite's components.
    /// </summary>
    public interface IEventService
    {
        /// <summary>
        /// Publishes eventName with its payload to target.
        /// </summary>
        void PublishEvent(string eventName, string target, object payload);
    }
}

namespace Talrotro.OfficeTools.Infrastructure.Services.Types
{
    /// <summary>
    /// Writes each published event to the trace.
    /// </summary>
    public class EventService : IEventService
    {
        /// <summary>
        /// Writes the event, its target and payload to the trace.
        /// </summary>
        public void PublishEvent(string eventName, string target, object payload)
        {
            Trace.WriteLine(String.Format("{0} -> {1}: {2}", eventName, target, payload));
        }
    }
}
