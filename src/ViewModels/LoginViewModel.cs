/*
 * Drives the start screen: sign-in, a link to password reset, and a manual upload of local data to
 * the server. _Login finds the user locally, checks a stored hash locally and sends any other
 * stored value to the server, and onLogin then sets Helper.User and moves to the sales view.
 * serverOperationRequest and cancelUpload share the CancellationTokenSource in
 * ServerOperations.cancellation and the LoginEnable flag, which keeps sign-in and upload apart.
 * LoadSettings runs on construction, publishes settings through Helper.SystemSettings and
 * redirects to the expired view when the status says so.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;

namespace Prinotix.ViewModels
{
    class LoginViewModel : BasedNotificationChange, IPageViewModel
    {
        public ICommand Login { get; set; }
        public ICommand CancelUpload { get; set; }
        public ICommand ServerOperationRequest { get; set; }
        public ICommand ForgotPassword { get; set; }
        /// <summary>
        /// The two are always set opposite: OnBusyUploadVisibility for the idle controls,
        /// BusyUploadVisibility for the progress display.
        /// </summary>
        private Visibility busyUploadVisibility = Visibility.Collapsed, onBusyUploadVisibility = Visibility.Visible;
        public Visibility BusyUploadVisibility
        {
            get { return busyUploadVisibility; }
            set { this.SetProperty(ref busyUploadVisibility, value); }
        }

        public Visibility OnBusyUploadVisibility
        {
            get { return onBusyUploadVisibility; }
            set { this.SetProperty(ref onBusyUploadVisibility, value); }
        }

        private string username;

        private bool loginEnable = true;

        private Query query = new Query();

        public LoginViewModel()
        {
            ForgotPassword = new BaseCommand(forgotPassword);
            Login = new BaseCommand(_Login);
            CancelUpload = new BaseCommand(cancelUpload);
            ServerOperationRequest = new BaseCommand(serverOperationRequest);
            LoadSettings();

        }

        private void forgotPassword(object obj)
        {
            Mediator.Notify("GoToForgotPasswordView", "ForgotPasswordViewModel");
        }

        private async void serverOperationRequest(object obj)
        {
            if (!this.LoginEnable)
            {
                MessageBox.Show("You cannot perform this operation while logining");
                return;
            }

            this.LoginEnable = false;
            OnBusyUploadVisibility = Visibility.Collapsed;
            BusyUploadVisibility = Visibility.Visible;
            // A new source per run, stored where ServerOperations and cancelUpload reach it;
            // cancelUpload needs this to have run at least once.
            var run = new System.Threading.CancellationTokenSource();
            ServerOperations.cancellation = run;

            var active = await ServerOperations.IsActive();
            // If cancelled during the check, cancelUpload has already restored the controls, so
            // this run just stops.
            if (run.IsCancellationRequested) return;
            if (!active)
            {
                OnBusyUploadVisibility = Visibility.Visible;
                BusyUploadVisibility = Visibility.Collapsed;
                LoginEnable = true;
                return;
            }
            bool succ = await ServerOperations.UploadData();
            if (!succ)
                MessageBox.Show("Operation was cancel");
            OnBusyUploadVisibility = Visibility.Visible;
            BusyUploadVisibility = Visibility.Collapsed;
            LoginEnable = true;
        }

        private void cancelUpload(object obj)
        {
            LoginEnable = true;
            ServerOperations.cancellation.Cancel();
            OnBusyUploadVisibility=Visibility.Visible;
            BusyUploadVisibility = Visibility.Collapsed;
        }


        private async void LoadSettings()
        {
            var settings = await query.GetSettingsAsync();
            // Uses only the first settings row, loading its logo and banner images before sharing
            // it.
            settings[0].ImgSrc = Helper.load_image(settings[0].Logo);
            settings[0].BannerSource = Helper.load_image(settings[0].Banner);
            Helper.SystemSettings = settings[0];

            // Only the exact status "expired" sends the user to the expired view.
            if (settings[0].status == "expired")
            {
                Mediator.Notify("NavigateTo", "ExpiredViewModel");
            }
        }

        public bool LoginEnable
        {
            get { return loginEnable; }
            set { this.SetProperty(ref loginEnable, value); }
        }

        /// <summary>
        /// Posts the typed credentials to serverLogin/; on success the typed password is stored
        /// hashed through UpdateStaffAsync, so later sign-ins are checked locally, then onLogin
        /// runs. A null result shows nothing.
        /// </summary>
        private async System.Threading.Tasks.Task ServerAuth(Users user)
        {
            Dictionary<string, string> post = new Dictionary<string, string>
            {
                { "username", Username },
                { "password", Password }
            };
            HttpContent content = new FormUrlEncodedContent(post);

            var result = await ServerRequest.SendRequest<Models.ServerModel>("serverLogin/", HttpMethod.Post, content);

            if (result != null && result.success)
            {
                user.password = Helper.HashPassword(Password);
                await query.UpdateStaffAsync(user);
                onLogin(user);
            }
            else if (result != null)
                MessageBox.Show(result.message);

        }

        private async void _Login(object obj)
        {
            var ids = await query.GetUserIdsAsync();
            // Sign-in needs a downloaded staff list: no rows or an empty iIdList in the first row
            // stops here.
            if (ids == null || ids.Count <= 0 || string.IsNullOrEmpty(ids[0].iIdList))
            {
                MessageBox.Show("Please download staff from server");
                return;
            }

            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                this.LoginEnable = false;

                var users = await query.UserAuthenticationAsync(Username);
                if (users != null && users.Count>0)
                {
                    // A password is kept here hashed; any other value (none, the server's hash, or
                    // one kept as typed before) is checked by the server, and then kept hashed.
                    if (!Helper.IsPasswordHash(users[0].password))
                    {
                        await ServerAuth(users[0]);
                    }
                    else if (Helper.CheckPassword(Password, users[0].password))
                    {
                        onLogin(users[0]);
                    }
                    else
                        MessageBox.Show("Wrong username and password");

                }
                else
                {
                    MessageBox.Show("Wrong username and password");
                }
                // Re-enabled after every outcome of a started sign-in; an empty username or
                // password never disables it.
                this.LoginEnable = true;
            }
        }

        public string Username
        {
            get { return username; }
            set { this.SetProperty(ref username, value); }
        }

        /// <summary>
        /// Plain property with no change notification, read only when a command runs.
        /// </summary>
        public string Password { get; set; }

        private void onLogin(Users user)
        {
            Helper.User = user;
            Mediator.Notify("GoToSalesView", "SalesViewModel");
            Mediator.Notify("ShowNavigation", "Nil");
        }
    }
}
