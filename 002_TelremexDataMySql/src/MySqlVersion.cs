namespace Telremex.Data.MySql
{
    /// <summary>
    /// MySQL server versions, oldest first: the components compare them with &lt; to find
    /// the lowest version a clause needs.
    /// </summary>
    public enum MySqlVersion
    {
        MySql4_0,
        MySql4_1,
        MySql5_6
    }
}
