/*
 * A dialog that collects proxy credentials and checks that the server can be reached before it
 * closes. The constructor stores the target URLs, puts focus in the user name box and lets Enter
 * and Shift+Enter move between fields. Pressing Connect runs a ping. Success closes the dialog
 * with DialogResult true. A proxy authentication failure keeps it open for another try, and any
 * other result closes it with false. ApiStatus, the success flag returned by WebApi, is declared
 * here as well.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace Pribedex
{
    public enum ApiStatus
    {
        Succeed,
        Failed
    }

    /// <summary>
    /// Interaction logic for ProxyAuthWindow.xaml
    /// </summary>
    public partial class ProxyAuthWindow : Window
    {
        /// <summary>
        /// Server URL.
        /// </summary>
        public string ServerUrl { get; }

        /// <summary>
        /// Proxy URL.
        /// </summary>
        public string ProxyUrl { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyAuthWindow"/> class.
        /// </summary>
        /// <param name="serverUrl">Server URL.</param>
        /// <param name="proxy">Proxy URL.</param>
        public ProxyAuthWindow(string serverUrl, string proxy)
        {
            InitializeComponent();

            this.ServerUrl = serverUrl;
            this.ProxyUrl = proxy;
            UserName.Focus();
            // Enter moves focus to the next control and Shift+Enter to the previous one, so the
            // user can go from user name to password without Tab. Every other key passes through
            // untouched.
            this.KeyDown += delegate (object sender, KeyEventArgs e)
            {
                if (e.Key != Key.Return)
                {
                    return;
                }

                TraversalRequest request = new TraversalRequest(Keyboard.Modifiers == ModifierKeys.Shift ?
                     FocusNavigationDirection.Previous : FocusNavigationDirection.Next);
                var focusedElement = (FrameworkElement)FocusManager.GetFocusedElement(this);
                focusedElement.MoveFocus(request);
            };
        }

        /// <summary>
        /// Click inside of the connect button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Routed event args.</param>
        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            var result = bridavex.PribedexCommand.PingToApi(this.ServerUrl);
            if (result == bridavex.CommandStatus.Succeed)
            {
                // Setting DialogResult works only on a window opened with ShowDialog; otherwise
                // WPF throws InvalidOperationException.
                DialogResult = true;
                this.Close();
                return;
            }

            // Returning without setting DialogResult leaves the dialog open with the entered
            // values, so the user can correct them and press Connect again.
            if (result == bridavex.CommandStatus.ProxyAuthenticationRequired)
            {
                System.Windows.MessageBox.Show("プロキシサーバーの認証に失敗しました。", "失敗", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Any status other than success or a proxy authentication failure ends the dialog with
            // false.
            System.Windows.MessageBox.Show("処理に失敗しました。", "失敗", MessageBoxButton.OK, MessageBoxImage.Error);
            DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Click inside of the cancel button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Routed event args.</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
