/*
 * Loads system settings, checks whether the server reports active, and if so runs
 * ServerOperations.UploadData while a one-second DispatcherTimer copies
 * ServerOperations.DownloadingIndicator into a bindable property. The constructor starts this as
 * an async void call, so it returns before any step finishes.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Prinotix.ViewModels
{
    class BusyDownloaderViewModel:BasedNotificationChange, IPageViewModel
    {
        private string downloadingIndicator;
        private DispatcherTimer timer;

        public string DownloadingIndicator
        {
            get { return downloadingIndicator; }
            set
            {
                SetProperty(ref downloadingIndicator, value);
            }
        }


        Query query = new Query();
        public BusyDownloaderViewModel()
        {
            download_items();

        }

      

        async void download_items()
        {
            List<Settings> settings = await query.GetSettingsAsync();
            // Takes the first settings row as the shared Helper.SystemSettings.
            Helper.SystemSettings = settings[0];
            bool active = await ServerOperations.IsActive();
            if (!active) { IsBusy = false; return; }


            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Start();
            // A new token source is placed on ServerOperations before each upload starts.
            ServerOperations.cancellation = new System.Threading.CancellationTokenSource();
            bool succ = await ServerOperations.UploadData();
            // The timer stops once the upload returns, so the final message is not overwritten by
            // a later tick.
            timer.Stop();
            if(succ) Mediator.Notify("GoToLoginView", "LoginViewModel");
            else DownloadingIndicator = "Operation was cancelled";
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            DownloadingIndicator = ServerOperations.DownloadingIndicator;
        }
    }
}
