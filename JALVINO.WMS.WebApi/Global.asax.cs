using System.Web.Http;

namespace JALVINO.WMS.WebApi
{
    /// <summary>
    /// 应用程序: registers the Web API route api/{controller}/{action}
    /// </summary>
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(config => config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}"));
        }
    }
}
