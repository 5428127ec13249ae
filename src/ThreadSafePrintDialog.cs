using System.Windows.Controls;

namespace LanbeRel
{
    /// <summary>
    /// The print dialog that FakturaList makes on its own print thread.
    /// </summary>
    public class ThreadSafePrintDialog : PrintDialog
    {
    }
}
