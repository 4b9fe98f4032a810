/*
 * Code-behind for a settings dialog window whose buttons share one Close handler, which sets the
 * dialog result from the clicked button and then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelnoLio.EventsAndCommandsHelp.Base.View
{
    /// <summary>
    /// Interaction logic for ConnectionSettingsView.xaml
    /// </summary>
    public partial class ConnectionSettingsView : Window
    {
        public ConnectionSettingsView()
        {
            InitializeComponent();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Only a button named BtnOk, in any letter case, gives true; any other button gives
            // false.
            this.DialogResult = (sender as Button).Name.ToUpper() == "BTNOK";
            this.Close();
        }
    }
}
