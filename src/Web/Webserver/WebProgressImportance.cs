/*
 * Orders the services that accept a WebProgressTask: the more important one is asked first.
 */
namespace UseFullFunctions.Web.Webserver
{
    public enum WebProgressImportance
    {
        Normal,
        High
    }
}
