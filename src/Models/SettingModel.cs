using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Prinotix.Models
{
    /// <summary>
    /// Server response whose data holds shop settings as Contact records.
    /// </summary>
    class SettingModel : ServerModel
    {
        [JsonProperty]
        public List<Contact> data { get; set; }
    }

    /// <summary>
    /// Contact with display helpers; any value above zero counts as enabled.
    /// </summary>
    class Settings : Contact
    {
        public BitmapImage ImgSrc { get; set; }
        public BitmapImage BannerSource { get; set; }

        public string AllowReturn
        {
            get
            {
                // allowreturn 3 shows "After 3 day(s)"; zero or negative shows "No".
                if (allowreturn > 0)
                    return String.Format("After {0} day(s)", allowreturn);
                else
                    return "No";
            }
        }

        public SolidColorBrush BorederColor
        {
            // A new brush is built on each read.
            get => allowPriceInput > 0 ? new SolidColorBrush(Colors.Silver) : new SolidColorBrush(Colors.Transparent);
        }

        public bool AllowPriceInput
        {
            // Inverted: the flag being above zero makes this false.
            get => allowPriceInput > 0 ? false : true;
        }

        public Visibility AllowPartPayment
        {
            get => allowPartPayment > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public string UseMiscellaneous
         {
            get
            {
                if (useMiscellaneous > 0)
                    return "Yes";
                else
                    return "No";
            }
        }    
    }
}
