/*
 * Parses a member list passed in as XML into contacts, then lets the user search them by name and
 * dial or copy a member's number. The activity reads a password and the XML from its launching
 * intent, keeps the parsed contacts in a list captured by the button handlers, and shows matches
 * through resultListAdapter. Tapping a number makes the adapter raise OnMakeCall, which the
 * activity turns into a dial intent. When the device has no secure lock screen, OnStop puts the
 * screen back into password mode, marked by a non-empty text box Hint. Exiting takes two presses
 * of Back or the shutdown button, and the process is then killed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using System;
using System.Xml;
using Xamarin.Essentials;

namespace CALSAVIK
{
    [Activity(Label = "Search contacts", Theme = "@style/AppTheme", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SearchForm : Activity
    {
        /// <summary>
        /// Compared against the text box while the screen is in password mode.
        /// </summary>
        private String password;
        private String memberListRaw;
        private ListView resultsView;
        /// <summary>
        /// Set by the first Back or shutdown press so that the second press exits. Any search
        /// button click clears it, which cancels a pending exit.
        /// </summary>
        private bool isShuttingDown;
        /// <summary>
        /// Set only on the confirming second press, and read in OnDestroy to decide whether to kill
        /// the process.
        /// </summary>
        private bool isReallyShuttingDown;
        /// <summary>
        /// When true, OnStop leaves the screen as it is and does not ask for the password again.
        /// </summary>
        private bool isDeviceProtected;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // IsDeviceSecure is tried first. If reading it throws, IsKeyguardSecure is tried. If
            // that also throws, the device counts as unprotected, so every stop re-locks the
            // search.
            try
            {
                KeyguardManager keyguardManager = (KeyguardManager)GetSystemService(Context.KeyguardService);
                this.isDeviceProtected = keyguardManager.IsDeviceSecure;
            }
            catch
            {
                try
                {
                    KeyguardManager keyguardManager = (KeyguardManager)GetSystemService(Context.KeyguardService);
                    this.isDeviceProtected = keyguardManager.IsKeyguardSecure;
                }
                catch
                {
                    this.isDeviceProtected = false;
                }
            }
            // Both extras are expected to be present. There is no null check before the XML is
            // parsed.
            this.password = this.Intent.Extras.GetString("Password");
            this.memberListRaw = this.Intent.Extras.GetString("MemberList");

            // Now build usable XML list
            //
            XmlDocument itemsDoc = new XmlDocument();
            // With no resolver, the parser does not fetch external resources that the XML refers
            // to.
            itemsDoc.XmlResolver = null;

            itemsDoc.LoadXml(this.memberListRaw);

            List<Contact> contactList = new List<Contact>();

            // Each child of the root element is one member and must have fullName, mobile and
            // emergencyContact children. In the emergency text, "|||" becomes a newline and each
            // doubled newline is then collapsed once, so "A||||||B" becomes "A\n\nB" and then
            // "A\nB".
            foreach (XmlNode item in itemsDoc.DocumentElement.ChildNodes)
            {
                // Prepare the data line
                //
                Contact contact = new Contact()
                {
                    Name = item.SelectSingleNode("fullName").InnerText,
                    MobileNumber = item.SelectSingleNode("mobile").InnerText,
                    EmergencyContact = item.SelectSingleNode("emergencyContact").InnerText.Replace("|||", "\n").Replace("\n\n", "\n")
                };


                contactList.Add(contact);
            }

            SetContentView(Resource.Layout.searchLayout);

            EditText textBox = FindViewById<EditText>(Resource.Id.searchBox);
            TextView problem = FindViewById<TextView>(Resource.Id.problem);
            resultsView = FindViewById<ListView>(Resource.Id.resultsView);

            Button searchButton = FindViewById<Button>(Resource.Id.searchButton);

            // On a secured device the screen starts directly in search mode. The empty Hint is
            // what lets the button handler skip password checking.
            if (isDeviceProtected)
            {
                TextView searchTitle = FindViewById<TextView>(Resource.Id.searchTitle);
                searchButton.Text = "Search";
                searchTitle.Text = "Enter three or more characters and press Search to search for matching members - case is ignored...";
                textBox.Text = string.Empty;
                textBox.Hint = string.Empty;
                textBox.InputType = Android.Text.InputTypes.ClassText;
            }

            // The handler has two modes, chosen by whether the Hint is empty. A non-empty Hint
            // means password mode; otherwise the click runs a search.
            searchButton.Click += (sender, e) =>
            {
                problem.Text = "";
                InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(textBox.WindowToken, HideSoftInputFlags.None);

                isShuttingDown = false;

                // Password mode. The text must exactly equal the password from the intent extras.
                if (!string.IsNullOrWhiteSpace(textBox.Hint))
                {
                    if (string.IsNullOrWhiteSpace(textBox.Text))
                    {
                        problem.Text = "You must re-enter your password";
                        textBox.RequestFocus();
                        return;
                    }
                    if (textBox.Text != this.password)
                    {
                        problem.Text = "The password you entered is incorrect";
                        textBox.RequestFocus();
                        return;
                    }

                    // Clearing the Hint switches later clicks into search mode.
                    TextView searchTitle = FindViewById<TextView>(Resource.Id.searchTitle);
                    searchButton.Text = "Search";
                    searchTitle.Text = "Enter three or more characters and press Search to search for matching members - case is ignored...";
                    textBox.Text = string.Empty;
                    textBox.Hint = string.Empty;
                    textBox.InputType = Android.Text.InputTypes.ClassText;
                    textBox.RequestFocus();
                    
                    return;
                }

                // Otherwise do the search
                //
                if (string.IsNullOrWhiteSpace(textBox.Text) || textBox.Text.Length < 3)
                {
                    problem.Text = "You must provide at least three characters to search for";
                    textBox.RequestFocus();
                    return;
                }

                // Only the name is matched, as a lower-cased substring, so "ANN" matches "Joanne".
                // The mobile number and emergency text are not searched.
                List<Contact> resultsList = new List<Contact>();
                foreach (Contact contact in contactList)
                {
                    if ((contact.Name.ToLower()).Contains(textBox.Text.ToLower()))
                    {
                        resultsList.Add(contact);
                    }
                }

                // When nothing matches, the adapter is not replaced, so the results of the
                // previous search stay on screen.
                if (resultsList.Count == 0)
                {
                    problem.Text = "No match found";
                    textBox.RequestFocus();
                    return;
                }

                // A new adapter and a new OnMakeCall subscription are created for each successful
                // search.
                resultListAdapter adapter = new resultListAdapter(resultsList);
                adapter.OnMakeCall += (object senderObject, resultListAdapter.MakeCallEventArgs args) =>
                {
                    problem.Text = string.Empty;

                    // Numbers equal to "Unavailable" are never dialed; the adapter has already
                    // copied them to the clipboard.
                    if (args.Number != "Unavailable")
                    {
                        Android.Net.Uri call = null;
                        try
                        {
                            // ActionDial opens the dialer with the number filled in but does not
                            // place the call. If parsing the number or starting the dialer throws,
                            // the number is copied to the clipboard instead.
                            call = Android.Net.Uri.Parse("tel:" + args.Number);

                            var intent = new Intent(Intent.ActionDial, call);
                            StartActivity(intent);
                        }
                        catch
                        {
                            Clipboard.SetTextAsync(args.Number);
                            problem.Text = "Copied to clipboard";
                        }
                   }
                };
                resultsView.Adapter = adapter;
            };

            // Back is handled the same way as the shutdown button, and Enter runs a search.
            textBox.KeyPress += (sender, e) =>
            {
                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Back)
                {
                    if (isShuttingDown)
                    {
                        this.isReallyShuttingDown = true;
                        this.FinishAffinity();
                    }
                    else
                    {
                        this.isShuttingDown = true;
                        this.isReallyShuttingDown = false;
                        problem.Text = "Press Exit or Back again to shut down.\nThis will lose all the data you have downloaded.";
                    }
                    e.Handled = true;
                    return;
                }

                // Other keys are left unhandled so that typing still reaches the EditText.
                e.Handled = false;

                if (e.Event.Action == KeyEventActions.Down && e.KeyCode == Keycode.Enter)
                {
                    InputMethodManager inputManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    inputManager.HideSoftInputFromWindow(textBox.WindowToken, HideSoftInputFlags.None);
                    searchButton.PerformClick();
                    e.Handled = true;
                }
            };

            // The view with id search is wired as the shutdown control, not as the search button.
            Button shutdown = FindViewById<Button>(Resource.Id.search);
            shutdown.Click += (sender, e) =>
            {
                if (isShuttingDown)
                {
                    this.isReallyShuttingDown = true;
                    this.FinishAffinity();
                }
                else
                {
                    this.isShuttingDown = true;
                    this.isReallyShuttingDown = false;
                    problem.Text = "Press Exit or Back again to shut down.\nThis will lose all the data you have downloaded.";
                }

            };

         }

        /// <summary>
        /// On an unprotected device, each time the activity stops it returns to password mode and
        /// clears the visible results. The parsed contact list captured in OnCreate is kept.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            // Is this secure?
            //
            if (!isDeviceProtected)
            {
                // No, we need the password to get back in to searching again
                //
                TextView searchTitle = FindViewById<TextView>(Resource.Id.searchTitle);

                EditText textBox = FindViewById<EditText>(Resource.Id.searchBox);
                TextView problem = FindViewById<TextView>(Resource.Id.problem);
                resultsView = FindViewById<ListView>(Resource.Id.resultsView);

                Button searchButton = FindViewById<Button>(Resource.Id.searchButton);

                searchButton.Text = "Validate";
                searchTitle.Text = "Re-enter your password to allow searching...";
                textBox.Text = string.Empty;
                textBox.Hint = "Enter password";
                // TextVariationPassword masks the characters as they are typed.
                textBox.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
                problem.Text = string.Empty;

                List<Contact> noContacts = new List<Contact>();
                // An empty adapter clears the list view without touching the contacts captured by
                // the search handler.
                resultsView.Adapter = new resultListAdapter(noContacts);


            }
        }

        /// <summary>
        /// The process is killed only after the user confirms the exit, so the parsed member data
        /// does not stay in a cached process.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (isReallyShuttingDown)
            {
                Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
            }
        }
    }

    /// <summary>
    /// A plain holder for the three text fields read from each XML member.
    /// </summary>
    class Contact
    {
        public string Name { get; set; }
        public string MobileNumber { get; set; }
        public string EmergencyContact { get; set; }
    }

    /// <summary>
    /// Keeps a reference to the list it is given; rows are built from it by position.
    /// </summary>
    class resultListAdapter : BaseAdapter<Contact>
    {
        List<Contact> contacts;

        public resultListAdapter(List<Contact> contacts)
        {
            this.contacts = contacts;
        }

        public override Contact this[int position]
        {
            get { return contacts[position]; }
        }

        public override int Count
        {
            get { return contacts.Count; }
        }

        /// <summary>
        /// The row position is used as the item id, so ids are only unique within one adapter.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }


        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag, which lets a recycled row
        /// keep its three TextViews without looking them up again.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public TextView Name { get; set; }
            public TextView MobileNumber { get; set; }
            public TextView EmergencyContact { get; set; }
        }


        /// <summary>
        /// A recycled convertView already carries a ViewHolder in its Tag; only new views are
        /// inflated and given one.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            { // no view to re-use, create new
                view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.searchLine, parent, false);
                var name = view.FindViewById<TextView>(Resource.Id.sName);
                var number = view.FindViewById<TextView>(Resource.Id.sMobile);
                var emergency = view.FindViewById<TextView>(Resource.Id.sEmergency);
                view.Tag = new ViewHolder() { Name = name, MobileNumber = number, EmergencyContact = emergency };
            }
            var holder = (ViewHolder)view.Tag;

            holder.Name.Text = contacts[position].Name;
            holder.MobileNumber.Text = contacts[position].MobileNumber;
            holder.EmergencyContact.Text = contacts[position].EmergencyContact;

            // Removing the handler before adding it stops a recycled row from collecting duplicate
            // handlers. Without this, one tap could raise OnMakeCall several times.
            holder.MobileNumber.Click -= Number_Click;
            holder.MobileNumber.Click += Number_Click;

            // "Unavailable" is drawn in black and real numbers in blue, to show which rows can be
            // dialed.
            if (contacts[position].MobileNumber == "Unavailable")
            {
                holder.MobileNumber.SetTextColor(Android.Graphics.Color.ParseColor("#000000"));
            }
            else
            {
                holder.MobileNumber.SetTextColor(Android.Graphics.Color.ParseColor("#009fda"));
            }

            return view;
        }

        /// <summary>
        /// Every tap copies the number to the clipboard, including "Unavailable", and then leaves
        /// the decision about dialing to the OnMakeCall subscriber.
        /// </summary>
        void Number_Click(object sender, EventArgs e)
        {
            TextView thisOne = (TextView)sender;
            Clipboard.SetTextAsync(thisOne.Text);
            MakeCall(thisOne.Text);
        }

        public event MakeCallHandler OnMakeCall;
        public delegate void MakeCallHandler(object sender, MakeCallEventArgs e);

        /// <summary>
        /// With no subscriber, a tap does nothing beyond the clipboard copy.
        /// </summary>
        private void MakeCall(string number)
        {
            if (OnMakeCall != null)
            {
                MakeCallEventArgs args = new MakeCallEventArgs(number);

                OnMakeCall(this, args);
            }
        }
        public class MakeCallEventArgs: EventArgs
        {
            public string Number { get; private set; }
            public MakeCallEventArgs(string number)
            {
                this.Number = number;
            }
        }
    }

}
