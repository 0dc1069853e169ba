/*
 * At startup, builds and shows a 1200 by 800 window titled with the version and build date, whose
 * whole content is a PropertyBagTreeControl.
 */
using System.Windows;
using dorsato.assemblyInfo;
using iPropertyBagExplorer.controls;

namespace iPropertyBagExplorer
{
  public partial class App : Application
  {
    private void Application_Startup(object sender, StartupEventArgs e)
    {
      Window window = new Window();
      window.Title = "iJson Explorer " + ApplicationVersionInfo.MediumVersionString + " (" + ApplicationVersionInfo.BuildDateOfAsteriskVersion().ToString("g") + ")";
      window.Content = new PropertyBagTreeControl();
      window.Width = 1200;
      window.Height = 800;
      window.Show();
    }
  }
}
