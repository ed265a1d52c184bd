namespace DrateNix.nrCommLib.Gps.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // StronglyTypedResourceBuilder class through a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
    internal class Resources {
        
        /// <summary>
        /// Created on first use of ResourceManager and then reused for every lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Left null unless Culture is set, so lookups follow the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
            // Every instance runs the shared initialisation before anything else.
            global::Utilities.Coordinator.Initialize();
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The first call builds the manager from the embedded resource name. Later calls
                // return the same instance.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DrateNix.nrCommLib.Gps.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static global::System.Drawing.Bitmap NrGps {
            get {
                // The resource is looked up under the name "NrGps" and cast to a bitmap. A
                // resource of a different type makes the cast throw.
                object obj = ResourceManager.GetObject("NrGps", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        /// <summary>
        /// Runs once per AppDomain, before the first use of the type. It compares a value derived
        /// from the assembly's public key token with a fixed expected string. On a mismatch it
        /// never returns, so any code touching the type blocks. On a match it goes on to the
        /// licence check.
        /// </summary>
        static Resources() {
            if( global::ResourceStrings.KeyChecker.ComputeHash( global::System.Convert.ToBase64String( typeof( Resources ).Assembly.GetName().GetPublicKeyToken() ), "He" ) != "nXRIQlouGXxhc6qcUwDd5+IFdAJPUhjPIL8S00ZUkeA=" ) {
                for( ; ; ) {
                    global::ResourceStrings.KeyChecker.Halt();
                }
            }
            // LicenseManager.Validate throws LicenseException when the provider grants no valid
            // licence. That makes the type unusable.
            global::System.ComponentModel.LicenseManager.Validate(typeof(Resources));
        }
    }
}
