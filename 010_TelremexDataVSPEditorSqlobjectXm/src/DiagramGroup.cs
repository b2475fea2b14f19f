/*
 * Holds the diagrams of a TelremexData root and the name of the active view, in a form
 * XmlSerializer can read and write. Each setter that changes a value raises PropertyChanging
 * before the field is written and PropertyChanged after it. Each of those notifications is also
 * passed to the owning TelremexData, if one is set. Assigning a new diagram list takes ownership
 * of it: the old list is released, and the new list and its items are pointed at this group.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    public class DiagramGroup : INotifyPropertyChanging, INotifyPropertyChanged
    {
        private string ActiveViewField = string.Empty;
        private TelremexData OwnerField;
        private DiagramList DiagramsField;
        
        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;
        
        #region Public interface

        /// <summary>
        /// Parameterless constructor for XmlSerializer. Owner stays null, so changes are not
        /// forwarded to any root until Owner is set.
        /// </summary>
        public DiagramGroup()
        { }

        public DiagramGroup(TelremexData owner)
            :base()
        {
            this.OwnerField = owner ;
        }

        [XmlAttribute("ActiveView")]
        public string ActiveView
        {
            get { return this.ActiveViewField ; }
            set
            {
                // Strings compare by value here, so assigning an equal name raises no events.
                if (this.ActiveViewField != value)
                {
                    this.OnPropertyChanging(PropNames.ActiveView);
                    this.ActiveViewField = value;
                    this.OnPropertyChanged(PropNames.ActiveView);
                }
            }
        }

        /// <summary>
        /// Each item is written as a DataEntityDiagram or ClassDiagram element in this namespace.
        /// Items of other types cannot be serialized. ReadOnly(true) keeps property editors from
        /// replacing the list.
        /// </summary>
        [XmlElement(typeof(DataEntityDiagram), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [XmlElement(typeof(ClassDiagram), Namespace = "http://www.vendor.example/2013/1/TelremexData")]
        [ReadOnly(true)]
        public DiagramList Diagrams
        {
            get { return this.DiagramsField ; }
            set
            {
                // This is a reference comparison, so assigning the same list instance again does
                // nothing.
                if (this.DiagramsField != value)
                {
                    this.OnPropertyChanging(PropNames.DiagramsProperty);
                    // The old list is released so it no longer reports to this group.
                    if ( this.DiagramsField != null )
                    {
                        this.DiagramsField.owner = null;
                    }
                    this.DiagramsField = value;
                    if ( this.DiagramsField != null )
                    {
                        this.DiagramsField.owner = this;
                        // UpdateOwners is only called when the new list has items; an empty list
                        // just gets its owner set.
                        if (this.DiagramsField.Count > 0)
                        {
                            this.DiagramsField.UpdateOwners();
                        }
                    }
                    this.OnPropertyChanged(PropNames.DiagramsProperty);
                }
            }
        }
        #endregion

        #region Internal interface
        
        /// <summary>Gets or sets the `TelremexData` root object to which this `DiagramGroup` is a child.</summary>
        internal TelremexData Owner
        {
            get { return OwnerField ; }
            set
            {
                // Setting the same owner again does nothing. A new owner is pushed into every
                // diagram's QueryTelremexData so the existing diagrams follow it. This raises no
                // change events.
                if (OwnerField != value)
                {
                    OwnerField = value ;
                    if (this.Diagrams != null)
                    {
                        foreach (Diagram diagram in this.Diagrams)
                        {
                            diagram.RootDatabase = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no owner, the change is not passed to any root.
        /// </summary>
        internal void OnDataChanging(object sender, String propertyName)
        {
            if (this.Owner != null)
            {
                this.Owner.RaiseDataChanging(sender, propertyName);
            }
        }

        internal void OnDataChanged(object sender, String propertyName)
        {
            if (this.Owner != null)
            {
                this.Owner.RaiseDataChanged(sender, propertyName);
            }
        }
        #endregion

        /// <summary>
        /// Local listeners are notified before the root's RaiseDataChanging is called.
        /// </summary>
        private void OnPropertyChanging(String propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
            this.OnDataChanging(this, propertyName);
        }

        private void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            this.OnDataChanged(this, propertyName);
        }

        /// <summary>
        /// The values here are the strings passed in change events; DiagramsProperty carries
        /// "Diagrams".
        /// </summary>
        internal static class PropNames
        {
            public const String ActiveView = "ActiveView";
            public const String DiagramsProperty = "Diagrams";
        }
    }
}
