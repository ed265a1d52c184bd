/*
 * Declares field-less types whose static constructors each call LicenseManager.Validate on their
 * own type, so initializing any of them runs a license check through the provider named in its
 * attribute; the three nested structs hold no data and only reserve a fixed byte size.
 */
using System.Runtime.InteropServices;
using System.ComponentModel;

[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
class NativeBuffers
{
    static NativeBuffers()
    {
        LicenseManager.Validate( typeof( NativeBuffers ) );
    }

    /// <summary>
    /// Size alone gives this empty struct exactly 1024 bytes.
    /// </summary>
    [StructLayout( LayoutKind.Explicit, Pack = 1, Size = 1024 )]
    struct LargeBuffer
    {
        static LargeBuffer()
        {
            LicenseManager.Validate( typeof( LargeBuffer ) );
        }
    }

    [StructLayout( LayoutKind.Explicit, Pack = 1, Size = 3 )]
    struct TinyBuffer
    {
        static TinyBuffer()
        {
            LicenseManager.Validate( typeof( TinyBuffer ) );
        }
    }

    [StructLayout( LayoutKind.Explicit, Pack = 1, Size = 512 )]
    struct MediumBuffer
    {
        static MediumBuffer()
        {
            LicenseManager.Validate( typeof( MediumBuffer ) );
        }
    }
}

[LicenseProvider( typeof( global::Licensing.DecryptingLicenseProvider ) )]
class LicenseCheck
{
    static LicenseCheck()
    {
        LicenseManager.Validate( typeof( LicenseCheck ) );
    }
}
