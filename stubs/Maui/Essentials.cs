// Stand-in for the parts of Microsoft.Maui.Essentials that the app calls (the served package throws on plain
// .NET). Own code: Preferences persist in one JSON file (KINGDOM_PREFERENCES sets its path), files of
// Resources/Raw open from beside the program, and vibration and opened links are printed.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Microsoft.Maui.Storage
{
    public interface IPreferences
    {
        bool ContainsKey(string key, string sharedName = null);
        T Get<T>(string key, T defaultValue, string sharedName = null);
        void Set<T>(string key, T value, string sharedName = null);
    }

    public static class Preferences
    {
        sealed class FilePreferences : IPreferences
        {
            static string Path => Environment.GetEnvironmentVariable("KINGDOM_PREFERENCES") ??
                System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KingdomOfAztec", "preferences.json");

            static JsonObject Load() => File.Exists(Path) ? JsonNode.Parse(File.ReadAllText(Path)).AsObject() : new JsonObject();

            /// <summary>
            /// sharedName is ignored here, so every name shares one JSON file; MAUI keeps a
            /// separate store for each sharedName.
            /// </summary>
            public bool ContainsKey(string key, string sharedName = null) => Load().ContainsKey(key);

            public T Get<T>(string key, T defaultValue, string sharedName = null) =>
                Load().TryGetPropertyValue(key, out var value) ? value.Deserialize<T>() : defaultValue;

            public void Set<T>(string key, T value, string sharedName = null)
            {
                var all = Load();
                all[key] = JsonSerializer.SerializeToNode(value);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)));
                File.WriteAllText(Path, all.ToJsonString());
            }
        }

        public static IPreferences Default { get; } = new FilePreferences();
    }

    public static class FileSystem
    {
        public static Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    }
}

namespace Microsoft.Maui.Devices
{
    public enum DisplayOrientation { Portrait = 1, Landscape = 2 }

    public static class Vibration
    {
        public static void Vibrate(double duration) => Console.WriteLine($"vibrate {duration} ms");
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public interface IActivityStateManager
    {
        Android.App.Activity GetCurrentActivity();
    }

    public static class ActivityStateManager
    {
        sealed class Manager : IActivityStateManager
        {
            public Android.App.Activity GetCurrentActivity() => Current;
        }

        internal static Android.App.Activity Current;

        public static IActivityStateManager Default { get; } = new Manager();
    }

    public static class Launcher
    {
        public static Task<bool> OpenAsync(string uri)
        {
            Console.WriteLine($"open url: {uri}");
            return Task.FromResult(true);
        }
    }
}
