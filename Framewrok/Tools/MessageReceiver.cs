using System;
using System.Windows.Forms;

namespace Framewrok.Tools
{
    /// <summary>
    /// One message posted to a MessageReceiver window.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public uint Message;
        public IntPtr wParam;
        public IntPtr lParam;
    }

    /// <summary>
    /// A hidden top-level window that other windows and processes find by its class name and post
    /// messages to. Every message it gets is raised as WndProc on the thread that created it.
    /// The class name is also its caption, since windows on X11 carry no class name of their own.
    /// </summary>
    public class MessageReceiver
    {
        public event EventHandler<MessageEventArgs> WndProc;

        private readonly ReceiverWindow m_window;

        public MessageReceiver(string className, string windowName)
        {
            m_window = new ReceiverWindow(this);
            CreateParams cp = new CreateParams();
            cp.Caption = windowName ?? className;
            m_window.CreateHandle(cp);
        }

        private class ReceiverWindow : NativeWindow
        {
            private readonly MessageReceiver m_owner;

            public ReceiverWindow(MessageReceiver owner)
            {
                m_owner = owner;
            }

            protected override void WndProc(ref Message m)
            {
                EventHandler<MessageEventArgs> handler = m_owner.WndProc;
                if (handler != null)
                    handler(m_owner, new MessageEventArgs { Message = (uint)m.Msg, wParam = m.WParam, lParam = m.LParam });
                base.WndProc(ref m);
            }
        }
    }
}
