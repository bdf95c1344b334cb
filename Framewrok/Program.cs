/*
 * Starts the application's frame window and lets only one instance per named mutex keep running.
 * If the mutex already exists, it looks for the window named Commdefines.FRAME_NAME and, when that
 * is found and -hide was not given, posts it WM_OPEN_UI; then it exits. Otherwise it builds
 * FormFrame, shows it only without -hide, and runs the message loop on it.
 */
using Framewrok.Tools;
using System;
using System.Threading;
using System.Windows.Forms;

namespace Framewrok
{
    static class Program
    {
        /// <summary>
        /// Held in a static field so the mutex stays referenced for the whole life of the process.
        /// </summary>
        static Mutex MyMutex = null;
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            bool make_visible = true;
            // Only the first argument is checked, and only for the exact text -hide.
            if (args.Length > 0 && args[0] == "-hide") make_visible = false;

            if (IsMyMutex())
            {
                CommunicationWnd comm = new CommunicationWnd();
                bool ret = comm.FindWnd(null, Commdefines.FRAME_NAME);
                if(ret)
                {
                    if(make_visible)
                        comm.PostMessage(Commdefines.WM_OPEN_UI, 0, 0);
                }
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            FormFrame frame = new FormFrame();
            if(make_visible)
                frame.init_show();
            Application.Run(frame);
        }

        static private bool IsMyMutex()
        {
            bool createdNew;
            // 挑選一組任何人都不會使用的名稱。
            MyMutex = new Mutex(true, Commdefines.FRAME_NAME, out createdNew);

            // createdNew is false when the named mutex already existed, so true here means another
            // instance created it first.
            if (createdNew)
            {
                // 程式未執行。
                return false;
            }
            else
            {
                // 程式已執行。
                return true;
            }
        }
    }
}
