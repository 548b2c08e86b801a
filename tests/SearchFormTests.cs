/*
 * Tests SearchForm on its own: Open starts it with a password and a member list passed as Intent
 * extras, so no server is needed, and first resets the phone's static task, dialer and lock-screen
 * setting. Search taps the search box, sets its text and taps the search button, and Rows reads
 * one field from each row of the results list. Phone, the clipboard and the default web proxy are
 * static and shared with DownloadTests, which is why the assembly turns off test parallelization.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALSAVIK.Tests
{
    // SearchForm as the stand-in starts it, with a member list as the server sends it.
    public class SearchFormTests
    {
        /// <summary>
        /// Shaped like the server's answer: each member's contacts sit in one string joined by |||,
        /// and one member's mobile is Unavailable with no contacts.
        /// </summary>
        const string MemberList = "<members>"
            + "<member><fullName>John Smith</fullName><mobile>0412</mobile><emergencyContact>Mary 0413|||Peter 0414</emergencyContact></member>"
            + "<member><fullName>Carla Jones</fullName><mobile>0421</mobile><emergencyContact>Dan 0422</emergencyContact></member>"
            + "<member><fullName>Lee SMITHSON</fullName><mobile>Unavailable</mobile><emergencyContact></emergencyContact></member>"
            + "</members>";

        static SearchForm Open(bool secureLockScreen = false)
        {
            // Phone's state is static, so leftovers from an earlier test are cleared here.
            Phone.Task.Clear();
            Phone.Dialer = null;
            Phone.SecureLockScreen = secureLockScreen;
            Intent intent = new Intent(null, typeof(SearchForm));
            intent.PutExtra("Password", "Secret123");
            intent.PutExtra("MemberList", MemberList);
            Phone.Start(intent);
            return (SearchForm)Phone.Top;
        }

        static T View<T>(Activity screen, int id) where T : View
        {
            return screen.FindViewById<T>(id);
        }

        static void Search(SearchForm form, string text)
        {
            Phone.Tap(View<EditText>(form, Resource.Id.searchBox));
            View<EditText>(form, Resource.Id.searchBox).Text = text;
            Phone.Tap(View<Button>(form, Resource.Id.searchButton));
        }

        static string[] Rows(SearchForm form, int id)
        {
            ListView list = View<ListView>(form, Resource.Id.resultsView);
            // One entry for each row, so an empty list gives an empty array.
            return Enumerable.Range(0, list.ChildCount).Select(row => list.GetChildAt(row).FindViewById<TextView>(id).Text).ToArray();
        }

        [Fact]
        public void SearchListsMatchingNamesCaseIgnoredWithTheirEmergencyContacts()
        {
            SearchForm form = Open();
            // sMi matches Smith and SMITHSON with case ignored, but not Carla Jones; the |||
            // separators come out as line breaks.
            Search(form, "sMi");
            Assert.Equal(new[] { "John Smith", "Lee SMITHSON" }, Rows(form, Resource.Id.sName));
            Assert.Equal(new[] { "0412", "Unavailable" }, Rows(form, Resource.Id.sMobile));
            Assert.Equal("Mary 0413\nPeter 0414", Rows(form, Resource.Id.sEmergency)[0]);
        }

        /// <summary>
        /// Two characters are below the minimum of three, and xyz is in no name.
        /// </summary>
        [Theory]
        [InlineData("sm", "You must provide at least three characters to search for")]
        [InlineData("xyz", "No match found")]
        public void SearchWithNoResultSaysWhy(string text, string problem)
        {
            SearchForm form = Open();
            Search(form, text);
            Assert.Equal(problem, View<TextView>(form, Resource.Id.problem).Text);
            Assert.Empty(Rows(form, Resource.Id.sName));
        }

        [Fact]
        public void EnterInTheSearchBoxSearches()
        {
            SearchForm form = Open();
            View<EditText>(form, Resource.Id.searchBox).Text = "jones";
            // No tap comes first: the enter goes to the field focused when the screen was built,
            // the first EditText of its layout, which must be the search box.
            Phone.Key(Keycode.Enter);
            Assert.Equal(new[] { "Carla Jones" }, Rows(form, Resource.Id.sName));
        }

        [Fact]
        public async Task TappingANumberCopiesItAndDialsItUnlessUnavailable()
        {
            SearchForm form = Open();
            Search(form, "smi");
            ListView list = View<ListView>(form, Resource.Id.resultsView);
            TextView unavailable = list.GetChildAt(1).FindViewById<TextView>(Resource.Id.sMobile);
            TextView number = list.GetChildAt(0).FindViewById<TextView>(Resource.Id.sMobile);
            // An Unavailable mobile and a dialable number get different colours, checked as exact
            // ARGB values.
            Assert.Equal(unchecked((int)0xFF000000), unavailable.TextColor.Argb);
            Assert.Equal(unchecked((int)0xFF009FDA), number.TextColor.Argb);

            // Every tap copies the text, but only a real number opens the dialer, with a tel:
            // address.
            Phone.Tap(unavailable);
            Assert.Equal("Unavailable", await Clipboard.GetTextAsync());
            Assert.Null(Phone.Dialer);

            Phone.Tap(number);
            Assert.Equal("0412", await Clipboard.GetTextAsync());
            Assert.Equal("tel:0412", Phone.Dialer);
        }

        [Fact]
        public void LeavingTheAppAsksForThePasswordBeforeSearchingAgain()
        {
            SearchForm form = Open();
            Search(form, "smi");
            // Home stops the form, and without a secure lock screen it turns into a password
            // prompt and drops the results.
            Phone.Home();
            Assert.Equal("Validate", View<Button>(form, Resource.Id.searchButton).Text);
            Assert.Equal("Enter password", View<EditText>(form, Resource.Id.searchBox).Hint);
            Assert.Empty(Rows(form, Resource.Id.sName));

            // Empty, wrong and right passwords in turn; only the right one brings the search back.
            Search(form, "");
            Assert.Equal("You must re-enter your password", View<TextView>(form, Resource.Id.problem).Text);
            Search(form, "smi");
            Assert.Equal("The password you entered is incorrect", View<TextView>(form, Resource.Id.problem).Text);
            Assert.Empty(Rows(form, Resource.Id.sName));
            Search(form, "Secret123");
            Assert.Equal("Search", View<Button>(form, Resource.Id.searchButton).Text);
            Search(form, "smi");
            Assert.Equal(2, Rows(form, Resource.Id.sName).Length);
        }

        [Fact]
        public void ASecureLockScreenNeedsNoPassword()
        {
            // With a secure lock screen, Home leaves the form searching and keeps the results in
            // place.
            SearchForm form = Open(secureLockScreen: true);
            Search(form, "smi");
            Phone.Home();
            Assert.Equal("Search", View<Button>(form, Resource.Id.searchButton).Text);
            Assert.Equal(2, Rows(form, Resource.Id.sName).Length);
        }

        [Fact]
        public void TheFirstExitOrBackOnlyWarns()
        {
            const string Warning = "Press Exit or Back again to shut down.\nThis will lose all the data you have downloaded.";
            SearchForm form = Open();
            // The first press of the button with id search only shows the warning.
            Phone.Tap(View<Button>(form, Resource.Id.search));
            Assert.Equal(Warning, View<TextView>(form, Resource.Id.problem).Text);

            form = Open();
            // Back is taken by the focused view, so it shows the same warning and keeps the form
            // on top, because Phone.Key finishes the screen only on an unhandled Back.
            Phone.Key(Keycode.Back);
            Assert.Equal(Warning, View<TextView>(form, Resource.Id.problem).Text);
            Assert.Same(form, Phone.Top);
        }
    }
}
