using System;
namespace Telremex.Data.VSPEditor90
{
    #region 常数

    /// <summary>
    /// VSP实用工具的常数。
    /// </summary>
    internal static partial class Utilities
    {
        /// <summary>
        /// SQL开发工具套件 Professional Trial Edition
        /// </summary>
        internal const string ProductEdition = "Telremex Data Framework Professional Trial Edition";

        /// <summary>
        /// Most identifiers appear twice: once as a string constant, where constant text is needed,
        /// and once as a Guid parsed from the same text. Guid cannot be const, so those fields are
        /// static readonly; keep each pair identical when changing either.
        /// </summary>
        public static class ProductGuids
        {
            public const string AddinString = "{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}";
            /// <summary>
            /// The keyword list, editor factory, connection list, run result and message values
            /// share one text and differ only in the last digit of the first group, 700 through
            /// 704.
            /// </summary>
            public const string KeywordListFrameString = "{7651A701-06E5-11D1-8EBD-00A0C90F26EA}";
            public const string SqlEditorFactoryString = "{7651A700-06E5-11D1-8EBD-00A0C90F26EA}";
            public const string ConnectionListFrameString = "{7651A702-06E5-11D1-8EBD-00A0C90F26EA}";
            public const string EditorWrapper100String = "{80A3471A-6B87-433E-A75A-9D461DE0645F}";
            public const string RunResultFrameString = "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}";
            public const string MessageFrameString = "{7651A704-06E5-11D1-8EBD-00A0C90F26EA}";

            /// <summary>
            /// Each Guid is parsed in the type's static initializer, so a malformed literal would
            /// throw TypeInitializationException on first use of any member of this class.
            /// </summary>
            public static readonly Guid Addin = new Guid("{FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF}");
            public static readonly Guid SqlEditorFactory = new Guid("{7651A700-06E5-11D1-8EBD-00A0C90F26EA}");
            public static readonly Guid KeywordListFrame = new Guid("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
            public static readonly Guid ConnectionListFrame = new Guid("{7651A702-06E5-11D1-8EBD-00A0C90F26EA}");
            public static readonly Guid RunResultFrame = new Guid("{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");
            public static readonly Guid MessageFrame = new Guid("{7651A704-06E5-11D1-8EBD-00A0C90F26EA}");
            public static readonly Guid EditorWrapper100 = new Guid("{80A3471A-6B87-433E-A75A-9D461DE0645F}");
            /// <summary>
            /// Unlike the others, this field has no string constant beside it.
            /// </summary>
            public static readonly Guid EditorWrapper = Guid.Empty;
        }

        /// <summary>
        /// 文本常数。
        /// </summary>
        internal static class IpAddressPatterns
        {

            /// <summary>
            /// \b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b
            /// </summary>
            internal const string IpAddressPattern = @"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b";
        }

        /// <summary>
        /// 元素属性XML文件常数
        /// </summary>
        internal static class ResultNames
        {
            /// <summary>
            /// Columns
            /// </summary>
            public const string ElColumns = "Columns";

            /// <summary>
            /// Parameters
            /// </summary>
            public const string ElParameters = "Parameters";

            /// <summary>
            /// Relations
            /// </summary>
            public const string ElRelations = "Relations";

            /// <summary>
            /// Return
            /// </summary>
            public const string ElReturn = "Return";

            /// <summary>
            /// Scalar-Return
            /// </summary>
            public const string ElScalarReturn = "Scalar-Return";

            /// <summary>
            /// Table-Return
            /// </summary>
            public const string ElTableReturn = "Table-Return";

            /// <summary>
            /// Result
            /// </summary>
            public const string ElResult = "Result";

            /// <summary>
            /// TableResult
            /// </summary>
            public const string ElTableResult = "TableResult";

            /// <summary>
            /// RowCount
            /// </summary>
            public const string ElRowCount = "RowCount";

            /// <summary>
            /// Scalar
            /// </summary>
            public const string ElScalar = "Scalar";

            /// <summary>
            /// Table
            /// </summary>
            public const string ElTable = "Table";
        }

        /// <summary>
        /// 连接属性信息的XML文件常数。
        /// </summary>
        internal sealed class ConnectionPropertiesXml
        {
            /// <summary>
            /// XML names are case-sensitive, so readers and writers must use these exact spellings,
            /// starting with the lowercase first letter.
            /// </summary>
            internal const string ElConnectionProperties = "connectionProperties";
            internal const string AtKeyword = "keyword";
        }

        /// <summary>
        /// Oracle命令构造器类
        /// </summary>
        internal sealed class OracleCommandBuilderPatch
        {
            /// <summary>
            /// Because this method name is plain text, renaming the target method does not update
            /// it, and the compiler cannot detect the mismatch.
            /// </summary>
            internal const string MethodDeriveParameters = "OracleCommandBuilderDeriveParameters";
        }
    }
    #endregion
}
