using System.Threading;
using System.Windows;
using System.Windows.Input;
using Prinotix.Public;
using Prinotix.Services;

namespace Prinotix.ViewModels
{
    /// <summary>
    /// Shown when the upload date is due: the sales are uploaded before anyone can log in.
    /// </summary>
    class UploadSalesViewModel : BasedNotificationChange, IPageViewModel
    {
        public ICommand UploadSales { get; set; }

        private Busy busy = new Busy();

        public UploadSalesViewModel()
        {
            UploadSales = new BaseCommand(_UploadSales);
        }

        public Busy Busy
        {
            get => busy;
            set => SetProperty(ref busy, value);
        }

        private async void _UploadSales(object obj)
        {
            // A second click while a run is in progress is ignored.
            if (IsBusy)
                return;

            IsBusy = true;
            Busy.BusyUploadVisibility = Visibility.Visible;
            if (await ServerOperations.IsActive())
            {
                // A new source is made for each run and set before UploadData reads its token.
                ServerOperations.cancellation = new CancellationTokenSource();
                // The login view opens only when every step has completed; otherwise this page
                // stays.
                if (await ServerOperations.UploadData())
                    Mediator.Notify("GoToLoginView", "LoginViewModel");
            }
            Busy.BusyUploadVisibility = Visibility.Collapsed;
            IsBusy = false;
        }
    }
}
