/*
 * Code-behind for the main window that adds two actions on the list box lbMain: selecting every
 * entry, and copying the selected entries to the clipboard as plain text.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelnoLio.EventsAndCommandsHelp.Base.View
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            lbMain.SelectAll();
        }

        private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            string result = "";
            // Each selected item is written as its string form followed by a newline, so items a
            // and b give "a", newline, "b", newline.
            foreach (var item in lbMain.SelectedItems) result += item + Environment.NewLine;
            Clipboard.SetText(result);
        }
    }
}
