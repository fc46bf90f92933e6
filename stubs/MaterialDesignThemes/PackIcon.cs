// Stand-in for the MaterialDesignThemes package, which the NuGet feed here does not serve. It holds
// only what LauncherWindow uses: the PackIcon control, its Kind and the XAML namespace mapping.
// It draws no art: each icon is a blank placeholder of icon size.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind
    {
        LoadingCircle,
        DotsHorizontal,
        UnfoldMore
    }

    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon));

        public PackIcon()
        {
            Width = 16;
            Height = 16;
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }
}
