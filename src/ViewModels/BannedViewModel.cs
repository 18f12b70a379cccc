/*
 * Backs a page with a command that shows a busy indicator, asks the server whether activation is
 * active, hides the indicator, and on success asks the mediator to navigate to the login view
 * model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Prinotix.Public;
using Prinotix.Services;
namespace Prinotix.ViewModels
{
    class BannedViewModel : BasedNotificationChange, IPageViewModel
    {
        private Busy busy;

        public ICommand CheckActivation { get; set; }
        public BannedViewModel()
        {
            Busy = new Busy();
            Busy.BusyVisibility = Visibility.Collapsed;
            CheckActivation = new BaseCommand((x) => { checkActivation(x); });
           
        }

        public Busy Busy
        {
            get { return busy; }
            set { SetProperty(ref busy, value); }
        }

        async void checkActivation(object obj)
        {
            Busy.BusyVisibility = Visibility.Visible;
            bool active = await ServerOperations.IsActive();
            // The indicator is hidden before the result is checked, so it collapses whether or not
            // navigation follows.
            busy.BusyVisibility = Visibility.Collapsed;
            if (active)
            {
                Mediator.Notify("NavigateTo","LoginViewModel");
            }
            
        }
    }
}
