/*
 * Shows each exception in exceptions as four lines (Message, TargetSite, Source, StackTrace)
 * appended to label when the window loads; the button closes the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace XL.Core.LaunchCore {
    /// <summary>
    /// Error.xaml 的交互逻辑
    /// </summary>
    public partial class Error : System.Windows.Window {
        /// <summary>
        /// Fill this before the window loads; Window_Loaded reads it once, so exceptions added
        /// later are not shown.
        /// </summary>
        public List<Exception> exceptions = new List<Exception>();
        public Error() {
            InitializeComponent();
            ShowActivated = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            foreach (Exception ex in exceptions) {
                label.AppendText(ex.Message + "\r\n");
                label.AppendText(ex.TargetSite + "\r\n");
                label.AppendText(ex.Source + "\r\n");
                label.AppendText(ex.StackTrace + "\r\n");
            }
        }
    }

}
