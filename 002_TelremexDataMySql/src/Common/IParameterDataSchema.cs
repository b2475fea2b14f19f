namespace Telremex.Data.MySql.Common
{
    /// <summary>
    /// A value that carries the data read back from an executed parameter (see
    /// MySqlValueComponent.SetValue).
    /// </summary>
    internal interface IParameterDataSchema
    {
        object Data { get; }
    }
}
