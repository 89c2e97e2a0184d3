/*
 * Holds the VIP extension reply: CustomParse copies five named results into nullable fields, and
 * VIPManager.Extend reads four of them with .Value after a successful parse.
 */
using System.Web;
using UnityEngine;

public class VIPExtendResponse : ResponseBase {
    public long? oldExpiryDate;
    public long? newExpiryDate;
    public long? vipTimeRemain;
    public long? extensionTime;
    public int? ThapPoint;

    protected override void CustomParse() {
        oldExpiryDate = ParseLongResult("oldExpiryDate");
        newExpiryDate = ParseLongResult("newExpiryDate");
        vipTimeRemain = ParseLongResult("vipTimeRemain");
        extensionTime = ParseLongResult("extensionTime");
        ThapPoint = ParseIntResult("ThapPoint");
    }
}
