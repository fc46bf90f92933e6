/*
 * Runs a password login dialog for a preset email. The caller sets email before showing the
 * window, and Window_Loaded copies it into the label. The login button authenticates with
 * YggdrasilAuthenticator off the UI thread while a loading indicator shows. Afterwards the caller
 * reads IsLogined, UserType and Result. A reply with an "error" key keeps the window open and
 * shows a message instead.
 */
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace XL.Core.Authentication
{
    /// <summary>
    /// AuthenticatorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AuthenticatorWindow : System.Windows.Window
    {
        public AuthenticatorWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        public string email { get; set; }
        public JObject Result { get; private set; }
        public bool IsLogined { get; private set; }
        public string UserType { get; private set; }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The email label and password box are read here on the UI thread, before Task.Run,
            // because WPF controls can't be read from the worker thread.
            YggdrasilAuthenticator yggdrasilAuthenticator = new YggdrasilAuthenticator(email1.Content.ToString(), password.Password);
            await Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    load.Visibility = System.Windows.Visibility.Visible;
                });
                yggdrasilAuthenticator.Authenticate();
                Dispatcher.Invoke(() =>
                {
                    load.Visibility = System.Windows.Visibility.Hidden;
                });
            });
            UserType = yggdrasilAuthenticator.GetUserType();
            Result = yggdrasilAuthenticator.GetResult();
            if (Result.ContainsKey("error")) ErrorFormServer.Content = "您的密码错误，或者登陆次数过多被暂时禁止登录，请稍后再试";
            else
            {
                Close();
                IsLogined = true;
            }
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
            IsLogined = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            email1.Content = email;
        }
    }
}
