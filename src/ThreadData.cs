/*
 * Holds the integers start, end and i, all set by the constructor.
 */
using System;

[System.Serializable]
public class ThreadData
{
	//variables:
	public int start;
	public int end;
	public int i;

	//constructor:
	public ThreadData(int start, int end, int i)
	{
		this.start = start;
		this.end = end;
		this.i = i;
	}
}
