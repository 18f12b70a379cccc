using System.Windows.Interop;

namespace Prinotix.Services
{
    /// <summary>
    /// Handler signature for raised raw key events.
    /// </summary>
    public delegate void RawKeyEventHandler(object sender, RawKeyEventArgs args);
}
