/*
 * Runs lines in the system's command interpreter (cmd on Windows, sh elsewhere) and gives back
 * what they printed, output then errors; used to trace the network when a battle freezes.
 */
using System;
using System.Diagnostics;

public static class CommandPromptInteraction
{
    private const int TimeoutMs = 60000;

    public static string RunCmd(string commands)
    {
        if (string.IsNullOrEmpty(commands))
        {
            return string.Empty;
        }

        bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        ProcessStartInfo startInfo = new ProcessStartInfo(windows ? "cmd.exe" : "/bin/sh");
        startInfo.UseShellExecute = false;
        startInfo.RedirectStandardInput = true;
        startInfo.RedirectStandardOutput = true;
        startInfo.RedirectStandardError = true;
        startInfo.CreateNoWindow = true;

        try
        {
            using (Process process = Process.Start(startInfo))
            {
                foreach (string line in commands.Split('\n'))
                {
                    // Each line goes to the interpreter with any trailing carriage return removed,
                    // so text with Windows line endings still works.
                    process.StandardInput.WriteLine(line.TrimEnd('\r'));
                }
                // "exit", followed by closing the input, ends the interpreter. Without it,
                // ReadToEnd would wait for output that never ends.
                process.StandardInput.WriteLine("exit");
                process.StandardInput.Close();

                string output = process.StandardOutput.ReadToEnd();
                string errors = process.StandardError.ReadToEnd();
                // The output has already been read by this point. A process still running after 60
                // seconds is killed, and what it printed is still returned.
                if (!process.WaitForExit(TimeoutMs))
                {
                    process.Kill();
                }
                return string.IsNullOrEmpty(errors) ? output : output + errors;
            }
        }
        catch (Exception e)
        {
            // A failure to start or talk to the process comes back as text rather than an
            // exception.
            return "Cannot run commands: " + e.Message;
        }
    }
}
