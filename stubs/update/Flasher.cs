// Stand-in for the programs the vendor's update zips carry: the firmware flasher FwUpdate.exe and
// the software installer Setup.exe (not the vendor's code). It appends a line "<its file name>
// <arguments>" to the file named by UPDATE_TRACE, if set, takes a second as a flash would, and
// exits with code 0. As a flasher, it brings every simulated board that waits in its boot loader
// back as itself: it appends "flash" to the device stand-in's control file (HIDSIM_CONTROL, if set),
// which that reads within the second; a board that is not in its boot loader is left as it is.
using System;
using System.IO;

static class Flasher
{
    static int Main(string[] args)
    {
        string name = Path.GetFileName(Environment.GetCommandLineArgs()[0].Replace('\\', '/'));
        string trace = Environment.GetEnvironmentVariable("UPDATE_TRACE");
        if (!string.IsNullOrEmpty(trace))
            File.AppendAllText(trace, DateTime.Now.ToString("HH:mm:ss.fff") + " " + name + " " + string.Join(" ", args) + "\n");
        string control = Environment.GetEnvironmentVariable("HIDSIM_CONTROL");
        if (!string.IsNullOrEmpty(control) && name != "Setup.exe")
            File.AppendAllText(control, "flash\n");
        System.Threading.Thread.Sleep(1000);
        return 0;
    }
}
