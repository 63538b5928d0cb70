/*
 * Each test boots the game, then checks that the card, combo, mission and data managers read the
 * served XML files as expected. It also checks the defaults that unknown ids return.
 */
using System.Linq;
using CardBabies.Data;
using DorvaDex;
using Xunit;

// The static data as the start leaves it: the served XML files as the card and mission managers read them.
public class StaticDataTests
{
	[Fact]
	public void Card_NameRarityAndStatsAtALevelComeFromTheCardsFile()
	{
		GameHost.Boot();
		Assert.Equal("Bramble", Managers.Card.getCardName(3));
		Assert.Equal(2, Managers.Card.getCardRarity(3));
		// Card 3's attack and health are read at level 3.
		Assert.Equal(4, Managers.Card.getCardAttack(3, 3));
		Assert.Equal(8, Managers.Card.getCardHealth(3, 3));
		Assert.Equal(3, Managers.Card.getCardSkillValue(3, 3, "poison"));
		// The skill's text comes from its skill type, {y} from the unit type the card's skill names.
		Assert.Equal("Deals 3 damage to a random enemy Harbor unit.", Managers.Card.getSkillDisplay(8, "strike", 3));
		Assert.True(Managers.Card.GetCardByID(1001).IsCommander);
	}

	[Fact]
	public void FusionLevel_CarriesOverToLaterLevelsOfTheSameRarityOnly()
	{
		GameHost.Boot();
		// levels.xml: rarity 1 has fusion level 1 at level 4 and 0 at level 5; rarity 2 starts at 0.
		Assert.Equal(0, Managers.Card.GetFusionLevel(1, 3));
		// The fusion level of 1 reached at level 4 carries over, so level 5's 0 does not reset it.
		Assert.Equal(1, Managers.Card.GetFusionLevel(1, 5));
		// Rarity 2 does not inherit rarity 1's fusion level.
		Assert.Equal(0, Managers.Card.GetFusionLevel(2, 1));
		Assert.Equal(4, Managers.Card.GetNextFusionLevel(1, 1, 5));
		Assert.Equal(2, Managers.Card.GetDisplayLevel(1, 5));
	}

	[Fact]
	public void Missions_CampaignsAndTheirMissionsAreServedToTheMissionManager()
	{
		GameHost.Boot();
		Assert.Equal(new[] { 1, 2 }, Managers.Mission.GetCampaigns().Select(c => c.ID));
		Assert.Equal("Harbor", Managers.Mission.GetCampaign(2).TerrainImage);
		Assert.Equal(new[] { 6, 7, 8, 9, 10 }, Managers.Mission.CampaignMissions(2).Select(m => m.ID));
		Mission third = Managers.Mission.GetMission(3);
		Assert.Equal("Bramble Gate", third.Name);
		Assert.Equal(1003, third.CommanderID);
		Assert.True(third.IntroSpeech.Lines.Single().IsEnemy);
	}

	[Fact]
	public void UnknownCard_GivesTheNullAndDefaultsTheCallersCheck()
	{
		GameHost.Boot();
		Card card = Managers.Card.GetCardByID(99);
		Assert.Null(card);
		// The bool conversion that callers use also reads false for the missing card.
		Assert.False(card);
		Assert.Equal(string.Empty, Managers.Card.getCardName(99));
		// An unknown card defaults to rarity 1, not 0.
		Assert.Equal(1, Managers.Card.getCardRarity(99));
		Assert.Null(Managers.Card.GetCardStats(99, 1));
		// A known card asked for a level it does not have also gives null.
		Assert.Null(Managers.Card.GetCardStats(3, 9));
		Assert.Null(Managers.Combo.GetComboResult(99, 1));
	}

	[Fact]
	public void DataRefresh_AFileAddedWhileFilesLoadIsFetchedByTheNextRefresh()
	{
		GameHost.Boot();
		DataManager data = AbstractManagers.Data;
		data.Refresh();
		data.AddDataFile("cards_copy", "assets/cards.xml");
		GameHost.RunUntil(() => data.Status == TManagerStatus.Started, "the refresh never completed");
		// A file added during a refresh is not fetched by that refresh and reads as an empty
		// string.
		Assert.Equal(string.Empty, data.GetData("cards_copy"));
		data.Refresh();
		GameHost.RunUntil(() => data.Status == TManagerStatus.Started, "the next refresh never completed");
		// Both names point to the same path, so the next refresh yields identical text.
		Assert.Equal(data.GetData("cards"), data.GetData("cards_copy"));
	}

	[Fact]
	public void JSONData_APathThroughAnAbsentFieldGivesNull()
	{
		GameHost.Boot();
		// A path through an absent field gives null instead of throwing.
		Assert.Null(AbstractManagers.Data.GetJSONData("missing\\name"));
		Assert.Null(AbstractManagers.Data.GetJSONData("users\\<missing\\id>\\name"));
	}
}
