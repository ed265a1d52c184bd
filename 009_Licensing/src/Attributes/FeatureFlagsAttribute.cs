using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Attributes
{
    /// <summary>
    /// Marker attribute with three flags, all true unless a setter clears them. It may appear
    /// several times on almost any target and is not inherited.
    /// </summary>
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | (AttributeTargets.Class | (AttributeTargets.Struct | (AttributeTargets.Enum | (AttributeTargets.Method | (AttributeTargets.Property | (AttributeTargets.Field | (AttributeTargets.Event | (AttributeTargets.Interface | (AttributeTargets.Parameter | AttributeTargets.Delegate))))))))), AllowMultiple = true, Inherited = false)]
    internal sealed class FeatureFlagsAttribute : Attribute
    {
        /// <summary>
        /// Get/Set pairs marked SpecialName, each reading or writing exactly one of the three
        /// fields.
        /// </summary>
        [SpecialName]
        public bool GetStrict()
        {
            return this.strict;
        }

        [SpecialName]
        public void SetStrict(bool e)
        {
            this.strict = e;
        }

        [SpecialName]
        public bool GetSilent()
        {
            return this.silent;
        }

        [SpecialName]
        public void SetSilent(bool e)
        {
            this.silent = e;
        }

        [SpecialName]
        public bool GetPersistent()
        {
            return this.persistent;
        }

        [SpecialName]
        public void SetPersistent(bool e)
        {
            this.persistent = e;
        }

        public FeatureFlagsAttribute()
        {
            this.strict = true;
            this.silent = true;
            this.persistent = true;
        }

        private bool strict;

        private bool silent;

        private bool persistent;
    }
}
