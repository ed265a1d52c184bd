namespace DrateNix.nrCommLib.Hid
{
    /// <summary>
    /// Report type passed to the HidP_ functions (native HIDP_REPORT_TYPE).
    /// </summary>
    internal enum HidReportType
    {
        HidP_Input = 0,
        HidP_Output,
        HidP_Feature
    }
}
