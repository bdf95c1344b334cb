/*
 * Shows a system tray icon whose tooltip and menu labels come from the TRAY_ICON section of the
 * shared XML settings. A left click or the Open item becomes TRAY_OPEN and the Exit item becomes
 * TRAY_EXIT, both passed to whatever handler is set in CallbackOnSysTrayClick.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using static Framewrok.FormFrame;

namespace Framewrok.Hid
{
    public class SysTrayApp
    {
        public enum TRAY_CLICK
        {
            TRAY_OPEN = 0,
            TRAY_EXIT
        }
        public delegate void OnSysTrayClick(TRAY_CLICK iOption);

        /// <summary>
        /// Clicks that arrive while this is null are ignored.
        /// </summary>
        public OnSysTrayClick                       CallbackOnSysTrayClick      = null;

        public SysTrayApp(Icon icon)
        {
            // xmlRoot and the OPEN, EXIT and NAME nodes are used without null checks, so a missing
            // element throws NullReferenceException here.
            System.Xml.XmlDocument xmlSet = ca_Setting.xmlString;
            System.Xml.XmlNode xmlRoot = xmlSet.SelectSingleNode("root/TRAY_ICON");

            trayMenu = new ContextMenu();
            System.Xml.XmlNode TrayMenu = xmlRoot.SelectSingleNode("OPEN");
            trayMenu.MenuItems.Add(TrayMenu.InnerText, new EventHandler(OnOpen));
            TrayMenu = xmlRoot.SelectSingleNode("EXIT");
            trayMenu.MenuItems.Add(TrayMenu.InnerText, new EventHandler(OnExit));

            System.Xml.XmlNode TrayName = xmlRoot.SelectSingleNode("NAME");
            trayIcon = new NotifyIcon();
            trayIcon.Text = TrayName.InnerText;
            trayIcon.Icon = icon;
            // Right clicks already open trayMenu through ContextMenu, so only the left button is
            // routed to OnOpen.
            trayIcon.MouseClick += (s, e) => { if (e.Button == MouseButtons.Left) OnOpen(s, e); };
            trayIcon.ContextMenu = trayMenu;
            // In the tray from the start, also when no device is there to open the UI for.
            trayIcon.Visible = true;
        }

        ~SysTrayApp()
        {
            trayIcon.Dispose();
        }

        public bool Visible
        {
            get
            {
                return trayIcon.Visible;
            }
            set
            {
                trayIcon.Visible = value;
            }
        }


        /// <summary>
        /// Call this on exit so the icon leaves the tray at once instead of waiting for the
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            trayIcon.Dispose();
        }

        void OnOpen(object sender, EventArgs e)
        {
            if (CallbackOnSysTrayClick != null) CallbackOnSysTrayClick(TRAY_CLICK.TRAY_OPEN);
            return;
        }
        void OnExit(object sender, EventArgs e)
        {
            if (CallbackOnSysTrayClick != null) CallbackOnSysTrayClick(TRAY_CLICK.TRAY_EXIT);

            return;
        }

        NotifyIcon      trayIcon;
        ContextMenu     trayMenu;

    }
}
