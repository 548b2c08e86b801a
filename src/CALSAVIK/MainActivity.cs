/*
 * A login screen collects a username and password, checks for a network connection and that
 * neither field is blank, then hands the views to a background task that posts both values as a
 * form to a fixed address. The task parses the reply as XML. A failed request, a parse failure or
 * a root whose first child is an error element becomes a message in the problem view. A good reply
 * starts the SearchForm activity, carrying the password and the raw reply text.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Web;
using System.Net.Cache;

using Android.App;
using Android.Widget;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Xamarin.Essentials;

namespace CALSAVIK
{
    [Activity(Label = "CALSAVIK", Theme = "@style/AppTheme", MainLauncher = true)]
    public class MainActivity : AppCompatActivity
    {
        /// <summary>
        /// Set only by the exit button, so OnDestroy kills the process after a user-requested exit
        /// and not when the activity is destroyed for any other reason.
        /// </summary>
        bool isShuttingDown;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Xamarin.Essentials must be initialised with the activity before its APIs are used.
            Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.main_layout);

            EditText userName = FindViewById<EditText>(Resource.Id.userName);
            EditText password = FindViewById<EditText>(Resource.Id.password);
            TextView problem = FindViewById<TextView>(Resource.Id.problem);
            Button downloadButton = FindViewById<Button>(Resource.Id.downloadButton);
            Button exitButton = FindViewById<Button>(Resource.Id.exitButton);

            // Each failed check re-enables the button and returns. When all checks pass, the
            // button stays disabled until LoginTask's OnPostExecute re-enables it.
            downloadButton.Click += delegate {
                var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)this.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(password.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                inputMethodManager.HideSoftInputFromWindow(userName.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.None);
                problem.Text = "Working on it";
                downloadButton.Enabled = false;
                var connectivityManager = (Android.Net.ConnectivityManager)this.GetSystemService(Context.ConnectivityService);
                Android.Net.NetworkInfo networkInfo = connectivityManager.ActiveNetworkInfo;
                // A null ActiveNetworkInfo means there is no default network at all.
                if (networkInfo == null || !networkInfo.IsConnected)
                {
                    problem.Text = "You do not appear to be connected to the internet";
                    downloadButton.Enabled = true;
                    return;
                }
                if (string.IsNullOrWhiteSpace(userName.Text))
                {
                    problem.Text = "You must enter a username";
                    userName.RequestFocus();
                    downloadButton.Enabled = true;
                    return;
                }
                if (string.IsNullOrWhiteSpace(password.Text))
                {
                    problem.Text = "You must enter a password";
                    password.RequestFocus();
                    downloadButton.Enabled = true;
                    return;
                }
                // The task receives the views themselves. It reads their text while running and
                // writes its outcome back to them.
                new LoginTask(this, userName, password, problem, downloadButton).Execute();
            };

            // Only an Enter key-down submits, as if the button were tapped. Every other key, and
            // the Enter key-up, stays unhandled so the EditText still processes it.
            password.KeyPress += (object sender, Android.Views.View.KeyEventArgs e) =>
            {
                e.Handled = false;
                if (e.Event.Action == Android.Views.KeyEventActions.Down && e.KeyCode == Android.Views.Keycode.Enter)
                {
                    downloadButton.PerformClick();
                    e.Handled = true;
                }
            };

            exitButton.Click += delegate {
                isShuttingDown = true;
                FinishAffinity();
            };
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Killing the process ends the whole app rather than just the finished activity stack.
            if (isShuttingDown)
            {
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }
        }
    }

    /// <summary>
    /// DoInBackground records any failure in problemMessage and returns null. OnPostExecute then
    /// either shows that message or, for a non-null result, opens the next screen with it.
    /// </summary>
    public class LoginTask : Android.OS.AsyncTask
    {
        Context context;
        EditText userName, password;
        TextView problem;
        Button downloadButton;
        /// <summary>
        /// Written only by DoInBackground just before it returns null, and read by OnPostExecute
        /// only when the result is null.
        /// </summary>
        string problemMessage;

        public LoginTask (Context Context, EditText UserName, EditText Password, TextView Problem, Button DownloadButton)
        {
            context = Context;
            userName = UserName;
            password = Password;
            problem = Problem;
            downloadButton = DownloadButton;
        }

        protected override Java.Lang.Object DoInBackground (params Java.Lang.Object[] @params)
        {
            WebRequest webRequest;
            try {
                webRequest = WebRequest.Create(@"http://members.example/list-emergency-contacts.php");
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
            } catch (Exception e) {
                problemMessage = "Problem making internet request.\nDiagnostic: " + e.Message;
                return null;
            }
            // Bypassing the cache makes every attempt reach the server instead of reusing an
            // earlier reply.
            webRequest.CachePolicy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
            string responseText;
            try {
                using (StreamWriter form = new StreamWriter(webRequest.GetRequestStream())) {
                    // Both values are URL-encoded so characters such as & or = cannot split the
                    // form body. For example, a password of a&b is sent as a%26b.
                    form.Write(string.Format("pwd={0}&user={1}", HttpUtility.UrlEncode(password.Text), HttpUtility.UrlEncode(userName.Text)));
                }
                WebResponse webResponse = webRequest.GetResponse();
                Stream dataStream = webResponse.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                responseText = reader.ReadToEnd();
                webResponse.Close();
            } catch (Exception e) {
                problemMessage = "Problem getting member data.\nDiagnostic: " + e.Message;
                return null;
            }
            XmlDocument responseDocument = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities that the reply
            // refers to.
            responseDocument.XmlResolver = null;
            try {
                responseDocument.LoadXml(responseText);
            } catch (Exception e) {
                problemMessage = "Retrieved member data is invalid.\nDiagnostic: " + e.Message;
                return null;
            }
            // The server signals failure with an element named error as the root's first child,
            // and its text is shown verbatim. LoadXml has already rejected replies without a root
            // element, so DocumentElement is not null here.
            if (responseDocument.DocumentElement.FirstChild != null && responseDocument.DocumentElement.FirstChild.Name == "error") {
                problemMessage = responseDocument.DocumentElement.FirstChild.InnerText;
                return null;
            }
            // The string converts implicitly to Java.Lang.Object, and OnPostExecute recovers it
            // with ToString.
            return responseText;
        }

        protected override void OnPostExecute (Java.Lang.Object result)
        {
            // The button is re-enabled on both outcomes so the user can retry after an error.
            downloadButton.Enabled = true;
            if (result == null) {
                problem.Text = problemMessage;
            }
            else {
                base.OnPostExecute(result);
                problem.Text = "";
                Intent downloadActivity = new Intent(context, typeof(SearchForm));
                downloadActivity.PutExtra("Password", password.Text);
                downloadActivity.PutExtra("MemberList", result.ToString());
                context.StartActivity(downloadActivity);
            }
        }
    }
}
