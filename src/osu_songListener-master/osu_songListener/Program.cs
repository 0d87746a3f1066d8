/*
 * Startup sends one message over TCP, creates the window that receives updates, and then runs
 * Form1's message loop, which also dispatches that window's messages. Each update turns the latest
 * buffer into a map name and sends it to a local listener.
 */
using System;
using System.Windows.Forms;
using osu_Post;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace osu_songListener
{
    static class Program
    {
        static CustomWindow MsnMsgr;
        public static Form1 form;
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        /// 
        [STAThread]
        static void Main()
        {
            sendInfo("Tillerino Key - YOUR_TILLERINO_KEY");
            // The window is created on the main thread before Application.Run, so the form's
            // message loop dispatches its WM_COPYDATA.
            MsnMsgr = new CustomWindow("MsnMsgrUIManager");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            form = new Form1();
            Application.Run(form);
        }

        public static void update()
        {
            String mapname = "null";
            // If nothing has arrived yet, the literal text "null" is sent.
            PlayingData tempdata = MsnMsgr.getNowPlaying();
            if (tempdata != null)
            {
               
                mapname = tempdata.getFullMapName();
            }
            sendInfo(mapname);
        }
        public static void sendInfo(String message)
        {
            // Each call opens a new connection and sends the UTF-8 bytes with no length prefix or
            // terminator; nothing is read back.
            Socket mysocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                if (!mysocket.Connected)
                    mysocket.Connect(IPAddress.Parse("127.0.0.1"), 5764);
                mysocket.Send(Encoding.UTF8.GetBytes(message));
            }
            catch (SocketException)
            {
                // No listener on the port: this message is lost, the program runs on
                mysocket.Close();
            }
        }
    }
}
