using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;

namespace Prinotix.ViewModels
{
    /// <summary>
    /// Shown when the stored token is invalid: a new token is checked by the server and, once
    /// accepted, stored with the status active before the login page opens.
    /// </summary>
    class TokenViewModel : BasedNotificationChange, IPageViewModel
    {
        public ICommand SendToken { get; set; }

        private string token;
        private bool loginEnable = true;
        private Query query = new Query();

        public TokenViewModel()
        {
            SendToken = new BaseCommand(sendToken);
        }

        public string Token
        {
            get => token;
            set => SetProperty(ref token, value);
        }

        public bool LoginEnable
        {
            get => loginEnable;
            set => SetProperty(ref loginEnable, value);
        }

        private async void sendToken(object obj)
        {
            if (string.IsNullOrEmpty(Token))
                return;

            LoginEnable = false;
            Dictionary<string, string> post = new Dictionary<string, string> { { "token", Token } };
            ServerModel result = await ServerRequest.SendRequest<ServerModel>("token/", HttpMethod.Post, new FormUrlEncodedContent(post));
            // The button comes back before the reply is checked, so a refused token can be
            // corrected and resent.
            LoginEnable = true;
            if (result == null || !result.success)
            {
                MessageBox.Show(result?.message ?? "Unable to reach the server");
                return;
            }

            // Helper.SystemSettings must be loaded; its ID is the key of the Contact row.
            string id = Helper.SystemSettings.ID.ToString();
            // The token and status are stored first, then the settings in memory are changed. The
            // next IsActive call then sends the new token.
            await query.update_table("Contact", "token", Token, id, "ID");
            await query.update_table("Contact", "status", "active", id, "ID");
            Helper.SystemSettings.token = Token;
            Helper.SystemSettings.status = "active";
            Mediator.Notify("GoToLoginView", "LoginViewModel");
        }
    }
}
