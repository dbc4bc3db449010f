/*
 * Builds a per-case influence grid for two sides from squadron and building strength, and derives
 * balance, tension and vulnerability readings from it. CreateMap allocates or zeroes the grid and
 * stamps each unit's influence on its own case. It then spreads that influence with two sweeps, in
 * which each case takes its largest neighbouring value minus one. Callers must run CreateMap
 * first, because m_InfluenceMapping starts null and the getters index it directly. Off-map
 * coordinates read as 0.
 */
using System;

public class InfluenceMap
{
	public class InfluenceKey
	{
		/// <summary>
		/// Two slots, indexed by player 0 and 1; between resets the values only grow, because
		/// SetInfluenceForPlayer keeps the larger value.
		/// </summary>
		public float[]	m_Influences;

		public InfluenceKey()
		{
			Setup();
		}

		private void	Setup()
		{
			m_Influences = new float[2];
			for (int i = 0; i < m_Influences.Length; ++i)
				m_Influences[i] = 0.0f;
		}

		public float	GetInfluenceForPlayer(int _P)
		{
			return m_Influences[_P];
		}

		public float	GetTotalInfluence()
		{
			// Positive means player 0 outweighs player 1; negative means the reverse.
			return m_Influences[0] - m_Influences[1];
		}

		public void		SetInfluenceForPlayer(int _P, float _I)
		{
			// Overlapping sources do not add up: writing 3 and then 2 leaves 3.
			m_Influences[_P] = UnityEngine.Mathf.Max(m_Influences[_P], _I);
		}
	}

	private float	m_MinInfluence;
	private float	m_MaxInfluence;

	public InfluenceKey[,]	m_InfluenceMapping;

	public InfluenceMap(float _MaxInfluence)
	{
		m_MinInfluence = -_MaxInfluence;
		m_MaxInfluence = _MaxInfluence;
		m_InfluenceMapping = null;
	}

	public float GetTotalInfluenceAt(int _x, int _z)
	{
		float Influence = 0;
		if (_x >= 0 && _x < Map.Instance.SizeX && _z >= 0 && _z < Map.Instance.SizeZ)
			Influence = m_InfluenceMapping[_x, _z].GetTotalInfluence();

		// The result is clamped to the range from minus to plus the maximum passed to the
		// constructor.
		return UnityEngine.Mathf.Clamp(Influence, m_MinInfluence, m_MaxInfluence);
	}

	public float GetTotalInfluencePercentAt(int _x, int _z)
	{
		return GetTotalInfluenceAt(_x, _z) / m_MaxInfluence;
	}

	public float GetTensionAt(int _x, int _z)
	{
		// The sum of both sides, clamped to the range 0 to twice the maximum.
		return UnityEngine.Mathf.Clamp(
			GetInfluenceForPlayerAt(0, _x, _z) +
			GetInfluenceForPlayerAt(1, _x, _z), 0, m_MaxInfluence * 2);
	}

	public float GetTensionPercentAt(int _x, int _z)
	{
		return (GetTensionAt(_x, _z)) / (m_MaxInfluence * 2);
	}

	public float GetVulnerabilityAt(int _x, int _z)
	{
		// High where both sides are strong but balanced: with 3 and 2, tension 5 minus |1| gives
		// 4.
		return GetTensionAt(_x, _z) - UnityEngine.Mathf.Abs(GetTotalInfluenceAt(_x, _z));
	}

	public float GetVulnerabilityPercentAt(int _x, int _z)
	{
		// Divides by twice the maximum: with a maximum of 10, that 4 becomes 0.2.
		return (GetVulnerabilityAt(_x, _z)) / (m_MaxInfluence * 2);
	}

	public float	GetInfluenceForPlayerAt(int _P, int _x, int _z)
	{
		float	Influence = 0;
		if (_x >= 0 && _x < Map.Instance.SizeX && _z >= 0 && _z < Map.Instance.SizeZ)
			Influence = m_InfluenceMapping[_x, _z].GetInfluenceForPlayer(_P);

		return UnityEngine.Mathf.Clamp(Influence, m_MinInfluence, m_MaxInfluence);
	}

	private void	SetInfluenceForPlayerAt(int _P, int _x, int _z, float _Inf)
	{
		if (_x >= 0 && _x < Map.Instance.SizeX && _z >= 0 && _z < Map.Instance.SizeZ)
			m_InfluenceMapping[_x, _z].SetInfluenceForPlayer(_P, _Inf);
	}

	private float	ComputeInfluenceForPlayerAt(int _P, int _x, int _z, int _Dir)
	{
		int		X0, X2;
		// X0 and X2 are the two cells in row _z+_Dir that touch this case, offset by row parity as
		// in the pathfinding neighbour tables: even rows use x-1 and x, odd rows use x and x+1.
		if (_z % 2 == 0)
		{
			X0 = _x - 1;
			X2 = _x;
		}
		else
		{
			X0 = _x;
			X2 = _x + 1;
		}

		float	a = GetInfluenceForPlayerAt(_P, _x + _Dir, _z);
		float	b = GetInfluenceForPlayerAt(_P, X2, _z + _Dir);
		float	c = GetInfluenceForPlayerAt(_P, X0, _z + _Dir);
		// Influence drops by 1 per step. Off-map reads give 0, so an edge contributes nothing, and
		// results of 0.01 or less become 0.
		float	InfluenceValue = UnityEngine.Mathf.Max(a, UnityEngine.Mathf.Max(b, c)) - 1;

		return InfluenceValue > 0.01f ? InfluenceValue : 0;
	}

	private float	GetInfluenceForUnit(Squadron _Squad)
	{
		// Range plus action points scaled by remaining strength: range 2, 4 points and strength 5
		// of 10 give 2 + 2 = 4.
		return _Squad.GetMaxRange() + ((float)_Squad.TotalActionPoints * _Squad.CurrentStrength / _Squad.Skills.Strength);
	}

	private float	GetInfluenceForUnit(Building _Build)
	{
		// One plus the number of covered cases scaled by remaining strength: 3 cases at full
		// strength give 4.
		return 1.0f + ((float)_Build.GetComponent<Case>().CustomNumCases * _Build.CurrentStrength / _Build.Informations.Strength);
	}

	public void		CreateMap()
	{
		// Reallocates only when the grid is missing or the map size has changed; otherwise the
		// existing keys are zeroed in place.
		if (m_InfluenceMapping == null || m_InfluenceMapping.GetLength(0) != Map.Instance.SizeX || m_InfluenceMapping.GetLength(1) != Map.Instance.SizeZ)
		{
			m_InfluenceMapping = new InfluenceKey[Map.Instance.SizeX, Map.Instance.SizeZ];
			for (int x = 0; x < Map.Instance.SizeX; ++x)
				for (int z = 0; z < Map.Instance.SizeZ; ++z)
					m_InfluenceMapping[x, z] = new InfluenceKey();
		}
		else
			foreach (InfluenceKey Key in m_InfluenceMapping)
			{
				Key.m_Influences[0] = 0.0f;
				Key.m_Influences[1] = 0.0f;
			}

		// Each country's enum value is used directly as the player index into the two-slot arrays.
		// Only selectable squadrons contribute, while every building does.
		foreach (Squadron.eCountry Country in Enum.GetValues(typeof(Squadron.eCountry)))
		{
			System.Collections.Generic.List<Squadron>	Squadrons = SquadronsManager.Instance.GetSquadronsFromCountry(Country);
			foreach (Squadron CurSquad in Squadrons)
				if (CurSquad.IsSelectable)
				{
					int	x, z;
					CurSquad.LinkedCase.GetTiledPositionFromName(out x, out z);
					SetInfluenceForPlayerAt((int)Country, x, z, GetInfluenceForUnit(CurSquad));
				}

			System.Collections.Generic.List<Building>	Buildings = BuildingsManager.Instance.GetBuildingsFromCountry(Country);
			foreach (Building CurBuild in Buildings)
			{
				int	x, z;
				CurBuild.GetComponent<Case>().GetTiledPositionFromName(out x, out z);
				SetInfluenceForPlayerAt((int)Country, x, z, GetInfluenceForUnit(CurBuild));
			}
		}

		// Two sweeps, forward then backward, row by row so that each case reads neighbours already
		// updated in the same sweep, spread influence in both directions.
		for (int z = 0; z < Map.Instance.SizeZ; ++z)
			for (int x = 0; x < Map.Instance.SizeX; ++x)
			{
				// Direction -1 reads the left neighbour and the previous row, both already updated
				// in this sweep.
				SetInfluenceForPlayerAt(0, x, z, ComputeInfluenceForPlayerAt(0, x, z, -1));
				SetInfluenceForPlayerAt(1, x, z, ComputeInfluenceForPlayerAt(1, x, z, -1));
			}

		for (int z = Map.Instance.SizeZ - 1; z >= 0; --z)
			for (int x = Map.Instance.SizeX - 1; x >= 0; --x)
			{
				// Direction 1 reads the right neighbour and the next row, both already updated in
				// this backward sweep.
				SetInfluenceForPlayerAt(0, x, z, ComputeInfluenceForPlayerAt(0, x, z, 1));
				SetInfluenceForPlayerAt(1, x, z, ComputeInfluenceForPlayerAt(1, x, z, 1));
			}
	}
}
