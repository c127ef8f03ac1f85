// Stand-in for SharpVectors.Converters.SvgViewbox (SVG rendering control, not served here): it keeps the
// Source it is given and shows an empty Viewbox, since no SVG renderer is here.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(SvgViewbox));

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
