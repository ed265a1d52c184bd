using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Licensing;

namespace DrateNix.nrCommLib.Tty
{
    public partial class NrTerminal
    {
        #region OEI data

        /// <summary>
        ///   Used to store screen color parameters. 
        /// </summary>
        [LicenseProvider(typeof(DecryptingLicenseProvider))]
        private class CellAttributes
        {
            /// <summary>
            /// Foreground color
            /// </summary>
            public Color foreground = Color.White;
            /// <summary>
            /// Background color
            /// </summary>
            public Color background = Color.Black;
            /// <summary>
            /// Blink flag
            /// </summary>
            public bool blink;
            /// <summary>
            /// Bold flag
            /// </summary>
            public bool bold;
            /// <summary>
            /// Underline flag
            /// </summary>
            public bool underline;
            /// <summary>
            /// Italic flag
            /// </summary>
            public bool italic;

            /// <summary>
            /// Validates the component license
            /// </summary>
            static CellAttributes()
            {
                // Validated on first use of the type. LicenseManager.Validate throws when no
                // license is granted, so no attribute object can be created.
                LicenseManager.Validate(typeof(CellAttributes));
            }

            /// <summary>
            /// Copy style info
            /// </summary>
            /// <param name="source">Source</param>
            public void CopyFrom(CellAttributes source)
            {
                // A null source leaves all values unchanged. New instances start white on black
                // with every flag off.
                if (source != null)
                {
                    this.foreground = source.foreground;
                    this.background = source.background;
                    this.blink = source.blink;
                    this.bold = source.bold;
                    this.underline = source.underline;
                    this.italic = source.italic;
                }
            }
        }


        /// <summary>
        ///   Class to store character and color infos
        /// </summary>
        [LicenseProvider(typeof(DecryptingLicenseProvider))]
        private class Cell
        {
            /// <summary>
            /// Character
            /// </summary>
            public char character = ' ';
            /// <summary>
            /// Color info
            /// </summary>
            public CellAttributes attributes = new CellAttributes();

            /// <summary>
            /// Validates the component license
            /// </summary>
            static Cell()
            {
                // Same license check as CellAttributes, run once for this type.
                LicenseManager.Validate(typeof(Cell));
            }

            /// <summary>
            /// Copy layout attributes
            /// </summary>
            /// <param name="source">Source</param>
            public void CopyFrom(Cell source)
            {
                if (source != null)
                {
                    this.character = source.character;
                    // Attributes are copied into this cell's own object instead of sharing the
                    // source's, so a later change to one cell never affects another.
                    this.attributes.CopyFrom(source.attributes);
                }
            }
        }

        #endregion
    }
}
