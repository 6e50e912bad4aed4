// Stand-in for the build-automation service's client library: what a client hands the service with an event.
using System;

namespace Microsoft.SPOT.Automation.System.Common
{
    public class MFEventArgs : EventArgs
    {
        public string Info { get; set; }
    }
}
