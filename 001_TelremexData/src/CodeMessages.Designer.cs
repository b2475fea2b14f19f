namespace Telremex.Data {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class CodeMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CodeMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telremex.Data.CodeMessages", typeof(CodeMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на AggregateFunctionWithinGroupOrderByNotAvailable {0}..
        /// </summary>
        internal static string AggregateFunctionWithinGroupOrderByNotAvailable_ {
            get {
                return ResourceManager.GetString("AggregateFunctionWithinGroupOrderByNotAvailable_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на AmbigiousPlaceOfComponent {0} should be... повторяется 2 раза.
        /// </summary>
        internal static string AmbigiousPlaceOfComponent {
            get {
                return ResourceManager.GetString("AmbigiousPlaceOfComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на AnalyticFunctionOverOrderByNotAvailable {0}..
        /// </summary>
        internal static string AnalyticFunctionOverOrderByNotAvailable_ {
            get {
                return ResourceManager.GetString("AnalyticFunctionOverOrderByNotAvailable_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно удалить компонент по умолчанию: {0}..
        /// </summary>
        internal static string CannotRemoveDefaultComponent_ {
            get {
                return ResourceManager.GetString("CannotRemoveDefaultComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ColumnConcurrency should not be supplied for a column defined in ColumnCollection: {0}..
        /// </summary>
        internal static string ColumnConcurrencyInColumnCollection_ {
            get {
                return ResourceManager.GetString("ColumnConcurrencyInColumnCollection_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column {0} defined in ColumnCollection does not exist in the ForeignDataSchema table {1}..
        /// </summary>
        internal static string ColumnNotExistInForeignDataSchema_ {
            get {
                return ResourceManager.GetString("ColumnNotExistInForeignDataSchema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column {0} defined in ColumnCollection does not exist in the PrimaryOrUniqueDataSchema table {1}..
        /// </summary>
        internal static string ColumnNotExistInPrimaryOrUniqueDataSchema_ {
            get {
                return ResourceManager.GetString("ColumnNotExistInPrimaryOrUniqueDataSchema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ComponentConcurrency should not be supplied for a component in a container: {0}..
        /// </summary>
        internal static string ComponentConcurrencyInContainer {
            get {
                return ResourceManager.GetString("ComponentConcurrencyInContainer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CurveBracketComponentInvalidCount_ {0} should be out of one curve bracket component of {1} components with....
        /// </summary>
        internal static string CurveBracketComponentInvalidCount_ {
            get {
                return ResourceManager.GetString("CurveBracketComponentInvalidCount_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DataSchemaConcurrency should not be supplied for a table relation: {0}..
        /// </summary>
        internal static string DataSchemaConcurrencyInTableRelation_ {
            get {
                return ResourceManager.GetString("DataSchemaConcurrencyInTableRelation_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DataSchema is not available in table relation: {0}..
        /// </summary>
        internal static string DataSchemaNotAvailableInTableRelation_ {
            get {
                return ResourceManager.GetString("DataSchemaNotAvailableInTableRelation_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DataSchema not initialized: {0}..
        /// </summary>
        internal static string DataSchemaNotInitialized_ {
            get {
                return ResourceManager.GetString("DataSchemaNotInitialized_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DataSchema type is not equal: {0}..
        /// </summary>
        internal static string DataSchemaTypeIsNotEqual_ {
            get {
                return ResourceManager.GetString("DataSchemaTypeIsNotEqual_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) aggregate function within a group order by is not available in this sql syntax : {1}.
        /// </summary>
        internal static string FORMAT_AggregateFunctionWithinGroupOrderByNotAvailable_ {
            get {
                return ResourceManager.GetString("FORMAT_AggregateFunctionWithinGroupOrderByNotAvailable_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) should be 1 component..
        /// </summary>
        internal static string FORMAT_AmbigiousPlaceOfComponent {
            get {
                return ResourceManager.GetString("FORMAT_AmbigiousPlaceOfComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) analytic function over order by is not available in this sql syntax : {1}.
        /// </summary>
        internal static string FORMAT_AnalyticFunctionOverOrderByNotAvailable_ {
            get {
                return ResourceManager.GetString("FORMAT_AnalyticFunctionOverOrderByNotAvailable_", resourceCulture);
            }
        }
        
        internal static string FORMAT_AttributeFieldIsNotExistInDataSchema_ {
            get {
                return ResourceManager.GetString("FORMAT_AttributeFieldIsNotExistInDataSchema_", resourceCulture);
            }
        }
        
        internal static string FORMAT_AttributeFieldIsNotExistInSpecifiedDataSchema_ {
            get {
                return ResourceManager.GetString("FORMAT_AttributeFieldIsNotExistInSpecifiedDataSchema_", resourceCulture);
            }
        }
        
        internal static string FORMAT_CannotRemoveDefaultComponent_ {
            get {
                return ResourceManager.GetString("FORMAT_CannotRemoveDefaultComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column {0} not available in any  dataschemas {1}..
        /// </summary>
        internal static string FORMAT_ColumnNotAvailableInAnyDataSchemas_ {
            get {
                return ResourceManager.GetString("FORMAT_ColumnNotAvailableInAnyDataSchemas_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) column {1} not available in group by column list..
        /// </summary>
        internal static string FORMAT_ColumnNotAvailableInGroupByColumnList_ {
            get {
                return ResourceManager.GetString("FORMAT_ColumnNotAvailableInGroupByColumnList_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column {0} defined in ColumnCollection does not exist in the DataSchema table {1}..
        /// </summary>
        internal static string FORMAT_ColumnNotExistInDataSchema_ {
            get {
                return ResourceManager.GetString("FORMAT_ColumnNotExistInDataSchema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column {0} defined in ColumnCollection does not exist in the ForeignDataSchema table {1}..
        /// </summary>
        internal static string FORMAT_ColumnNotExistInForeignDataSchema_ {
            get {
                return ResourceManager.GetString("FORMAT_ColumnNotExistInForeignDataSchema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column {0} defined in ColumnCollection does not exist in the PrimaryOrUniqueDataSchema table {1}..
        /// </summary>
        internal static string FORMAT_ColumnNotExistInPrimaryOrUniqueDataSchema_ {
            get {
                return ResourceManager.GetString("FORMAT_ColumnNotExistInPrimaryOrUniqueDataSchema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) ColumnConcurrency should not be supplied for a component in a container: {1}..
        /// </summary>
        internal static string FORMAT_ComponentConcurrencyInContainer {
            get {
                return ResourceManager.GetString("FORMAT_ComponentConcurrencyInContainer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) should be attached to {1} with minimum version of {2};  current version of {3}..
        /// </summary>
        internal static string FORMAT_ComponentMinProviderVersionRequired_ {
            get {
                return ResourceManager.GetString("FORMAT_ComponentMinProviderVersionRequired_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) should be attached to {1} with minimum version of {2}..
        /// </summary>
        internal static string FORMAT_ComponentMinProviderVersionRequired_1 {
            get {
                return ResourceManager.GetString("FORMAT_ComponentMinProviderVersionRequired_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) DataSchemaConcurrency should not be supplied for a table relation: {1}..
        /// </summary>
        internal static string FORMAT_DataSchemaConcurrencyInTableRelation_ {
            get {
                return ResourceManager.GetString("FORMAT_DataSchemaConcurrencyInTableRelation_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) DataSchema is not available in table relation: {1}..
        /// </summary>
        internal static string FORMAT_DataSchemaNotAvailableInTableRelation_ {
            get {
                return ResourceManager.GetString("FORMAT_DataSchemaNotAvailableInTableRelation_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) DataSchema not initialized: {1}..
        /// </summary>
        internal static string FORMAT_DataSchemaNotInitialized_ {
            get {
                return ResourceManager.GetString("FORMAT_DataSchemaNotInitialized_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) DataSchema should have paramerterless constructor: {1}..
        /// </summary>
        internal static string FORMAT_DataSchemaParameterlessConstructorRequired_ {
            get {
                return ResourceManager.GetString("FORMAT_DataSchemaParameterlessConstructorRequired_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) DataSchema type is not equal: {1}..
        /// </summary>
        internal static string FORMAT_DataSchemaTypeIsNotEqual_ {
            get {
                return ResourceManager.GetString("FORMAT_DataSchemaTypeIsNotEqual_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Expression {0} unsupported..
        /// </summary>
        internal static string FORMAT_ExpressionUnsupported {
            get {
                return ResourceManager.GetString("FORMAT_ExpressionUnsupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) IConditionComponent is not available in where : {1}.
        /// </summary>
        internal static string FORMAT_IConditionNotAvailableInWhere_ {
            get {
                return ResourceManager.GetString("FORMAT_IConditionNotAvailableInWhere_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid attribute value of value of attribute field {1}.{2} : value = {3}..
        /// </summary>
        internal static string FORMAT_InvalidAttributeOfValueOfAttributedField_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidAttributeOfValueOfAttributedField_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column selection for grouping query should be aggregation..
        /// </summary>
        internal static string FORMAT_InvalidColumnSelectionForGroupingQuery_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidColumnSelectionForGroupingQuery_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Column selection for group {2} of {3} grouping query should be aggregation..
        /// </summary>
        internal static string FORMAT_InvalidColumnSelectionForSpecifiedGroupingQuery_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidColumnSelectionForSpecifiedGroupingQuery_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid DataSchema of FieldBase : {1}..
        /// </summary>
        internal static string FORMAT_InvalidDataSchemaOfFieldBase_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidDataSchemaOfFieldBase_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid IsolationLevel value. .
        /// </summary>
        internal static string FORMAT_InvalidIsolationLevel {
            get {
                return ResourceManager.GetString("FORMAT_InvalidIsolationLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) column of read-only value field ("{1}") for update and delete..
        /// </summary>
        internal static string FORMAT_InvalidReadOnlyColumnForModification_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidReadOnlyColumnForModification_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid return table user-defined function fields: {1}..
        /// </summary>
        internal static string FORMAT_InvalidReturnTableUserFunctionFields_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidReturnTableUserFunctionFields_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid SqlComponent: {1}..
        /// </summary>
        internal static string FORMAT_InvalidSqlComponent_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidSqlComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid type realization: {1}..
        /// </summary>
        internal static string FORMAT_InvalidType_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidType_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid type of value of attribute field {1}.{2} : value = {3}..
        /// </summary>
        internal static string FORMAT_InvalidTypeOfValueOfAttributedField_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidTypeOfValueOfAttributedField_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid user-defined scalar function dataschema: {2}..
        /// </summary>
        internal static string FORMAT_InvalidUserDefinedScalarFunctionDataschema_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidUserDefinedScalarFunctionDataschema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid user-defined scalar function dataschema: Specified dataschema {2} not matches user-defined scalar function input output dataschema {3}..
        /// </summary>
        internal static string FORMAT_InvalidUserDefinedScalarFunctionSpecifiedTypeDataschema_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidUserDefinedScalarFunctionSpecifiedTypeDataschema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid user-defined stored procedure dataschema: {2}..
        /// </summary>
        internal static string FORMAT_InvalidUserDefinedStoredProcedureDataschema_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidUserDefinedStoredProcedureDataschema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid user-defined stored procedure dataschema: Specified dataschema {2} not matches user-defined stored procedure input output dataschema {3}..
        /// </summary>
        internal static string FORMAT_InvalidUserDefinedStoredProcedureSpecifiedTypeDataschema_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidUserDefinedStoredProcedureSpecifiedTypeDataschema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid user-defined table function dataschema: {2}..
        /// </summary>
        internal static string FORMAT_InvalidUserDefinedTableFunctionDataschema_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidUserDefinedTableFunctionDataschema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid user-defined table function dataschema: Specified dataschema {2} not matches user-defined table function input output dataschema {3}..
        /// </summary>
        internal static string FORMAT_InvalidUserDefinedTableFunctionSpecifiedTypeDataschema_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidUserDefinedTableFunctionSpecifiedTypeDataschema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid value of property {1} : value = {2}..
        /// </summary>
        internal static string FORMAT_InvalidValueOfProperty_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidValueOfProperty_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid value of property {1} of {2} : value = {3}..
        /// </summary>
        internal static string FORMAT_InvalidValueOfPropertyOfObject_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidValueOfPropertyOfObject_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid value of property {1} of {2} : value of property = {3} : expected = {4}..
        /// </summary>
        internal static string FORMAT_InvalidValueOfPropertyOfObjectWithExpectedValue_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidValueOfPropertyOfObjectWithExpectedValue_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid value of property {1} : value of property = {2} : expected = {3}..
        /// </summary>
        internal static string FORMAT_InvalidValueOfPropertyWithExpectedValue_ {
            get {
                return ResourceManager.GetString("FORMAT_InvalidValueOfPropertyWithExpectedValue_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) ISqlComponent not available in the container: {1}..
        /// </summary>
        internal static string FORMAT_ISqlComponentNotAvailableInTheContainer_ {
            get {
                return ResourceManager.GetString("FORMAT_ISqlComponentNotAvailableInTheContainer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) modification table input not supported in select expression: {1}..
        /// </summary>
        internal static string FORMAT_ModificationTableNotAllowedInSelectExpression {
            get {
                return ResourceManager.GetString("FORMAT_ModificationTableNotAllowedInSelectExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) must be one column for select expression: {1}..
        /// </summary>
        internal static string FORMAT_MustOneColumnForSelectExpression {
            get {
                return ResourceManager.GetString("FORMAT_MustOneColumnForSelectExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) no column selection for query: {1}..
        /// </summary>
        internal static string FORMAT_NoColumnForQuery_ {
            get {
                return ResourceManager.GetString("FORMAT_NoColumnForQuery_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) no component input for query: {1}..
        /// </summary>
        internal static string FORMAT_NoTableForQuery_ {
            get {
                return ResourceManager.GetString("FORMAT_NoTableForQuery_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) order by required for this component: {1}..
        /// </summary>
        internal static string FORMAT_OrderByRequiredForThisComponent {
            get {
                return ResourceManager.GetString("FORMAT_OrderByRequiredForThisComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) provider not supported: {1}..
        /// </summary>
        internal static string FORMAT_ProviderNotSupported_ {
            get {
                return ResourceManager.GetString("FORMAT_ProviderNotSupported_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) RankingFunctionOverOrderByNotAvailable {1}..
        /// </summary>
        internal static string FORMAT_RankingFunctionOverOrderByNotAvailable_ {
            get {
                return ResourceManager.GetString("FORMAT_RankingFunctionOverOrderByNotAvailable_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) scalar user-defined func not available in column selection: {1}..
        /// </summary>
        internal static string FORMAT_ScalarUserDefinedFuncNotAvailableInColumnSelection_ {
            get {
                return ResourceManager.GetString("FORMAT_ScalarUserDefinedFuncNotAvailableInColumnSelection_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) scalar user-defined function is not supported: {1}..
        /// </summary>
        internal static string FORMAT_ScalarUserDefinedFunctionIsNotSupported {
            get {
                return ResourceManager.GetString("FORMAT_ScalarUserDefinedFunctionIsNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) table user-defined function is not supported: {1}..
        /// </summary>
        internal static string FORMAT_TableUserDefinedFunctionIsNotSupported {
            get {
                return ResourceManager.GetString("FORMAT_TableUserDefinedFunctionIsNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) user-defined procedure is not supported: {1}..
        /// </summary>
        internal static string FORMAT_UserDefinedProcedureIsNotSupported {
            get {
                return ResourceManager.GetString("FORMAT_UserDefinedProcedureIsNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) valid dataschema for container: {1}..
        /// </summary>
        internal static string FORMAT_ValidDataSchemaForContainer_ {
            get {
                return ResourceManager.GetString("FORMAT_ValidDataSchemaForContainer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) valid dataschema ({1}) for specified container: {2}..
        /// </summary>
        internal static string FORMAT_ValidDataSchemaForSpecifiedContainer_ {
            get {
                return ResourceManager.GetString("FORMAT_ValidDataSchemaForSpecifiedContainer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) valid ISqlComponent ({1}) for ISqlContainer: {2}..
        /// </summary>
        internal static string FORMAT_ValidISqlComponentForISqlContainer_ {
            get {
                return ResourceManager.GetString("FORMAT_ValidISqlComponentForISqlContainer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) valid parameter direction for container: {1}..
        /// </summary>
        internal static string FORMAT_ValidParameterDirectionForContainer_ {
            get {
                return ResourceManager.GetString("FORMAT_ValidParameterDirectionForContainer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) valid table DataSchema -  attribute table DataSchema is different : {1}..
        /// </summary>
        internal static string FORMAT_ValidTableDataSchemaForAttr {
            get {
                return ResourceManager.GetString("FORMAT_ValidTableDataSchemaForAttr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) valid table DataSchema - attribute table DataSchema and composite table DataSchema is different : {1}..
        /// </summary>
        internal static string FORMAT_ValidTableDataSchemaForAttrAndComp {
            get {
                return ResourceManager.GetString("FORMAT_ValidTableDataSchemaForAttrAndComp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IConditionComponent invalid position in the container: {0}..
        /// </summary>
        internal static string IConditionInvalidPositionInTheContainer_ {
            get {
                return ResourceManager.GetString("IConditionInvalidPositionInTheContainer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IConditionComponent not available in join: {0}.
        /// </summary>
        internal static string IConditionNotAvailableInJoin_ {
            get {
                return ResourceManager.GetString("IConditionNotAvailableInJoin_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Insert values({0}) is not equal with columns({1}): {2}..
        /// </summary>
        internal static string InsertValuesIsNotEqualWithColumns {
            get {
                return ResourceManager.GetString("InsertValuesIsNotEqualWithColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Insert values({0}) is not equal with select columns({1}): {2}..
        /// </summary>
        internal static string InsertValuesIsNotEqualWithSelectColumns {
            get {
                return ResourceManager.GetString("InsertValuesIsNotEqualWithSelectColumns", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid DataSchema {0}..
        /// </summary>
        internal static string InvalidDataSchema_ {
            get {
                return ResourceManager.GetString("InvalidDataSchema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid executing DbTransaction. .
        /// </summary>
        internal static string InvalidExecutingDbTransaction_ {
            get {
                return ResourceManager.GetString("InvalidExecutingDbTransaction_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid executing sql syntax : {0}..
        /// </summary>
        internal static string InvalidExecutingSqlSyntax_ {
            get {
                return ResourceManager.GetString("InvalidExecutingSqlSyntax_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) Invalid DataInsert for Primary or Unique table: {1}..
        /// </summary>
        internal static string InvalidInsertOperationForPrimaryOrUniqueTable_ {
            get {
                return ResourceManager.GetString("InvalidInsertOperationForPrimaryOrUniqueTable_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid IsolationLevel value. .
        /// </summary>
        internal static string InvalidIsolationLevel {
            get {
                return ResourceManager.GetString("InvalidIsolationLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid position of CloseCurveBracketComponent: {1}..
        /// </summary>
        internal static string InvalidPositionOfCloseCurveBracketComponent_ {
            get {
                return ResourceManager.GetString("InvalidPositionOfCloseCurveBracketComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid position of LogicalOperatorComponent: {1}..
        /// </summary>
        internal static string InvalidPositionOfLogicalOperatorComponent_ {
            get {
                return ResourceManager.GetString("InvalidPositionOfLogicalOperatorComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid position of OpenCurveBracketComponent: {1}..
        /// </summary>
        internal static string InvalidPositionOfOpenCurveBracketComponent_ {
            get {
                return ResourceManager.GetString("InvalidPositionOfOpenCurveBracketComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid sql component: {1}!.
        /// </summary>
        internal static string InvalidSqlComponent_ {
            get {
                return ResourceManager.GetString("InvalidSqlComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ({0}) invalid table dataschema : {1}.
        /// </summary>
        internal static string InvalidTableDataschema_ {
            get {
                return ResourceManager.GetString("InvalidTableDataschema_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ISqlComponent not available in the container: {0}..
        /// </summary>
        internal static string ISqlComponentNotAvailableInTheContainer_ {
            get {
                return ResourceManager.GetString("ISqlComponentNotAvailableInTheContainer_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Missing IConditionComponent after LogicalOperatorComponent {0}..
        /// </summary>
        internal static string MissingIConditionComponentAfterLogicalOperatorComponent_ {
            get {
                return ResourceManager.GetString("MissingIConditionComponentAfterLogicalOperatorComponent_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на modification table input not supported in select expression: {0}..
        /// </summary>
        internal static string ModificationTableNotAllowedInSelectExpression {
            get {
                return ResourceManager.GetString("ModificationTableNotAllowedInSelectExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на must be one column({0}) for select expression: {1}..
        /// </summary>
        internal static string MustOneColumnForSelectExpression {
            get {
                return ResourceManager.GetString("MustOneColumnForSelectExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на no column selection for query: {0}..
        /// </summary>
        internal static string NoColumnForQuery_ {
            get {
                return ResourceManager.GetString("NoColumnForQuery_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на no input table for query: {0}..
        /// </summary>
        internal static string NoTableForQuery_ {
            get {
                return ResourceManager.GetString("NoTableForQuery_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OrderByRequiredForThisComponent: {0}..
        /// </summary>
        internal static string OrderByRequiredForThisComponent {
            get {
                return ResourceManager.GetString("OrderByRequiredForThisComponent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RankingFunctionOverOrderByNotAvailable {0}..
        /// </summary>
        internal static string RankingFunctionOverOrderByNotAvailable_ {
            get {
                return ResourceManager.GetString("RankingFunctionOverOrderByNotAvailable_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на scalar user-defined func not available in column selection: {0}..
        /// </summary>
        internal static string ScalarUserDefinedFuncNotAvailableInColumnSelection_ {
            get {
                return ResourceManager.GetString("ScalarUserDefinedFuncNotAvailableInColumnSelection_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ISqlComponent build failed : {0}!.
        /// </summary>
        internal static string SqlComponentBuildFailed_ {
            get {
                return ResourceManager.GetString("SqlComponentBuildFailed_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TableDataSchema null reference({0}) update, delete or insert?.
        /// </summary>
        internal static string TableDataSchemaNullReference_ {
            get {
                return ResourceManager.GetString("TableDataSchemaNullReference_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на user-defined scalar function only one return field : {0}!.
        /// </summary>
        internal static string UserDefinedScalarFunctionOnlyOneReturnField_ {
            get {
                return ResourceManager.GetString("UserDefinedScalarFunctionOnlyOneReturnField_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на user-defined scalar function return not available!.
        /// </summary>
        internal static string UserDefinedScalarFunctionReturnNotAvailable_ {
            get {
                return ResourceManager.GetString("UserDefinedScalarFunctionReturnNotAvailable_", resourceCulture);
            }
        }
    }
}
