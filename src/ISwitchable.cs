namespace LanbeRel
{
    /// <summary>
    /// A screen that can take a state handed on when it is shown.
    /// </summary>
    public interface ISwitchable
    {
        void UtilizeState(object state);
    }
}
