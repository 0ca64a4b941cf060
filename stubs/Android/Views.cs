// Stand-in for the Android host (Mono.Android): views and widgets, layout and menu inflation,
// touch and key events, gestures, text, colours and bitmaps. Views keep what the app sets and
// raise what a person does; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using StandIn;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));

        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | (red << 16) | (green << 8) | blue);

        public int ToArgb() => argb;

        public static explicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldItalic = 3
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string family)
        {
            Family = family;
        }

        public string Family { get; }
        public static Typeface Monospace { get; } = new Typeface("monospace");
    }

    /// <summary>A picture: its encoded bytes, or the drawable it was decoded from.</summary>
    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(byte[] data, string name)
        {
            Data = data;
            Name = name;
        }

        public byte[] Data { get; }
        public string Name { get; }

        public override string ToString() => Name ?? "bitmap " + Data.Length + " bytes";
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the bytes are not a PNG, JPEG, GIF or BMP picture, as on Android.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || length < 4)
            {
                return null;
            }
            var bytes = data.Skip(offset).Take(length).ToArray();
            // Only the first bytes are checked and nothing is decoded. A cut-off or damaged
            // picture with a right header still gives a bitmap here, where Android returns null,
            // and WebP, which Android decodes, gives null here.
            bool picture = (bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
                || (bytes[0] == 0xFF && bytes[1] == 0xD8)
                || (bytes[0] == 'G' && bytes[1] == 'I' && bytes[2] == 'F')
                || (bytes[0] == 'B' && bytes[1] == 'M');
            return picture ? new Bitmap(bytes, null) : null;
        }

        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap(new byte[0], Host.ResName("Drawable", id));
    }
}

namespace Android.Text
{
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public string Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        private readonly string text;

        public SpannableString(string text)
        {
            this.text = text ?? "";
        }

        public List<(object What, int Start, int End)> Spans { get; } = new List<(object, int, int)>();

        public int Length() => text.Length;

        public char CharAt(int index) => text[index];

        public void SetSpan(object what, int start, int end, SpanTypes flags) => Spans.Add((what, start, end));

        public override string ToString() => text;
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color)
        {
            ForegroundColor = color;
        }

        public Color ForegroundColor { get; }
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

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    public enum FocusSearchDirection
    {
        Forward = 2
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Num0 = 7,
        A = 29,
        Space = 62,
        Enter = 66
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float x;
        private readonly float y;

        private MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            this.x = x;
            this.y = y;
        }

        public long DownTime { get; }
        public long EventTime { get; }
        public MotionEventActions Action { get; }

        public float GetX() => x;

        public float GetY() => y;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(downTime, eventTime, action, x, y);
        }
    }

    public class View : Java.Lang.Object
    {
        private readonly Dictionary<int, object> tags = new Dictionary<int, object>();
        private IOnTouchListener touchListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup Parent { get; internal set; }
        public object Tag { get; set; }
        public int NextFocusForwardId { get; set; }
        /// <summary>
        /// Always null here, even when the view is attached, while on Android an attached view
        /// returns its window's token.
        /// </summary>
        public IBinder WindowToken => null;
        public string Background { get; private set; }
        public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }
        public bool Focused { get; private set; }

        /// <summary>The name of the view's Resource.Id constant, or null.</summary>
        public string IdName => Id == -1 ? null : Host.ResName("Id", Id);

        /// <summary>Visible itself and all its parents.</summary>
        public bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

        public event EventHandler Click;

        public event EventHandler<KeyEventArgs> KeyPress;

        /// <summary>
        /// Any key is kept here, while Android throws IllegalArgumentException when the key is not
        /// an app resource id.
        /// </summary>
        public void SetTag(int key, object tag) => tags[key] = tag;

        public object GetTag(int key) => tags.TryGetValue(key, out object tag) ? tag : null;

        public void SetPadding(int left, int top, int right, int bottom) => Padding = (left, top, right, bottom);

        public void SetBackgroundResource(int resid) => Background = Host.ResName("Drawable", resid);

        /// <summary>
        /// Sets Focused on this view only and always succeeds. On Android focus moves, so the view
        /// that had it loses it, and a view that cannot take focus returns false.
        /// </summary>
        public bool RequestFocus(FocusSearchDirection direction = FocusSearchDirection.Forward)
        {
            Focused = true;
            return true;
        }

        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>Delivers a key to the KeyPress handlers; true when one handled it.</summary>
        public bool DispatchKeyEvent(KeyEvent e)
        {
            var args = new KeyEventArgs(false, e.KeyCode, e);
            KeyPress?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>Delivers a touch to the view's touch listener; true when it consumed the event.</summary>
        public bool DispatchTouchEvent(MotionEvent e) => touchListener != null && touchListener.OnTouch(this, e);

        public T FindViewById<T>(int id) where T : View => (T)Find(v => v.Id == id);

        /// <summary>This view or the first descendant that matches.</summary>
        public virtual View Find(Func<View, bool> match) => match(this) ? this : null;

        public virtual IEnumerable<View> Descendants()
        {
            yield return this;
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e)
            {
                Handled = handled;
                KeyCode = keyCode;
                Event = e;
            }

            public bool Handled { get; set; }
            public Keycode KeyCode { get; }
            public KeyEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public IReadOnlyList<View> Children => children;
        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        /// <summary>
        /// Unlike Android, which throws IllegalStateException when the child already has a parent,
        /// this sets Parent anew and leaves the child in its old group's list.
        /// </summary>
        public void AddView(View child)
        {
            child.Parent = this;
            children.Add(child);
        }

        public void RemoveAllViews()
        {
            children.ForEach(c => c.Parent = null);
            children.Clear();
        }

        public override View Find(Func<View, bool> match)
        {
            return match(this) ? this : children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);
        }

        public override IEnumerable<View> Descendants()
        {
            return new View[] { this }.Concat(children.SelectMany(c => c.Descendants()));
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;

        public LayoutInflater(Context context)
        {
            this.context = context;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Host.Inflate(context, resource);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }
    }

    public interface IMenu
    {
        IMenuItem GetItem(int index);

        IMenuItem FindItem(int id);

        int Size();
    }

    public interface ISubMenu : IMenu
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        ISubMenu SubMenu { get; }
        bool HasSubMenu { get; }
        bool IsChecked { get; }

        IMenuItem SetChecked(bool check);

        IMenuItem SetTitle(string title);

        IMenuItem SetTitle(Java.Lang.ICharSequence title);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context)
        {
        }

        public void Inflate(int menuRes, IMenu menu) => Host.InflateMenu(menuRes, (HostMenu)menu);
    }

    /// <summary>Turns a Down and an Up event into OnDown, then OnFling (fast and far) or OnSingleTapUp.</summary>
    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// A fixed 50 pixels a second, while Android takes its minimum fling velocity from
        /// ViewConfiguration, scaled to the screen density.
        /// </summary>
        private const float MinFlingVelocity = 50;
        private readonly IOnGestureListener listener;
        private MotionEvent down;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            // OnLongPress and OnShowPress are never called here, unlike Android, which calls them
            // while a press is held.
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    down = e;
                    return listener.OnDown(e);
                case MotionEventActions.Up when down != null:
                    var first = down;
                    down = null;
                    // Down at 0 ms and x 0, then Up at 200 ms and x 20, gives 0.2 s and vx 100,
                    // above 50, so a fling. No touch slop applies here, unlike Android, where an
                    // Up that stays within the tap region is a tap.
                    float seconds = Math.Max(1, e.EventTime - first.EventTime) / 1000f;
                    float vx = (e.GetX() - first.GetX()) / seconds;
                    float vy = (e.GetY() - first.GetY()) / seconds;
                    if (Math.Abs(vx) > MinFlingVelocity || Math.Abs(vy) > MinFlingVelocity)
                    {
                        return listener.OnFling(first, e, vx, vy);
                    }
                    return listener.OnSingleTapUp(e);
                case MotionEventActions.Move when down != null:
                    // Distances here run from the Down event, while Android's OnScroll gets the
                    // distance since the previous OnScroll call.
                    return listener.OnScroll(down, e, down.GetX() - e.GetX(), down.GetY() - e.GetY());
            }
            return false;
        }

        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);

            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);

            void OnLongPress(MotionEvent e);

            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);

            void OnShowPress(MotionEvent e);

            bool OnSingleTapUp(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

            public virtual void OnLongPress(MotionEvent e)
            {
            }

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

            public virtual void OnShowPress(MotionEvent e)
            {
            }

            public virtual bool OnSingleTapUp(MotionEvent e) => false;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>There is no soft keyboard on this phone.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context)
        {
        }

        public string Url { get; private set; }

        /// <summary>
        /// Only records the URL, unlike Android, which loads and displays the page.
        /// </summary>
        public void LoadUrl(string url) => Url = url;
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : Android.Views.ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context)
        {
        }

        public bool Refreshing { get; set; }

        public event EventHandler Refresh;

        public void SetProgressBackgroundColorSchemeResource(int colorRes)
        {
        }

        public void SetColorSchemeResources(params int[] colorResIds)
        {
        }

        /// <summary>A pull-to-refresh gesture.</summary>
        public void PerformRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        private string text = "";

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                string old = text;
                text = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
            }
        }

        public string Hint { get; set; }
        public Color? TextColor { get; private set; }
        public Typeface Typeface { get; private set; }
        public InputTypes InputType { get; private set; } = InputTypes.ClassText;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        internal void SetTextQuietly(string value) => text = value;

        public void SetTextColor(Color color) => TextColor = color;

        /// <summary>
        /// The style is ignored here, while Android applies bold or italic from it.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        public void SetRawInputType(InputTypes type) => InputType = type;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>The drawable's name, or a description of the bitmap shown.</summary>
        public string Image { get; set; }
        public Bitmap Bitmap { get; private set; }

        public void SetImageResource(int resId)
        {
            Image = Host.ResName("Drawable", resId);
            Bitmap = null;
        }

        public void SetImageBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
            Image = bitmap == null ? null : "bitmap";
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public interface IListAdapter
    {
        int Count { get; }

        View GetView(int position, View convertView, ViewGroup parent);

        void RegisterDataSetObserver(Action onChanged);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly List<Action> observers = new List<Action>();

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => observers.ToList().ForEach(o => o());

        public void RegisterDataSetObserver(Action onChanged) => observers.Add(onChanged);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    /// <summary>Shows its adapter's rows; they are built through GetView when the list is laid out.</summary>
    public class ListView : ViewGroup
    {
        private IListAdapter adapter;
        private bool dirty;

        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get
            {
                return adapter;
            }
            set
            {
                adapter = value;
                adapter?.RegisterDataSetObserver(() => dirty = true);
                dirty = true;
            }
        }

        /// <summary>Builds the rows again when the adapter or its data changed, reusing the old row views.</summary>
        public void Layout()
        {
            if (!dirty)
            {
                return;
            }
            dirty = false;
            var old = Children.ToList();
            RemoveAllViews();
            // Every row is built here, where Android builds only the rows that fit on the screen.
            for (int i = 0; adapter != null && i < adapter.Count; i++)
            {
                AddView(adapter.GetView(i, i < old.Count ? old[i] : null, this));
            }
        }
    }

    public class Toast : Java.Lang.Object
    {
        private string text;

        public Toast(Context context)
        {
        }

        public ToastLength Duration { get; set; }
        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { text = text, Duration = duration };

        public void Show()
        {
            string shown = text ?? string.Join(" ", View?.Descendants().OfType<TextView>().Select(t => t.Text) ?? new string[0]);
            Phone.Show("[toast] " + shown);
        }

        /// <summary>
        /// Empty here, while on Android it hides a toast that is shown or not yet shown.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
