using System.Windows;

namespace Prinotix
{
    /// <summary>
    /// Starts the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
