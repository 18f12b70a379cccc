/*
 * Backs a password-change page. The bound OldPassword, NewPassword and RepeatPassword values are
 * first checked locally: the old password against the stored hash, and the new one against its
 * repeat. They are then posted as a form to the server route held in Link. If the server reports a
 * positive count, the new hash is written to the local users table and to Helper.User. Reading
 * IsNotOTp while Helper.IsOTP is set fills OldPassword with the OTP and switches Link to the OTP
 * route, so that read must happen before the command runs.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using Prinotix.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Prinotix.ViewModels
{
    class ProfileViewModel : BasedNotificationChange , IPageViewModel
    {
        /// <summary>
        /// Route sent to ServerRequest; only the IsNotOTp getter changes it, and nothing sets it
        /// back to the normal route.
        /// </summary>
        string Link = "changePassword/";
        public Visibility IsNotOTp
        {
            // This getter has side effects: the first read with Helper.IsOTP set uses up the flag,
            // so every later read returns Visible while Link stays on the OTP route.
            get
            {
                if (Helper.IsOTP == true)
                {
                    OldPassword = Helper.OTP;
                    Helper.IsOTP = false;
                    Link = "changePasswordUsingOTP/";
                    return Visibility.Collapsed;
                }
                else return Visibility.Visible;
            }
        }
        private string newPassword;
        private string repeatPassword;
        private string oldPassword;
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        public string OldPassword
        {
            get { return oldPassword; }
            set { SetProperty(ref oldPassword, value); }
        }
        public string RepeatPassword
        {
            get { return repeatPassword; }
            set { SetProperty(ref repeatPassword, value); }
        }
        public string NewPassword
        {
            get { return newPassword; }
            set { SetProperty(ref newPassword, value); }
        }
        /// <summary>
        /// Checks happen in this order: old password against the stored hash, then new against
        /// repeat. Each failure shows its own message and sends nothing.
        /// </summary>
        async void _ChangePassword(object obj)
        {
            if (Helper.CheckPassword(OldPassword, Helper.User.password))
            {
                if (NewPassword == RepeatPassword)
                {
                    Dictionary<string, string> post = new Dictionary<string, string>()
                    {
                        {"oldpassword",OldPassword },
                        {"newpassword", NewPassword},
                        {"user",Helper.User.userId.ToString()}
                    };
                    // LoginEnable is false while the request is out and is set back to true once
                    // the response has been handled.
                    LoginEnable = false;
                    var content = new System.Net.Http.FormUrlEncodedContent(post);
                    var result = await ServerRequest.SendRequest<Authentication>(Link, System.Net.Http.HttpMethod.Post, content);
                    // Success needs a non-null result, success true and data that parses as an
                    // int. For example, data "1" updates the password, "0" shows the failure text,
                    // and any other non-null result shows result.message. A null result shows
                    // nothing.
                    if (result != null && result.success == true && int.TryParse(result.data?.ToString(), out int changed))
                    {
                        if (changed > 0)
                        {
                            var query = new Query();
                            string hashed = Helper.HashPassword(NewPassword);
                            // The stored hash and Helper.User.password are both updated, so a
                            // later CheckPassword on this page compares against the new password.
                            await query.update_table("users", "password", hashed, Helper.User.userId.ToString(), "userId");
                            Helper.User.password = hashed;
                            MessageBox.Show("Password change was successful");
                        }
                        else MessageBox.Show("Failed to change password");
                    }
                    else if (result != null) MessageBox.Show(result.message);
                    LoginEnable = true;
                }
                else MessageBox.Show("Passwords does not match");
            }
            else MessageBox.Show("Wrong password");
        }
        public ICommand ChangePassword { get; set; }
        public ProfileViewModel()
        {
            ChangePassword = new BaseCommand(_ChangePassword);
            Name = Helper.User.name;
        }

        private bool loginEnable = true;
        public bool LoginEnable
        {
            get { return loginEnable; }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (loginEnable != value)
                {
                    loginEnable = value;
                    OnPropertyChanged("LoginEnable");
                }
            }
        }
    }
}
