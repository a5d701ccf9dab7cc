using System.IO.IsolatedStorage;
using System.Reflection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AppMarket.Tests
{
    /// <summary>Gives a test its own isolated-storage folder (the phone keeps one store per app).</summary>
    static class IsolatedStore
    {
        public static string UseFresh()
        {
            string dir = Path.Combine(Path.GetTempPath(), "appmarket-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            // .NET keeps the store's root folder once it has read it
            Type helper = typeof(IsolatedStorageFile).Assembly.GetType("System.IO.IsolatedStorage.Helper");
            foreach (FieldInfo f in helper.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (f.FieldType == typeof(string)) f.SetValue(null, null);
            ForgetSettings();
            return dir;
        }

        /// <summary>The settings read so far are forgotten, as when the app's process ends.</summary>
        public static void ForgetSettings()
        {
            IsolatedStorageSettings.Reset();
            // and so does the app's own store helper, once per process
            foreach (string name in new[] { "iso", "set" })
                typeof(Helpers.IsolatedStorageExtention).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }
}
