using System.ComponentModel;

namespace SolriTor.Operation
{
    /// <summary>
    /// Whether the open design has edits that are not saved yet. One instance is shared by the
    /// designer, the main window title and the save prompt.
    /// </summary>
    public class RecordEditState : INotifyPropertyChanged
    {
        private bool isEditted;

        public static RecordEditState Instance { get; } = new RecordEditState();

        /// <summary>
        /// PropertyChanged is raised with this instance as sender whenever the value changes.
        /// </summary>
        public bool IsEditted
        {
            get { return isEditted; }
            private set
            {
                if (isEditted != value)
                {
                    isEditted = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsEditted"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Edit()
        {
            IsEditted = true;
        }

        public void Save()
        {
            IsEditted = false;
        }

        public void Reset()
        {
            IsEditted = false;
        }
    }
}
