using System.Windows;

namespace Prinotix.Public
{
    /// <summary>
    /// The busy indicators of a page, all collapsed until a task shows one.
    /// </summary>
    class Busy : BasedNotificationChange
    {
        private Visibility busyVisibility = Visibility.Collapsed;
        private Visibility busyUploadVisibility = Visibility.Collapsed;
        private Visibility updateBusyVisibility = Visibility.Collapsed;

        public Visibility BusyVisibility
        {
            get => busyVisibility;
            set => SetProperty(ref busyVisibility, value);
        }

        public Visibility BusyUploadVisibility
        {
            get => busyUploadVisibility;
            set => SetProperty(ref busyUploadVisibility, value);
        }

        public Visibility UpdateBusyVisibility
        {
            get => updateBusyVisibility;
            set => SetProperty(ref updateBusyVisibility, value);
        }
    }
}
