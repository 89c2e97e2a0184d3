/*
 * Unity component that downloads creatives one at a time per priority level, driven by polling in
 * Update. Cache appends to the low-priority queue; CacheNow aborts whatever runs at both levels,
 * puts those creatives back at their queue fronts, and puts the new one first in the high queue.
 * Each frame Update takes one step, touching the low level only when the high level has nothing to
 * start or settle, so one creative of each level may download at once. A finished creative that
 * isn't ready is requeued at the front while ShouldRetryCache holds, otherwise dropped.
 */
using UnityEngine;
using System.Collections.Generic;

public class SynAdCreativeCacher : MonoBehaviour
{
    private List<SynAdCreative> lowPriorityQueue = new List<SynAdCreative> ();
    private List<SynAdCreative> highPriorityQueue = new List<SynAdCreative> ();

    SynAdCreative caching_lowPriority;
    SynAdCreative caching_highPriority;

    public void Cache (SynAdCreative creative)
    {
        lowPriorityQueue.Add (creative);
    }

    public void CacheNow (SynAdCreative creative)
    {
        // The aborted creative returns to the front so it resumes first; its next Cache call adds
        // to its execution count.
        if (caching_lowPriority != null) {
            caching_lowPriority.Abort ();
            lowPriorityQueue.Insert (0, caching_lowPriority);    
            caching_lowPriority = null;
        }
        if (caching_highPriority != null) {
            caching_highPriority.Abort ();
            highPriorityQueue.Insert (0, caching_highPriority);
            caching_highPriority = null;
        }
        // Inserted after the interrupted one, so it starts ahead of it.
        highPriorityQueue.Insert (0, creative);
    }

    void Update ()
    {
        if (caching_highPriority == null && highPriorityQueue.Count > 0) {
            caching_highPriority = highPriorityQueue [0];
            highPriorityQueue.RemoveAt (0);

            // Disposed creatives are dropped without caching.
            if (!caching_highPriority.IsDisposed) {
                caching_highPriority.Cache ();
            } else {
                caching_highPriority = null;
            }

        } else if (caching_highPriority != null && !caching_highPriority.IsCaching) {

            if (caching_highPriority.IsReady) {
            
                caching_highPriority = null;
            
			} else if (caching_highPriority.ShouldRetryCache) {
            
                // Example: runs 1 and 2 end unready and are requeued; after run 3 ShouldRetryCache
                // is false and the creative falls to the drop branch.
                highPriorityQueue.Insert (0, caching_highPriority);  
                caching_highPriority = null;
            
			} else {
				
                // Dropped; the creative's IsFailToCache reports it when still not ready.
                caching_highPriority = null;
			}

        } else if (caching_lowPriority == null && lowPriorityQueue.Count > 0) {

            caching_lowPriority = lowPriorityQueue [0];
            lowPriorityQueue.RemoveAt (0);

            if (!caching_lowPriority.IsDisposed) {
                caching_lowPriority.Cache ();
            } else {
                // Disposed creatives are dropped without caching.
                caching_lowPriority = null;
            }

        } else if (caching_lowPriority != null && !caching_lowPriority.IsCaching) {

            if (caching_lowPriority.IsReady) {
            
                caching_lowPriority = null;
            
			} else if (caching_lowPriority.ShouldRetryCache) {
            
                lowPriorityQueue.Insert (0, caching_lowPriority);  
                caching_lowPriority = null;

			} else {
				
                caching_lowPriority = null;
			}
        }
    }
}
