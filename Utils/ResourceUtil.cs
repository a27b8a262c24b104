using System.Windows;

namespace Utils
{
    public static class ResourceUtil
    {
        /// <summary>
        /// The string that the application's resources hold under the key, or null when they hold
        /// none. Each part ships its strings in a ResourceDictionary that the host merges.
        /// </summary>
        public static string GetString(string key)
        {
            return Application.Current.TryFindResource(key) as string;
        }
    }
}
