/*
 * Shown once the system has expired, it offers one command that checks the server is reachable and
 * then hands over to the upload and login views through Mediator.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System;
using System.Net.Http;
using System.Windows;

namespace Prinotix.ViewModels
{
    class ExpiredViewModel : BasedNotificationChange, IPageViewModel
    {
        public System.Windows.Input.ICommand UploadSales { get; set; }

        private Services.Query query = new Services.Query();
        public ExpiredViewModel()
        {
            UploadSales = new Public.BaseCommand(_UploadSales);
            // Starts with every busy indicator collapsed.
            refresh_busy();
        }

        private void refresh_busy()
        {
            Busy = new Busy
            {
                BusyVisibility = Visibility.Collapsed,
                BusyUploadVisibility = Visibility.Collapsed,
                UpdateBusyVisibility = Visibility.Collapsed
            };
        }

        private async void _UploadSales(object obj)
        {
            // IsBusy blocks a second press while a check runs; an unreachable server resets the
            // flag and indicator so the user can retry.
            if (IsBusy)
                return;

            IsBusy = true;
            Busy.BusyUploadVisibility = Visibility.Visible;
            var active = await ServerOperations.IsActive();
            if (!active)
            {
                Busy.BusyUploadVisibility = Visibility.Collapsed;
                IsBusy = false;
                return;
            }

            // Upload is announced first, then navigation moves to the login view.
            Mediator.Notify("StartUpload", "nil");
            Mediator.Notify("GoToLoginView", "LoginViewModel");
        }

        private Busy busy;
        public Busy Busy
        {
            get { return busy; }
            set { this.SetProperty(ref busy, value); }
        }
    }
}
