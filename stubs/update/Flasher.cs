// Stand-in for the programs the vendor's update zips carry: the firmware flasher FwUpdate.exe and
// the software installer Setup.exe (not the vendor's code). It appends a line "<its file name>
// <arguments>" to the file named by UPDATE_TRACE, if set, takes a second as a flash would, and
// exits with code 0.
using System;
using System.IO;

static class Flasher
{
    static int Main(string[] args)
    {
        string trace = Environment.GetEnvironmentVariable("UPDATE_TRACE");
        if (!string.IsNullOrEmpty(trace))
            File.AppendAllText(trace, DateTime.Now.ToString("HH:mm:ss.fff") + " " + Path.GetFileName(Environment.GetCommandLineArgs()[0].Replace('\\', '/')) + " " + string.Join(" ", args) + "\n");
        System.Threading.Thread.Sleep(1000);
        return 0;
    }
}
