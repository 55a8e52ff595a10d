/*
 * Unpacks a downloaded zip into its own folder by running the system unzip tool as a child
 * process. InstallGame starts ExtractZipFileAsync without awaiting it and only logs a faulted
 * task. The async method reports through result. It reports false for a missing file, a timeout, a
 * non-zero exit code or an exception. It reports true after a clean exit, once the zip is deleted.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DesktopInstaller : IInstaller
{
    public void InstallGame(string zipPath, Action<bool> result, Content content)
    {
        // For example, "/Games/Foo/foo.zip" extracts into "/Games/Foo".
        string destinationDirectory = Directory.GetParent(zipPath).FullName;

        if (Directory.Exists(zipPath))
        {
            // Non-recursive Directory.Delete removes only an empty directory at this path and
            // throws otherwise.
            Directory.Delete(zipPath);
        }

       
        // InstallGame returns before extraction finishes, so callers learn the outcome only
        // through result.
        ExtractZipFileAsync(result, zipPath, destinationDirectory).ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                Debug.LogError($"An error occurred during extraction: {t.Exception?.Flatten().Message}");
            }
        });
    }

    public static async Task ExtractZipFileAsync(Action<bool> result, string zipFilePath, string destinationDirectory, int timeoutMilliseconds = 60000)
{
    if (!File.Exists(zipFilePath))
    {
        result?.Invoke(false);
        Debug.LogError($"Zip file not found at: {zipFilePath}");
        return;
    }

    try
    {
        using (Process unzipProcess = new Process())
        {
            unzipProcess.StartInfo.FileName = "/usr/bin/unzip";
            // -o overwrites existing files without prompting, and -d sets the output folder. Each
            // path is escaped and quoted to stay a single argument.
            unzipProcess.StartInfo.Arguments = $"-o \"{EscapeArgument(zipFilePath)}\" -d \"{EscapeArgument(destinationDirectory)}\""; 
            unzipProcess.StartInfo.RedirectStandardOutput = true;
            unzipProcess.StartInfo.RedirectStandardError = true;
            unzipProcess.StartInfo.UseShellExecute = false;
            unzipProcess.StartInfo.CreateNoWindow = true;
            unzipProcess.Start();

            // Both streams are read concurrently before waiting, so a full output pipe cannot
            // stall the child process.
            Task<string> outputTask = unzipProcess.StandardOutput.ReadToEndAsync();
            Task<string> errorTask = unzipProcess.StandardError.ReadToEndAsync();

            // WaitForExit blocks, so it runs on a pool thread; the default limit of 60000 ms is 60
            // seconds.
            if (!await Task.Run(() => unzipProcess.WaitForExit(timeoutMilliseconds)))
            {
                unzipProcess.Kill();
                result?.Invoke(false);
                Debug.LogError("Unzip process timed out.");
                return;
            }

            string output = await outputTask;
            string error = await errorTask;

            if (unzipProcess.ExitCode == 0)
            {
                // The archive is deleted only after a zero exit code.
                File.Delete(zipFilePath);
                result?.Invoke(true);
            }
            else
            {
                Debug.LogError($"Extraction failed with exit code: {unzipProcess.ExitCode}");
                Debug.LogError($"Errors during extraction: {error}");
                result?.Invoke(false);
            }
        }
    }
    catch (Exception ex)
    {
        result?.Invoke(false);
        Debug.LogError($"Error while unzipping: {ex.Message}");
    }
}

    private static string EscapeArgument(string value)
    {
        // Backslashes are escaped first, then quotes: a\b"c becomes a\\b\"c, and null becomes an
        // empty string.
        return (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
    }
}
