namespace DrateNix.nrCommLib.Tty
{
    /// <summary>
    /// Used to call NrTerminal.Update on the control's thread
    /// </summary>
    public delegate void UpdateDelegate();
}
