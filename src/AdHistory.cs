/*
 * Holds a single Record method whose body is empty, so calling it has no effect.
 */
using UnityEngine;
using P31RestKit;

public class AdHistory
{
	public void Record()
	{
	}
}
