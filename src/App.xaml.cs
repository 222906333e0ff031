using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Printing;
using System.Windows.Browser;


namespace SL.Banner.Rotator
{
	/// <summary>
	/// Provides application-specific behavior to supplement the default Application class.
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Initializes the <see cref="App"/> class.
		/// </summary>
		public App()
		{
			// Handlers are wired before InitializeComponent so startup and error events are caught
			// from the start.
			this.Startup += Application_Startup;
			this.Exit += Application_Exit;
			this.UnhandledException += Application_UnhandledException;
            // Required to initialize variables
			InitializeComponent();
		}
        /// <summary>
        /// In this function call your custom class here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The gallery begins loading SharePoint data from its constructor, so it needs
            // ApplicationContext.Current set when it is created.
            Microsoft.SharePoint.Client.ApplicationContext.Init(e.InitParams, System.Threading.SynchronizationContext.Current);
            RootVisual = new BannerGallery();
        }

		private void Application_Exit(object sender, EventArgs e)
		{
		}
		        /// <summary>
        /// Helper method for error handling.  The project templates call this method
        /// to report errors if the Silverlight plugin is configured as windowless on the
        /// Web page.  For more information, see http://go.microsoft.com/fwlink/?LinkID=149029.
        /// </summary>
        /// <param name="e">The exception.</param>
        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e)
        {
            try
            {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // Quotes and line breaks are escaped so the message stays one valid JavaScript
                // string literal inside Eval.
                errorMsg = errorMsg.Replace('"', '\'').Replace("\r\n", @"\n");

                System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This function will catch all error exceptions unless it is being run in the VisualStudio debugger
        /// and report them to the web page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Under a debugger the exception is left unhandled so the debugger breaks on it.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                // We do not want to show this exception to the developer as it will
                // most likely cause un expected issues
                e.Handled = true;
                // Reporting is deferred to the dispatcher so the script call runs outside the
                // exception handler.
                Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); });
            }
        }
	}
}
