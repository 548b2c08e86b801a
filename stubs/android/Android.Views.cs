// Stand-in for Mono.Android's Android.Views, Android.Widget, Android.Graphics and Android.Text: the views
// CALSAVIK looks up, inflated from the layout XML that the app embeds, with their clicks, keys and focus.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Android.Views
{
    public enum KeyEventActions
    {
        Down
    }

    public enum Keycode
    {
        Back = 4,
        Enter = 66
    }

    public class KeyEvent
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class View : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public Context Context { get; internal set; }
        public Java.Lang.Object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public object WindowToken => Context;

        public event EventHandler Click;
        public event EventHandler<KeyEventArgs> KeyPress;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>
        /// Any view takes focus and true comes back, unlike Android, which refuses a view that
        /// cannot be focused and returns false.
        /// </summary>
        public bool RequestFocus()
        {
            ((Activity)Context).CurrentFocus = this;
            return true;
        }

        public bool DispatchKeyEvent(KeyEvent e)
        {
            KeyEventArgs args = new KeyEventArgs() { Event = e };
            KeyPress?.Invoke(this, args);
            return args.Handled;
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(view => view.Id == id);
        }

        internal virtual View Find(Func<View, bool> match)
        {
            return match(this) ? this : null;
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEvent Event { get; internal set; }
            public Keycode KeyCode => Event.KeyCode;
            public bool Handled { get; set; }
        }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public int ChildCount => children.Count;

        public View GetChildAt(int index)
        {
            return children[index];
        }

        public void AddView(View child)
        {
            children.Add(child);
        }

        public void RemoveAllViews()
        {
            children.Clear();
        }

        internal override View Find(Func<View, bool> match)
        {
            return base.Find(match) ?? children.Select(child => child.Find(match)).FirstOrDefault(found => found != null);
        }
    }

    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context)
        {
            return new LayoutInflater(context);
        }

        // Reads layout/<name>.xml, embedded in the app, where <name> is the Resource.Layout constant of that value.
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // root and attachToRoot are ignored, so the view is never added to root, unlike
            // Android, which adds it when attachToRoot is true.
            Assembly app = context.GetType().Assembly;
            Type resources = app.GetTypes().First(type => type.Name == "Resource" && !type.IsNested);
            string name = resources.GetNestedType("Layout").GetFields().First(field => (int)field.GetValue(null) == resource).Name;
            using (Stream layout = app.GetManifestResourceStream("layout/" + name + ".xml"))
            {
                return Make(XElement.Load(layout), resources.GetNestedType("Id"));
            }
        }

        View Make(XElement element, Type ids)
        {
            // An element with no class of that name in Android.Widget, such as a layout, becomes a
            // plain ViewGroup, unlike Android, which inflates that class.
            Type type = typeof(TextView).Assembly.GetType("Android.Widget." + element.Name.LocalName) ?? typeof(ViewGroup);
            View view = (View)Activator.CreateInstance(type);
            view.Context = context;
            string id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.Id = (int)ids.GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
            }
            if (view is TextView textView)
            {
                textView.Text = (string)element.Attribute(android + "text") ?? "";
                textView.Hint = (string)element.Attribute(android + "hint") ?? "";
                if ((string)element.Attribute(android + "inputType") == "textPassword")
                {
                    textView.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
                }
            }
            foreach (XElement child in element.Elements())
            {
                ((ViewGroup)view).AddView(Make(child, ids));
            }
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    // No soft keyboard here: hiding it does nothing.
    public class InputMethodManager
    {
        public bool HideSoftInputFromWindow(object windowToken, HideSoftInputFlags flags)
        {
            return false;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; } = "";
        public string Hint { get; set; } = "";
        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public Color TextColor { get; private set; }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }
    }

    public class EditText : TextView
    {
    }

    public class Button : TextView
    {
    }

    public class ListView : ViewGroup
    {
        // Lays out one row a position.
        public BaseAdapter Adapter
        {
            set
            {
                RemoveAllViews();
                for (int position = 0; position < value.Count; position++)
                {
                    AddView(value.GetView(position, null, this));
                }
            }
        }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }
}

namespace Android.Graphics
{
    public readonly record struct Color(int Argb)
    {
        // #RRGGBB
        public static Color ParseColor(string colorString)
        {
            // An alpha given as #AARRGGBB is overwritten to opaque and a colour name throws,
            // unlike Android, which keeps the alpha and accepts names such as red.
            return new Color(unchecked((int)(0xFF000000 | Convert.ToUInt32(colorString.Substring(1), 16))));
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextVariationPassword = 0x80
    }
}
