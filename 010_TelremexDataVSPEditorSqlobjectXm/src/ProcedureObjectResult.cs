/*
 * Abstract base for one result of a procedure object: it supplies a ProcedureResults set on demand
 * and raises property change events. Reading Results asks CreateResults for the referenced
 * procedure's results the first time, or again while the cache is still null. Change notifications
 * go to local subscribers first and are then passed to the owning ProcedureObject as group
 * notifications.
 */
namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    using System.ComponentModel;
    using Telremex.Data.VSPEditor.SqlobjectXml.Converters;

    [TypeConverter(typeof(ProcedureObjectResultConverter))]
    public abstract class ProcedureObjectResult : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Chosen by the constructor: false from the parameterless one, true from the one taking
        /// only results.
        /// </summary>
        protected internal bool AutoInit;
        public event PropertyChangingEventHandler PropertyChanging = null;
        public event PropertyChangedEventHandler PropertyChanged = null;
        internal ProcedureResults cachedResults;
        private ProcedureObject procedure;

        public ProcedureObjectResult() : this(null, false) 
        {
            
        }

        public ProcedureObjectResult(ProcedureResults result) : this(result, true) 
        {
        }

        public ProcedureObjectResult(ProcedureResults result, bool autoInit)
        {
            this.AutoInit = autoInit;
            // Passing null here leaves the cache empty, so the first read of Results builds it,
            // ideally after Procedure has been set.
            this.Results = result;
        }

        internal virtual ProcedureObject Procedure { get => procedure; set => procedure = value; }

        internal ProcedureResults Results { get => GetResults(); set => SetResults(value); }
        
        internal virtual ProcedureResults GetResults()
        {
            // A null from CreateResults is not kept, so every read tries again until Procedure and
            // its ProcedureRef exist.
            if (cachedResults == null)
                cachedResults = CreateResults();

            return cachedResults;
        }

        internal virtual void SetResults(ProcedureResults results)
        {
            if (cachedResults != results)
            cachedResults = results;
        }

        internal virtual ProcedureResults CreateResults()
        {
            if (Procedure != null)
            {
                // Returns the referenced procedure's results as they stand, so changes made
                // through one holder show in the other.
                if (Procedure.ProcedureRef != null)
                {
                    return Procedure.ProcedureRef.Results;
                }
            }

            return null;
        }


        internal virtual void ForwardPropertyChanging(object sender, string propertyName)
        {
            if (Procedure == null)
                return;

            Procedure.NotifyGroupChanging(sender, propertyName);
        }

        internal virtual void ForwardPropertyChanged(object sender, string propertyName)
        {
            if (Procedure == null)
                return;

            Procedure.NotifyGroupChanged(sender, propertyName);
        }

        protected virtual void NotifyPropertyChanging(string propName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propName));
            }
            // Forwarding runs even with no local subscribers, so the owning procedure is told of
            // every change.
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
