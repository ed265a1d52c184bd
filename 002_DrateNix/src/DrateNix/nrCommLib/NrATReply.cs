using System;
using System.Text;
using System.ComponentModel;
using DrateNix.nrCommLib.Protocols;

namespace DrateNix.nrCommLib
{
/// <summary>
/// Describes a template-based AT-reply
/// </summary>
[LicenseProvider(typeof(global::Licensing.DecryptingLicenseProvider))]
public class NrATReply : NrDataPacket
{
    /// <summary>
    /// Kept so the template as given stays available after it has been split into PacketBegin and
    /// PacketEnd.
    /// </summary>
    private string template;
    /// <summary>
    /// The "&lt;*&gt;" marker divides the template into its begin and end parts; the marker itself
    /// never ends up in either part.
    /// </summary>
    private string[] SPL = { "<*>" };
    private int id;

    /// <summary>
    /// Creates a new NrATReply class instance. Uses the specified template for parsing.
    /// </summary>
    /// <remarks>The template sopposed to be in form <c>%PacketBegin%* %PacketEnd%</c>.
    /// At least the <c>%PacketEnd%</c> must be specified.
    /// </remarks>
    public NrATReply( string template )
    {
        // Set defaults
        Active = true;
        ResetOthers = true;
        // Assign the parsing template
        AssignTemplateString( template );
    }
    
    /// <summary>
    /// Given template string assigned to local PacketBegin and PacketEnd properties
    /// </summary>
    /// <param name="replyTemplate">The template string to be assigned</param>
    /// <exception cref="WrongCommandPatternException"/>
    /// <remarks>Checks number of parameters in the template. Sets PacketBegin and PacketEnd accrodingly.</remarks>
    private void AssignTemplateString( string replyTemplate )
    {
        this.template = replyTemplate;
        // RemoveEmptyEntries drops empty pieces, so "<*>OK" yields one piece, not two. A template
        // that is only the marker yields none and is rejected below.
        string[] ss = replyTemplate.Split( SPL, StringSplitOptions.RemoveEmptyEntries );
        int length = ss.Length;
        // one parameter means only PacketEnd has been specified.
        if ( length < 1 || length > 2 ) throw new WrongCommandPatternException();
        // The begin, end and length are reset here so that a repeated assignment leaves no value
        // from an earlier template.
        PacketBegin = ss[0];
        PacketEnd = string.Empty;
        PacketLength = 0;
        if ( length == 2 )
        {
            PacketEnd = ss[1];
            return;
        }
        // Otherwise, special handling for PacketEnd-only template strings
        if ( PacketBegin.EndsWith( "\r\n" ) || PacketBegin.Length < 3 )
        {
            PacketEnd = PacketBegin;
            PacketBegin = string.Empty;
            return;
        }
        // A longer lone piece is kept as the reply prefix, and the reply is taken to end at CRLF.
        // For example, "+CSQ:" gives begin "+CSQ:" and end "\r\n".
        PacketEnd = "\r\n";
    }

    /// <summary>
    /// Gets/Sets the packet's ID
    /// </summary>
    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// Provide Data in string representation
    /// </summary>
    public string DataAsString
    {
        get
        {
            if ( Data == null ) return string.Empty;
            // Only the first DataLength bytes are decoded, using the system ANSI code page, so
            // bytes past the received length are ignored.
            return Encoding.Default.GetString( Data, 0, DataLength );
        }
    }

    /// <summary>
    /// Runs once before the first use of the type; if LicenseManager.Validate throws, every later
    /// use of the type fails with TypeInitializationException.
    /// </summary>
    static NrATReply()
    {
        LicenseManager.Validate( typeof( NrATReply ) );
    }
}
}
