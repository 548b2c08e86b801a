// Stand-in for Xamarin.Essentials: Platform and the clipboard.
using System.Threading.Tasks;
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        // Nothing to set up here.
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public static class Clipboard
    {
        /// <summary>
        /// Kept in memory only, unlike Xamarin.Essentials, which uses the system clipboard.
        /// </summary>
        static string text;

        public static Task SetTextAsync(string text)
        {
            Clipboard.text = text;
            return Task.CompletedTask;
        }

        public static Task<string> GetTextAsync()
        {
            return Task.FromResult(text);
        }
    }
}
