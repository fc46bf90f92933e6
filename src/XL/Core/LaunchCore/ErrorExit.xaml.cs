/*
 * Shows a centred window that turns each string in Args into one wrapped entry of list when the
 * window loads.
 */
using System.Windows;
using System.Windows.Media;

namespace XL.Core.LaunchCore {
    /// <summary>
    /// ErrorExit.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorExit : System.Windows.Window {
        public ErrorExit() {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Must be set before the window loads, because Window_Loaded iterates it and a null array
        /// throws there.
        /// </summary>
        public string[] Args { get; set; }

        /// <summary>
        /// Each string becomes a wrapping 13-point Consolas TextBlock inside a ListViewItem with
        /// 4-pixel top and bottom padding, added to list in the order of Args.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            foreach (string x in Args) {
                System.Windows.Controls.TextBlock textBlock = new System.Windows.Controls.TextBlock();
                textBlock.Text = x;
                textBlock.FontFamily = new FontFamily("Consolas");
                textBlock.FontSize = 13;
                textBlock.TextWrapping = TextWrapping.Wrap;
                System.Windows.Controls.ListViewItem listViewItem = new System.Windows.Controls.ListViewItem();
                listViewItem.Content = textBlock;
                listViewItem.Padding = new Thickness(0, 4, 0, 4);
                list.Children.Add(listViewItem);
            }
        }
    }
}
