namespace Telremex.Data.MySql {
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    
    [CompilerGeneratedAttribute()]
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    internal class CodeMessages {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal CodeMessages() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telremex.Data.MySql.CodeMessages", typeof(CodeMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string FORMAT_InvalidReturnScalarUserProcedureFields_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidReturnScalarUserProcedureFields_", resourceCulture);
            }
        }
        internal static string FORMAT_LimitStartingRowCountNotSupported {
            get {
                return ResourceManager.GetString("FORMAT_LimitStartingRowCountNotSupported", resourceCulture);
            }
        }
        internal static string FORMAT_LimitStartingRowCountNotSupportedWithMapper {
            get {
                return ResourceManager.GetString("FORMAT_LimitStartingRowCountNotSupportedWithMapper", resourceCulture);
            }
        }
        internal static string FORMAT_MultiTableDeletionSourceNotAvailable {
            get {
                return ResourceManager.GetString("FORMAT_MultiTableDeletionSourceNotAvailable", resourceCulture);
            }
        }
        internal static string FORMAT_MultiTableDeletionTargetNotAvailable {
            get {
                return ResourceManager.GetString("FORMAT_MultiTableDeletionTargetNotAvailable", resourceCulture);
            }
        }
        internal static string MultiTableDeletionSourceNotAvailable {
            get {
                return ResourceManager.GetString("MultiTableDeletionSourceNotAvailable", resourceCulture);
            }
        }
        internal static string MultiTableDeletionTargetNotAvailable {
            get {
                return ResourceManager.GetString("MultiTableDeletionTargetNotAvailable", resourceCulture);
            }
        }
    }
}
