using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Prinotix.Models
{
    /// <summary>
    /// One update notice from the server, plus download state and progress for binding.
    /// </summary>
    class VersionModel : Public.BasedNotificationChange
    {
        private int downloadLevel;
        private string downloadInfo;
        private bool download = false;
        private Visibility downloading = Visibility.Collapsed;

        [JsonProperty]
        public string name { get; set; }
        [JsonProperty]
        public string date { get; set; }
        [JsonProperty]
        public string version { get; set; }
        [JsonProperty]
        public string title { get; set; }
        [JsonProperty]
        public string message { get; set; }
        [JsonProperty]
        public string action { get; set; }
        public ICommand ClickedNotice { get; set; }

        public bool Download
        { 
            get => download;
            // Setting Download raises a change for Downloading, then runs change_visibility so
            // both visibility properties follow the new flag.
            set => SetProperty(ref download, value, nameof(Downloading), change_visibility);
        }
        private void change_visibility()
        {
           if (Download == false)
            {
                NotDownloading = Visibility.Visible;
                Downloading = Visibility.Collapsed;
            }
           else
            {
                Downloading = Visibility.Visible;
                NotDownloading = Visibility.Collapsed;
            }
        }
        public int DownloadLevel
        {
            get { return downloadLevel; }
            set { SetProperty(ref downloadLevel, value); }
        }
        public Visibility NotDownloading
        {
            // The getter reads the download flag directly, so the setter only raises the change
            // notice and the assigned value is dropped.
            get => download == false ? Visibility.Visible : Visibility.Collapsed;
            set => OnPropertyChanged(nameof(NotDownloading));
        }
        public Visibility Downloading
        {
            get => downloading;
            set => SetProperty(ref downloading, value, nameof(Downloading));
        }
        public string days
        {
            get
            {
                DateTime dateTimeNow = System.DateTime.Now;
                // Throws if date is null-free but unparsable; a null date converts to
                // DateTime.MinValue, giving a very large day count.
                DateTime dateTimeOlder = System.Convert.ToDateTime(date);
                // Whole days only, truncated: 47 hours gives 1, so anything under 24 hours reads
                // "Few hours ago".
                int days = (dateTimeNow - dateTimeOlder).Days;

                if (days == 0)
                    return "Few hours ago";
                else if (days == 1)
                    return "1 day ago";
                else
                    return days.ToString() + " days ago";
            }
        }
        public string DownloadInfo
        {
            get { return downloadInfo; }
            set { SetProperty(ref downloadInfo, value); }
        }
    }

    /// <summary>
    /// Server response wrapping the list of update notices.
    /// </summary>
    class Versions: ServerModel
    {
        [JsonProperty]
        public List<VersionModel> data { get; set; }
    }
}
