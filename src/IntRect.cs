/*
 * Integer rectangle stored as min and max edges; x and y are the min edges, and setting width or
 * height moves the max edge.
 */
using UnityEngine;

/// <summary>
/// Similar all Unity's Rect class, except it deals with integer values.
/// </summary>

public sealed class IntRect
{
	public int xMin;
	public int xMax;
	public int yMin;
	public int yMax;
	public int x
	{
		get {return xMin; }
		set {xMin = value; }
	}
	
	public int y
	{
		get {return yMin; }
		set {yMin = value; }
	}
	
	public int width
	{
		get {return xMax - xMin; }
		set { xMax = xMin + value; }
	}
	
	public int height
	{
		get {return yMax - yMin; }
		set { yMax = yMin + value; }
    }

	public IntRect(Vector2 pos1 = new Vector2(), Vector2 pos2 = new Vector2())
	{
		// x must be set before width, because the width setter adds to xMin; casts truncate, so x
		// 1.7 and 4.2 give xMin 1, width 2.
		x = (int)Mathf.Min(pos1.x, pos2.x);
		y = (int)Mathf.Min(pos1.y, pos2.y);
		width = (int)Mathf.Abs(pos1.x - pos2.x);
		height = (int)Mathf.Abs(pos1.y - pos2.y);
	}
	
	public IntRect(Vector2 corner, int width, int height)
	{
		x = (int)corner.x;
		y = (int)corner.y;
		this.width = width;
		this.height = height;
	}
}
