using System.ComponentModel;

namespace SolriTor.PRIVEVIOWidget.Model
{
    /// <summary>
    /// The data of one widget: what the property grid edits, the .rtkui file saves and the export
    /// writes. The export writes every public property, so this base adds none but Name.
    /// </summary>
    public class DesignerItemData : INotifyPropertyChanged
    {
        private string name;
        /// <summary>
        /// Unique within the design; kept in DNameMgr.
        /// </summary>
        public string Name
        {
            get => name;
            private set
            {
                name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// True while edits are to be recorded for undo. It is off until a control attaches the
        /// data, and while undo/redo or a drag sets values itself.
        /// </summary>
        protected bool isBackgroundTrigger;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised before a recorded property changes, so a listener can still read the old value.
        /// </summary>
        public event PropertyChangedEventHandler DPropertyChangedEvent;

        public void SetBackgroudTrigger(bool isTrigger)
        {
            isBackgroundTrigger = isTrigger;
        }

        /// <summary>
        /// Called by a setter before it stores the new value; only a change to record is told.
        /// </summary>
        public void RaiseBeforePropertyChanged(string propertyName, bool record)
        {
            if (record)
            {
                DPropertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public object GetPropertyValue(string propertyName)
        {
            return GetType().GetProperty(propertyName)?.GetValue(this);
        }

        /// <summary>
        /// Sets through the property's setter, so the usual notifications follow.
        /// </summary>
        public void SetPropertyValue(string propertyName, object value)
        {
            GetType().GetProperty(propertyName)?.SetValue(this, value);
        }

        /// <summary>
        /// Takes a fresh unique name, e.g. Text3 for a DTextData.
        /// </summary>
        public void InitDesignerName()
        {
            string prefix = GetType().Name;
            if (prefix.StartsWith("D"))
                prefix = prefix.Substring(1);
            if (prefix.EndsWith("Data"))
                prefix = prefix.Substring(0, prefix.Length - "Data".Length);
            Name = DNameMgr.Instance.CreateName(prefix);
        }

        /// <summary>
        /// Takes the given name, as saved in the .rtkui file.
        /// </summary>
        public void AssignDesignerName(string designerName)
        {
            Name = designerName;
            DNameMgr.Instance.AddName(designerName);
        }

        /// <summary>
        /// Takes the name again when the widget comes back (undo of a removal, redo of an add).
        /// </summary>
        public void AddControlName()
        {
            DNameMgr.Instance.AddName(Name);
        }

        /// <summary>
        /// Frees the name when the widget leaves the design.
        /// </summary>
        public void RemoveControlName()
        {
            DNameMgr.Instance.RemoveName(Name);
        }

        /// <summary>
        /// A copy with the same values and name and no event subscribers. Resources such as fonts,
        /// image sets and images stay shared, as they belong to the project.
        /// </summary>
        public virtual DesignerItemData DeepClone()
        {
            var clone = (DesignerItemData)MemberwiseClone();
            clone.PropertyChanged = null;
            clone.DPropertyChangedEvent = null;
            return clone;
        }

        public virtual PropertyData ConstructPropertyData()
        {
            PropertyData pd = new PropertyData();
            pd.controlName = Name;
            return pd;
        }

        /// <summary>
        /// The name is taken by the constructor from controlName; the subclasses load the rest.
        /// </summary>
        public virtual void LoadPropertyData(PropertyData propertyData)
        {
        }

        public virtual void SetRect(uint width, uint height)
        {
        }
    }
}
