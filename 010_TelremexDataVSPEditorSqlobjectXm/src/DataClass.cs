/*
 * Abstract base for editor data objects that hold a type name, a dictionary of named properties
 * and an optional owning group. The TypeName and ObjectGroup setters keep the group's
 * GlobalObjectReferenceKeys registry in step by removing the old key before adding the new one, so
 * a group maps each name to one object. A rename raises PropertyChanging and PropertyChanged
 * locally and forwards them to the group with this object as sender. GetUniqueName adds a counter
 * to a requested name until it matches neither the type name nor any property key.
 */
#region

using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
using Telremex.Data.VSPEditor.Controls;

#endregion

namespace Telremex.Data.VSPEditor.SqlobjectXml
{
	public abstract class DataClass : IDataClass, INotifyPropertyChanging, INotifyPropertyChanged
	{
		#region Declarations

		#region Variables

		protected string _typeName = string.Empty;
		/// <summary>
		/// Keys are compared with the comparer from EditorOptions, so lookups here follow the
		/// editor's case rules.
		/// </summary>
		internal Dictionary<string, IDataClassProperty> _properties = null;
		private DataObjectGroup _group = null;
		#endregion

		#region Events

		public event PropertyChangingEventHandler PropertyChanging;
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#endregion

		#region Constructors

		public DataClass() {
			_properties = new Dictionary<string, IDataClassProperty>(EditorOptions.GetStringComparer());
		}

		#endregion

		#region Properties

		[XmlIgnore]
		public virtual string Namespace {
			get {
				if (ObjectGroup != null) {
					return ObjectGroup.Namespace;
				}

				return string.Empty;
			}
		}

		[XmlAttribute]
		public virtual string TypeName {
			get { return _typeName; }
			set {
				// This guard uses plain string inequality, not EditorOptions.StringComparisonMode.
				if (_typeName != value) {
					// Validation and Logic
					if (string.IsNullOrEmpty(value))
						throw new System.NullReferenceException(ResourceSqlobjectXml.VSPEDITOR0041XML);

					ReadOnlyPropertyHelpers.IdentifierHelpers.VSPString.VerifyName(value, true);

					// Key Exists in MasterReferenceList
					if (_group != null && _group.GlobalObjectReferenceKeys.ContainsKey(value)) {
						throw new System.ApplicationException(string.Format(ResourceSqlobjectXml.VSPEDITOR0026XML, value, _group.Namespace));
					}

					// Key Exists in PropertyList
					if (_properties.ContainsKey(value)) {
						throw new System.ApplicationException(string.Format(ResourceSqlobjectXml.VSPEDITOR0013XML, value));
					}

					NotifyPropertyChanging("TypeName");

					// The old key is removed first; the check above ensures the new key is absent,
					// so the Add below does not hit a duplicate.
					if (_group != null && _group.GlobalObjectReferenceKeys.ContainsKey(_typeName)) {
						_group.GlobalObjectReferenceKeys.Remove(_typeName);
					}
					_typeName = value;
					if (_group != null) {
						_group.GlobalObjectReferenceKeys.Add(_typeName, this);
					}

					NotifyPropertyChanged("TypeName");
				}
			}
		}

		internal virtual DataObjectGroup ObjectGroup {
			get { return _group; }
			set {
				if (_group != value) {
					// Validation And Logic
					if (value != null && value.GlobalObjectReferenceKeys.ContainsKey(_typeName) && value.GlobalObjectReferenceKeys[_typeName] != this) {
						throw new System.ApplicationException(string.Format(ResourceSqlobjectXml.VSPEDITOR0026XML, _typeName, value.Namespace));
					}

					// No change events are raised when the group changes, only the registry
					// entries move.
					if (_group != null && _group.GlobalObjectReferenceKeys.ContainsKey(_typeName)) {
						_group.GlobalObjectReferenceKeys.Remove(_typeName);
					}
					_group = value;
					if (_group != null) {
						_group.GlobalObjectReferenceKeys.Add(_typeName, this);
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Example: typeName "Col", _typeName "Col", property keys "Col1" and "Col2": exists starts
		/// true, both keys become candidates, "Col1" and "Col2" clash, and "Col3" is returned. Null
		/// or empty input is returned unchanged.
		/// </summary>
		internal virtual string GetUniqueName(string typeName) {
			if (string.IsNullOrEmpty(typeName)) {
				return typeName;
			}

			List<string> availableKeys = new List<string>();
			int keyCount = 0;
			bool exists = false;
			string uniqueName = typeName;
			if (_typeName.Equals(typeName, EditorOptions.StringComparisonMode) ) {
				exists = true;
			}
			foreach (string key in _properties.Keys) {
				if (!exists && key.Equals(typeName, EditorOptions.StringComparisonMode) ) {
					exists = true;
				}
					// If the key starts with typeName, it's a candidate for check
				else if (key.IndexOf(typeName) == 0) {
					availableKeys.Add(key);
				}
			}

			while (exists) {
				keyCount++;
				uniqueName = typeName + keyCount;
				exists = false;
				if (_typeName.Equals(uniqueName, EditorOptions.StringComparisonMode) ) {
					exists = true;
				} else {
					foreach (string availableKey in availableKeys) {
						if (availableKey.Equals(uniqueName, EditorOptions.StringComparisonMode) ) {
							exists = true;
							break;
						}
					}
				}
			}

			return uniqueName;
		}

		internal virtual void NotifyGroupChanging(object sender, string propName) {
			if (ObjectGroup != null) {
				ObjectGroup.NotifyPropertyChanging(sender, propName);
			}
		}
		internal virtual void NotifyGroupChanged(object sender, string propName) {
			if (ObjectGroup != null) {
				ObjectGroup.NotifyPropertyChanged(sender, propName);
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Local subscribers are notified first, then the group.
		/// </summary>
		protected virtual void NotifyPropertyChanging(string propName) {
			if (PropertyChanging != null)
				PropertyChanging(this, new System.ComponentModel.PropertyChangingEventArgs(propName));
			NotifyGroupChanging(this, propName);
		}

		protected virtual void NotifyPropertyChanged(string propName) {
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
			NotifyGroupChanged(this, propName);
		}

		#endregion
	}
}
