/*
 * Runs a two-step password reset by phone. resetPassword and resendCode call forgot_action, which
 * looks up the local user, stores it in Helper.User and asks the server to send a code; a
 * "confirm" reply hides the request panel and shows the verify panel. verifyCode then posts the
 * phone and code, and on success stores the code as the user's new hashed password locally and
 * opens the profile view. verifyCode relies on forgot_action having set Helper.User first.
 */
using Prinotix.Public;
using Prinotix.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Prinotix.ViewModels
{
    class ForgotPasswordViewModel : BasedNotificationChange, IPageViewModel
    {
        /// <summary>
        /// The two panels are toggled opposite each other; the request panel is visible first.
        /// </summary>
        private Visibility verifyForgotPassword = Visibility.Collapsed, requestPasswordReset = Visibility.Visible;
        public Visibility VerifyForgotPassword
        {
            get { return verifyForgotPassword; }
            set { this.SetProperty(ref verifyForgotPassword, value); }
        }

        public Visibility RequestPasswordReset
        {
            get { return requestPasswordReset; }
            set { this.SetProperty(ref requestPasswordReset, value); }
        }

        public ICommand ResetPassword { get; set; }
        public ICommand VerifyCode { get; set; }
        public ICommand ResendCode { get; set; }
        public ICommand GotoLogin { get; set; }

        private string code;
        private string phone;

        /// <summary>
        /// Bound flag that is false while a request is in flight, so the view can disable its
        /// inputs.
        /// </summary>
        private bool loginEnable = true;
        private Query query = new Query();
        public ForgotPasswordViewModel()
        {
            ResetPassword = new BaseCommand(resetPassword);
            VerifyCode = new BaseCommand(verifyCode);
            ResendCode = new BaseCommand(resendCode);
            GotoLogin = new BaseCommand(gotoLogin);
        }

        private void gotoLogin(object obj)
        {
            Mediator.Notify("GoToLoginView", "LoginViewModel");
        }

        private async void resendCode(object obj)
        {
            // Resending skips the panel switch and shows a notice instead.
            await forgot_action(Phone, true);
        }

        private async void verifyCode(object obj)
        {
            // An empty code does nothing, and a null result gives no message.
            if (!string.IsNullOrEmpty(Code))
            {
                this.LoginEnable = false;

                Dictionary<string, string> post = new Dictionary<string, string>
                {
                    { "phone", Phone },
                    { "otp", Code }
                };
                HttpContent content = new FormUrlEncodedContent(post);

                var result = await ServerRequest.SendRequest<Models.ServerModel>("otp_login/", HttpMethod.Post, content);
                // Restored before the result is checked, so a failure leaves the form usable.
                this.LoginEnable = true;
                if (result != null && result.success)
                {
                    Helper.OTP = Code;
                    Helper.IsOTP = true;
                    // The code becomes the password in hashed form, both in Helper.User and in the
                    // users row matching userId, so a later local sign-in can check it.
                    Helper.User.password = Helper.HashPassword(Code);
                    await query.update_table("users", "password", Helper.User.password, Helper.User.userId.ToString(), "userId");
                    Mediator.Notify("GoToProfileView", "ProfileViewModel");
                    Mediator.Notify("ShowNavigation", "Nil");
                }
                else if (result != null)
                    MessageBox.Show(result.message);
            }
        }

        public async Task forgot_action(string phone, bool resend = false)
        {
            this.LoginEnable = false;
            var users = await query.UserAuthenticationAsync(phone);
            // Only the first matching user is used; none found shows a message and sends no
            // request.
            if (users != null && users.Count > 0)
            {
                Helper.User = users[0];
                Dictionary<string, string> post = new Dictionary<string, string>
                {
                    { "phone", phone }
                };
                HttpContent content = new FormUrlEncodedContent(post);

                var result = await ServerRequest.SendRequest<Models.ServerModel>("forgotPassword/", HttpMethod.Post, content);

                if (result != null && result.success)
                {
                    if (!resend)
                    {
                        // Only the exact reply "confirm" moves to the verify panel; any other
                        // success message is just shown.
                        if (result.message == "confirm")
                        {
                            VerifyForgotPassword = Visibility.Visible;
                            RequestPasswordReset = Visibility.Collapsed;
                        }
                        else
                            MessageBox.Show(result.message);
                    }
                    else
                        MessageBox.Show("Code has been sent to your email address");

                }
                else if (result != null)
                    MessageBox.Show(result.message);
            }
            else
                MessageBox.Show("Email not found in this account");

            // Reached on every path that finishes normally, re-enabling the form.
            this.LoginEnable = true;
        }

        private async void resetPassword(object obj)
        {
            if (!string.IsNullOrEmpty(Phone))
            {
                await forgot_action(Phone);
            }
        }

        public bool LoginEnable
        {
            get { return loginEnable; }
            set { this.SetProperty(ref loginEnable, value); }
        }


        public string Code
        {
            get { return code; }
            set { this.SetProperty(ref code, value); }
        }

        public string Phone
        {
            get { return phone; }
            set { this.SetProperty(ref phone, value); }
        }
    }
}
