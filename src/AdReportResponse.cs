/*
 * The response type for ad reports; it adds nothing to ResponseBase's parsing.
 */
using UnityEngine;
using P31RestKit;

public class AdReportResponse : ResponseBase {

}
