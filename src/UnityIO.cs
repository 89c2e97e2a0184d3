using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs IOJobs: a DontDestroyOnLoad object made on first use finishes them in its Update, so no
/// job completes inside the call that started it.
/// </summary>
public class UnityIO : MonoBehaviour
{
    private static UnityIO instance;
    private readonly List<IOJob> jobs = new List<IOJob>();

    public static IOJob Load(IOInstruction instruction)
    {
        string cachePath = string.IsNullOrEmpty(instruction.relativeCachePath) ? null : MeldaniaCache.GetFullCachePath(instruction.relativeCachePath);
        return Run(new IOJob(instruction, cachePath));
    }

    internal static IOJob Run(IOJob job)
    {
        if (instance == null)
        {
            GameObject runner = new GameObject("UnityIO");
            DontDestroyOnLoad(runner);
            instance = runner.AddComponent<UnityIO>();
        }
        instance.jobs.Add(job);
        return job;
    }

    void Update()
    {
        foreach (IOJob job in jobs.ToArray())
        {
            if (job.IsAborted || job.TryFinish())
            {
                jobs.Remove(job);
            }
        }
    }
}
