/*
 * Declares an attribute that may be applied any number of times to almost any code element and is
 * not inherited. It carries three boolean flags, each read and written through a get/set method
 * pair, and all three start true.
 */
using System;
using System.Runtime.InteropServices;


namespace Annotations
{
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    internal sealed class FeatureFlagAttribute : Attribute
    {
        private bool primary;
        public bool GetPrimary()
        {
            return this.primary;
        }
        public void SetPrimary(bool value)
        {
            this.primary = value;
        }

        private bool secondary;
        public bool GetSecondary()
        {
            return this.secondary;
        }
        public void SetSecondary(bool value)
        {
            this.secondary = value;
        }
        private bool active;
        public bool GetActive()
        {
            return this.active;
        }
        public void SetActive(bool value)
        {
            this.active = value;
        }

        /// <summary>
        /// Every instance runs Utilities.Coordinator.Initialize before any flag is set. Applying
        /// the attribute without calling a setter therefore leaves all three flags reporting true.
        /// </summary>
        public FeatureFlagAttribute()
        {
            Utilities.Coordinator.Initialize();
            this.primary = true;
            this.secondary = true;
            this.active = true;
        }

        /// <summary>
        /// Runs once, before the type is first used. It hashes the Base64 text of the assembly's
        /// public key token with the tag "Xe" and compares the result to a stored value. On a
        /// mismatch it calls Halt in an endless loop, so type initialization never finishes.
        /// </summary>
        static FeatureFlagAttribute()
        {
            if (ResourceStrings.KeyChecker.ComputeHash(Convert.ToBase64String(typeof(FeatureFlagAttribute).Assembly.GetName().GetPublicKeyToken()), "Xe") != "3hN4egHjiBHg+bdWiBO0wz82lLZubrDtKJIuR8AurFo=")
                while (true)
                    ResourceStrings.KeyChecker.Halt();
        }
    }
}
