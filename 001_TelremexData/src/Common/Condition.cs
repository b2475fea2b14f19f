/*
 * Models a SQL condition that holds an operator and an ordered, keyed list of SQL components, each
 * paired with a CommandData entry. Subclasses supply the operands, decide which operators are
 * valid and build the operator's component. The operator is validated whenever it is set,
 * including from the constructor. The internal Insert and Move methods edit the inherited
 * components list. Each successful edit marks the condition Changed, and inserts also give the new
 * component a site from CreateSqlSite.
 */
using System;
using General = Telremex.Collections.Generic;

namespace Telremex.Data.Common
{
    public abstract class Condition : ExpressionComponent,ICondition
    {
        private object _operator;
        protected abstract object[] GetOperands();
        protected abstract bool IsValidOperator(object op); 
        protected abstract ISqlComponent CreateOperatorComponent(object op);
        /// <summary>
        /// SetOperator runs inside this constructor, so a subclass's IsValidOperator and
        /// CreateOperatorComponent overrides execute before that subclass's own constructor body
        /// has run.
        /// </summary>
        public Condition(object op,ISqlContainer container)
            : base(false,container)
        {
            this.SetOperator(op);
        }

        protected virtual object GetOperator()
        {
            return this._operator;
        }
        protected virtual void SetOperator(object value)
        {
            // The comparison is by reference, so assigning the same instance again does nothing
            // and skips validation. Because the field starts as null, a null operator passed to
            // the constructor is also left unvalidated. Two separate boxes of an equal value-type
            // operator count as different.
            if (this._operator != value)
            {
                if (this.IsValidOperator(value))
                {
                    this._operator = value;
                    this.CreateOperatorComponent(this._operator);
                    return;
                }
                // An invalid operator throws before the field is written, so the previous operator
                // stays in place.
                throw new ArgumentException(Messages.ArgumentsOutOfRange,"value");
            }
        }

        /// <summary>
        /// Operands and Operator are reachable only through ICondition. Both delegate to the
        /// protected virtual accessors, so subclasses can change their behaviour by overriding
        /// those.
        /// </summary>
        object[] ICondition.Operands
        {
            get { return this.GetOperands(); }
        }

        object ICondition.Operator
        {
            get { return this.GetOperator(); }
            set { this.SetOperator(value); }
        }

        internal General.KeyedLinkedListNode<ISqlComponent, CommandData> GetNode(ISqlComponent component)
        {
            return this.components.FindKey(component);
        }
        internal General.KeyedLinkedListNode<ISqlComponent, CommandData> InsertFirst(ISqlComponent component)
        {
            // A null node means the list did not add the component. In that case no site is
            // assigned, Changed is left as it was, and the caller receives null.
            General.KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddFirst(component, new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }
        internal General.KeyedLinkedListNode<ISqlComponent, CommandData> InsertAfter(ISqlComponent target, ISqlComponent component)
        {
            // The target must already be in this condition's list. If it is not, an
            // ArgumentException is thrown before the list is touched.
            General.KeyedLinkedListNode<ISqlComponent, CommandData> targetNode = this.components.FindKey(target);
            if (targetNode == null)
            {
                throw new ArgumentException(Messages.ArgumentIsNull,"target");
            }
            General.KeyedLinkedListNode<ISqlComponent, CommandData> commandNode = this.components.AddAfter(targetNode, component, new CommandData());
            if (commandNode != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return commandNode;
        }
        internal General.KeyedLinkedListNode<ISqlComponent, CommandData> InsertBefore(ISqlComponent target, ISqlComponent component)
        {
            General.KeyedLinkedListNode<ISqlComponent, CommandData> targetNode = this.components.FindKey(target); 
            if (targetNode == null)
            {
                throw new ArgumentException(Messages.ArgumentIsNull,"target");
            }
            General.KeyedLinkedListNode<ISqlComponent, CommandData> commandNode = this.components.AddBefore(targetNode, component,new CommandData());
            if (commandNode != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return commandNode;
        }
        internal General.KeyedLinkedListNode<ISqlComponent, CommandData> InsertLast(ISqlComponent component)
        {
            General.KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddLast(component,new CommandData());
            if (node != null)
            {
                component.Site = this.CreateSqlSite(component);
                this.Changed = true;
            }
            return node;
        }

        /// <summary>
        /// Moves only reorder entries that already exist, so no new site is created. Changed is set
        /// only when the list reports that the move happened.
        /// </summary>
        internal bool MoveFirst(ISqlComponent component)
        {
            bool result = this.components.MoveFirst(component);
            if (result)
            {
                this.Changed = true;
            }
            return result;
        }
        internal bool MoveAfter(ISqlComponent target,ISqlComponent component)
        {
            bool result = this.components.MoveAfter(target,component);
            if (result)
            {
                this.Changed = true;
            }
            return result;
        }
        internal bool MoveBefore(ISqlComponent target, ISqlComponent component)
        {
            bool result = this.components.MoveBefore(target, component); 
            if (result)
            {
                this.Changed = true;
            }
            return result;
        }
        internal bool MoveLast(ISqlComponent component)
        {
            bool result = this.components.MoveLast(component);
            if (result)
            {
                this.Changed = true;
            }
            return result;
        }

    }
}
