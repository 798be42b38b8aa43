/*
 * An attribute that carries only an error message; it checks nothing itself.
 */
using System;

namespace Com._welnoza.ClientWeb.Utilities
{
    public class MvcValidateParamAttribute : Attribute
    {
        public string ErrorMessage { get; set; }
    }
}
