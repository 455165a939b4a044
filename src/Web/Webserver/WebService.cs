/*
 * Base for request services: subclasses report through CanWorkWith whether they accept a
 * WebProgressTask and handle it in ProgressTask.
 */
using System.Net.Sockets;

namespace UseFullFunctions.Web.Webserver
{
    public abstract class WebService
    {
        public abstract void ProgressTask(WebProgressTask task);
        public abstract bool CanWorkWith(WebProgressTask task);
        public WebServiceType ServiceType
        {
            get;
            private set;
        }

        public WebService(WebServiceType type)
        {
            this.ServiceType = type;
            // Importance defaults to Normal; only subclasses can change it.
            this.Importance = WebProgressImportance.Normal;
        }

        public WebProgressImportance Importance
        {
            get;
            protected set;
        }
    }
}
