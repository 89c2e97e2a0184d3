using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One running UnityIO load. Asset is the WWW of the transfer; the job ends on a later frame than
/// the one that started it and then calls the instruction's callback once, unless aborted.
/// </summary>
public class IOJob
{
    private readonly IOInstruction instruction;
    private readonly string cachePath;
    private WWW www;

    public bool IsDone { get; private set; }
    public bool IsDoneSuccess { get; private set; }
    public bool IsDoneFailure { get; private set; }
    public bool IsAborted { get; private set; }
    public string Error { get; private set; }

    public object Asset
    {
        get { return www; }
    }

    internal IOJob(IOInstruction instruction, string cachePath)
    {
        this.instruction = instruction;
        this.cachePath = cachePath;
        if (!string.IsNullOrEmpty(instruction.absoluteUri))
        {
            byte[] body = instruction.wwwBody == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(instruction.wwwBody));
            www = new WWW(instruction.absoluteUri, body, instruction.wwwHeaders);
        }
        else if (cachePath != null)
        {
            www = new WWW(ClientSettings.CreateFileUrl(cachePath));
        }
    }

    public void Abort()
    {
        IsAborted = true;
    }

    /// <summary>
    /// Finishes the job once its transfer is over; false while it is still running.
    /// </summary>
    internal bool TryFinish()
    {
        if (www != null && !www.isDone)
        {
            return false;
        }
        string error = www == null ? "nothing to load" : www.error;
        if (error == null && cachePath != null && !string.IsNullOrEmpty(instruction.absoluteUri))
        {
            byte[] bytes = www.bytes;
            if (instruction.expectedCacheSize > 0 && bytes.Length != instruction.expectedCacheSize)
            {
                error = "got " + bytes.Length + " bytes, expected " + instruction.expectedCacheSize;
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
                File.WriteAllBytes(cachePath, bytes);
            }
        }
        Error = error;
        IsDoneSuccess = error == null;
        IsDoneFailure = error != null;
        IsDone = true;
        if (instruction.callback != null)
        {
            instruction.callback(this);
        }
        return true;
    }
}
