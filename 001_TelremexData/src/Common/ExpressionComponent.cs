/*
 * Builds one SQL fragment from an ordered list of child parts, each keyed to a CommandData record
 * that holds the text and parameters the part last reported. Parts are added, moved or removed
 * through the internal list methods, and each change sets Changed. ComponentSqlBuilder, when
 * Changed is set, asks every part to build itself and then joins the stored texts and parameters
 * in list order. It optionally wraps the result in brackets and passes it to the owning container
 * through RegisterSql and RegisterParameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Data;
using Telremex.Collections.Generic;

namespace Telremex.Data.Common {
    /// <summary>
    /// 表達式組件。
    /// </summary>
    public abstract class ExpressionComponent : SqlComponentContainerBase {
        #region 字段

        /// <summary>
        /// 表達式組件集合。
        /// </summary>
   internal KeyedLinkedList<ISqlComponent, CommandData> components;

        /// <summary>
        /// 參數集合。
        /// </summary>
   internal ParameterCollection parameters;

        /// <summary>
        /// SQL文本構建器。
        /// </summary>
   internal SqlTextBuilder sqlText;

        /// <summary>
        /// 是否使用括號。
        /// </summary>
        private bool useCurveBracket;

        private bool flag;

        #endregion 字段

        #region 屬性

        /// <summary>
        /// 獲取或設置一個標識，表示是否使用括號。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseCurveBracket {
            get {
                return useCurveBracket;
            }
            set {
                // The value is compared first so that assigning the current value does not mark
                // the expression as changed and force a rebuild.
                if (useCurveBracket != value) {
                    useCurveBracket = value;

                    SetChanged(true);
                }
            }
        }

        #endregion 屬性

        #region 方法

        /// <summary>
        /// 初始化 ExpressionComponent 類的新實例。
        /// </summary>
        public ExpressionComponent(ISqlContainer container)
            : this(false, container) {
        }

        /// <summary>
        /// 初始化 ExpressionComponent 類的新實例。
        /// </summary>
        /// <param name="useCurveBracket">是否使用括號。</param>
        public ExpressionComponent(bool useCurveBracket, ISqlContainer container) {
            // InitInstance is virtual and runs here, before any derived constructor body, so the
            // list, text builder and parameter collection exist before the container is attached.
            InitInstance();

            this.useCurveBracket = useCurveBracket;

            SetSqlContainer(container);
        }

        /// <summary>
        /// 清除表達式組件。
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual void Clear() {
            if (this.components.Count > 0) {
                // The keys are copied into an array so the loop works on a snapshot and is not
                // affected if the list changes while sites are cleared.
                ISqlComponent[] components = new ISqlComponent[this.components.Count];
                this.components.Keys.CopyTo(components, 0);

                foreach (ISqlComponent component in components) {
                    component.Site = null;
                }

                // Changed is set only when there was at least one part, so clearing an empty
                // expression does not cause a rebuild.
                this.Changed = true;
            }
        }

        protected override SqlComponentCollection GetSqlComponentCollection() {
            // The collection is built from a copy of the keys in list order, so later edits to the
            // list do not alter the returned collection.
            ISqlComponent[] components = new ISqlComponent[this.components.Count];
            this.components.Keys.CopyTo(components, 0);

            return new SqlComponentCollection(components);
        }

        protected override void AddComponent(ISqlComponent component) {
            // Generic adds always go to the end of the list.
            this.AppendProtectedSqlComponent(component);
        }

        protected override bool ContainsComponent(ISqlComponent component) {
            return this.components.ContainsKey(component);
        }

        protected override bool RemoveComponent(ISqlComponent component) {
            // The site is cleared and Changed is set only when the part was actually in the list.
            bool result = this.components.Remove(component);
            if (result) {
                if (component.Site != null) {
                    component.Site = null;
                }

                this.Changed = true;
            }

            return result;
        }

        protected override bool RegisterSql(ISqlComponent component, string sql) {
            // Returns false and stores nothing for a part that is not in this expression;
            // otherwise the new text replaces the old.
            bool result = this.components.ContainsKey(component);
            if (result) {
                this.components[component].SqlText = sql;
            }

            return result;
        }

        protected override bool RegisterParameter(ISqlComponent component, IDataParameter[] parameters) {
            bool result = this.components.ContainsKey(component);
            if (result) {
                // The stored parameters are replaced rather than appended, so registering twice
                // does not duplicate them.
                this.components[component].Parameters.Clear();
                this.components[component].Parameters.AddRange(parameters);
            }

            return result;
        }

        protected override bool ComponentSqlBuilder() {
            bool result = true;

            // With no parts the first loop never runs, so the result stays true and empty text is
            // reported to the container.
            if (this.Changed) {
                ISqlContainer container = this.GetSqlContainer();

                // Both buffers are emptied before any part builds, so text from the previous build
                // never carries over.
                this.sqlText.Clear();
                this.parameters.Clear();

                // Every part builds before any text is read; the first failure stops the loop and
                // nothing is joined or reported.
                foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components) {
                    result = node.Key.SqlBuilder();
                    if (!result) {
                        break;
                    }
                }

                if (result) {
                    foreach (KeyedLinkedListNode<ISqlComponent, CommandData> node in this.components) {
                        // The texts and parameters read here are the ones stored through
                        // RegisterSql and RegisterParameter, taken in list order. Parts with empty
                        // text add nothing. For example, parts "a = @p" and "b = @q" add two
                        // entries in that order.
                        if (!String.IsNullOrEmpty(node.Value.SqlText)) {
                            this.sqlText.Add(node.Value.SqlText);
                        }
                        if (node.Value.Parameters != null) {
                            this.parameters.AddRange(node.Value.Parameters);
                        }
                    }

                    if (this.UseCurveBracket) {
                        // With brackets on, "(" goes before the first entry and ")" after the
                        // last, so the two parts above become "(", "a = @p", "b = @q", ")".
                        this.sqlText.Insert(0, "(");
                        this.sqlText.Add(")");
                    }

                    if (container != null) {
                        container.RegisterSql(this, this.sqlText.ToString());
                        container.RegisterParameter(this, this.parameters.ToArray());
                    }
                }

                // On failure Changed stays set, so the next call tries the whole build again.
                this.Changed = !result;
            }
            else {
                // An unchanged expression rebuilds nothing and does not report to the container
                // again.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 初始化實例。
        /// </summary>
        protected virtual void InitInstance() {
            this.components = new KeyedLinkedList<ISqlComponent, CommandData>();

            this.sqlText = new SqlTextBuilder();
            this.parameters = new ParameterCollection();
        }

        /// <summary>
        /// 查找組件所在的節點。
        /// </summary>
        internal KeyedLinkedListNode<ISqlComponent, CommandData> FindProtectedSqlComponent(ISqlComponent component) {
            return this.components.FindKey(component);
        }

        /// <summary>
        /// 在開頭添加組件。
        /// </summary>
        internal KeyedLinkedListNode<ISqlComponent, CommandData> PrependProtectedSqlComponent(ISqlComponent component) {
            // The site is created and Changed is set only when the list returns a node.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddFirst(component, new CommandData());
            if (node != null) {
                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            return node;
        }

        /// <summary>
        /// 在指定組件之後插入組件。
        /// </summary>
        internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertProtectedSqlComponentAfter(ISqlComponent existing, ISqlComponent component) {
            // The anchor part must already be in this expression; ExceptionHelper is called when
            // it is not found.
            KeyedLinkedListNode<ISqlComponent, CommandData> existingNode = this.components.FindKey(existing);
            if (existingNode == null) {
                ExceptionHelper.ThrowComponentNotFound(existing);
            }

            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddAfter(existingNode, component, new CommandData());
            if (node != null) {
                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            return node;
        }

        /// <summary>
        /// 在指定組件之前插入組件。
        /// </summary>
        internal KeyedLinkedListNode<ISqlComponent, CommandData> InsertProtectedSqlComponentBefore(ISqlComponent existing, ISqlComponent component) {
            // Same rule as inserting after: the anchor part must be in the list before the new
            // part is placed ahead of it.
            KeyedLinkedListNode<ISqlComponent, CommandData> existingNode = this.components.FindKey(existing);
            if (existingNode == null) {
                ExceptionHelper.ThrowComponentNotFound(existing);
            }

            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddBefore(existingNode, component, new CommandData());
            if (node != null) {
                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            return node;
        }

        /// <summary>
        /// 在末尾添加組件。
        /// </summary>
        internal KeyedLinkedListNode<ISqlComponent, CommandData> AppendProtectedSqlComponent(ISqlComponent component) {
            // Unlike the insert methods, nothing is looked up first; the part is simply placed at
            // the end.
            KeyedLinkedListNode<ISqlComponent, CommandData> node = this.components.AddLast(component, new CommandData());
            if (node != null) {
                component.Site = CreateSqlSite(component);
                this.Changed = true;
            }

            return node;
        }

        /// <summary>
        /// 將組件移到開頭。
        /// </summary>
        internal bool MoveProtectedSqlComponentFirst(ISqlComponent component) {
            // Changed is set only when the list reports a successful move, because only that
            // changes the order of the joined text.
            bool result = this.components.MoveFirst(component);
            if (result) {
                this.Changed = true;
            }

            return result;
        }

        /// <summary>
        /// 將組件移到指定組件之後。
        /// </summary>
        internal bool MoveProtectedSqlComponentAfter(ISqlComponent existing, ISqlComponent component) {
            // The part is moved to follow the anchor part. A failed move leaves Changed as it is.
            bool result = this.components.MoveAfter(existing, component);
            if (result) {
                this.Changed = true;
            }

            return result;
        }

        /// <summary>
        /// 將組件移到指定組件之前。
        /// </summary>
        internal bool MoveProtectedSqlComponentBefore(ISqlComponent existing, ISqlComponent component) {
            // The part is moved to come just before the anchor part. As with the other moves, only
            // a reported success sets Changed.
            bool result = this.components.MoveBefore(existing, component);
            if (result) {
                this.Changed = true;
            }

            return result;
        }

        /// <summary>
        /// 將組件移到末尾。
        /// </summary>
        internal bool MoveProtectedSqlComponentLast(ISqlComponent component) {
            // Moving to the end changes where this part's text appears in the joined fragment.
            // Changed is set only on success.
            bool result = this.components.MoveLast(component);
            if (result) {
                this.Changed = true;
            }

            return result;
        }
        #endregion 方法
    }
}
