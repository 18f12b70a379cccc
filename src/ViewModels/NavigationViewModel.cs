/*
 * Acts as the application shell: it holds the current page view model and swaps it in response to
 * commands or Mediator messages, toggles the menu and notification panels, and drives data
 * uploads. On construction it loads stored settings and picks the first page. With no settings
 * that page is product key entry; a status other than active gives a status page; a due upload
 * date gives the upload page; otherwise it is login. Reaching login starts two dispatcher-timer
 * pollers: an update check every 30 seconds and, when the settings have a website, an online order
 * check every 20 seconds. Both pollers merge their results into the shared Notifications list,
 * which feeds the notice count and the version download flow.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System;
using System.Collections.Generic;
using System.Media;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = System.Windows.Application;
using Timer = System.Timers.Timer;

namespace Prinotix.ViewModels
{
    class NavigationViewModel : BasedNotificationChange
    {
        /// <summary>
        /// Index in Notifications of the version being downloaded. The progress and completion
        /// handlers read this field instead of capturing the index, so they update whichever entry
        /// was started last.
        /// </summary>
        private static int downloadId = -1;
        private Visibility showNotifications = Visibility.Collapsed;
        /// <summary>
        /// Sent in the update-check URL so the server can answer with newer versions.
        /// </summary>
        private static string Version = "4.6";
        private Visibility busyUploadVisibility = Visibility.Collapsed;
        /// <summary>
        /// The inverse of BusyUploadVisibility. Every upload path sets the two together, so exactly
        /// one of the idle and busy controls shows.
        /// </summary>
        private Visibility onBusyUploadVisibility = Visibility.Visible;
        public Visibility ShowNotifications
        {
            get => showNotifications; set
            {
                SetProperty(ref showNotifications, value);
            }
        }

        public Visibility BusyUploadVisibility
        {
            get => busyUploadVisibility; set
            {
                SetProperty(ref busyUploadVisibility, value);
            }
        }

        public Visibility OnBusyUploadVisibility
        {
            get => onBusyUploadVisibility; set
            {
                SetProperty(ref onBusyUploadVisibility, value);
            }
        }
        public ICommand GotoNaviage { get; set; }

        private IPageViewModel _currentPageViewModel;

        public IPageViewModel CurrentPageViewModel
        {
            get
            {
                return _currentPageViewModel;
            }
            set
            {
                _currentPageViewModel = value; OnPropertyChanged("CurrentPageViewModel");
            }
        }
        /// <summary>
        /// Current menu highlight. Navigation and _OnlineOrders replace it with a new instance
        /// rather than changing the existing one, which clears any earlier highlight.
        /// </summary>
        Services.Highlight active = new Services.Highlight();
        private void _CloseNoticeBox(object obj)
        {
            ShowNotifications = Visibility.Collapsed;
        }
        private void _ClickedNotice(object obj)
        {
            Download_Version(obj.ToString());
        }
        public ICommand CloseNoticeBox { get; set; }
        /// <summary>
        /// Toggles the notification panel between visible and collapsed.
        /// </summary>
        private void _Notice(object obj)
        {
            if(ShowNotifications == Visibility.Visible)
                ShowNotifications = Visibility.Collapsed;
            else
                ShowNotifications = Visibility.Visible;
        }
        /// <summary>
        /// Resolves the page by reflection from "Prinotix.ViewModels." plus the given name. For
        /// example, "SalesViewModel" highlights menu "Sales" with border "SalesBorder". An unknown
        /// name gives a null type, and the catch shows a message instead of failing.
        /// </summary>
        public void Navigation(object obj)
        {
            try
            {
                // A fresh Highlight clears the previous menu's colour before the new menu is
                // marked.
                Active = new Highlight();
                string view = obj.ToString();
                System.Type viewModelType = System.Type.GetType("Prinotix.ViewModels." + view);
                // If the resolved type does not implement IPageViewModel, the cast throws and the
                // catch shows the message.
                CurrentPageViewModel = (IPageViewModel)Activator.CreateInstance(viewModelType);
                // However the login page is reached, it starts the pollers once.
                if (CurrentPageViewModel is LoginViewModel && _timer == null)
                    StartPollers(Helper.OurContact);
                string menuselection = view.Replace("ViewModel", "");
                string border = menuselection + "Border";
                Active.HighlightSelectMenu(menuselection, border);
                // Collapses the side menu after each successful navigation; the argument is
                // ignored.
                closeMenu("0");
            }
            catch
            {
                MessageBox.Show("The view Model you " + obj.ToString() + " does not exist. Do you forget to register it");
            }
        }

        private string searchText;
        public string SearchText
        {
            get => searchText;
            set
            {
                SetProperty(ref searchText, value);
            }
        }
        /// <summary>
        /// Handler for the "StartUpload" message; it runs the same upload as the
        /// ServerOperationRequest command.
        /// </summary>
        public void StartUploading(object obj)
        {
            serverOperationRequest("0");
        }
        public ICommand SearchBtn { get; set; }
        public ICommand Logout { get; set; }
        public Highlight Active
        {
            get { return active; }
            set
            {
                SetProperty(ref active, value);
            }
        }
        public ICommand CancelUpload { get; set; }
        public ICommand ServerOperationRequest { get; set; }
        public ICommand OpenMenu { get; set; }
        public ICommand CloseMenu { get; set; }

        public ICommand Notice { get; set; }

        Query query = new Query();
        /// <summary>
        /// Commands are wired before the Mediator subscriptions. Most page messages route to
        /// Navigation, with the target view model's type name as the payload.
        /// </summary>
        public NavigationViewModel()
        {
            Notice = new BaseCommand(_Notice);
            CloseNoticeBox = new BaseCommand(_CloseNoticeBox);
            OpenMenu = new BaseCommand(openMenu);
            Logout = new BaseCommand(logout);
            GotoNaviage = new BaseCommand(_GotoNaviage);
            SearchBtn = new BaseCommand(searchBtn);
            CancelUpload = new BaseCommand(cancelUpload);
            CloseMenu = new BaseCommand(closeMenu);
            ServerOperationRequest = new BaseCommand(serverOperationRequest);
            Mediator.Subscribe("GoToProfileView", Navigation);
            Mediator.Subscribe("GoToUploadSalesView", Navigation);
            Mediator.Subscribe("GoToSalesView", Navigation);
            Mediator.Subscribe("StartUpload", StartUploading);
            Mediator.Subscribe("GoToSecurityQuestionView", Navigation);
            Mediator.Subscribe("GoToBusyDownloaderView", Navigation);
            Mediator.Subscribe("GoToLoginView", Navigation);
            Mediator.Subscribe("GoToForgotPasswordView", Navigation);
            Mediator.Subscribe("ShowNavigation", ShowNavigation);
            Mediator.Subscribe("serverOperationRequest", serverOperationRequest);
            Mediator.Subscribe("cancelUpload", cancelUpload);
            Mediator.Subscribe("NavigateTo", Navigation);
            // LoadSettings is async void, so the constructor returns before a page is chosen, and
            // CurrentPageViewModel stays null until the settings query finishes.
            LoadSettings();
        }

        /// <summary>
        /// Chooses the start page from the first stored settings row, checked in this order: no
        /// rows, status, next upload date, then login.
        /// </summary>
        private async void LoadSettings()
        {
            List<Settings> settings = await query.GetSettingsAsync();
            if (settings != null && settings.Count > 0)
            {
                // Turns the stored logo and banner values into image sources before the settings
                // are shared through Helper.
                settings[0].ImgSrc = Helper.load_image(settings[0].Logo);
                settings[0].BannerSource = Helper.load_image(settings[0].Banner);
                // The same object becomes both the system settings and the contact, so
                // StartPollers later reads its website from here.
                Helper.SystemSettings = settings[0];
                Helper.OurContact = settings[0];
                // A missing last-upload date is filled in by Helper.SetUploadDate before the
                // status check.
                if (string.IsNullOrEmpty(settings[0].lastuploaddate))
                    Helper.SetUploadDate();
                // IsNotActive has already shown the matching status page, so loading stops here.
                if (IsNotActive())
                    return;

                try
                {
                    // The date must be in yyyy-MM-dd form. If it is today or earlier, the upload
                    // page replaces login and no pollers start here; they start later when login
                    // is reached through Navigation. A missing or malformed date throws, the catch
                    // swallows it, and login follows.
                    DateTime nextupload = DateTime.ParseExact(Helper.SystemSettings.nextuploaddate, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    if (nextupload <= DateTime.Today)
                    {
                        CurrentPageViewModel = new UploadSalesViewModel();
                        return;
                    }
                }
                catch { }

                LoginPage(settings);
            }
            else
            {
                CurrentPageViewModel = new ProductKeyViewModel();
            }
        }

        /// <summary>
        /// Returns false only for "active". For "expired", "invalid token" and "banned" it also
        /// sets the matching page. Any other status returns true and leaves the current page
        /// unchanged.
        /// </summary>
        private bool IsNotActive()
        {
            bool go = true;
            if (Helper.SystemSettings.status == "active")
                go = false;
            else if (Helper.SystemSettings.status == "expired")
            {
                CurrentPageViewModel = new ExpiredViewModel();
            }
            else if (Helper.SystemSettings.status == "invalid token")
            {
                CurrentPageViewModel = new TokenViewModel();
            }
            else if (Helper.SystemSettings.status == "banned")
            {
                CurrentPageViewModel = new BannedViewModel();
            }
            return go;
        }

        private void LoginPage(List<Settings> settings)
        {
            
            CurrentPageViewModel = new LoginViewModel();
            StartPollers(settings[0]);
        }

        /// <summary>
        /// Each one-second tick counts _time down. When it reaches zero, it resets to 30, fires
        /// CheckForUpdate without awaiting it, and then decrements to 29. So the first check comes
        /// on the 31st tick and later ones every 30 ticks.
        /// </summary>
        private void StartPollers(Contact contact)
        {
            _time = TimeSpan.FromSeconds(30);
            _timer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 1), System.Windows.Threading.DispatcherPriority.Normal, delegate
            {
                if (_time == TimeSpan.Zero)
                {
                    _time = TimeSpan.FromSeconds(30);
                    CheckForUpdate();
                }
                _time = _time.Add(TimeSpan.FromSeconds(-1));
            }, System.Windows.Application.Current.Dispatcher);
            
            // From here _timer is non-null, which keeps Navigation from starting a second set of
            // pollers.
            _timer.Start();

            // The order poll starts only if the stored settings have a website.
            if (!string.IsNullOrEmpty(contact?.website))
            {
                // Marks online ordering as enabled for the view before the order poller starts.
                ecommerceEnable = true;
                start_online_order_check();
            }
        }

        /// <summary>
        /// openMenu and closeMenu set the same three visibilities to opposite states; neither reads
        /// its argument.
        /// </summary>
        private void closeMenu(dynamic obj)
        {
            CloseMenuVisibility = Visibility.Collapsed;
            OpenMenuVisibility = Visibility.Visible;
            MenuVisibility = Visibility.Collapsed;
        }
        private void ShowNavigation(dynamic obj)
        {
            BottomVisibility = Visibility.Visible;
        }
        private void openMenu(dynamic obj)
        {
            CloseMenuVisibility = Visibility.Visible;
            OpenMenuVisibility = Visibility.Collapsed;
            MenuVisibility = Visibility.Visible;
        }

        

        /// <summary>
        /// Swaps the idle control for the busy one, checks the network and then uploads. The idle
        /// control comes back on every path; when a cancel arrives during the status check,
        /// cancelUpload has already restored it.
        /// </summary>
        public async void serverOperationRequest(object obj)
        {
            OnBusyUploadVisibility = Visibility.Collapsed;
            BusyUploadVisibility = Visibility.Visible;
            // A fresh token for each run, made before Cancel is shown, lets cancelUpload stop only
            // the current run; a run cancelled during the status check stops there.
            var run = new System.Threading.CancellationTokenSource();
            ServerOperations.cancellation = run;
            bool networkActive = await ServerOperations.IsActive();
            if (run.IsCancellationRequested) return;
            if (!networkActive)
            {
                OnBusyUploadVisibility = Visibility.Visible;
                BusyUploadVisibility = Visibility.Collapsed;
                return;
            }

            bool successful = await ServerOperations.UploadData();
            // Any false result from UploadData is reported with the cancellation message, whatever
            // its cause.
            if (!successful)
                System.Windows.MessageBox.Show("Operation was cancel");
            OnBusyUploadVisibility = Visibility.Visible;
            BusyUploadVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Cancels whichever token source the latest run stored, then restores the idle control at
        /// once without waiting for the upload to stop.
        /// </summary>
        public void cancelUpload(object obj)
        {
            ServerOperations.cancellation.Cancel();
            OnBusyUploadVisibility = Visibility.Visible;
            BusyUploadVisibility = Visibility.Collapsed;
        }

        private void searchBtn(dynamic obj)
        {

        }

        /// <summary>
        /// Clears the signed-in user, hides the bottom bar and returns to login. Pollers that are
        /// already running are not restarted, because _timer is set.
        /// </summary>
        private void logout(dynamic obj)
        {
            Helper.User = null;
            BottomVisibility = Visibility.Collapsed;
            Navigation("LoginViewModel");
        }

        private void _GotoNaviage(dynamic obj)
        {
            Navigation(obj);
        }

        /// <summary>
        /// Fixed widths for the collapsed and expanded menu.
        /// </summary>
        public double IconSide { get => 50; }
        public double IconTextSide { get => 250; }

        private Visibility closeMenuVisibility = Visibility.Collapsed;
        public Visibility CloseMenuVisibility
        {
            get => closeMenuVisibility; set
            {
                SetProperty(ref closeMenuVisibility, value);
            }
        }
        private Visibility openMenuVisibility = Visibility.Visible;
        public Visibility OpenMenuVisibility
        {
            get => openMenuVisibility; set
            {
                SetProperty(ref openMenuVisibility, value);
            }
        }
        private Visibility bottomVisibility = Visibility.Collapsed;
        public Visibility BottomVisibility
        {
            get => bottomVisibility; set
            {
                SetProperty(ref bottomVisibility, value);
            }
        }
        private Visibility menuVisibility = Visibility.Collapsed;
        public Visibility MenuVisibility
        {
            get => menuVisibility; set
            {
                SetProperty(ref menuVisibility, value);
            }
        }

        #region Notifications

        /// <summary>
        /// Finds the first notification with the given name and saves the file of that name to the
        /// desktop. If the name resolves outside the desktop folder, ResolveDownloadPath returns
        /// null and nothing starts.
        /// </summary>
        private void Download_Version(string VersionName)
        {
            downloadId = Notifications.FindIndex(x => x.name == VersionName);
            if (downloadId > -1)
            {
                string basePath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                string savePath = ResolveDownloadPath(basePath, VersionName);
                if (savePath == null)
                    return;
                // Marks the entry as downloading before the transfer starts, so its progress
                // display appears at once.
                Notifications[downloadId].Download = true;
                Notifications[downloadId].Downloading = Visibility.Visible;
                Task.Run(() =>
                {
                    using (WebClient wc = new WebClient())
                    {
                        wc.DownloadProgressChanged += wc_DownloadProgressChanged;
                        wc.DownloadFileCompleted += Wc_DownloadFileCompleted;
                        wc.DownloadFileAsync(
                            // Param1 = Link of file
                            new System.Uri(new System.Uri(ServerRequest.VendorAddress), "app/bizorganizer/" + VersionName),
                            // Param2 = Path to save
                            savePath
                        );
                    }
                }
                );
            }
        }

        /// <summary>
        /// Returns the full path only when it stays inside basePath. The base is normalized to end
        /// in exactly one separator so the prefix check cannot match a sibling folder: with base
        /// "C:\Desktop\", the name "..\Desktop2\a" resolves to "C:\Desktop2\a", fails the check and
        /// returns null. An empty base means the current directory, and a name with invalid
        /// characters throws and gives null.
        /// </summary>
        private static string ResolveDownloadPath(string basePath, string fileName)
        {
            try
            {
                string baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                    .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                    + System.IO.Path.DirectorySeparatorChar;
                string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFull, fileName));
                // The comparison is ordinal and ignores case, matching case-insensitive Windows
                // paths.
                return target.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase) ? target : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// This handler also runs after a failed or cancelled download, and then says so.
        /// </summary>
        private void Wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            Notifications[downloadId].Downloading = Visibility.Collapsed;
            if (e.Cancelled)
                Notifications[downloadId].DownloadInfo = "The download of " + Notifications[downloadId].name + " was cancelled";
            else if (e.Error != null)
                Notifications[downloadId].DownloadInfo = "The download of " + Notifications[downloadId].name + " failed: " + e.Error.Message;
            else
                Notifications[downloadId].DownloadInfo = "Please check your desktop for " + Notifications[downloadId].name;
        }

        private void wc_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 and feeds the entry's progress bar.
            Notifications[downloadId].DownloadLevel = e.ProgressPercentage;
        }

        /// <summary>
        /// Sends the current Version to the server and appends any returned versions to a copy of
        /// Notifications. Any successful response stops the 30-second timer, even one with no
        /// entries, so update checks end after the first success; failed responses leave polling
        /// on.
        /// </summary>
        private async Task CheckForUpdate()
        {
            Versions result = await ServerRequest.SendRequest<Versions>(string.Format("check_bms_update/{0}", Version), HttpMethod.Get, null);
            if (result != null && result.success)
            {
                if (result.data.Count > 0)
                {
                    // Building a new list gives the Notifications setter a new reference instead
                    // of changing the bound list in place.
                    List<VersionModel> notices = Notifications != null ? new List<VersionModel>(Notifications) : new List<VersionModel>();
                    // The count is taken before the merge: 2 existing notices plus 3 returned
                    // versions gives 5.
                    TotalNotice = notices.Count + result.data.Count;
                    TotalNoticeMessage = "You have " + TotalNotice.ToString() + " notice";
                    foreach (VersionModel notice in result.data)
                    {
                        // Clicking a version notice downloads the file named by that notice.
                        notice.ClickedNotice = new BaseCommand(_ClickedNotice);
                        notices.Add(notice);
                    }
                    Notifications = notices;
                }
                _timer.Stop();
            }
        }
        #endregion


        private bool _onSaleEnable = false;
        public bool onSaleEnable
        {
            set { SetProperty(ref _onSaleEnable, value); }
            get { return _onSaleEnable; }
        }

        /// <summary>
        /// Set true once the online order poller starts.
        /// </summary>
        private bool _ecommerceEnable = false;
        public bool ecommerceEnable
        {
            set { SetProperty(ref _ecommerceEnable, value); }
            get { return _ecommerceEnable; }
        }

        private int totalNotice = 0;

        private string totalNoticeMessage;
        public string TotalNoticeMessage { get => totalNoticeMessage; set => SetProperty(ref totalNoticeMessage, value); }

        private List<VersionModel> notifications;
        public List<VersionModel> Notifications
        {
            get => notifications;
            set
            {
                SetProperty(ref notifications, value);
            }
        }
        public int TotalNotice { get => totalNotice; set=>SetProperty(ref totalNotice,value); }
        #region online orders
        /// <summary>
        /// _timer drives the update checks and also marks that pollers have started; OnlineTimer
        /// drives the order checks.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timer, OnlineTimer;
        private TimeSpan _time, OnlineTime;

        /// <summary>
        /// Reads the website from Helper.OurContact, not from the contact passed to StartPollers.
        /// It counts down like the update timer, so the first check comes on the 21st tick and
        /// later ones every 20 ticks.
        /// </summary>
        private void start_online_order_check()
        {
            if (Helper.OurContact != null && !string.IsNullOrEmpty(Helper.OurContact.website))
            {
                OnlineTime = TimeSpan.FromSeconds(20);
                OnlineTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 1), System.Windows.Threading.DispatcherPriority.Normal, delegate
                {
                    if (OnlineTime == TimeSpan.Zero)
                    {
                        OnlineTime = TimeSpan.FromSeconds(20);
                        check_online_order();
                    }
                    OnlineTime = OnlineTime.Add(TimeSpan.FromSeconds(-1));
                }, System.Windows.Application.Current.Dispatcher);
                OnlineTimer.Start();
            }
        }

        /// <summary>
        /// Adds one notice per customer with pending online orders and skips customers whose id
        /// already appears as a notice name. The beep and recount happen whenever the server
        /// returns customers, even if every one is already listed.
        /// </summary>
        async Task check_online_order()
        {
            OnlineCustomerData result = await ServerOperations.get_online_order_notice<OnlineCustomerData>();
            List<VersionModel> notices = Notifications != null ? new List<VersionModel>(Notifications) : new List<VersionModel>();

            if (result != null && result.data != null && result.data.Count > 0)
            {
                // Replaces the shared customer list with the latest server result.
                Helper.OnlineCustomers = result.data;
                foreach (OnlineCustomer notice in result.data)
                {
                    if (notices != null)
                    {
                        int index = notices.FindIndex(x => x.name == notice.customerId.ToString());
                        if (index > -1)
                        {
                            continue;
                        }
                    }
                    notices.Add(new VersionModel()
                    {
                        name = notice.customerId.ToString(),
                        message = "You have " + Helper.OnlineCustomers.Count.ToString() + " online pending order",
                        date = notice.addDate,
                        title = "Online Order",
                        ClickedNotice = new BaseCommand(_OnlineOrders),
                        action = "View Order"
                    });
                }

                // Unlike the update check, this count is taken after the merge, so it equals the
                // length of the list.
                TotalNotice = notices.Count;
                TotalNoticeMessage = "You have " + TotalNotice.ToString() + " notice";
                Notifications = notices;
                SystemSounds.Beep.Play();
            }

        }

        /// <summary>
        /// Only highlights the eCommerce menu entry in orange-red; it does not change the page.
        /// </summary>
        private void _OnlineOrders(object obj)
        {
            Active = new Highlight();
            Active.eCommerce = new SolidColorBrush(System.Windows.Media.Colors.OrangeRed);
        }

        #endregion

    }
}
