using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 16: the computer's turn, its influence map and its path finding, on the first French campaign map (grid in
// host/MapPrefabs.cs), the German side being the computer's
public class ComputerOpponentTests
{
	static void LoadMap()
	{
		TestHost.Start();
		TestHost.Run("wait 7");
		MapLoader.Instance.LoadMap("FR_Marne");
		TestHost.Run("wait 7\nclick B_Continue\nwait 0.5");
	}

	static Squadron Unit(string _Name)
	{
		return GameObject.FindObjectsOfType<Squadron>().First(s => s.name == _Name);
	}

	static Case At(int _X, int _Z)
	{
		return Map.Instance.MappedCases[_X, _Z];
	}

	[Fact]
	public void TheComputerMovesAttacksAndProducesThenHandsTheTurnBack()
	{
		// A seed under which its factory's draw lets it produce on its first turn
		EngineHost.SetRandomSeed(6);
		TestHost.Start();
		TestHost.Run("wait 7\nclick B_Campaign\nwait 0.5\nclick B_Campaign_FR\nwait 0.5\nclick C_Map_Button 1\nclick B_Validate\nwait 8\nclick B_Continue\nwait 1\nclick B_QuitTutorial\nwait 2");
		// Enough with its income (150) for an artillery, as it has its two infantry already
		GameManager.Instance.Player2.ChangeResources(50);
		TestHost.Run("click S_Sandglass");
		Brain brain = GameManager.Instance.Player2.ComputerBrain;
		bool thinking = brain.IsThinking;
		bool back = HostGame.WaitFor(() => GameManager.Instance.CurrentTurn == 2, 30.0f);
		EngineHost.SetRandomSeed(0);
		string screen = TestHost.Run("screen");

		Assert.True(thinking && back && !brain.IsThinking, screen);
		Assert.Contains("L_PlayerName: PLAYERNAME_FR\n  L_TurnTitle: MENU_TURN\n  L_TurnNb: 2", screen);
		// Its infantry walked up to the French one and both lost strength; its artillery came closer after the attacks
		Assert.Contains("unit DE Infantry Infantry_DE_4.3 case 2.3_Plain-Summer-0 strength 1/10", screen);
		Assert.Contains("unit FR Infantry Infantry_FR_1.3 case 1.3_Plain-Summer-0 strength 4/10", screen);
		Assert.Contains("unit DE ArtilleryLight ArtilleryLight_DE_5.0 case 3.0_Plain-Summer-0", screen);
		// The free city is taken, an artillery bought in its factory
		Assert.Contains("building 3.4_City_1-Summer-0 DE City strength 8/8 garrison 1\n  garrisoned DE Infantry Infantry_DE_4.1 ", screen);
		Assert.Contains("building 5.4_Factory_1-Summer-0 DE Factory strength 8/8 garrison 1\n  garrisoned DE ArtilleryLight ArtilleryLight_DE_0 ", screen);
		Assert.Contains("L_Nom: PLAYERNAME_DE\n  L_Resources: 0\n", screen);
	}

	/// <summary>
	/// The strongest source of that side less one a case away, never below zero: a unit on the map gives its
	/// longest range plus its action points scaled by its strength, a building 1 plus its cases scaled by its strength
	/// </summary>
	static float Expected(Squadron.eCountry _Side, Case _Case)
	{
		var sources = SquadronsManager.Instance.GetSquadronsFromCountry(_Side).Where(s => s.IsSelectable)
			.Select(s => new { At = s.LinkedCase, Value = s.GetMaxRange() + (float)s.TotalActionPoints * s.CurrentStrength / s.Skills.Strength })
			.Concat(BuildingsManager.Instance.GetBuildingsFromCountry(_Side).Select(b => new { At = b.GetComponent<Case>(),
				Value = 1.0f + (float)b.GetComponent<Case>().CustomNumCases * b.CurrentStrength / b.Informations.Strength }));
		return Mathf.Clamp(sources.Max(s => s.Value - HexagonHelper.GetDistance(s.At, _Case)), 0.0f, Brain.MAX_INFLUENCE);
	}

	static void AssertInfluences(InfluenceMap _Map)
	{
		for (int x = 0; x < Map.Instance.SizeX; ++x)
		{
			for (int z = 0; z < Map.Instance.SizeZ; ++z)
			{
				float french = _Map.GetInfluenceForPlayerAt(0, x, z), german = _Map.GetInfluenceForPlayerAt(1, x, z);
				Assert.True(french == Expected(Squadron.eCountry.FR, At(x, z)) && german == Expected(Squadron.eCountry.DE, At(x, z)),
					x + "." + z + ": " + french + " " + german);
				Assert.Equal(french - german, _Map.GetTotalInfluenceAt(x, z));
				// Both sides strong: vulnerable; one side alone: not at all
				Assert.Equal(2.0f * Mathf.Min(french, german), _Map.GetVulnerabilityAt(x, z));
			}
		}
	}

	[Fact]
	public void InfluenceSpreadsOneLessACaseFromTheStrongestSourceAndIsRebuiltEachTurn()
	{
		LoadMap();
		InfluenceMap map = new InfluenceMap(Brain.MAX_INFLUENCE);
		map.CreateMap();
		AssertInfluences(map);
		Assert.Equal(5.0f, map.GetInfluenceForPlayerAt(1, 5, 0));
		Assert.Equal(0.0f, map.GetTotalInfluenceAt(-1, 2));

		// A unit that left the map leaves no influence when the map is built again
		HostGame.FindCase("5.4").GetComponent<Building>().GarrisonUnit(Unit("Infantry_DE_4.3"));
		map.CreateMap();
		AssertInfluences(map);
		Assert.Equal(2.0f, map.GetInfluenceForPlayerAt(1, 4, 3));
	}

	static List<AIPathNode> Path(AIPathNode _End)
	{
		List<AIPathNode> path = new List<AIPathNode>();
		for (AIPathNode node = _End; node != null; node = node.ParentNode)
			path.Insert(0, node);
		return path;
	}

	[Fact]
	public void PathsAreTheCheapestOverTheCasesAUnitMayEnter()
	{
		LoadMap();
		AIPathfinding finder = new AIPathfinding();
		Squadron infantry = Unit("Infantry_FR_1.1"), car = Unit("SupplyCar_FR_0.0");

		// 4 cases to the German headquarters: the straight ways cross the forest at 3.2 (2 points), the cheapest goes round
		finder.FindPath(infantry, At(5, 2));
		List<AIPathNode> path = Path(finder.EndNode);
		Assert.Equal(new[] { 4, 4 }, new[] { finder.EndNode.G, finder.EndNode.NumMoves });
		Assert.Equal(infantry.LinkedCase, path[0].NodeCase);
		Assert.Equal(At(5, 2), path[4].NodeCase);
		for (int i = 1; i < path.Count; ++i)
			Assert.Equal(1, HexagonHelper.GetDistance(path[i - 1].NodeCase, path[i].NodeCase));
		finder.FindPath(infantry, At(3, 2));
		Assert.Equal(new[] { 3, 2 }, new[] { finder.EndNode.G, finder.EndNode.NumMoves });

		// The supply car may not enter forests; no path to its own case
		finder.FindPath(car, At(3, 0));
		Assert.Equal(4, finder.EndNode.G);
		Assert.DoesNotContain(Path(finder.EndNode), n => n.NodeCase.Type == Case.eType.Forest);
		finder.FindPath(car, At(2, 0));
		Assert.Null(finder.EndNode);
		finder.FindPath(car, car.LinkedCase);
		Assert.Null(finder.EndNode);

		// A plane pays 1 a case, over the forest
		GameObject plane = SquadronsManager.Instance.CreateSquadron(Make.Prefabs["Prefabs/Squadrons/Air/FokkerDrI_DE"], Squadron.eCountry.DE);
		plane.transform.position = At(2, 2).transform.position;
		plane.SetActive(true);
		TestHost.Run("wait 0.1");
		finder.FindPath(plane.GetComponent<Squadron>(), At(4, 2));
		Assert.Equal(2, finder.EndNode.G);

		// The computer plans one path per building it does not stand on
		Assert.Equal(5, GameManager.Instance.Player2.ComputerBrain.SquadronEndNodes[Unit("Infantry_DE_4.1")].Count);
	}

	[Fact]
	public void ACaseIsAsFarFromAPathAsFromItsNearestNodeTheFurthestAlongOnTies()
	{
		LoadMap();
		AIPathfinding finder = new AIPathfinding();
		finder.FindPath(Unit("Infantry_FR_1.3"), At(4, 3));
		AIPathNode nearest;

		// 2 cases from 1.3, 2.3 and 3.3
		Assert.Equal(2, finder.EndNode.GetCaseDistanceFromPath(At(2, 5), out nearest));
		Assert.Equal(At(3, 3), nearest.NodeCase);
		Assert.Equal(0, finder.EndNode.GetCaseDistanceFromPath(At(2, 3), out nearest));
		Assert.Equal(1, nearest.NumMoves);
	}
}
