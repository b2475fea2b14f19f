using System.Data.Common;
using Core = Telremex.Data.Common;

namespace Telremex.Data.Common
{
    public abstract partial class Where
    {
    }
}
