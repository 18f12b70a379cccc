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
    /// After the key is accepted: the answer to the shop's security question is sent with the key,
    /// and the token the server returns is stored with the shop's contact before the first
    /// download.
    /// </summary>
    class SecurityQuestionViewModel : BasedNotificationChange, IPageViewModel
    {
        public ICommand SendAnswer { get; set; }

        private string answer;
        private bool loginEnable = true;
        private Query query = new Query();

        public SecurityQuestionViewModel()
        {
            SendAnswer = new BaseCommand(sendAnswer);
        }

        public string Question => Helper.OurContact?.question;

        public string Answer
        {
            get => answer;
            set => SetProperty(ref answer, value);
        }

        public bool LoginEnable
        {
            get => loginEnable;
            set => SetProperty(ref loginEnable, value);
        }

        private async void sendAnswer(object obj)
        {
            if (string.IsNullOrEmpty(Answer))
                return;

            // The button is disabled only while the request is out, and is enabled again before
            // the reply is checked, so a failure can be retried.
            LoginEnable = false;
            Dictionary<string, string> post = new Dictionary<string, string>
            {
                { "productkey", Helper.ProductKey },
                { "answer", Answer }
            };
            SecurityQuestionData result = await ServerRequest.SendRequest<SecurityQuestionData>("securityQuestion/", HttpMethod.Post, new FormUrlEncodedContent(post));
            LoginEnable = true;
            // A success with no data is treated as a failure, and the server's message is shown.
            if (result == null || !result.success || result.data == null || result.data.Count == 0)
            {
                MessageBox.Show(result?.message ?? "Unable to reach the server");
                return;
            }

            // Helper.OurContact must already be set by the key check; the contact is changed in
            // place.
            Contact contact = Helper.OurContact;
            contact.token = result.data[0].token;
            contact.status = "active";
            if (!string.IsNullOrEmpty(contact.picture))
            {
                // If the logo cannot be fetched, the contact is saved without a Logo and the flow
                // continues.
                try
                {
                    using (HttpClient client = new HttpClient())
                        contact.Logo = await client.GetByteArrayAsync(contact.picture);
                }
                catch { }
            }
            await query.SaveContactAsync(contact);

            // At least one settings row is assumed to exist once the contact is saved.
            List<Settings> settings = await query.GetSettingsAsync();
            settings[0].ImgSrc = Helper.load_image(settings[0].Logo);
            Helper.SystemSettings = settings[0];
            Mediator.Notify("GoToBusyDownloaderView", "BusyDownloaderViewModel");
        }
    }
}
