/*
 * Turns candidate board positions into one finished chain per call, with BuildChain choosing the
 * builder from an int chain id. Every chain and candidate list lives behind the IGameChainUtils
 * passed to Init, so Init must run before any build. Each builder sets element states, edits those
 * shared lists, and reports completion through GameEventManager. _mockMatch holds positions that
 * are put in the blown-up chain but must end up matched; the match, rainbow and lightning paths
 * fill it, and ProcessTmpList drains it at the end of the drop build. The drop and pre-modify
 * builds read whatever the matched, blown-up and destroyed chains hold, and the post-modify build
 * reads the dropped chain.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Level;
using Game.GameElements.GameComponent;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using ChainType = GameChainConsts.ChainType;

/// <summary>
/// Keeps no board data of its own except _mockMatch; all chains and candidates are reached through
/// _chainUtils by ChainType ids cast to int.
/// </summary>
public class GameChainBuilder : IGameChainBuilder
{
	/// <summary>
	/// Null until Init is called.
	/// </summary>
	private IGameChainUtils _chainUtils;
	private CustomLogProvider _logger;

	/// <summary>
	/// Replaced with a fresh copy at the start of every match build, appended to by the rainbow and
	/// lightning paths, and emptied by ProcessTmpList.
	/// </summary>
	private List<GameBoardPoint> _mockMatch = new List<GameBoardPoint>();

	public GameChainBuilder()
	{
		_logger = PermanentSingleton<LoggerController>.Instance.Logger;
	}

	public void Init(IGameChainUtils utilsReference)
	{
		_logger.Log(this, "GameChainBuilder Init");
		_chainUtils = utilsReference;
	}

	/// <summary>
	/// Ids with no case here, such as Default, Updated or 8, do nothing and report no completion.
	/// </summary>
	public void BuildChain(int chainType)
	{
		_logger.LogFormat(this, "<color=orange>GameChainBuilder buildChain {0}</color>", (GameChainConsts.ChainType)chainType);
		switch (chainType)
		{
		case (int)ChainType.Matched:
			BuildMatchChain();
			break;
		case (int)ChainType.Blownup:
			BuildBlowupDestroyChain(true);
			break;
		case (int)ChainType.Destroyed:
			BuildBlowupDestroyChain(false);
			break;
		case (int)ChainType.PreModify:
			BuildModifyChain(true);
			break;
		case (int)ChainType.PostModify:
			BuildModifyChain(false);
			break;
		case (int)ChainType.Dropped:
			BuildDropChain();
			break;
		}
	}

	private void BuildMatchChain()
	{
		// Copying keeps these positions after the mock-matched chain is cleared on the next line;
		// anything left over from a previous build is discarded here.
		_mockMatch = new List<GameBoardPoint>(_chainUtils.GetChain((int)GameChainConsts.SecondaryChainType.MockMatched));
		_chainUtils.ClearChain((int)GameChainConsts.SecondaryChainType.MockMatched);
		_logger.Log(this, "GameChainBuilder BuildMatchChain");
		// With an empty matched chain all expansion is skipped, and the colour scan below leaves
		// the colour Undefined and needCheck false.
		if (_chainUtils.GetChainCount((int)ChainType.Matched) > 0)
		{
			// A rainbow at the head of the chain is handled entirely by BuildMatchRainbow, which
			// reports completion itself.
			if (Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[0]) && Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[0]).Type == ElementType.BirdRainbow)
			{
				BuildMatchRainbow();
				return;
			}
			// Existing updated candidates are set aside and cleared, so the expansion below starts
			// from an empty candidate list; they are reconsidered once the chain is final.
			List<GameBoardPoint> savedCandidates = new List<GameBoardPoint>(_chainUtils.GetCandidates((int)ChainType.Updated));
			_chainUtils.ClearCandidates((int)ChainType.Updated);
			// The count is read again on every pass because UnionChainList grows the matched
			// chain, so positions added by earlier steps are expanded in turn, like a flood fill.
			for (int i = 0; i < _chainUtils.GetChainCount((int)ChainType.Matched); i++)
			{
				if (Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[i]))
				{
					Color matchColor = Color.Undefined;
					GameElementColored gameElementColored = Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[i]) as GameElementColored;
					// An element without a colour borrows the next element's colour and is removed
					// from the list, so index i then points at that next element. Example: [A
					// undefined, B red] becomes [B], which is expanded with red.
					if (gameElementColored && gameElementColored.MatchColor != Color.Undefined)
					{
						matchColor = gameElementColored.MatchColor;
					}
					else if (i + 1 < _chainUtils.GetChainCount((int)ChainType.Matched))
					{
						gameElementColored = (Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[i + 1]) as GameElementColored);
						if (gameElementColored && gameElementColored.MatchColor != Color.Undefined)
						{
							matchColor = gameElementColored.MatchColor;
						}
						_chainUtils.GetChain((int)ChainType.Matched).RemoveAt(i);
					}
					// An element that gives no colour stays in the chain but is not expanded.
					if (matchColor != Color.Undefined)
					{
						_chainUtils.UnionChainList(Singleton<GameUtils>.Instance.GetMatchPositions(_chainUtils.GetChain((int)ChainType.Matched)[i], matchColor), (int)ChainType.Matched);
					}
				}
			}
			// Fewer than three positions do not count as a match, so both the matched chain and
			// the updated candidates are cleared and reset.
			if (_chainUtils.GetChainCount((int)ChainType.Matched) < 3)
			{
				_chainUtils.ClearAndResetChain(_chainUtils.GetChain((int)ChainType.Matched), true);
				_chainUtils.ClearAndResetChain(_chainUtils.GetCandidates((int)ChainType.Updated), true);
			}
			else
			{
				_chainUtils.UnionChainCandidateList((int)ChainType.Updated);
				// A matched boss with more than one heal point is taken out of the matched chain.
				if (Singleton<GameBoardManager>.Instance.GetBossReference() && Singleton<GameBoardManager>.Instance.GetBossReference().State == ElementState.Matched && Singleton<GameBoardManager>.Instance.GetBossReference().GetHealPoints() > 1)
				{
					_chainUtils.GetChain((int)ChainType.Matched).Remove(Singleton<GameBoardManager>.Instance.GetBossReference().Center);
				}
			}
			// Saved candidates go back into the updated chain only if they were not matched and
			// their state is at or below Updated in ElementState order.
			foreach (GameBoardPoint item in savedCandidates)
			{
				if (!_chainUtils.GetChain((int)ChainType.Matched).Contains(item) && Singleton<GameUtils>.Instance.GetElementByCoordinates(item).State <= ElementState.Updated)
				{
					_chainUtils.AddChainElement(item, (int)ChainType.Updated);
				}
			}
			_chainUtils.ClearCandidates((int)ChainType.Updated);
		}
		// Finds the first element in the chain with a defined match colour; that colour and
		// needCheck let SetModifyType2Candidates tint neighbouring ice birds.
		bool needCheck = false;
		Color color = Color.Undefined;
		int chainCount = _chainUtils.GetChainCount((int)ChainType.Matched);
		if (chainCount > 0)
		{
			// The !needCheck condition ends the loop at the first defined colour.
			for (int j = 0; !needCheck && j < chainCount; j++)
			{
				GameElementBase elementByCoordinates = Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[j]);
				if (elementByCoordinates && elementByCoordinates is GameElementColored)
				{
					color = (elementByCoordinates as GameElementColored).MatchColor;
					if (color != Color.Undefined)
					{
						needCheck = true;
					}
				}
			}
		}
		SetModifyType2Candidates((int)ChainType.Matched, color, needCheck);
		_logger.LogFormat(this, "<color=orange>Match chain = {0}</color>", _chainUtils.GetChainCount((int)ChainType.Matched));
		Singleton<GameEventManager>.Instance.ReportChainBuildComplete((int)ChainType.Matched);
	}

	/// <summary>
	/// Builds a match around a rainbow bird: each distinct colour among its neighbours is
	/// flood-filled from the rainbow's point and merged into one chain, and neighbours that qualify
	/// are blown up as mock matches.
	/// </summary>
	private void BuildMatchRainbow()
	{
		// Updated candidates are merged and cleared first, so the colour chains built below start
		// from an empty candidate list.
		_chainUtils.UnionChainCandidateList((int)ChainType.Updated);
		_chainUtils.ClearCandidates((int)ChainType.Updated);
		List<GameBoardPoint> rainbowChain = new List<GameBoardPoint>
		{
			_chainUtils.GetChain((int)ChainType.Matched)[0]
		};
		List<Color> filledColors = new List<Color>();
		// The hard cast relies on BuildMatchChain having checked that this element is a
		// BirdRainbow.
		GameElementRainbow gameElementRainbow = (GameElementRainbow)Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[0]);
		// Positions from GetOccupiedPositions with ElementState.Default for the rainbow's point;
		// the code below treats them as its neighbours.
		List<GameBoardPoint> occupiedPositions = Singleton<GameUtils>.Instance.GetOccupiedPositions(rainbowChain[0], ElementState.Default);
		List<GameElementBase> neighbours = new List<GameElementBase>();
		int count = occupiedPositions.Count;
		if (count > 0)
		{
			// A rainbow whose hit element is missing, a nest, a spike or not coloured gets a hit
			// element chosen here.
			if (!gameElementRainbow.HitElement || gameElementRainbow.HitElement.Type == ElementType.BirdNest || gameElementRainbow.HitElement.Type == ElementType.BirdSpike || !(gameElementRainbow.HitElement as GameElementColored))
			{
				// Starts at a random neighbour and walks round the list, wrapping to 0, until it
				// reaches a coloured element or a boss. Example: count 4, start 3, not coloured,
				// so the next index checked is 0.
				int neighbourIndex = Singleton<GameUtils>.Instance.GetRandomGenerator().Next(count);
				int i;
				for (i = 0; i < count && !(Singleton<GameUtils>.Instance.GetElementByCoordinates(occupiedPositions[neighbourIndex]) is GameElementColored) && !(Singleton<GameUtils>.Instance.GetElementByCoordinates(occupiedPositions[neighbourIndex]) is GameElementBoss); i++)
				{
					if (neighbourIndex + 1 == count)
					{
						neighbourIndex = 0;
					}
					else
					{
						neighbourIndex++;
					}
				}
				// When i reaches count, no neighbour qualified; a new random index is drawn and
				// stepped once past a nest or spike. The element stepped to is not checked again.
				if (i == count)
				{
					neighbourIndex = Singleton<GameUtils>.Instance.GetRandomGenerator().Next(count);
					if (Singleton<GameUtils>.Instance.GetElementByCoordinates(occupiedPositions[neighbourIndex]).Type == ElementType.BirdNest || Singleton<GameUtils>.Instance.GetElementByCoordinates(occupiedPositions[neighbourIndex]).Type == ElementType.BirdSpike)
					{
						if (neighbourIndex + 1 == count)
						{
							neighbourIndex = 0;
						}
						else
						{
							neighbourIndex++;
						}
					}
				}
				gameElementRainbow.SetHitElement(Singleton<GameUtils>.Instance.GetElementByCoordinates(occupiedPositions[neighbourIndex]));
			}
			// Every neighbour is recorded once in neighbours; lightning birds and chain-locked
			// elements also become blown-up candidates, and only coloured birds or an X7 boss give
			// a colour.
			for (int j = 0; j < count; j++)
			{
				GameElementBase elementByCoordinates = Singleton<GameUtils>.Instance.GetElementByCoordinates(occupiedPositions[j]);
				if (!neighbours.Contains(elementByCoordinates))
				{
					neighbours.Add(elementByCoordinates);
				}
				bool hasColor = false;
				Color color = Color.Undefined;
				// Chain-linked or already matched neighbours give no colour and are not queued.
				if (elementByCoordinates.GetModifierState(GameComponentType.ChainLink) != GameComponentState.Active && elementByCoordinates.State != ElementState.Matched)
				{
					if (elementByCoordinates.Type == ElementType.BirdLightning || elementByCoordinates.GetModifierState(GameComponentType.ChainLock) == GameComponentState.Active)
					{
						_chainUtils.AddCandidateElement(elementByCoordinates.Center, (int)ChainType.Blownup);
					}
					if (elementByCoordinates.Type == ElementType.Default || elementByCoordinates.Type == ElementType.BirdCaged || elementByCoordinates.Type == ElementType.BirdMedic)
					{
						GameElementColored gameElementColored = elementByCoordinates as GameElementColored;
						if (gameElementColored && gameElementColored.MatchColor != Color.Undefined)
						{
							color = gameElementColored.MatchColor;
							hasColor = true;
						}
					}
					else if (elementByCoordinates.Type == ElementType.BossX7)
					{
						GameElementBoss gameElementBoss = elementByCoordinates as GameElementBoss;
						if (gameElementBoss && gameElementBoss.Color != Color.Undefined)
						{
							color = gameElementBoss.Color;
							hasColor = true;
						}
					}
				}
				// filledColors ensures each colour is flood-filled only once, even if several
				// neighbours share it.
				if (!hasColor || filledColors.Contains(color))
				{
					continue;
				}
				filledColors.Add(color);
				// rainbowChain starts with the rainbow's point, so each colour's flood fill from
				// that point is merged into a single chain.
				Singleton<GameUtils>.Instance.UnionLists(rainbowChain, BuildColorChain(_chainUtils.GetChain((int)ChainType.Matched)[0], color));
				// Once a real chain of more than two exists, updated candidates gathered by the
				// fill are merged and cleared after each colour.
				if (rainbowChain.Count > 2)
				{
					_chainUtils.UnionChainCandidateList((int)ChainType.Updated);
					_chainUtils.GetCandidates((int)ChainType.Updated).Clear();
				}
			}
		}
		// Example: the rainbow plus two red birds gives a count of 3, which becomes the matched
		// chain; otherwise the rainbow alone goes to the updated or matched chain, depending on
		// ShouldUpdate.
		if (rainbowChain.Count > 2)
		{
			if (Singleton<GameBoardManager>.Instance.GetBossReference() && Singleton<GameBoardManager>.Instance.GetBossReference().State == ElementState.Matched && Singleton<GameBoardManager>.Instance.GetBossReference().GetHealPoints() > 1)
			{
				rainbowChain.Remove(Singleton<GameBoardManager>.Instance.GetBossReference().Center);
			}
			// The matched chain's contents are replaced by rainbowChain, whose first entry is
			// still the rainbow, and the rainbow is marked Matched.
			IGameChainItem chainItem = _chainUtils.GetChainItem((int)ChainType.Matched);
			chainItem.SetChain(rainbowChain);
			Singleton<GameUtils>.Instance.GetElementByCoordinates(_chainUtils.GetChain((int)ChainType.Matched)[0]).State = ElementState.Matched;
		}
		else
		{
			_chainUtils.ClearChain((int)ChainType.Matched);
			if (gameElementRainbow.ShouldUpdate)
			{
				_chainUtils.AddChainElement(gameElementRainbow.Center, (int)ChainType.Updated);
				gameElementRainbow.State = ElementState.Updated;
			}
			else
			{
				_chainUtils.AddChainElement(gameElementRainbow.Center, (int)ChainType.Matched);
				gameElementRainbow.State = ElementState.Matched;
			}
		}
		int neighbourCount = neighbours.Count;
		for (int k = 0; k < neighbourCount; k++)
		{
			// Untouched neighbours in these type ranges are blown up and recorded as mock matches, so
			// they later finish as matched.
			if (neighbours[k].State != ElementState.Default)
			{
				continue;
			}
			ElementType type = neighbours[k].Type;
			if ((type != ElementType.BirdSpike && type > ElementType.BoltlessBolt && type <= ElementType.BirdLightning) || type >= ElementType.Wall)
			{
				if (!_chainUtils.GetChain((int)ChainType.Blownup).Contains(neighbours[k].Center))
				{
					_chainUtils.AddChainElement(neighbours[k].Center, (int)ChainType.Blownup);
					_mockMatch.Add(neighbours[k].Center);
					neighbours[k].State = ElementState.Blownup;
					// Blowing up any neighbour cancels the rainbow's pending update.
					if (gameElementRainbow.ShouldUpdate)
					{
						gameElementRainbow.ShouldUpdate = false;
					}
				}
			}
		}
		// Once anything matched or was mock-matched, the rainbow's own point joins _mockMatch, so
		// ProcessTmpList later puts it in the matched chain.
		if (_mockMatch.Count > 0 || _chainUtils.GetChainCount((int)ChainType.Matched) > 0)
		{
			_mockMatch.Add(gameElementRainbow.Center);
		}
		// Ice tinting with the rainbow's ExpectColor is requested only when a real rainbow chain
		// formed.
		SetModifyType2Candidates((int)ChainType.Matched, gameElementRainbow.ExpectColor, rainbowChain.Count > 2);
		Singleton<GameEventManager>.Instance.ReportChainBuildComplete((int)ChainType.Matched);
	}

	/// <summary>
	/// Breadth-first flood fill: i walks the list while UnionLists appends same-coloured match
	/// positions, until no new points appear. A group of three or more is returned; a smaller group
	/// is cleared and reset together with the updated candidates, and null is returned.
	/// </summary>
	private List<GameBoardPoint> BuildColorChain(GameBoardPoint elementPoint, Color expectedColor)
	{
		_logger.LogFormat(this, "GameChainBuilder BuildColorChain {0}, {1} - {2}", elementPoint.X, elementPoint.Y, expectedColor);
		List<GameBoardPoint> list = new List<GameBoardPoint>
		{
			elementPoint
		};
		int i = 0;
		while (i < list.Count)
		{
			if (Singleton<GameUtils>.Instance.GetElementByCoordinates(list[i]))
			{
				List<GameBoardPoint> matchPositions = Singleton<GameUtils>.Instance.GetMatchPositions(list[i], expectedColor);
				// The list is reassigned to the union, and the while condition re-reads its Count,
				// so new points are visited too.
				list = Singleton<GameUtils>.Instance.UnionLists(list, matchPositions);
			}
			i++;
		}
		if (list.Count > 2)
		{
			return list;
		}
		_chainUtils.ClearAndResetChain(list, false);
		_chainUtils.ClearAndResetChain(_chainUtils.GetCandidates((int)ChainType.Updated), true);
		return null;
	}

	private void BuildBlowupDestroyChain(bool blowup)
	{
		_logger.LogFormat(this, "GameChainBuilder BuildBlowupDestroyChain {0}", blowup);
		GameChainConsts.ChainType chainType = (!blowup) ? GameChainConsts.ChainType.Destroyed : GameChainConsts.ChainType.Blownup;
		List<GameBoardPoint> chain = _chainUtils.GetChain((int)chainType);
		// This build uses up every candidate of its type: they are copied, then cleared from the
		// shared list.
		List<GameBoardPoint> candidates = new List<GameBoardPoint>(_chainUtils.GetCandidates((int)chainType));
		_chainUtils.ClearCandidates((int)chainType);
		int count = candidates.Count;
		for (int i = 0; i < count; i++)
		{
			// Empty positions and elements already at or past this chain's state are skipped;
			// comparing State with chainType as ints, and the cast on the else branch, rely on the
			// two enums sharing numeric values.
			if (!Singleton<GameUtils>.Instance.GetElementByCoordinates(candidates[i]) || (int)Singleton<GameUtils>.Instance.GetElementByCoordinates(candidates[i]).State >= (int)chainType)
			{
				continue;
			}
			// A lightning candidate blows up its whole board row X. Each element below Blownup
			// that is not an X7 boss is marked Blownup, added to the blown-up chain and to
			// _mockMatch, so it ends up matched after the drop build. This happens even when the
			// destroyed chain is being built.
			if (Singleton<GameUtils>.Instance.GetElementByCoordinates(candidates[i]).Type == ElementType.BirdLightning)
			{
				int rowCount = Singleton<GameBoardTable>.Instance.GetBoardRow(candidates[i].X).GetWholeRow().Count;
				for (int j = 0; j < rowCount; j++)
				{
					GameElementBase gameElementBase = Singleton<GameBoardTable>.Instance.GetBoardRow(candidates[i].X).GetWholeRow()[j];
					if (gameElementBase && gameElementBase.State < ElementState.Blownup && gameElementBase.Type != ElementType.BossX7)
					{
						if (!_mockMatch.Contains(gameElementBase.Center))
						{
							_mockMatch.Add(gameElementBase.Center);
						}
						gameElementBase.State = ElementState.Blownup;
						_chainUtils.AddChainElement(gameElementBase.Center, (int)ChainType.Blownup);
					}
				}
			}
			else
			{
				Singleton<GameUtils>.Instance.GetElementByCoordinates(candidates[i]).State = (ElementState)chainType;
				chain.Add(candidates[i]);
			}
		}
		// Neighbours of this chain become post-modify candidates, with no ice tinting because
		// needCheck defaults to false.
		SetModifyType2Candidates((int)chainType);
		if (!blowup)
		{
			_logger.LogFormat(this, "<color=orange>Destroyed chain = {0}</color>", _chainUtils.GetChainCount((int)ChainType.Destroyed));
		}
		else
		{
			_logger.LogFormat(this, "<color=orange>Blownup chain = {0}</color>", _chainUtils.GetChainCount((int)ChainType.Blownup));
		}
		Singleton<GameEventManager>.Instance.ReportChainBuildComplete((int)chainType);
	}

	/// <summary>
	/// Pre-modify collects cloud-covered elements from pre-modify candidates and from the
	/// destroyed, blown-up and matched chains. Post-modify collects them from post-modify
	/// candidates and from the dropped chain.
	/// </summary>
	private void BuildModifyChain(bool isType1)
	{
		_logger.LogFormat(this, "GameChainBuilder BuildModifyChain {0}", isType1);
		if (isType1)
		{
			CheckModifiedBirds(_chainUtils.GetCandidates((int)ChainType.PreModify));
			// With i from 0 to 2, the ids are Destroyed, Blownup and Matched, which relies on
			// these enum values being consecutive.
			for (int i = 0; i < 3; i++)
			{
				int chainType = (int)ChainType.Destroyed + i;
				CheckModifiedBirds(_chainUtils.GetChain(chainType));
			}
			_chainUtils.ClearCandidates((int)ChainType.PreModify);
			_logger.LogFormat(this, "<color=orange>ModifyCloudType1 chain = {0}</color>", _chainUtils.GetChainCount((int)ChainType.PreModify));
			Singleton<GameEventManager>.Instance.ReportChainBuildComplete((int)ChainType.PreModify);
		}
		else
		{
			CheckModifiedBirds(_chainUtils.GetCandidates((int)ChainType.PostModify), false);
			CheckModifiedBirds(_chainUtils.GetChain((int)ChainType.Dropped), false);
			_chainUtils.ClearCandidates((int)ChainType.PostModify);
			_logger.LogFormat(this, "<color=orange>ModifyCloudType2 chain = {0}</color>", _chainUtils.GetChainCount((int)ChainType.PostModify));
			Singleton<GameEventManager>.Instance.ReportChainBuildComplete((int)ChainType.PostModify);
		}
	}

	/// <summary>
	/// Appends to the pre- or post-modify chain each position whose element has an active Cloud
	/// modifier and is not already in it. The post-modify pass also skips positions already in the
	/// pre-modify chain. Empty positions are logged and skipped.
	/// </summary>
	private void CheckModifiedBirds(List<GameBoardPoint> chain, bool isType1 = true)
	{
		_logger.Log(this, "GameChainBuilder CheckModifiedBirds...");
		int chainType = (!isType1) ? (int)ChainType.PostModify : (int)ChainType.PreModify;
		for (int i = 0; i < chain.Count; i++)
		{
			GameBoardPoint gameBoardPoint = chain[i];
			GameElementBase elementByCoordinates = Singleton<GameUtils>.Instance.GetElementByCoordinates(gameBoardPoint);
			if (!elementByCoordinates)
			{
				_logger.LogErrorFormat(this, "Chain element is Null: {0}", (GameChainConsts.ChainType)chainType);
			}
			else if (elementByCoordinates.GetModifierState(GameComponentType.Cloud) == GameComponentState.Active && !_chainUtils.GetChain(chainType).Contains(gameBoardPoint))
			{
				if (!isType1)
				{
					if (!_chainUtils.GetChain((int)ChainType.PreModify).Contains(gameBoardPoint))
					{
						_chainUtils.AddChainElement(gameBoardPoint, chainType);
					}
				}
				else
				{
					_chainUtils.AddChainElement(gameBoardPoint, chainType);
				}
			}
		}
	}

	/// <summary>
	/// Starts from positions near matched, blown-up and destroyed elements, splits them into
	/// connected groups through GetOccupiedPositions, and adds a group to the dropped chain only if
	/// every member it reaches should drop.
	/// </summary>
	private void BuildDropChain()
	{
		_logger.Log(this, "GameChainBuilder BuildDropChain");
		int maxCandidateCount = 0;
		_chainUtils.ClearChain((int)ChainType.Dropped);
		SetDropChainCandidates(_chainUtils.GetChain((int)ChainType.Matched));
		SetDropChainCandidates(_chainUtils.GetChain((int)ChainType.Blownup));
		SetDropChainCandidates(_chainUtils.GetChain((int)ChainType.Destroyed));
		while (_chainUtils.GetCandidatesCount((int)ChainType.Dropped) > 0)
		{
			if (maxCandidateCount < _chainUtils.GetCandidatesCount((int)ChainType.Dropped))
			{
				maxCandidateCount = _chainUtils.GetCandidatesCount((int)ChainType.Dropped);
			}
			bool groupDrops = true;
			// Each group is seeded with the first remaining candidate, which is removed so it
			// cannot seed another group.
			List<GameBoardPoint> dropGroup = new List<GameBoardPoint>
			{
				_chainUtils.GetCandidates((int)ChainType.Dropped)[0]
			};
			_chainUtils.GetCandidates((int)ChainType.Dropped).Remove(_chainUtils.GetCandidates((int)ChainType.Dropped)[0]);
			for (int i = 0; i < dropGroup.Count; i++)
			{
				if (groupDrops && !ShouldDrop(dropGroup[i]))
				{
					groupDrops = false;
				}
				List<GameBoardPoint> occupiedPositions = Singleton<GameUtils>.Instance.GetOccupiedPositions(dropGroup[i], ElementState.Dropped);
				int count = occupiedPositions.Count;
				for (int j = 0; j < count; j++)
				{
					// Every candidate the group reaches is removed from the candidates, so each
					// connected area is processed only once.
					if (_chainUtils.GetCandidates((int)ChainType.Dropped).Contains(occupiedPositions[j]))
					{
						_chainUtils.GetCandidates((int)ChainType.Dropped).Remove(occupiedPositions[j]);
					}
					// One anchored member keeps the whole group in place. If no candidates are
					// left at that point, the scan of this group stops at once.
					if (groupDrops && !ShouldDrop(occupiedPositions[j]))
					{
						groupDrops = false;
						if (_chainUtils.GetCandidatesCount((int)ChainType.Dropped) == 0)
						{
							i = dropGroup.Count;
							break;
						}
					}
					if (!dropGroup.Contains(occupiedPositions[j]))
					{
						dropGroup.Add(occupiedPositions[j]);
					}
				}
			}
			if (groupDrops)
			{
				// The whole group joins the dropped chain and is given the Dropped state value.
				_chainUtils.UnionChainList(dropGroup, (int)ChainType.Dropped, (int)ElementState.Dropped);
			}
		}
		_logger.LogFormat(this, "<color=orange>Dropped chain = {0}</color>", _chainUtils.GetChainCount((int)ChainType.Dropped));
		// Mock matches are moved into the matched chain before the drop build reports completion.
		ProcessTmpList();
		Singleton<GameEventManager>.Instance.ReportChainBuildComplete((int)ChainType.Dropped);
	}

	private void SetDropChainCandidates(List<GameBoardPoint> elementList)
	{
		_logger.Log(this, "GameChainBuilder SetDropChainCandidates");
		int count = elementList.Count;
		if (count > 0)
		{
			for (int i = 0; i < count; i++)
			{
				GameElementBase elementByCoordinates = Singleton<GameUtils>.Instance.GetElementByCoordinates(elementList[i]);
				// X7 bosses are not used as starting points for drop candidates.
				if (elementByCoordinates.Type != ElementType.BossX7)
				{
					_chainUtils.UnionCandidateList(Singleton<GameUtils>.Instance.GetOccupiedPositions(elementByCoordinates.Center, ElementState.Dropped), (int)ChainType.Dropped);
				}
			}
		}
	}

	/// <summary>
	/// Returns false for an anchored position. On normal levels, rows up to GetFullRow are
	/// anchored, one row lower for X7 bosses and animals. Example: with a full row of 2, a bird at
	/// X=2 stays and one at X=3 drops; a boss at X=3 stays. Other level types and positions return
	/// true.
	/// </summary>
	private bool ShouldDrop(GameBoardPoint elementPosition)
	{
		_logger.LogFormat(this, "GameChainBuilder ShouldDrop {0}, {1}", elementPosition.X, elementPosition.Y);
		if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Normal)
		{
			GameElementBase elementByCoordinates = Singleton<GameUtils>.Instance.GetElementByCoordinates(elementPosition);
			if (elementByCoordinates)
			{
				if (elementByCoordinates.Type == ElementType.BossX7 || elementByCoordinates.Type == ElementType.AnimalX7)
				{
					if (elementPosition.X - 1 <= Singleton<GameUtils>.Instance.GetFullRow())
					{
						return false;
					}
				}
				else if (elementPosition.X <= Singleton<GameUtils>.Instance.GetFullRow())
				{
					return false;
				}
			}
		}
		else if (PermanentSingleton<LevelController>.Instance.CurrentLevel.Type == LevelType.Rotate && Mathf.Abs(Singleton<GameBoardManager>.Instance.GetCenterGameElement().Center.X - elementPosition.X) < 2 && Mathf.Abs(Singleton<GameBoardManager>.Instance.GetCenterGameElement().Center.Y - elementPosition.Y) < 2)
		{
			// On rotate levels, a position within one cell of the centre in both axes is anchored:
			// on its lower-Y side when the centre's X is even, and on its higher-Y side when it is
			// odd. Example: centre (4,5) and point (4,4) gives 5-4=1, which is at least 0, so it
			// returns false.
			if (Singleton<GameBoardManager>.Instance.GetCenterGameElement().Center.X % 2 == 0)
			{
				if (Singleton<GameBoardManager>.Instance.GetCenterGameElement().Center.Y - elementPosition.Y >= 0)
				{
					return false;
				}
			}
			else if (elementPosition.Y - Singleton<GameBoardManager>.Instance.GetCenterGameElement().Center.Y >= 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Moves each mock-matched position out of the blown-up chain and into the matched chain
	/// without duplicates, then empties the list.
	/// </summary>
	private void ProcessTmpList()
	{
		if (_mockMatch != null && _mockMatch.Count > 0)
		{
			List<GameBoardPoint> chain = _chainUtils.GetChain((int)ChainType.Blownup);
			List<GameBoardPoint> chain2 = _chainUtils.GetChain((int)ChainType.Matched);
			foreach (GameBoardPoint item in _mockMatch)
			{
				if (chain.Contains(item))
				{
					chain.Remove(item);
				}
				if (!chain2.Contains(item))
				{
					_chainUtils.AddChainElement(item, (int)ChainType.Matched);
				}
			}
			_mockMatch.Clear();
		}
	}

	/// <summary>
	/// Adds every position around each element of the given chain to the post-modify candidates,
	/// without duplicates. With needCheck, each default-state ice bird that is not chain-linked
	/// gets the colour, is marked Updated and joins the updated chain. The Red default matters only
	/// when needCheck is true.
	/// </summary>
	private void SetModifyType2Candidates(int chainType, Color color = Color.Red, bool needCheck = false)
	{
		List<GameBoardPoint> candidates = _chainUtils.GetCandidates((int)ChainType.PostModify);
		List<GameBoardPoint> chain = _chainUtils.GetChain(chainType);
		foreach (GameBoardPoint item in chain)
		{
			List<GameBoardPoint> occupiedPositions = Singleton<GameUtils>.Instance.GetOccupiedPositions(item);
			int count = occupiedPositions.Count;
			for (int i = 0; i < count; i++)
			{
				if (!candidates.Contains(occupiedPositions[i]))
				{
					candidates.Add(occupiedPositions[i]);
				}
				if (needCheck)
				{
					GameElementBase elementByCoordinates = Singleton<GameUtils>.Instance.GetElementByCoordinates(occupiedPositions[i]);
					if (elementByCoordinates && elementByCoordinates.Type == ElementType.BirdIce && elementByCoordinates.GetModifierState(GameComponentType.ChainLink) != GameComponentState.Active && elementByCoordinates.State == ElementState.Default)
					{
						(elementByCoordinates as GameElementIce).SetExpectColor(color);
						_chainUtils.AddChainElement(occupiedPositions[i], (int)ChainType.Updated);
						elementByCoordinates.State = ElementState.Updated;
					}
				}
			}
		}
	}
}
