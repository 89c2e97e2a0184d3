/*
 * Two singleton TableBase subclasses, created in static constructors and set up with the same scan
 * script and the AdAllocations and Ads names; saveAfterScan is switched off for both.
 */
using UnityEngine;
using P31RestKit;

public class AdAllocationsTable : TableBase {
	static AdAllocationsTable()
	{
		Instance = new AdAllocationsTable();
		Instance.Setup("v1.3/core/scn.obj", null, "AdAllocations", "AdId", "DateTime");
	}
	
	public static AdAllocationsTable Instance { get; private set; }
	public AdAllocationsTable() : base()
	{
		saveAfterScan = false;
	}
}

public class AdsTable : TableBase {
	static AdsTable()
	{
		Instance = new AdsTable();
		Instance.Setup("v1.3/core/scn.obj", null, "Ads", "AdId", null);
	}
	
	public static AdsTable Instance { get; private set; }
	public AdsTable() : base()
	{
		saveAfterScan = false;
	}
}
