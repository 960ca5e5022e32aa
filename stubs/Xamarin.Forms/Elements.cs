// Stand-in for Xamarin.Forms (not served here): the object model of the views, without rendering.
// Layout only hands sizes down (a RelativeLayout by its constraints), so that a canvas knows its size.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
    public class Element : BindableObject
    {
        public Element Parent { get; internal set; }
        public virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
    }

    public class VisualElement : Element
    {
        public Color BackgroundColor { get; set; }
        public bool IsVisible { get; set; } = true;
        public double Opacity { get; set; } = 1;
        public Style Style { get; set; }
        public double Width { get; private set; } = -1;
        public double Height { get; private set; } = -1;

        public event EventHandler<FocusEventArgs> Focused;

        /// <summary>
        /// Here Focus always raises Focused and returns true, as no platform can refuse it; in
        /// Xamarin.Forms the result tells whether focus was actually taken.
        /// </summary>
        public virtual bool Focus()
        {
            Focused?.Invoke(this, new FocusEventArgs());
            return true;
        }

        /// <summary>Gives the element its size, and its children theirs.</summary>
        public void Layout(double width, double height)
        {
            bool changed = width != Width || height != Height;
            Width = width;
            Height = height;
            LayoutChildren(width, height);
            if (changed)
            {
                OnSizeAllocated(width, height);
            }
        }

        protected virtual void LayoutChildren(double width, double height)
        {
            // Every child gets the parent's full size here; Xamarin.Forms measures each child and
            // places it by its layout options and the layout's spacing.
            foreach (VisualElement child in LogicalChildren.OfType<VisualElement>())
            {
                child.Layout(width, height);
            }
        }

        protected virtual void OnSizeAllocated(double width, double height) { }

        protected static IEnumerable<Element> One(Element element) => element == null ? Enumerable.Empty<Element>() : new[] { element };
    }

    public class View : VisualElement
    {
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
        public IList<IGestureRecognizer> GestureRecognizers { get; } = new List<IGestureRecognizer>();
    }

    /// <summary>Children that know their parent; Add with a cell (Grid) or constraints (RelativeLayout).</summary>
    public class ElementList<T> : Collection<T> where T : Element
    {
        readonly Element parent;
        internal readonly Dictionary<T, Constraint[]> Constraints = new Dictionary<T, Constraint[]>();

        internal ElementList(Element parent) => this.parent = parent;

        protected override void InsertItem(int index, T item)
        {
            item.Parent = parent;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// The cell is ignored here, so a Grid child gets the whole grid's size, unlike
        /// Xamarin.Forms, which puts the view in column left and row top.
        /// </summary>
        public void Add(T view, int left, int top) => Add(view);

        public void Add(T view, Constraint x, Constraint y, Constraint width, Constraint height)
        {
            // Only width and height are kept, so x and y never move the child, whereas
            // Xamarin.Forms positions it by them.
            Constraints[view] = new[] { width, height };
            Add(view);
        }
    }

    public class Layout<T> : View where T : View
    {
        public Layout() => Children = new ElementList<T>(this);
        public ElementList<T> Children { get; }
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
        public StackOrientation Orientation { get; set; }
        public double Spacing { get; set; }
    }

    public class Grid : Layout<View>
    {
        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
    }

    public class RelativeLayout : Layout<View>
    {
        protected override void LayoutChildren(double width, double height)
        {
            foreach (View child in Children)
            {
                if (Children.Constraints.TryGetValue(child, out Constraint[] size))
                {
                    child.Layout(size[0].Measure(this), size[1].Measure(this));
                }
                else
                {
                    child.Layout(width, height);
                }
            }
        }
    }

    public class ContentView : View
    {
        View content;
        public View Content
        {
            get => content;
            set { content = value; if (value != null) value.Parent = this; }
        }
        public override IEnumerable<Element> LogicalChildren => One(content);
    }

    public class Frame : ContentView { }

    public class ScrollView : ContentView
    {
        public ScrollOrientation Orientation { get; set; }
    }

    public class Label : View
    {
        public string Text { get; set; }
        public Color TextColor { get; set; }
    }

    public class Entry : View
    {
        public string Text { get; set; }
        public Keyboard Keyboard { get; set; }
        public bool IsPassword { get; set; }
    }

    public class Image : View
    {
        public ImageSource Source { get; set; }
        public Aspect Aspect { get; set; }
    }

    public class BoxView : View { }

    public class ActivityIndicator : View
    {
        public Color Color { get; set; }
        public bool IsRunning { get; set; }
    }

    /// <summary>Focused, it opens its items as a dialog; the choice sets SelectedIndex, which the items bound.</summary>
    public class Picker : View
    {
        int selectedIndex = -1;
        readonly ObservableCollection<string> items = new ObservableCollection<string>();

        public Picker() => items.CollectionChanged += (s, e) => SelectedIndex = Math.Min(SelectedIndex, items.Count - 1);

        public string Title { get; set; }
        public IList<string> Items => items;
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                if (selectedIndex == value) return;
                selectedIndex = value;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override bool Focus()
        {
            base.Focus();
            new Dialog(Title, null, items.ToList(), choice => SelectedIndex = choice);
            return true;
        }
    }
}
