/*
 * Keeps the sent transactions on one persistent MonoBehaviour, created on the first Enqueue, and
 * polls them every frame in Update. A finished transaction is removed before its callback runs. An
 * aborted one is dropped without a callback.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sends DatabaseHubTransactions and calls each back when its reply is in. Lives on a
/// DontDestroyOnLoad object made on first use.
/// </summary>
public class DatabaseHubWorker : MonoBehaviour
{
    private static DatabaseHubWorker instance;
    private readonly List<DatabaseHubTransaction> running = new List<DatabaseHubTransaction>();

    public static void Enqueue(DatabaseHubTransaction transaction)
    {
        if (instance == null)
        {
            GameObject worker = new GameObject("DatabaseHubWorker");
            DontDestroyOnLoad(worker);
            instance = worker.AddComponent<DatabaseHubWorker>();
        }
        // The request is sent first and then tracked.
        transaction.Send();
        instance.running.Add(transaction);
    }

    void Update()
    {
        // The loop runs over a copy, so it can remove entries, and callbacks can enqueue new
        // transactions, without changing the list being looped over.
        foreach (DatabaseHubTransaction transaction in running.ToArray())
        {
            if (transaction.IsAborted)
            {
                running.Remove(transaction);
            }
            else if (transaction.www.isDone)
            {
                running.Remove(transaction);
                if (transaction.callback != null)
                {
                    transaction.callback(transaction);
                }
            }
        }
    }
}
