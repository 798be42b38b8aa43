using System;

namespace Com._welnoza.ClientWeb.Utilities
{
    /// <summary>
    /// Throw Not Found Exception
    /// </summary>
    public class NoEntityFound : Exception
    {
        public NoEntityFound()
        { }
    }
}
