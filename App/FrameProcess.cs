/*
 * Opens and closes a single Main_Control window, with each change guarded by a Win32 critical
 * section. The constructor registers this instance with Main_Control and prepares the section.
 * OnOpenUI(true) builds the window on the first call and calls ShowUI on later calls.
 * OnOpenUI(false) stops the lighting panel's effect timer, then closes the window and drops it.
 * OnCloseUI takes the same close path.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace App
{
    public class FrameProcess : System.Windows.Forms.Form
    {
        /// <summary>
        /// parameter definition
        /// </summary>
        Main_Control m_MainUI = null;

        /// <summary>
        /// Static, so every FrameProcess shares it; it holds the last bOpen passed in, not whether
        /// a window object exists.
        /// </summary>
        public static bool m_bOpenUI = false;

        public FrameProcess()
        {
            // Makes this instance reachable through Main_Control's static member; constructing
            // another FrameProcess replaces it.
            Main_Control.frameProcess = this;
            // The section is initialized once here, so OnOpenUI only enters and leaves it.
            InitializeCriticalSection(ref CriticalSection);
        }

        /// <summary>
        /// Mirrors the native CRITICAL_SECTION layout so kernel32 has correctly sized storage; only
        /// the imported functions read or write these fields.
        /// </summary>
        public struct CRITICAL_SECTION
        {
            IntPtr DebugInfo;
            int LockCount;
            int RecursionCount;
            IntPtr OwningThread;        // From the thread's ClientId->UniqueThread
            IntPtr LockSemaphore;
            public UInt32 SpinCount;    // Force size on 32-bit systems to be the same as 64 bit systems
        }
        /// <summary>
        /// Passed by ref to every call so kernel32 works on this one storage location.
        /// </summary>
        CRITICAL_SECTION CriticalSection;

        [DllImport("kernel32.dll"), PreserveSig]
        static extern void InitializeCriticalSection(ref CRITICAL_SECTION lpCriticalSection);

        [DllImport("kernel32.dll"), PreserveSig]
        static extern bool InitializeCriticalSectionAndSpinCount(ref CRITICAL_SECTION lpCriticalSection,
            UInt32 dwSpinCount);

        [DllImport("kernel32.dll"), PreserveSig]
        static extern void DeleteCriticalSection(ref CRITICAL_SECTION lpCriticalSection);

        [DllImport("kernel32.dll"), PreserveSig]
        static extern void EnterCriticalSection(ref CRITICAL_SECTION lpCriticalSection);

        [DllImport("kernel32.dll"), PreserveSig]
        static extern void LeaveCriticalSection(ref CRITICAL_SECTION lpCriticalSection);

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool WritePrivateProfileString(
            string lpAppName,      // アプリケーション名
            string lpKeyName,      // キー名（項目名）
            string lpString,       // 設定値
            string lpFileName      // イニシャライズファイル名
        );

        [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int GetPrivateProfileString(
            string lpAppName,      // アプリケーション名
            string lpKeyName,      // キー名（項目名）
            string lpDefault,      // 初期設定値
            System.Text.StringBuilder lpReturnedString, // 取得データ
            int nSize,             // 取得データのサイズ（バッファサイズ）
            string lpFileName      // イニシャライズファイル名
        );

        /// <summary>
        /// UI 显示
        /// </summary>
        /// <param name="bOpen"></param>
        /// <returns></returns>
        public System.Windows.Forms.Form OnOpenUI(bool bOpen)
        {
            int sizeCriticalSection = Marshal.SizeOf(CriticalSection);
            // Serializes callers so creating, showing and closing m_MainUI never interleave across
            // threads; a critical section lets the owning thread enter again.
            EnterCriticalSection(ref CriticalSection);

            m_bOpenUI = bOpen;
            if (m_bOpenUI)
            {
                // The first open builds the window; later opens reuse the same instance and only
                // call ShowUI.
                if (m_MainUI == null)
                {
                    CreateMainUI();
                }
                else
                {
                    m_MainUI.ShowUI();
                }
            }
            else
            {
                if (m_MainUI != null)
                {
                    // The timer is stopped before Close, and pnlLighting may be null, which is why
                    // it is checked.
                    if(m_MainUI.pnlLighting != null)
                        m_MainUI.pnlLighting.Timer_Effect.Stop();
                    
                    m_MainUI.Close();
                    // Clearing the reference makes the next OnOpenUI(true) build a fresh
                    // Main_Control.
                    m_MainUI = null;

                    System.Threading.Thread.Sleep(1);
                }
            }

            LeaveCriticalSection(ref CriticalSection);

            // Returns the live window after an open, or null after a close.
            return m_MainUI;
        }

        /// <summary>
        /// 创建main UI
        /// </summary>
        public void CreateMainUI()
        {
            // The guard keeps one instance even if CreateMainUI is called directly more than once.
            if (m_MainUI == null)
            {
                m_MainUI   = new Main_Control();        // Main UI 
            }
        }

        /// <summary>
        /// 关闭ＵＩ
        /// </summary>
        /// <returns></returns>
        public bool OnCloseUI()
        {
            // The same false value is stored, passed as bOpen and returned, so this method always
            // reports false.
            bool bClose = false;

            m_bOpenUI = bClose;
            OnOpenUI(bClose);

            return bClose;
        }

    }
}
