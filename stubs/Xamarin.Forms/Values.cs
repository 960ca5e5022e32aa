// Stand-in for Xamarin.Forms (not served here): the values and small types that the views use.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Xamarin.Forms
{
    public record struct Color(double R, double G, double B, double A = 1)
    {
        public static readonly Color Transparent = new Color(0, 0, 0, 0);
        public static readonly Color White = new Color(1, 1, 1);
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color Red = new Color(1, 0, 0);
        public static readonly Color Green = new Color(0, 0.5, 0);
        public static readonly Color Yellow = new Color(1, 1, 0);

        /// <summary>"#RRGGBB"</summary>
        public static Color FromHex(string hex)
        {
            // Only six hex digits are read and alpha is always 1 here; Xamarin.Forms also reads
            // the #RGB, #ARGB and #AARRGGBB forms.
            int rgb = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
            return new Color((rgb >> 16 & 255) / 255.0, (rgb >> 8 & 255) / 255.0, (rgb & 255) / 255.0);
        }
    }

    public enum LayoutOptions { Center, CenterAndExpand, EndAndExpand, FillAndExpand }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal }
    public enum Aspect { AspectFit, AspectFill }
    public enum GridUnitType { Star, Auto }

    public record struct GridLength(double Value, GridUnitType GridUnitType)
    {
        public static readonly GridLength Star = new GridLength(1, GridUnitType.Star);
        public static readonly GridLength Auto = new GridLength(1, GridUnitType.Auto);
    }

    public class RowDefinition { public GridLength Height { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }

    public sealed class Constraint
    {
        internal Func<RelativeLayout, double> Measure;
        public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint { Measure = measure };
    }

    public class Keyboard { }

    public class ImageSource
    {
        public string File { get; private set; }
        public static implicit operator ImageSource(string file) => new ImageSource { File = file };
    }

    /// <summary>Styles carry no setters here: nothing is drawn.</summary>
    public class Style
    {
        public Style(Type targetType) => TargetType = targetType;
        public Type TargetType { get; }
    }

    /// <summary>A missing key throws, as on the phone.</summary>
    public class ResourceDictionary : Dictionary<string, object> { }

    public sealed class BindableProperty { }

    public class Binding { public object Source { get; set; } }

    public class BindableObject
    {
        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();

        /// <summary>Binds to the binding's Source itself, the one way the views bind.</summary>
        public void SetBinding(BindableProperty property, Binding binding) => values[property] = binding.Source;

        /// <summary>
        /// A property that was never set gives null here; in Xamarin.Forms, GetValue gives the
        /// property's default value.
        /// </summary>
        public object GetValue(BindableProperty property) => values.TryGetValue(property, out object value) ? value : null;
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter) => Parameter = parameter;
        public object Parameter { get; }
    }

    public class FocusEventArgs : EventArgs { }

    public interface IGestureRecognizer { }

    public class TapGestureRecognizer : BindableObject, IGestureRecognizer
    {
        public static readonly BindableProperty CommandParameterProperty = new BindableProperty();
        public object CommandParameter => GetValue(CommandParameterProperty);
        public event EventHandler Tapped;

        /// <summary>What the platform calls when the view it is on is touched.</summary>
        public void SendTapped(View sender) => Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
    }
}

namespace Xamarin.Forms.Internals
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }
}

namespace Xamarin.Forms.Xaml
{
    /// <summary>The views only name this namespace.</summary>
    internal static class XamlNamespace { }
}
