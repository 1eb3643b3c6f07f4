using System.ComponentModel;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// Base of objects whose bindings follow their changes.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
