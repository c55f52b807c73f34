using Xunit;

public class TitleTests : Play
{
	[Fact]
	public void StartUpLoadsSaveAndUnlocksTitle()
	{
		Start();
		Do("wait 5");
		Assert.Equal(50, PData.GameData.ReviewCt);
		Assert.False(Find<TitleManagerScript>().ButtonLock);
		Assert.Contains("BGM BGM_OPENING", Screen);
	}
}
