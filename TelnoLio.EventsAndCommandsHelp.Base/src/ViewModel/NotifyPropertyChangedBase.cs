/*
 * Base class for view models that raises PropertyChanged when a derived class reports a property
 * name, so bound views can refresh.
 */
using System;
using System.ComponentModel;

namespace TelnoLio.EventsAndCommandsHelp.Base.ViewModel
{
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
