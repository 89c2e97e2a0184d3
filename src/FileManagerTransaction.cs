using System;
using UnityEngine;

/// <summary>
/// A download started by Download; the callback gets it once the transfer is over.
/// </summary>
public class FileManagerTransaction
{
    private IOJob job;

    internal FileManagerTransaction(IOInstruction instruction, string cachePath, Action<FileManagerTransaction> callback)
    {
        instruction.callback = (j) =>
        {
            if (callback != null)
            {
                callback(this);
            }
        };
        job = UnityIO.Run(new IOJob(instruction, cachePath));
    }

    public bool HasError
    {
        get { return !job.IsDoneSuccess; }
    }

    /// <summary>
    /// The transfer, or the read of the cached file when there was no URL to fetch.
    /// </summary>
    public WWW www_downloadFile
    {
        get { return job.Asset as WWW; }
    }

    /// <summary>
    /// Stops the download; the callback is not called.
    /// </summary>
    public void Abort()
    {
        job.Abort();
    }

    public void Dispose()
    {
        if (www_downloadFile != null)
        {
            www_downloadFile.Dispose();
        }
    }
}
