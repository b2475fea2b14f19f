/*
 * Describes what a function returns and raises its own property change events, then relays each
 * change to the owning Function when one is set. The protected notify methods fire the local event
 * first and then forward it with this object as sender. The owner is given through the second
 * constructor or set internally, so a return built without one only notifies its own subscribers.
 */
using System.ComponentModel;
using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    /// <summary>
    /// The return of a function.
    /// </summary>
    [TypeConverter(typeof(ReturnFunctionConverter))]
    public abstract class ReturnFunction : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Owning function; left null by the parameterless constructor, in which case both forward
        /// methods do nothing.
        /// </summary>
        internal Function innerFunction;

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region 构造函数

        public ReturnFunction()
        {
        }

        public ReturnFunction(Function f)
        {
            innerFunction = f;
        }
        #endregion

        /// <summary>
        /// Keeps the given sender rather than this, so the owner's handlers learn which object
        /// actually changed.
        /// </summary>
        internal void ForwardPropertyChanging(object sender, string propName)
        {
            if (innerFunction != null)
            {
                innerFunction.ForwardPropertyChanging(sender, propName);
            }
        }

        internal void ForwardPropertyChanged(object sender, string propName)
        {
            if (innerFunction != null)
            {
                innerFunction.ForwardPropertyChanged(sender, propName);
            }
        }

        /// <summary>
        /// Local subscribers hear of the change before it is relayed to the owning function.
        /// </summary>
        protected virtual void NotifyPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            ForwardPropertyChanging(this, propName);
        }

        protected virtual void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
            ForwardPropertyChanged(this, propName);
        }
    }
}
