/*
 * Describes a diagram shape that stands for one database table, function or procedure, identified
 * by the serialized attributes Namespace, TypeName and Model. Each attribute setter raises
 * changing and changed notifications around the change and drops all three cached objects. The
 * accessor for the kind matching Model then resolves its object lazily through the parent
 * diagram's root database, first the group by Namespace, then the member by TypeName. Assigning an
 * object to an accessor works the other way, copying its Namespace and TypeName into the shape and
 * setting Model to match.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using Telremex.Data;

using Telremex.Data.VSPEditor;
using Telremex.Data.VSPEditor.Controls;

namespace Telremex.Data.VSPEditor.SqlobjectXml {
	/// <summary>
	/// クラス形状クラス
	/// </summary>
	public class ClassShape : ShapeBase {

		/// <summary>
		/// namespace属性を取得／格納する。
		/// </summary>
		[XmlAttribute()]
        public string Namespace
        {
            get { return this._namespace; }
            set
            {
                // Compared ordinally, so a change in letter case alone counts as a new value.
                if (!this._namespace.Equals(value))
                {
                    this.NotifyPropertyChanging("Namespace");

                    this._namespace = value;

                    // Clearing every cache makes the next read look the object up again under the
                    // new key.
                    this._tableObj = null;
                    this._functionObj = null;
                    this._procedureObj = null;

                    this.NotifyPropertyChanged("Namespace");
                }
            }
        }
        /// <summary>
        /// Starts empty rather than null so that Equals in the setter can be called before any
        /// value is assigned.
        /// </summary>
        private string _namespace = string.Empty;

		/// <summary>
		/// typeName属性を取得／格納する。
		/// </summary>
		[XmlAttribute()]
        public string TypeName
        {
            get { return this._typeName; }
            set
            {
                // Compared ignoring case, so renaming "Orders" to "ORDERS" fires no notification
                // and keeps "Orders" as stored.
                if (!this._typeName.Equals(value, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.NotifyPropertyChanging("TypeName");
                    
                    this._typeName = value;

                    this._tableObj = null;
                    this._functionObj = null;
                    this._procedureObj = null;

                    this.NotifyPropertyChanged("TypeName");
                }
            }
        }
        /// <summary>
        /// Starts empty, not null, for the same reason as the namespace field.
        /// </summary>
        private string _typeName = string.Empty;

		/// <summary>
		/// Model属性を取得／格納する。
		/// </summary>
		[XmlAttribute()]
        public ClassShapeModel Model
        {
            get { return this._slassShapeModel; }
            set
            {
                // Equals on the stored value decides whether anything changed, so assigning the
                // current model does nothing.
                if (!this._slassShapeModel.Equals(value))
                {
                    this.NotifyPropertyChanging("Model");

                    this._slassShapeModel = value;

                    this._tableObj = null;
                    this._functionObj = null;
                    this._procedureObj = null;

                    this.NotifyPropertyChanged("Model");
                }
            }
        }
        private ClassShapeModel _slassShapeModel;

		/// <summary>
		/// _tableObj属性を取得／格納する。
		/// </summary>
		[XmlIgnore()]
        internal TableObject _tableObj
        {
            get
            {
                // Looks up only when the shape's Model is Table. A failed lookup leaves the cache
                // null, so each later read tries again.
                if(this.__tableObj==null && this.Model==ClassShapeModel.Table)
                {
                    this.__tableObj = this.getTableObject();
                }
                return this.__tableObj;
            }
            set
            {
                if (this.__tableObj != value)
                {
                    this.__tableObj = value;

                    // Assigning null only empties the cache and leaves the identifying attributes
                    // untouched.
                    if (this.__tableObj != null)
                    {
                        // Writes the backing fields directly, so no notifications fire and the
                        // function and procedure caches are left as they are.
                        this._namespace = this.__tableObj.Namespace;
                        this._typeName = this.__tableObj.TypeName;
                        this._slassShapeModel = ClassShapeModel.Table;
                    }
                }
            }
        }

        private TableObject __tableObj = null;

        /// <summary>
        /// テーブルオブジェクトを取得する。
        /// </summary>
        private TableObject getTableObject()
        {
            // Returns null unless a parent diagram with a root database exists and both Namespace
            // and TypeName are non-empty.
            if (this.ParentDiagram != null && this.ParentDiagram.RootDatabase != null
                && this.ParentDiagram.RootDatabase != null
                && !string.IsNullOrEmpty(this.Namespace)
                && !string.IsNullOrEmpty(this.TypeName))
            {
                // The namespace selects a group of data objects. The type name then selects the
                // table inside that group.
                DataObjectGroup dataobjgrp = this.ParentDiagram.RootDatabase.SqlDataObjects.Find(this.Namespace);
                if (dataobjgrp != null)
                {
                    return dataobjgrp.Tables.Find(this.TypeName);
                }
            }
            return null;
        }

		/// <summary>
		/// _functionObj属性を取得／格納する。
		/// </summary>
		[XmlIgnore()]
        internal FunctionObject _functionObj
        {
            get
            {
                // Resolves only while Model is Function, and retries on each read until a lookup
                // succeeds.
                if (this.__functionObj == null && this.Model == ClassShapeModel.Function)
                {
                    this.__functionObj = this.getFunctionObject();
                }
                return this.__functionObj;
            }
            set
            {
                if (this.__functionObj != value)
                {
                    this.__functionObj = value;

                    if (this.__functionObj != null)
                    {
                        // Copies the function's identity into the shape without notifications,
                        // mirroring the table accessor.
                        this._namespace = this.__functionObj.Namespace;
                        this._typeName = this.__functionObj.TypeName;
                        this._slassShapeModel = ClassShapeModel.Function;
                    }
                }
            }
        }

        private FunctionObject __functionObj = null;

        /// <summary>
        /// Functionオブジェクトを取得する。
        /// </summary>
        private FunctionObject getFunctionObject()
        {
            if (this.ParentDiagram != null && this.ParentDiagram.RootDatabase != null
                && this.ParentDiagram.RootDatabase != null
                && !string.IsNullOrEmpty(this.Namespace)
                && !string.IsNullOrEmpty(this.TypeName))
            {
                // Uses the same namespace-then-name path as the table lookup, but searches the
                // group's Functions.
                DataObjectGroup dataobjgrp = this.ParentDiagram.RootDatabase.SqlDataObjects.Find(this.Namespace);
                if (dataobjgrp != null)
                {
                    return dataobjgrp.Functions.Find(this.TypeName);
                }
            }
            return null;
        }

		/// <summary>
		/// _procedureObj属性を取得／格納する。
		/// </summary>
		[XmlIgnore()]
        internal ProcedureObject _procedureObj
        {
            get
            {
                // Resolves only while Model is Procedure; a null result is not cached.
                if (this.__procedureObj == null && this.Model == ClassShapeModel.Procedure)
                {
                    this.__procedureObj = this.getProcedureObject();
                }
                return this.__procedureObj;
            }
            set
            {
                if (this.__procedureObj != value)
                {
                    this.__procedureObj = value;

                    if (this.__procedureObj != null)
                    {
                        // Copies the procedure's identity into the shape without notifications,
                        // mirroring the other two accessors.
                        this._namespace = this.__procedureObj.Namespace;
                        this._typeName = this.__procedureObj.TypeName;
                        this._slassShapeModel = ClassShapeModel.Procedure;
                    }
                }
            }
        }

        private ProcedureObject __procedureObj = null;

        /// <summary>
        /// Procedureオブジェクトを取得する。
        /// </summary>
        private ProcedureObject getProcedureObject()
        {
            if (this.ParentDiagram != null && this.ParentDiagram.RootDatabase != null
                && this.ParentDiagram.RootDatabase != null
                && !string.IsNullOrEmpty(this.Namespace)
                && !string.IsNullOrEmpty(this.TypeName))
            {
                DataObjectGroup dataobjgrp = this.ParentDiagram.RootDatabase.SqlDataObjects.Find(this.Namespace);
                if (dataobjgrp != null)
                {
                    // Searches the group's Procedures by type name and returns null when the group
                    // has no such entry.
                    return dataobjgrp.Procedures.Find(this.TypeName);
                }
            }
            return null;
        }
    }
}
