using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using Prinotix.Models;
using Prinotix.Services;

namespace Prinotix.Public
{
    /// <summary>
    /// What the whole program shares: the shop's settings, the staff logged in, and the formats
    /// used on screens and receipts.
    /// </summary>
    static class Helper
    {
        public static Settings SystemSettings { get; set; }
        public static Contact OurContact { get; set; }
        public static Users User { get; set; }
        public static string OTP { get; set; }
        public static bool IsOTP { get; set; }
        public static string ProductKey { get; set; }
        public static int SerialNumber { get; set; }
        public static List<OnlineCustomer> OnlineCustomers { get; set; }

        /// <summary>
        /// 1250 gives "₦1,250.00".
        /// </summary>
        public static string CurrencyFormat(this double amount)
        {
            return amount.ToString("₦#,##0.00;-₦#,##0.00", CultureInfo.InvariantCulture);
        }

        public static string Capitalize(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// paid includes the discount, as the sale stores it, so the amount paid shown is paid
        /// less the discount and the balance is total less paid.
        /// </summary>
        public static string gettotalinfo(double total, double discount, double paid)
        {
            return string.Format("Total: {0}  Discount: {1}  Paid: {2}  Balance: {3}",
                total.CurrencyFormat(), discount.CurrencyFormat(), (paid - discount).CurrencyFormat(), (total - paid).CurrencyFormat());
        }

        /// <summary>
        /// A staff password as the local store keeps it: "salt:hash", a random 16-byte salt and
        /// the PBKDF2-SHA256 hash of the password with it, both in base64, 49 characters in all.
        /// </summary>
        public static string HashPassword(string password, byte[] salt = null)
        {
            salt = salt ?? RandomNumberGenerator.GetBytes(16);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password ?? "", salt, 100000, HashAlgorithmName.SHA256, 16);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash);
        }

        /// <summary>
        /// The salt of a password kept by HashPassword; null for any other value: none, the
        /// server's hash, or a password kept as typed before passwords were hashed.
        /// </summary>
        private static byte[] PasswordSalt(string stored)
        {
            byte[] salt = new byte[16];
            return stored?.Length == 49 && stored[24] == ':' && Convert.TryFromBase64String(stored.Substring(0, 24), salt, out int length) && length == 16 ? salt : null;
        }

        public static bool IsPasswordHash(string stored)
        {
            return PasswordSalt(stored) != null;
        }

        /// <summary>
        /// True when stored is HashPassword's form of password.
        /// </summary>
        public static bool CheckPassword(string password, string stored)
        {
            byte[] salt = PasswordSalt(stored);
            return salt != null && HashPassword(password, salt) == stored;
        }

        public static string GetSelectedDate(string date)
        {
            try
            {
                return DateTime.Parse(date.Trim()).ToString("yyyy-MM-dd");
            }
            catch
            {
                return DateTime.Now.ToString("yyyy-MM-dd");
            }
        }

        public static BitmapImage load_image(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;
            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(data))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The next upload falls due a week after today's. The Contact row is updated by its ID,
        /// since SystemSettings is a Settings, which sqlite-net would map to a table of its own.
        /// </summary>
        public static void SetUploadDate()
        {
            SystemSettings.lastuploaddate = DateTime.Now.ToString("yyyy-MM-dd");
            SystemSettings.nextuploaddate = DateTime.Now.AddDays(7).ToString("yyyy-MM-dd");
            Query query = new Query();
            query.update_table("Contact", "lastuploaddate", SystemSettings.lastuploaddate, SystemSettings.ID.ToString(), "ID").SafeFireAndForget();
            query.update_table("Contact", "nextuploaddate", SystemSettings.nextuploaddate, SystemSettings.ID.ToString(), "ID").SafeFireAndForget();
        }
    }
}
