namespace DrateNix.nrCommLib.Resources {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(global::Licensing.DecryptingLicenseProvider))]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
            global::Utilities.Coordinator.Initialize();
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DrateNix.nrCommLib.Resources.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ErrorAbort {
            get {
                return ResourceManager.GetString("ErrorAbort", resourceCulture);
            }
        }
        
        internal static string ErrorInclude {
            get {
                return ResourceManager.GetString("ErrorInclude", resourceCulture);
            }
        }
        
        internal static string ErrorNoFileTransmission {
            get {
                return ResourceManager.GetString("ErrorNoFileTransmission", resourceCulture);
            }
        }
        
        internal static string ErrorNoSelectedDevice {
            get {
                return ResourceManager.GetString("ErrorNoSelectedDevice", resourceCulture);
            }
        }
        
        internal static string ErrorObjectInactive {
            get {
                return ResourceManager.GetString("ErrorObjectInactive", resourceCulture);
            }
        }
        
        internal static string ErrorOpenPort {
            get {
                return ResourceManager.GetString("ErrorOpenPort", resourceCulture);
            }
        }
        
        internal static string ErrorPacketHandler {
            get {
                return ResourceManager.GetString("ErrorPacketHandler", resourceCulture);
            }
        }
        
        internal static string ErrorReadFailed {
            get {
                return ResourceManager.GetString("ErrorReadFailed", resourceCulture);
            }
        }
        
        internal static string ErrorRemote {
            get {
                return ResourceManager.GetString("ErrorRemote", resourceCulture);
            }
        }
        
        internal static string ErrorTimeoutHandler {
            get {
                return ResourceManager.GetString("ErrorTimeoutHandler", resourceCulture);
            }
        }
        
        internal static string ErrorTooManyErrors {
            get {
                return ResourceManager.GetString("ErrorTooManyErrors", resourceCulture);
            }
        }
        
        internal static string ErrorWriteFailed {
            get {
                return ResourceManager.GetString("ErrorWriteFailed", resourceCulture);
            }
        }
        
        internal static string ErrorWrongCommandPattern {
            get {
                return ResourceManager.GetString("ErrorWrongCommandPattern", resourceCulture);
            }
        }
        
        internal static string FileTransferSkipped {
            get {
                return ResourceManager.GetString("FileTransferSkipped", resourceCulture);
            }
        }
        
        internal static string LogFatalErrorPrefix {
            get {
                return ResourceManager.GetString("LogFatalErrorPrefix", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap nrAstm {
            get {
                object obj = ResourceManager.GetObject("nrAstm", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap nrComm {
            get {
                object obj = ResourceManager.GetObject("nrComm", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap nrDataProc {
            get {
                object obj = ResourceManager.GetObject("nrDataProc", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap nrDeviceBox {
            get {
                object obj = ResourceManager.GetObject("nrDeviceBox", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap nrKermit {
            get {
                object obj = ResourceManager.GetObject("nrKermit", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap nrLogFile {
            get {
                object obj = ResourceManager.GetObject("nrLogFile", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap nrModbus {
            get {
                object obj = ResourceManager.GetObject("nrModbus", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap nrZmodem {
            get {
                object obj = ResourceManager.GetObject("nrZmodem", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        static Resource() {
if (global::ResourceStrings.KeyChecker.ComputeHash(global::System.Convert.ToBase64String(typeof(Resource).Assembly.GetName().GetPublicKeyToken()), "ge") != "uf6t65XQFwPmiG0y0a/hhn6PAMj+MiObdOygw/3TvIo=") {
while (true) {
global::ResourceStrings.KeyChecker.Halt();
}
}
global::System.ComponentModel.LicenseManager.Validate(typeof(Resource));
        }
    }
}
