using Prinotix.Models;
using Prinotix.Public;

namespace Prinotix.ViewModels
{
    /// <summary>
    /// Shows the shop's settings as the server last gave them.
    /// </summary>
    class SettingsViewModel : BasedNotificationChange, IPageViewModel
    {
        public Settings Settings { get; set; }

        public SettingsViewModel()
        {
            Settings = Helper.SystemSettings;
        }
    }
}
