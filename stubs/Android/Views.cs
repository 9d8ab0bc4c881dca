// Stand-in for Android: views, layouts inflated from the app's layout XML, colours and the
// recycler view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace Android
{
    public static class Resource
    {
        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}

namespace Android.Webkit
{
    public class CookieManager
    {
        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>
        /// The device has no browser, so it keeps no cookies to remove.
        /// </summary>
        public void RemoveAllCookies(object callback)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// The colour of that id in the app's values/colors.xml.
        /// </summary>
        public static int GetColor(Context context, int id)
        {
            var name = DeviceLoop.ResourceName("Color", id);
            var value = XDocument.Parse(DeviceLoop.ReadResource("values/colors.xml")).Root.Elements("color").First(e => (string)e.Attribute("name") == name).Value;
            // Only #RRGGBB and #AARRGGBB read as Android reads them, e.g. #336699 pads to
            // FF336699, opaque; a short #RGB or #ARGB, which Android expands digit by digit, pads
            // wrongly, and a reference to another resource fails to parse.
            return unchecked((int)Convert.ToUInt32(value.TrimStart('#').PadLeft(8, 'F'), 16));
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator
    {
    }

    public class AccelerateInterpolator : IInterpolator
    {
    }

    public class DecelerateInterpolator : IInterpolator
    {
    }

    public class Animation
    {
        public const int Infinite = -1;

        public IInterpolator Interpolator { get; set; }

        public long StartOffset { get; set; }

        public long Duration { get; set; }

        public int RepeatCount { get; set; }
    }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
        }
    }

    public class AnimationSet : Animation
    {
        private readonly List<Animation> animations = new List<Animation>();

        public AnimationSet(bool shareInterpolator)
        {
        }

        public void AddAnimation(Animation animation) => animations.Add(animation);
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum FeedbackConstants
    {
        VirtualKey = 1
    }

    [Flags]
    public enum FeedbackFlags
    {
        IgnoreGlobalSetting = 2
    }

    [Flags]
    public enum GravityFlags
    {
        Bottom = 80
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 16
    }

    public class View
    {
        public int Id { get; set; }

        internal string IdName { get; set; }

        internal List<View> Children { get; } = new List<View>();

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public Animation Animation { get; set; }

        internal Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>();

        public event EventHandler Click;

        /// <summary>
        /// The device prints no colours.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        /// <summary>
        /// Always reports true, whereas Android returns whether the feedback was actually
        /// performed.
        /// </summary>
        public bool PerformHapticFeedback(FeedbackConstants feedbackConstant, FeedbackFlags flags) => true;

        public T FindViewById<T>(int id) where T : View => Find(id) as T;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        internal View Find(int id) => Id == id ? this : Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        internal View Find(string idName) => IdName == idName ? this : Children.Select(c => c.Find(idName)).FirstOrDefault(v => v != null);

        internal IEnumerable<View> All() => new[] { this }.Concat(Children.SelectMany(c => c.All()));
    }

    public class ViewGroup : View
    {
        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
        }
    }

    /// <summary>
    /// Every method of this window does nothing, so size, gravity, keyboard mode and background set
    /// through it have no effect, unlike an Android window.
    /// </summary>
    public class Window
    {
        public void SetLayout(int width, int height)
        {
        }

        public void SetGravity(GravityFlags gravity)
        {
        }

        public void SetSoftInputMode(SoftInput mode)
        {
        }

        public void SetBackgroundDrawableResource(int resId)
        {
        }
    }

    public class LayoutInflater
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static LayoutInflater From(Context context) => new LayoutInflater();

        /// <summary>
        /// Builds the views of a layout that the app embeds; element names map to view classes by
        /// their simple name.
        /// </summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            // root and attachToRoot are ignored: the views come back detached, where Android adds
            // them to root when attachToRoot is true.
            var name = DeviceLoop.ResourceName("Layout", resource);
            return Build(XDocument.Parse(DeviceLoop.ReadResource($"layout/{name}.xml")).Root);
        }

        private static View Build(XElement element)
        {
            var typeName = element.Name.LocalName.Split('.').Last();
            var type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(View).IsAssignableFrom(t)) ?? typeof(ViewGroup);
            var view = (View)Activator.CreateInstance(type);
            foreach (var attribute in element.Attributes())
            {
                view.Attributes[attribute.Name.LocalName] = attribute.Value;
            }
            var id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.IdName = id.Substring(id.IndexOf('/') + 1);
                view.Id = DeviceLoop.ResourceId("Id", view.IdName);
            }
            if (view is TextView textView)
            {
                // The text is copied as written, so a @string/ reference stays as that text, where
                // Android resolves it to the string resource.
                textView.Text = (string)element.Attribute(android + "text");
            }
            view.Visibility = (string)element.Attribute(android + "visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible
            };
            view.Children.AddRange(element.Elements().Select(Build));
            return view;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; }

        public void SetTextColor(Color color)
        {
        }
    }

    public class Button : TextView
    {
    }

    public class ImageView : View
    {
    }

    public class ProgressBar : View
    {
    }

    public class LinearLayout : ViewGroup
    {
    }

    public class RelativeLayout : ViewGroup
    {
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        private Adapter adapter;

        public virtual Adapter GetAdapter() => adapter;

        public virtual void SetAdapter(Adapter value)
        {
            adapter = value;
            Rebuild();
        }

        internal List<View> Rows { get; } = new List<View>();

        internal virtual void OnItemClick(int position)
        {
        }

        /// <summary>
        /// Lays out a row for every item of the adapter.
        /// </summary>
        internal void Rebuild()
        {
            Rows.Clear();
            var current = GetAdapter();
            for (var position = 0; position < (current?.ItemCount ?? 0); position++)
            {
                var holder = current.OnCreateViewHolder(this, 0);
                current.OnBindViewHolder(holder, position);
                Rows.Add(holder.ItemView);
            }
        }

        public abstract class Adapter
        {
            public abstract int ItemCount { get; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);
        }

        public abstract class ViewHolder
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
        }
    }
}
