/*
 * Boots the game against the test server and checks the event manager. It covers how long each
 * event has left, the ranking request sent for the current event, and claiming milestone and
 * end-of-event rewards. Every test boots a new account, so a claim made in one test is not seen by
 * the next.
 */
using System.Linq;
using Xunit;

public class EventTests
{
	[Fact]
	public void EventTimeLeft_CountsToTheTrackingEndAndIsZeroOnceEnded()
	{
		GameHost.Boot();
		EventManager events = Managers.Events;
		Assert.Equal(1, events.CurrentEvent.EventID);
		Assert.Equal(new[] { 1 }, events.GetUnlockedNewsEvents().Select(e => e.EventID));
		// The lower bound leaves slack for time that passes between the boot reply and this check.
		// Event 2 has ended and 99 is unknown, and both read as zero.
		Assert.InRange(events.EventTimeLeft(1), 86400 - 5, 86400);
		Assert.Equal(0, events.EventTimeLeft(2));
		Assert.Equal(0, events.EventTimeLeft(99));
	}

	[Fact]
	public void GetEventRankings_SendsTheCurrentEventAsRankingIndex()
	{
		GameHost.Boot();
		GetRankingsResponse r = GameHost.Call<GetRankingsResponse>(cb => Managers.Events.GetEventRankings(Managers.Events.CurrentEvent.EventID, cb));
		Assert.True(r.Response.Result);
		// The form carries the literal "event" as ranking id, while the reply's RankingIndex
		// carries the event's number.
		Assert.Equal("event", GameHost.Server.LastForm("getRankings")["ranking_id"]);
		Assert.Equal(1, r.RankingIndex);
		Assert.Equal(3, r.Rankings.Count);
	}

	[Fact]
	public void ClaimMilestoneRewards_ClaimsTheReachedMilestonesOfTheEvent()
	{
		GameHost.Boot();
		EventManager events = Managers.Events;
		Assert.True(events.HasUnclaimedMilestoneRewards(1));
		// At boot only event 1 has milestone rewards waiting.
		Assert.False(events.HasUnclaimedMilestoneRewards(2));

		ClaimEventRewardsResponse r = GameHost.Call<ClaimEventRewardsResponse>(cb => events.ClaimMilestoneRewards(1, cb));

		Assert.True(r.Response.Result);
		Assert.Equal("1", GameHost.Server.LastForm("claimMilestoneRewards")["event_id"]);
		Assert.Equal(7, r.rewards.Single().ID);
		Assert.False(events.HasUnclaimedMilestoneRewards(1));
	}

	[Fact]
	public void ClaimEventRewards_PaysTheEndedEventOnce()
	{
		GameHost.Boot();
		EventManager events = Managers.Events;
		// The ended, unpaid event is reported by id, and 0 means no such event is left, as the
		// last assert shows.
		Assert.Equal(2, events.EventWithUnclaimedRewards());

		ClaimEventRewardsResponse r = GameHost.Call<ClaimEventRewardsResponse>(cb => events.ClaimEventRewards(2, cb));

		Assert.True(r.Response.Result);
		Assert.Equal("2", GameHost.Server.LastForm("claimEventRewards")["event_id"]);
		Assert.Equal(9, r.rewards.Single().ID);
		Assert.True(events.GetEvent(2).HasClaimed);
		Assert.Equal(0, events.EventWithUnclaimedRewards());
	}
}
