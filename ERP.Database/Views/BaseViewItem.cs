using System.ComponentModel;

namespace ERP.Database.Views
{
    /// <summary>Base of the ERP's view items: raises PropertyChanged.</summary>
    public class BaseViewItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
