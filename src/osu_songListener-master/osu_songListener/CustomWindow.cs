/*
 * Registers a window class whose procedure is CustomWndProc and creates a zero-sized, invisible
 * window of that class, so other processes can send it WM_COPYDATA messages. Each such message is
 * copied into the static playingBuffer, and then Program.update is called, which reads the buffer
 * back through getNowPlaying. The window only receives messages if its creating thread runs a
 * message loop. Dispose destroys the window.
 */
using System;
using System.Runtime.InteropServices;
namespace osu_Post
{
    // A class representing a custom window
    class CustomWindow : IDisposable
    {
        /// <summary>
        /// Returned by GetLastWin32Error when the class name is already registered; the constructor
        /// treats this as success, so another instance with the same name reuses the class.
        /// </summary>
        private const int ERROR_CLASS_ALREADY_EXISTS = 1410;
        private const int WM_COPYDATA = 0x004A;
        private const int WM_CLOSE = 0x0010;
        private const int WM_DESTROY = 0x0002;

        [DllImport("user32.dll", SetLastError = true)]
        static extern UInt16 RegisterClassW([In] ref WNDCLASS lpWndClass);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr CreateWindowExW(
            UInt32 dwExStyle,
            [MarshalAs(UnmanagedType.LPWStr)]
            string lpClassName,
            [MarshalAs(UnmanagedType.LPWStr)]
            string lpWindowName,
            UInt32 dwStyle,
            Int32 x,
            Int32 y,
            Int32 nWidth,
            Int32 nHeight,
            IntPtr hWndParent,
            IntPtr hMenu,
            IntPtr hInstance,
            IntPtr lpParam);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr DefWindowProcW(
            IntPtr hWnd,
            UInt32 msg,
            IntPtr wParam,
            IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool DestroyWindow(
            IntPtr hWnd);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // For dispose managed code (".NET" objects)
                }

                // Zeroing the handle after DestroyWindow makes a later Dispose call skip the
                // native call.
                if (m_hwnd != IntPtr.Zero)
                {
                    DestroyWindow(m_hwnd);
                    m_hwnd = IntPtr.Zero;
                }
            }
        }

        public CustomWindow(string class_name)
        {
            // The name is both the key the class is registered under and what CreateWindowExW
            // looks up, so null and empty names are rejected before either call.
            if (class_name == null)
                throw new
                    Exception("class_name is null");
            if (class_name == String.Empty)
                throw new
                    Exception("class_name is empty");

            // The delegate is kept in a field so it stays reachable while native code holds the
            // function pointer made from it; if the delegate were collected, the class would point
            // at invalid code.
            m_wnd_proc_delegate = CustomWndProc;

            // Create WNDCLASS
            WNDCLASS wind_class = new WNDCLASS();
            wind_class.lpszClassName = class_name;
            wind_class.lpfnWndProc = Marshal.GetFunctionPointerForDelegate
                                       (m_wnd_proc_delegate);

            UInt16 class_atom = RegisterClassW(ref wind_class);

            // This is read right after RegisterClassW, before another call can overwrite the
            // thread's last error.
            int last_error = Marshal.GetLastWin32Error();

            // A zero atom means failure, except when the class already exists, in which case
            // CreateWindowExW below still finds it by name.
            if (class_atom == 0 && last_error != ERROR_CLASS_ALREADY_EXISTS)
            {
                throw new Exception("Could not register window class");
            }

            // Create window
            m_hwnd = CreateWindowExW(
                0,
                class_name,
                String.Empty,
                0,
                0,
                0,
                0,
                0,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero);
        }

        /// <summary>
        /// Returns null until the first WM_COPYDATA arrives; after that, each call parses a new
        /// PlayingData from the latest buffer.
        /// </summary>
        public PlayingData getNowPlaying()
        {
            if (playingBuffer == null)
                return null;
            return new PlayingData(playingBuffer);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public IntPtr lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszMenuName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszClassName;
        }

        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// This field is static, so every instance shares it; whichever window gets WM_COPYDATA
        /// replaces it with a new 1024-char array.
        /// </summary>
        public static char[] playingBuffer;

        private delegate IntPtr WndProc(
            IntPtr hWnd,
            uint msg,
            IntPtr wParam,
            IntPtr lParam);

        private bool m_disposed;
        private IntPtr m_hwnd;
        private WndProc m_wnd_proc_delegate;

        static IntPtr CustomWndProc(
            IntPtr hWnd,
            uint msg,
            IntPtr wParam,
            IntPtr lParam)
        {
            switch (msg)
            {
                case WM_COPYDATA:
                    {
                        // lParam points to the sender's COPYDATASTRUCT, which is only valid during
                        // this call, so the payload is copied out here.
                        COPYDATASTRUCT lParamCD = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                        char[] tempBuf = new char[1024];
                        // The byte count becomes UTF-16 chars, clamped to the buffer: cbData 40
                        // gives 20 chars, cbData 4000 gives 2000, capped at 1024, and a negative
                        // cbData gives 0, so nothing is copied; an odd count drops its last byte.
                        int charCount = Math.Min(Math.Max(lParamCD.cbData, 0) / sizeof(char), tempBuf.Length);
                        if (lParamCD.lpData != IntPtr.Zero && charCount > 0)
                            Marshal.Copy(lParamCD.lpData, tempBuf, 0, charCount);
                        // Unfilled slots stay '\0', which the char[] constructor of PlayingData
                        // skips; the array is replaced rather than overwritten, so one already
                        // handed out stays unchanged.
                        playingBuffer = tempBuf;
                        // This runs inside message dispatch on the window's thread, so the TCP
                        // send in update finishes before the message returns.
                        osu_songListener.Program.update();
                        break;
                    }
                case WM_CLOSE:
                    break;

                case WM_DESTROY:
                    break;
            }

            // Every message still reaches DefWindowProcW, so WM_CLOSE gets default handling, which
            // destroys the window.
            return DefWindowProcW(hWnd, msg, wParam, lParam);
        }

    }
}
