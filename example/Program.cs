// The phone's part at the start: it launches CALSAVIK's MainLauncher activity through the stand-in,
// relays the taps and keys typed on standard input, one a line, and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace CALSAVIK.Example
{
    static class Program
    {
        /// <summary>
        /// Maps each constant of Resource.Id to its field name, so a command can name a view by id
        /// and the screen can print it; two ids with the same value would make ToDictionary throw.
        /// </summary>
        static readonly Dictionary<int, string> idNames = typeof(Resource.Id).GetFields().ToDictionary(field => (int)field.GetValue(null), field => field.Name);

        static void Main()
        {
            // Starts the first type in the app's assembly whose Activity attribute has
            // MainLauncher set; First throws if there is none.
            Phone.Start(new Intent(null, typeof(Resource).Assembly.GetTypes().First(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
            PrintScreen();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // The line is split into at most three parts, so typed text keeps its spaces:
                // "type userName Jo Smith" gives type, userName and "Jo Smith".
                string[] words = line.Trim().Split(' ', 3);
                // A 1-based pick among views that share the id, such as list rows: "click sName 2"
                // takes the second, and every other command takes the first.
                int n = words[0] == "click" && words.Length > 2 ? int.Parse(words[2]) : 1;
                // Null when no view has that id, when fewer than n views have it, or when n is 0
                // or less; "type" or "click" with no view then falls through to the usage line.
                View view = Views(Phone.Top?.ContentView, 0).Select(found => found.View).Where(found => words.Length > 1 && idNames.GetValueOrDefault(found.Id) == words[1]).ElementAtOrDefault(n - 1);
                if (words[0] == "type" && view is TextView field)
                {
                    // The tap focuses an EditText first, so a later enter goes to this field; the
                    // typed text then replaces what was there.
                    Phone.Tap(field);
                    field.Text = words.Length > 2 ? words[2] : "";
                }
                else if (words[0] == "click" && view != null)
                {
                    Phone.Tap(view);
                }
                else if (words[0] == "enter" || words[0] == "back")
                {
                    Phone.Key(words[0] == "enter" ? Keycode.Enter : Keycode.Back);
                }
                else if (words[0] == "home")
                {
                    Phone.Home();
                }
                else
                {
                    Console.WriteLine("? type <id> <text> | click <id> [n] | enter | back | home");
                }
                PrintScreen();
            }
        }

        // The views of a screen in order, with how deep in lists each stands.
        static IEnumerable<(View View, int Depth)> Views(View view, int depth)
        {
            if (view == null)
            {
                yield break;
            }
            yield return (view, depth);
            // Depth-first, with each parent before its children; depth rises by one only under a
            // ListView, so list rows print indented.
            for (int index = 0; view is ViewGroup group && index < group.ChildCount; index++)
            {
                foreach ((View View, int Depth) child in Views(group.GetChildAt(index), view is ListView ? depth + 1 : depth))
                {
                    yield return child;
                }
            }
        }

        static void PrintScreen()
        {
            // An open dialer hides the app, so only its number is shown.
            if (Phone.Dialer != null)
            {
                Console.WriteLine("== Dialer ==\n" + Phone.Dialer);
                return;
            }
            Console.WriteLine("== " + (Phone.Top?.GetType().GetCustomAttribute<ActivityAttribute>().Label ?? "no screen") + " ==");
            foreach ((View view, int depth) in Views(Phone.Top?.ContentView, 0).Where(found => found.View.Id != 0))
            {
                TextView textView = view as TextView;
                string indent = new string(' ', 2 * depth);
                // Buttons show their text in brackets, and a view that is not a TextView shows no
                // text.
                string text = view is Button ? "[" + textView.Text + "]" : textView?.Text ?? "";
                text += textView?.Hint is string hint && hint != "" ? " (" + hint + ")" : "";
                // Further lines of a multi-line text are indented two spaces past the name.
                Console.WriteLine(indent + idNames[view.Id] + ": " + text.Replace("\n", "\n" + indent + "  "));
            }
        }
    }
}
