/*
 * Anchors each side of this object's UIRect to its transform's parent once, on Start, then turns
 * itself off. Each of the four sides is handled the same way: if active, it is anchored to the
 * parent at a relative point clamped to 0..1 plus a whole-number pixel offset; if not, its anchor
 * is cleared with a null target. Only after all four sides are set does the rect refresh its
 * anchors. Without a UIRect the component disables itself and changes nothing.
 */
using UnityEngine;

/// <summary>
/// This class anchors the object it is attached to to its square parent
/// /!\ Requires an UIRect component on the object. Will keep its current behavior
/// 
/// __________________________(0,1)												  (1,1)_________________________
///|  Parent																					       |    ||
///|																							       |    ||
///|																							       |    ||___TopAnchor
///|																							       |    ||
///|  -----------------------------------													       |		 |
///|  |Control																 |(1,1)									       |		 |LeftAnchor
///|  |						 UIRect							  1			 ||RightAnchor						       |		 |
///|  |													     +---------->|-----------------------+-----------+        |    
///|  |													     |					           |    |           |        |    
///|  |													     |					           |    | UIWidget  |        |    
///|  |													     |1					           +----|-----------+        |    
///|  |													     |					           |    |-- Pivot.__|______________> X
///|  |		BottomAnchor									   	 |	0					       |    |           |        |(0,-1) 
///|  |	 _______________________________________________________|---------------------------+----|           |        |  
///|(0,0)|																	 |----|				    |-----------|        |
///|_____|_________________________________________________________________|____|_____________________________________|
///
/// </summary>
public class AnchorToParent : MonoBehaviour {
	/// <summary>
	/// Settings for one side: whether it is anchored, where on the parent it attaches as a
	/// fraction, and a pixel offset from that point.
	/// </summary>
	[System.Serializable]
	public class AnchorParameters
    {
		public bool AnchorActive = true;
		public float RelativeAnchorPoint;
		public int AbsoluteOffset;

		public AnchorParameters(bool _active, float _relative, int _absolute)
		{
			AnchorActive = _active;
			RelativeAnchorPoint = _relative;
			AbsoluteOffset = _absolute;
		}
	}

	/// <summary>
	/// With zero offsets, these defaults put each edge on the matching edge of the parent.
	/// </summary>
	public AnchorParameters TopAnchor = new AnchorParameters(true,1.0f, 0);
	public AnchorParameters BottomAnchor = new AnchorParameters(true, 0.0f, 0);
	public AnchorParameters LeftAnchor = new AnchorParameters(true, 0.0f, 0);
	public AnchorParameters RightAnchor = new AnchorParameters(true, 1.0f, 0);

	void Start()
	{
        UIRect thisRect = this.gameObject.GetComponent<UIRect>();
		
		//Cannot work without an UIRect
		if(!thisRect)
		{
			base.enabled = false;
			return;
		}
		
		//Anchor left
		if(LeftAnchor.AnchorActive)
		{ 
			// The relative point is clamped, so 1.4 becomes 1 and -0.2 becomes 0; the offset is
			// not clamped.
			thisRect.leftAnchor.Set(this.transform.parent, Mathf.Clamp01(LeftAnchor.RelativeAnchorPoint), LeftAnchor.AbsoluteOffset);
		}
		else
		{
			// A null target with zero values clears this side's anchor.
			thisRect.leftAnchor.Set(null, 0f, 0f);
		}
		//Anchor right
		if(RightAnchor.AnchorActive)
		{ 
			thisRect.rightAnchor.Set(this.transform.parent, Mathf.Clamp01(RightAnchor.RelativeAnchorPoint), RightAnchor.AbsoluteOffset);
		}
		else
		{
			thisRect.rightAnchor.Set(null, 0f, 0f);
		}
		//Anchor bottom
		if(BottomAnchor.AnchorActive)
		{
			thisRect.bottomAnchor.Set(this.transform.parent, Mathf.Clamp01(BottomAnchor.RelativeAnchorPoint), BottomAnchor.AbsoluteOffset);
		}
		else
		{
			thisRect.bottomAnchor.Set(null, 0f, 0f);
		}
		//Anchor top
		if(TopAnchor.AnchorActive)
		{
			thisRect.topAnchor.Set(this.transform.parent, Mathf.Clamp01(TopAnchor.RelativeAnchorPoint), TopAnchor.AbsoluteOffset);
		}
		else
		{
			thisRect.topAnchor.Set(null, 0f, 0f);
		}
		
		// Called once after all four sides are set, so the rect applies them together.
		thisRect.ResetAndUpdateAnchors();
		
		// Start runs only once per component, so re-enabling this component does not anchor again.
		this.enabled = false;
	}
}
