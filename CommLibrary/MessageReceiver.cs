/*
 * Registers a window class under a name the caller gives and creates one window of it that is
 * never shown, so a sender can find it by class name with FindWindow and send it messages. Each
 * message the window procedure receives is wrapped, as its code and raw lParam, into
 * MessageEventArgs and raised through the WndProc event. The message then goes on to default
 * processing.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommLibrary
{
    /// <summary>
    /// Holds a message's code and its raw lParam. The receiver does not interpret lParam, and every
    /// handler gets every message, including ones not meant for it.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public int Message;
        public IntPtr lParam;
    }

    /// <summary>
    /// A hidden top-level window of its own class, so that FindWindow finds it by the class name;
    /// WndProc is raised for every message sent to it, on the thread that made it.
    /// </summary>
    public class MessageReceiver
    {
        private delegate IntPtr WndProcHandler(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public WndProcHandler lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern ushort RegisterClass(ref WNDCLASS lpWndClass);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr DefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public event EventHandler<MessageEventArgs> WndProc;

        //the window procedure must live as long as the window
        private WndProcHandler m_proc;

        public MessageReceiver(string className, string title)
        {
            m_proc = new WndProcHandler(windowProc);

            WNDCLASS wc = new WNDCLASS();
            wc.lpfnWndProc = m_proc;
            // This assembly's module handle is used both to register the class and, passed again
            // to CreateWindowEx, to find it.
            wc.hInstance = Marshal.GetHINSTANCE(typeof(MessageReceiver).Module);
            wc.lpszClassName = className;
            // The returned atom is not checked. A class name already registered in this module is
            // not registered again, and windows of that name keep the first registration's
            // procedure.
            RegisterClass(ref wc);

            // Style 0 without a visible flag, together with zero size, gives a window that never
            // appears. With no parent it is top-level, which FindWindow needs. A failure is only
            // logged, leaving a receiver whose WndProc never fires.
            if (CreateWindowEx(0, className, title, 0, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero, wc.hInstance, IntPtr.Zero) == IntPtr.Zero)
            {
                Debug.WriteLine("no window made for class " + className);
            }
        }

        /// <summary>
        /// Handlers only observe. DefWindowProc always produces the value returned to the sender,
        /// whatever a handler does.
        /// </summary>
        private IntPtr windowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            MessageEventArgs e = new MessageEventArgs();
            e.Message = msg;
            e.lParam = lParam;
            WndProc?.Invoke(this, e);
            return DefWindowProc(hWnd, msg, wParam, lParam);
        }
    }
}
