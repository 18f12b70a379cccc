using System;
using System.Windows.Input;
using System.Windows.Interop;

namespace Prinotix.Services
{
    /// <summary>
    /// Handler signature for raised raw key events.
    /// </summary>
    public delegate void RawKeyEventHandler(object sender, RawKeyEventArgs args);

    /// <summary>
    /// A key pressed anywhere, as the low-level keyboard hook reports it.
    /// </summary>
    public class RawKeyEventArgs : EventArgs
    {
        public Key Key { get; }
        public int VKCode { get; }
        public bool IsSysKey { get; }

        public RawKeyEventArgs(int vkCode, bool isSysKey)
        {
            VKCode = vkCode;
            IsSysKey = isSysKey;
            Key = KeyInterop.KeyFromVirtualKey(vkCode);
        }
    }
}
