/*
 * Takes a product key, posts it to the authenticate endpoint and, on a result with data, stores
 * the returned contact and the key, then moves to the security question page through Mediator.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;

namespace Prinotix.ViewModels
{
    class ProductKeyViewModel : BasedNotificationChange, IPageViewModel
    {
        public ICommand AuthenticatePOS { get; set; }

        private string key;

        private bool loginEnable = true;

        public ProductKeyViewModel()
        {
            AuthenticatePOS = new BaseCommand(_AuthenticatePOS);
        }

        public bool LoginEnable
        {
            get => loginEnable;
            set
            {
                SetProperty(ref loginEnable, value);
            }
        }

        public string Key
        {
            get => key;
            set
            {
                SetProperty(ref key, value);
            }
        }

        /// <summary>
        /// An empty key does nothing. The button is disabled for the request and enabled again
        /// whatever the result.
        /// </summary>
        private async void _AuthenticatePOS(dynamic obj)
        {
            if (!string.IsNullOrEmpty(Key))
            {
                LoginEnable = false;
                Dictionary<string, string> post = new Dictionary<string, string>(){
                    { "productkey", Key },
                };

                HttpContent content = new FormUrlEncodedContent(post);
                SettingModel result = await ServerRequest.SendRequest<SettingModel>("authenticate/", HttpMethod.Post, content);
                LoginEnable = true;
                // A null result and an empty data list are both reported as an invalid key.
                if (result != null && result.data != null && result.data.Count > 0)
                {
                    Helper.OurContact = result.data[0];
                    // The stored domain becomes domain and link joined with no separator.
                    Helper.OurContact.domain = Helper.OurContact.domain + Helper.OurContact.link;
                    Helper.ProductKey = Key;
                    Mediator.Notify("GoToSecurityQuestionView", "SecurityQuestionViewModel");
                }
                else
                    MessageBox.Show("Invalid product key");
            }
        }


    }
}
