// Stand-in for the vendor's QUpdate.exe, the progress window of an update (not the vendor's code).
// "QUpdate.exe Hi 12" (Hi|Lo = screen size, then the step) shows the step in a window captioned
// "QUpdate", which CommunicationWnd.FindQupdate looks for, until a later "QUpdate.exe Complete"
// ends it; "Complete" shows itself for two seconds, then ends. Each start appends a line
// "QUpdate.exe <arguments>" to the file named by UPDATE_TRACE, if set.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

static class QUpdate
{
    static void Main(string[] args)
    {
        string step = string.Join(" ", args);
        string trace = Environment.GetEnvironmentVariable("UPDATE_TRACE");
        if (!string.IsNullOrEmpty(trace))
            File.AppendAllText(trace, DateTime.Now.ToString("HH:mm:ss.fff") + " QUpdate.exe " + step + "\n");
        Form form = new Form { Text = "QUpdate", Width = 320, Height = 120, StartPosition = FormStartPosition.CenterScreen };
        form.Controls.Add(new Label { Text = step == "Complete" ? "Complete" : "Updating... " + step, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        // A "Complete" start ends the earlier window once its own is up, so a "QUpdate" window is
        // there throughout: it touches a file that the earlier one looks at five times a second.
        string complete = Path.Combine(Path.GetTempPath(), "QUpdate.complete");
        DateTime started = Process.GetCurrentProcess().StartTime;
        if (step == "Complete")
            form.Shown += (s, e) => File.WriteAllText(complete, "");
        Timer timer = new Timer { Interval = step == "Complete" ? 2000 : 200 };
        timer.Tick += (s, e) => { if (step == "Complete" || File.Exists(complete) && File.GetLastWriteTime(complete) > started) form.Close(); };
        timer.Start();
        Application.Run(form);
    }
}
