using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A group of UnityIO jobs handed over together, e.g. the files of one patch.
/// </summary>
public class IOJobBatch : IEnumerable<IOJob>
{
    private readonly List<IOJob> jobs = new List<IOJob>();

    public void Add(IOJob job)
    {
        jobs.Add(job);
    }

    public IEnumerator<IOJob> GetEnumerator()
    {
        return jobs.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
