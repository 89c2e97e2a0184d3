/*
 * Plain data holder for a receipt's store, transaction ID and payload strings.
 */
using UnityEngine.Purchasing;

public class JsonReceipt {
	public string Store;
	public string TransactionID;
	public string Payload;
}
