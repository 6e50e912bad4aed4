// Stand-in for the build-automation service's client library. The service runs builds on other
// machines and is not rebuilt: this controller prints each event it is handed instead.
using System;

namespace Microsoft.SPOT.Automation.System.Common
{
    public static class IServiceControllerFactory
    {
        public static ServiceController GetServiceController()
        {
            return new ServiceController();
        }
    }

    public class ServiceController
    {
        public void OnAutomationEvent(string name, MFEventArgs e)
        {
            Console.WriteLine("Automation event {0}:{1}", name, e == null ? null : e.Info);
        }
    }
}
