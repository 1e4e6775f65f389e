// Stand-in for Xamarin.Essentials (only the members this app calls): the served 1.8.1 throws
// NotImplementedInReferenceAssemblyException off-device. Preferences last in a file, SecureStorage
// keeps its values there encrypted with a key in a file beside it (standing in for Android's key
// store), the main thread is Xamarin.Forms' own, and what a phone would open or share is written to
// standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object gate = new object();

        /// <summary>The file under the user's local application data; PRIVITIA_PREFERENCES overrides it.</summary>
        public static string FilePath { get; set; } =
            Environment.GetEnvironmentVariable("PRIVITIA_PREFERENCES") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PriviTia", "preferences.xml");

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;
        public static int Get(string key, int defaultValue) => int.TryParse(Read(key), out var v) ? v : defaultValue;
        public static bool Get(string key, bool defaultValue) => bool.TryParse(Read(key), out var v) ? v : defaultValue;

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value.ToString());
        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Remove(string key) => Write(key, null);

        public static void Clear()
        {
            lock (gate)
                if (File.Exists(FilePath))
                    File.Delete(FilePath);
        }

        static Dictionary<string, string> Load() =>
            File.Exists(FilePath)
                ? XDocument.Load(FilePath).Root.Elements("Item").ToDictionary(e => (string)e.Attribute("Key"), e => e.Value)
                : new Dictionary<string, string>();

        static string Read(string key)
        {
            lock (gate)
                return Load().TryGetValue(key, out var value) ? value : null;
        }

        static void Write(string key, string value)
        {
            lock (gate)
            {
                var items = Load();
                if (value is null) items.Remove(key); else items[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                new XDocument(new XElement("Preferences", items.Select(i => new XElement("Item", new XAttribute("Key", i.Key), i.Value)))).Save(FilePath);
            }
        }
    }

    /// <summary>
    /// Each value AES-encrypted under a random IV and kept in Preferences under "SecureStorage."
    /// and its key; the AES key is made once and kept in a file beside the preferences, named as
    /// they are with ".key".
    /// </summary>
    public static class SecureStorage
    {
        const string Prefix = "SecureStorage.";
        static readonly object gate = new object();

        public static Task<string> GetAsync(string key)
        {
            var stored = Preferences.Get(Prefix + key, null);
            if (stored is null)
                return Task.FromResult<string>(null);
            var data = Convert.FromBase64String(stored);
            using var aes = Aes.Create();
            aes.Key = Key();
            aes.IV = data.Take(16).ToArray();
            return Task.FromResult(Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16)));
        }

        public static Task SetAsync(string key, string value)
        {
            var plain = Encoding.UTF8.GetBytes(value ?? throw new ArgumentNullException(nameof(value)));
            using var aes = Aes.Create();
            aes.Key = Key();
            aes.GenerateIV();
            Preferences.Set(Prefix + key, Convert.ToBase64String(aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray()));
            return Task.CompletedTask;
        }

        static byte[] Key()
        {
            var path = Path.ChangeExtension(Preferences.FilePath, ".key");
            lock (gate)
            {
                if (!File.Exists(path))
                {
                    using var aes = Aes.Create();
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, aes.Key);
                }
                return File.ReadAllBytes(path);
            }
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public readonly struct DevicePlatform
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;
        public static DevicePlatform Android { get; } = new DevicePlatform(nameof(Android));
        public override string ToString() => name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>This app runs on its Android head.</summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine($"[browser] {uri}");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri?.ToString());
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[share] {request.Title} | {request.Text} | {request.Uri}");
            return Task.CompletedTask;
        }
    }
}
