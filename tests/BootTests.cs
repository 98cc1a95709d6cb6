using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void FirstLaunchSetsTheDefaultBalances()
	{
		World.Start();
		Assert.True(MainPrefs.Version_2_0_0);
		Assert.True(StorePrefs.IsCharacterUnlocked[0]);
		Assert.Equal("Loading", Application.loadedLevelName);
	}
}
