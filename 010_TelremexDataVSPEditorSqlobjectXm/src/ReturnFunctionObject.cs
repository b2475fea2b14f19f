/*
 * Abstract base for a function's return-value objects: each property change raises this object's
 * own PropertyChanging or PropertyChanged event, then is forwarded to the owning FunctionObject's
 * group notifications. The owner is set through the internal Function property, and while it is
 * null only the object's own events fire.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// These attributes give property grids a custom editor and converter for this type.
    /// </summary>
    [Editor(typeof(ReturnFuncObjectEditor), typeof(UITypeEditor))]
    [TypeConverter(typeof(ReturnFunctionObjectConverter))]
    public abstract class ReturnFunctionObject : INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangingEventHandler PropertyChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Owning function; null until assigned, which turns off forwarding to the group.
        /// </summary>
        private FunctionObject par;

        #endregion

        #region Properties

        internal virtual FunctionObject Function
        {
            get { return this.par; }
            set { this.par = value; }
        }

        #endregion

        #region NotifyPropertyChanged methods

        /// <summary>
        /// The source is passed on unchanged, so an overriding subclass can report a nested object
        /// as the origin.
        /// </summary>
        protected internal virtual void NotifyDataChanging(object source, string propName)
        {
            if (this.Function != null)
                this.Function.NotifyGroupChanging(source, propName);
        }

        protected internal virtual void NotifyDataChanged(object source, string propName)
        {
            if (this.Function != null)
                this.Function.NotifyGroupChanged(source, propName);
        }

        /// <summary>
        /// Local subscribers are notified before the owning function's group.
        /// </summary>
        protected virtual void NotifyPropertyChanging(string propName)
        {
            if (this.PropertyChanging != null)
                this.PropertyChanging(this, new PropertyChangingEventArgs(propName));

            NotifyDataChanging(this, propName);
        }

        protected virtual void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));

            NotifyDataChanged(this, propName);
        }

        #endregion
    }
}
