/*
 * Declares comparison operators and relative render positions, each member pinned to an explicit
 * integer value.
 */
namespace Telremex.Data
{
    #region Enumerations

    public enum CompareOperator
    {
        Less = 0,

        LessOrEqual = 1,

        Greater = 2,

        GreaterOrEqual = 3,

        Equal = 4,

        NotEqual = 5

    }

    public enum RenderPosition
    {
        First = 0,
        Before = 1,
        After = 2,
        Last = 3
    }

    #endregion

}
