/*
 * Base for function return objects that hold a table-valued return, either given to the
 * constructor or looked up lazily from the owning function's source function. TableFunction reads
 * through ResolveTableFunction, which fills CachedTableFunction on first use, and writes through
 * AssignTableFunction; both are virtual.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
    [Editor(typeof(Telremex.Data.VSPEditor.SqlobjectXml.TypeEditors.ReturnFuncObjectEditor), typeof(UITypeEditor))]
    public abstract class ReturnTableFunctionObject : ReturnFunctionObject
    {
        internal ReturnTableFunction CachedTableFunction;
        protected internal bool AutoInit = false;
        internal ReturnTableFunction TableFunction
        {
            get
            {
                return ResolveTableFunction();
            }
            set
            {
                AssignTableFunction(value);
            }
        }
        /// <summary>
        /// Passing null leaves the cache empty, so the first read of TableFunction does the lookup.
        /// </summary>
        public ReturnTableFunctionObject() : this(null, false) { }
        public ReturnTableFunctionObject(ReturnTableFunction rt) : this(rt, true) { }
        public ReturnTableFunctionObject(ReturnTableFunction rt, bool autoInit)
        {
            this.AutoInit = autoInit;
            this.TableFunction = rt;
        }
        internal virtual ReturnTableFunction ResolveTableFunction()
        {
            // A null result is not cached, so the lookup repeats on each read until a table return
            // is found.
            if (CachedTableFunction == null)
            {
                CachedTableFunction = FindReturnTableFunction();
            }
            return CachedTableFunction;
        }
        internal virtual void AssignTableFunction(ReturnTableFunction tableFunction)
        {
            if (CachedTableFunction != tableFunction)
            {
                CachedTableFunction = tableFunction;
            }
        }
        protected ReturnTableFunction FindReturnTableFunction()
        {
            if (Function != null && Function.SourceFunction != null && Function.SourceFunction.Return != null)
            {
                // Gives null when the source return is not a ReturnTableFunction.
                return Function.SourceFunction.Return as ReturnTableFunction;
            }
            return null;
        }
    }
}
