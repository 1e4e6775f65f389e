/*
 * Keeps user settings in device preferences and the password in secure storage, builds a Basic
 * authorization header from the stored credentials, and picks ad unit ids for the running platform
 * from the AdMobId resource XML.
 */
using PriviTia.Models;
using PriviTia.Properties;
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xamarin.Essentials;

namespace PriviTia
{
    public static class Settings
    {
        internal static RadioStream Source => RadioStreamCollection.Sources[Quality];
        internal static RadioStreamQuality Quality
        {
            // Saved as a number; Standard when unset.
            get => (RadioStreamQuality)Preferences.Get(nameof(Quality), (int)RadioStreamQuality.Standard);
            set => Preferences.Set(nameof(Quality), (byte)value);
        }

        internal static string Username
        {
            get => Preferences.Get(nameof(Username), string.Empty);
            set => Preferences.Set(nameof(Username), value);
        }
        internal static string Password
        {
            // In secure storage; one that an earlier version kept in plain preferences is read
            // until the next login stores the password and removes it.
            get => SecureStorage.GetAsync(nameof(Password)).Result ?? Preferences.Get(nameof(Password), string.Empty);
            set
            {
                // Blocks until the secure write finishes, so the plain copy is removed only after
                // the new one is stored.
                SecureStorage.SetAsync(nameof(Password), value).Wait();
                Preferences.Remove(nameof(Password));
            }
        }
        internal static bool IsAuthenticated
        {
            get => Preferences.Get(nameof(IsAuthenticated), false);
            set => Preferences.Set(nameof(IsAuthenticated), value);
        }
        internal static string GetBasicAuthorizationHeader()
        {
            // Joins as user:pass; only when both are empty is the result ":" and no header
            // returned, so a single empty part still yields a header.
            var credentials = string.Join(":", Username, Password);

            if (credentials == ":")
                return null;

            // For user a and password b, "a:b" encodes as "YTpi", giving "Authorization: Basic
            // YTpi".
            var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            return $"Authorization: Basic {base64}";
        }

        /// <summary>
        /// Returns the text of the Id whose Platform attribute matches the running platform and
        /// whose Type is Application, or null when none does.
        /// </summary>
        public static string GetAdMobAppId() =>
            XDocument.Parse(Resources.AdMobId)
            .Descendants("Id")
            .FirstOrDefault(i => i.Attribute("Platform").Value == DeviceInfo.Platform.ToString() && i.Attribute("Type").Value == "Application")?.Value;

        public static string GetAdMobId()
        {
            // With a debugger attached the Test id is looked up instead of the Banner id.
            var adType = System.Diagnostics.Debugger.IsAttached ? "Test" : "Banner";

            return XDocument.Parse(Resources.AdMobId)
                .Descendants("Id")
                .FirstOrDefault(i => i.Attribute("Platform").Value == DeviceInfo.Platform.ToString() && i.Attribute("Type").Value == adType)?.Value;
        }
    }
}
