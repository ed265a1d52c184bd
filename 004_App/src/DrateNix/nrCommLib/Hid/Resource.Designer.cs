namespace DrateNix.nrCommLib.Hid
{
    [System.Diagnostics.DebuggerNonUserCodeAttribute(), System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource
    {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((object.ReferenceEquals(resourceMan, null)))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("DrateNix.nrCommLib.Hid.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Bitmap Nr3DConnexion
        {
            get
            {
                object obj = ResourceManager.GetObject("Nr3DConnexion", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap HidIcon
        {
            get
            {
                object obj = ResourceManager.GetObject("nrHid", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
