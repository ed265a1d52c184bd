using System;

namespace ClassAttributes
{
    /// <summary>
    /// Allowed once per class or struct, and not passed on to derived types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class SingleUseAttribute : Attribute
    {
        public SingleUseAttribute()
        {
        }
    }
}
