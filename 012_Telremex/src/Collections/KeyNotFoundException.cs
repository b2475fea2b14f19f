namespace Telremex.Collections
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class KeyNotFoundException
    {
        #region Member Variables
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        #endregion
        #region Constructors
        internal KeyNotFoundException()
        {
        }
        #endregion
        #region Properties
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static string CollectionAccess_AddAccessViolation
        {
            get
            {
                return ResourceManager.GetString("CollectionAccess_AddAccessViolation", resourceCulture);
            }
        }
        internal static string CollectionAccess_ChangeAccessViolation
        {
            get
            {
                return ResourceManager.GetString("CollectionAccess_ChangeAccessViolation", resourceCulture);
            }
        }
        internal static string CollectionAccess_ClearAccessViolation
        {
            get
            {
                return ResourceManager.GetString("CollectionAccess_ClearAccessViolation", resourceCulture);
            }
        }
        internal static string CollectionAccess_ReadAccessViolation
        {
            get
            {
                return ResourceManager.GetString("CollectionAccess_ReadAccessViolation", resourceCulture);
            }
        }
        internal static string CollectionAccess_RemoveAccessViolation
        {
            get
            {
                return ResourceManager.GetString("CollectionAccess_RemoveAccessViolation", resourceCulture);
            }
        }
        internal static string Dictionary_ItemModificationNotSupported
        {
            get
            {
                return ResourceManager.GetString("Dictionary_ItemModificationNotSupported", resourceCulture);
            }
        }
        internal static string IndexOutOfRange
        {
            get
            {
                return ResourceManager.GetString("IndexOutOfRange", resourceCulture);
            }
        }
        internal static string ItemConcurrencyInCollection
        {
            get
            {
                return ResourceManager.GetString("ItemConcurrencyInCollection", resourceCulture);
            }
        }
        internal static string ItemKeyInvalid
        {
            get
            {
                return ResourceManager.GetString("ItemKeyInvalid", resourceCulture);
            }
        }
        internal static string ItemKeyNotFoundInCollection
        {
            get
            {
                return ResourceManager.GetString("ItemKeyNotFoundInCollection", resourceCulture);
            }
        }
        internal static string ItemNotFoundInCollection
        {
            get
            {
                return ResourceManager.GetString("ItemNotFoundInCollection", resourceCulture);
            }
        }
        internal static string KeyConcurrencyInCollection
        {
            get
            {
                return ResourceManager.GetString("KeyConcurrencyInCollection", resourceCulture);
            }
        }
        internal static string KeyNotFound
        {
            get
            {
                return ResourceManager.GetString("KeyNotFound", resourceCulture);
            }
        }
        internal static string PrimaryKeyNotFound
        {
            get
            {
                return ResourceManager.GetString("PrimaryKeyNotFound", resourceCulture);
            }
        }
        internal static string ReadAccessViolation
        {
            get
            {
                return ResourceManager.GetString("ReadAccessViolation", resourceCulture);
            }
        }
        internal static string ReadOnlyDictionary_NotSupportedMember
        {
            get
            {
                return ResourceManager.GetString("ReadOnlyDictionary_NotSupportedMember", resourceCulture);
            }
        }
        internal static string WriteAccessViolation
        {
            get
            {
                return ResourceManager.GetString("WriteAccessViolation", resourceCulture);
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telremex.Collections.CodeMessages", typeof(KeyNotFoundException).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        #endregion
    }
}
