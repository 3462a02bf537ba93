/*
 * Checks three shared pieces of the game's code: GameUtils parsing brace-wrapped array text into
 * lists, Aes string round trips, and TimerResourceUpdater accruing a resource by elapsed time up
 * to a cap.
 */
using System.Collections.Generic;
using Xunit;

// Rules of the game's own code that the jobs rest on.
public class RuleTests
{
	[Fact]
	public void PacketListsParseTheServersArrayText()
	{
		Assert.Equal(new List<int> { 3, -1, 20 }, GameUtils.GetPacketIntList("{3,-1,20}"));
		Assert.Empty(GameUtils.GetPacketIntList("{}"));
		Assert.Equal(new List<float> { 1.5f, 2f }, GameUtils.GetPacketFloatList("{1.5,2}"));
		// The quoted item keeps its inner comma, while the unquoted "a b" keeps its space.
		Assert.Equal(new List<string> { "a b", "c,d" }, GameUtils.GetPacketStringList("{a b,\"c,d\"}"));
		List<List<int>> lists = GameUtils.GetPacketIntListOfList("{{1,2},{3}}");
		Assert.Equal(new List<int> { 1, 2 }, lists[0]);
		Assert.Equal(new List<int> { 3 }, lists[1]);
	}

	[Fact]
	public void AesRoundTripsAndHidesTheText()
	{
		string secret = Aes.EncryptString("get_account:1700000000");
		Assert.DoesNotContain("get_account", secret);
		Assert.Equal("get_account:1700000000", Aes.DecryptString(secret));
	}

	[Fact]
	public void ResourceUpdaterProducesByTheHourAndStopsAtTheMaximum()
	{
		int now = GameUtils.GetCurrentTimestamp();
		TimerResourceUpdater crystal = new TimerResourceUpdater();
		// Start 100, cap 1000, last update 1800 s ago, 60 per hour: half an hour adds 30, giving
		// 130.
		crystal.Init(100, 1000, now - 1800, 60);
		Assert.Equal(130, crystal.GetCurrentValue());
		Assert.Equal(0, crystal.GetSatisfyTime(120));
		// To reach 190, 60 more are needed, which takes one hour (3600 s); the range allows one
		// second either way.
		Assert.InRange(crystal.GetSatisfyTime(190), 3599, 3601);
		crystal.Init(100, 1000, now - 100 * 3600, 60);
		Assert.Equal(1000, crystal.GetCurrentValue());
		// A target above the cap of 1000 can never be reached, so the time reported is
		// int.MaxValue.
		Assert.Equal(int.MaxValue, crystal.GetSatisfyTime(1001));
	}
}
