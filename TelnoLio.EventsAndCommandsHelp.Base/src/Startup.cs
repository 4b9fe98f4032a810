using System;
using System.Threading;
using TelnoLio.EventsAndCommandsHelp.Base.Model;
using TelnoLio.EventsAndCommandsHelp.Base.View;
using TelnoLio.EventsAndCommandsHelp.Base.ViewModel;

namespace TelnoLio.EventsAndCommandsHelp.Base
{
    public static class Startup
    {
        /// <summary>
        /// Lists what the service gives in MainView, an item a line.
        /// </summary>
        public static async void Run(DevInfoServiceBase service)
        {
            var viewModel = new MainViewModel(service);
            await viewModel.LoadAsync(CancellationToken.None);

            var view = new MainView();
            view.lbMain.ItemsSource = viewModel.Items;
            view.Show();
        }
    }
}
