using System.ServiceModel.DomainServices.Client;
using System.ServiceModel.DomainServices.Client.ApplicationServices;
using System.Windows.Controls;


namespace SL.Banner.Rotator
{
    /// <summary>
    /// Class responsible for configuring the boilerplate to startup a new WebContext
    /// </summary>
    public sealed class WebContext : WebContextBase
    {
        public WebContext() : base()
        {
        }

        /// <summary>
        /// Hides the base Current to return the typed instance; the cast fails if the registered
        /// context is another type.
        /// </summary>
        public static new WebContext Current
        {
            get
            {
                return (WebContext)WebContextBase.Current;
            }
        }
    }
}
