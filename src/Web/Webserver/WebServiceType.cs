/*
 * The kind of service a WebService is; the server itself answers HTTP only.
 */
namespace UseFullFunctions.Web.Webserver
{
    public enum WebServiceType
    {
        Http
    }
}
