/*
 * Starts an installed macOS app bundle, passing the login credentials as arguments. LaunchGame
 * resolves the first file in the bundle's Contents/MacOS folder and hides the launcher through an
 * osascript call. It then starts the game and asks System Events to bring it to the front. When
 * the game exits, the Exited handler disposes its Process and brings the launcher's own process
 * back to the front.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DesktopLauncher : ILauncher
{
    public void LaunchGame(string appPath, string UserName, string Password)
    {
        try
        {
            // Both values are escaped and quoted, so a name a"b becomes --username "a\"b".
            string launchArgs = string.Format("--username \"{0}\" --password \"{1}\"", EscapeArgument(UserName), EscapeArgument(Password));
            string actualPath = appPath;

            Debug.Log($"Real path is {actualPath}");

            // For example, "/Games/Foo.app" gives "/Games/Foo.app/Contents/MacOS". GetFiles throws
            // if that folder is missing, and the catch below handles it.
            string macOSPath = System.IO.Path.Combine(appPath, "Contents", "MacOS");
            string[] executableFiles = System.IO.Directory.GetFiles(macOSPath);
            if (executableFiles.Length > 0)
            {
                // Takes the first file returned, without its extension. If the folder is empty,
                // actualPath stays the bundle path itself.
                actualPath = System.IO.Path.Combine(macOSPath, System.IO.Path.GetFileNameWithoutExtension(executableFiles[0]));
            }
            MinimizeLauncher();

            Process myGameProcess = new Process
            {
                StartInfo =
                {
                    FileName = actualPath,
                    Arguments = launchArgs,
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false
                },
                EnableRaisingEvents = true
            };
            // EnableRaisingEvents, set above, is what lets Exited fire when the game ends.
            myGameProcess.Exited += OnMiniGameExited;
            myGameProcess.Start();

            // The process to raise is named by the executable's file name without extension.
            BringProcessToFront(System.IO.Path.GetFileNameWithoutExtension(actualPath));
        }
        catch (Exception)
        {
            // Any launch error is reduced to this one log line; the exception itself is not
            // logged.
            Debug.Log("Error in launching app");
        }
    }

    private static string EscapeArgument(string value)
    {
        return (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
    }

    private void OnMiniGameExited(object sender, EventArgs e)
    {
        ((Process)sender).Dispose();
        // Uses the launcher's current process name to give it focus again.
        BringProcessToFront(System.Diagnostics.Process.GetCurrentProcess().ProcessName);
    }

    /// <summary>
    /// Runs an AppleScript through osascript that makes the named process frontmost. WaitForExit
    /// blocks the caller until the script ends, and failures are logged, not thrown.
    /// </summary>
    private void BringProcessToFront(string processName = null)
    {
        using Process bringToFront = new Process();
        bringToFront.StartInfo.FileName = "osascript";
        bringToFront.StartInfo.Arguments = $"-e 'tell application \"System Events\" to set frontmost of process \"{processName}\" to true'";
        bringToFront.StartInfo.UseShellExecute = false;
        bringToFront.StartInfo.RedirectStandardOutput = true;
        bringToFront.StartInfo.RedirectStandardError = true;

        try
        {
            bringToFront.Start();
            bringToFront.WaitForExit();
            UnityEngine.Debug.Log($"{processName} brought to front.");
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"Failed to bring {processName} to front: {ex.Message}");
        }
    }

    /// <summary>
    /// Hides the launcher's own process by setting its visible property to false through System
    /// Events. Like BringProcessToFront, it blocks until osascript exits and logs failures.
    /// </summary>
    private void MinimizeLauncher()
    {
        using Process minimizeProcess = new Process();
        minimizeProcess.StartInfo.FileName = "osascript";
        minimizeProcess.StartInfo.Arguments = $"-e 'tell application \"System Events\" to set visible of process \"{System.Diagnostics.Process.GetCurrentProcess().ProcessName}\" to false'";
        minimizeProcess.StartInfo.UseShellExecute = false;
        minimizeProcess.StartInfo.RedirectStandardOutput = true;
        minimizeProcess.StartInfo.RedirectStandardError = true;

        try
        {
            minimizeProcess.Start();
            minimizeProcess.WaitForExit();
            UnityEngine.Debug.Log("Launcher minimized.");
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"Failed to minimize launcher: {ex.Message}");
        }
    }
}
