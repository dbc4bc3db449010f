/*
 * Highlight objects placed just above a Case. The static factories instantiate a prefab from
 * Resources and parent it to the case, and the Select overloads swap its material and show it. A
 * user count lets several callers share one highlight, which hides only when the count reaches
 * zero or an unselect is forced.
 */
using UnityEngine;

public class CaseSelection : MonoBehaviour
{
	public const float HEXAGON_Y = 0.03f;
	/// <summary>
	/// Kept 0.01 above the hexagon height so the selection draws over a hexagon highlight on the
	/// same case.
	/// </summary>
	public const float SELECTION_Y = HEXAGON_Y + 0.01f;

	public enum eHexagonType
	{
		Move = 0,
		MoveAttack,
		Attack,
		AttackAir,
		AttackAll,
		AttackValid,
	}

	static string PATH_TO_PREFABS = "Prefabs/GUI/Selection";
	static string PATH_TO_MAT_PREFABS = PATH_TO_PREFABS + "/Materials";

	int m_NumUsers; // shared selection

	public void Select()
	{
		gameObject.SetActive( true );
		m_NumUsers++;
	}

	public void Select( eHexagonType _eType )
	{
		renderer.material = Resources.Load<Material>( PATH_TO_MAT_PREFABS + "/" + _eType );
		Select();
	}

	public void Select( Squadron.eCountry _eCountry, bool _SquadronSelected )
	{
		Select();
		if ( _SquadronSelected == true )
		{
			// A selected squadron adds no user when the highlight is already shared: a count of 1
			// goes to 2 in Select() and drops back to 1 here.
			if ( m_NumUsers > 1 )
				m_NumUsers--;
			renderer.material = Resources.Load<Material>( PATH_TO_MAT_PREFABS + "/" + _eCountry + "Selected" );
		}
		else
			renderer.material = Resources.Load<Material>( PATH_TO_MAT_PREFABS + "/" + _eCountry );
	}

	// return is really unselected ( user == 0 )
	public bool Unselect( bool _Force )
	{
		// Example: with two users, the first call leaves 1 and returns false, and the second
		// reaches 0, hides the object and returns true. Forcing resets the count to 0 whatever it
		// was.
		m_NumUsers--;
		if ( m_NumUsers <= 0 || _Force == true )
		{
			m_NumUsers = 0;
			gameObject.SetActive( false );
			return true;
		}
		return false;
	}

	static CaseSelection CreateCaseSelection( string _Prefab,  Case _Parent, float _YUp )
	{
		GameObject highlight = Instantiate( Resources.Load<GameObject>( _Prefab ) ) as GameObject;
		CaseSelection select = highlight.GetComponent<CaseSelection>();
		Vector3 pos = _Parent.transform.position;
		pos.y = _YUp;
		select.transform.parent = _Parent.transform;
		select.transform.position = pos;
		select.transform.rotation = _Parent.transform.rotation;
		return select;
	}

	public static CaseSelection CreateHexagonCase( Case _Parent )
	{
		return CreateCaseSelection( PATH_TO_PREFABS + "/Hexagon", _Parent, HEXAGON_Y );
	}
	public static CaseSelection CreateSelectionCase( Case _Parent )
	{
		return CreateCaseSelection( PATH_TO_PREFABS + "/Selection", _Parent, SELECTION_Y );
	}

}
