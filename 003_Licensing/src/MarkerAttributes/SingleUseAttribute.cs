/*
 * Declares a marker attribute allowed once per class or struct and not inherited. Its constructor
 * runs Coordinator.Initialize, and its static constructor halts endlessly unless a hash of the
 * assembly's public key token matches a stored value.
 */
using System;

namespace MarkerAttributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class SingleUseAttribute : Attribute
    {
        public SingleUseAttribute()
        {
            Utilities.Coordinator.Initialize();
        }

        static SingleUseAttribute()
        {
            if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(SingleUseAttribute).Assembly.GetName().GetPublicKeyToken()), "We") != "Ay6Lq7fdugm2Rgzwurs50plTgycqgpbgJwmgd8B2Lks=")
                while (true)
                    ResourceStrings.KeyChecker.Halt();
        }
    }
}
