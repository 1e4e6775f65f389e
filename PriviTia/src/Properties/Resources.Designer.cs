namespace PriviTia.Properties {
    /// <summary>
    ///  Represents a strongly typed resource
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
       /// <summary>
        ///  Returns the cached resource manager associated with this resource
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PriviTia.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///  Overrides the current thread's CurrentUICulture property for all
        ///  resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string ApplicationTitle {
            get {
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string CaptionNews {
            get {
                return ResourceManager.GetString("CaptionNews", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string AlertOk {
            get {
                return ResourceManager.GetString("AlertOk", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string NotificationPlay {
            get {
                return ResourceManager.GetString("NotificationPlay", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string CaptionPodcasts {
            get {
                return ResourceManager.GetString("CaptionPodcasts", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string Template {
            get {
                return ResourceManager.GetString("Template", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string CaptionTours {
            get {
                return ResourceManager.GetString("CaptionTours", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string CaptionTracks {
            get {
                return ResourceManager.GetString("CaptionTracks", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string TemplateYoutube {
            get {
                return ResourceManager.GetString("TemplateYoutube", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string NotificationLiveAlbumTitle {
            get {
                return ResourceManager.GetString("NotificationLiveAlbumTitle", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string NotificationPodcastAlbumTitle {
            get {
                return ResourceManager.GetString("NotificationPodcastAlbumTitle", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string NotificationPause {
            get {
                return ResourceManager.GetString("NotificationPause", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string NotificationBuffering {
            get {
                return ResourceManager.GetString("NotificationBuffering", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized byte[] value for the key
        /// </summary>
        public static byte[] ApplicationBackground {
            get {
                object obj = ResourceManager.GetObject("ApplicationBackground", resourceCulture);
                return ((byte[])(obj));
            }
        }

        /// <summary>
        ///  Returns the localized byte[] value for the key
        /// </summary>
        public static byte[] HeaderBackground {
            get {
                object obj = ResourceManager.GetObject("HeaderBackground", resourceCulture);
                return ((byte[])(obj));
            }
        }

        /// <summary>
        ///  Returns the localized byte[] value for the key
        /// </summary>
        public static byte[] Leather {
            get {
                object obj = ResourceManager.GetObject("Leather", resourceCulture);
                return ((byte[])(obj));
            }
        }

        /// <summary>
        ///  Returns the localized byte[] value for the key
        /// </summary>
        public static byte[] VideoUnknow {
            get {
                object obj = ResourceManager.GetObject("VideoUnknow", resourceCulture);
                return ((byte[])(obj));
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FailHardNewsService {
            get {
                return ResourceManager.GetString("FailHardNewsService", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FailPodcasts {
            get {
                return ResourceManager.GetString("FailPodcasts", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FailRecentTracks {
            get {
                return ResourceManager.GetString("FailRecentTracks", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FailTourDates {
            get {
                return ResourceManager.GetString("FailTourDates", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FailUnspected {
            get {
                return ResourceManager.GetString("FailUnspected", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FormatDuration {
            get {
                return ResourceManager.GetString("FormatDuration", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FormatTime {
            get {
                return ResourceManager.GetString("FormatTime", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string FormatPodcastTime {
            get {
                return ResourceManager.GetString("FormatPodcastTime", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string AdMobId {
            get {
                return ResourceManager.GetString("AdMobId", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string Menu {
            get {
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string Services {
            get {
                return ResourceManager.GetString("Services", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string Streams {
            get {
                return ResourceManager.GetString("Streams", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string AlertCancel {
            get {
                return ResourceManager.GetString("AlertCancel", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string AlertSettings {
            get {
                return ResourceManager.GetString("AlertSettings", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string AlertMenuTitle {
            get {
                return ResourceManager.GetString("AlertMenuTitle", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string AlertQuit {
            get {
                return ResourceManager.GetString("AlertQuit", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string CaptionSettings {
            get {
                return ResourceManager.GetString("CaptionSettings", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string Credits {
            get {
                return ResourceManager.GetString("Credits", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string SettingsAudioSource {
            get {
                return ResourceManager.GetString("SettingsAudioSource", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string SettingsAudioTitle {
            get {
                return ResourceManager.GetString("SettingsAudioTitle", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string SettingsPremiumPass {
            get {
                return ResourceManager.GetString("SettingsPremiumPass", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string SettingsPremiumTitle {
            get {
                return ResourceManager.GetString("SettingsPremiumTitle", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string SettingsPremiumUser {
            get {
                return ResourceManager.GetString("SettingsPremiumUser", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string SettingsNotAuthenticated {
            get {
                return ResourceManager.GetString("SettingsNotAuthenticated", resourceCulture);
            }
        }

        /// <summary>
        ///  Returns the localized string value for the key
        /// </summary>
        public static string SettingsPremiumDenied {
            get {
                return ResourceManager.GetString("SettingsPremiumDenied", resourceCulture);
            }
        }
    }
}
