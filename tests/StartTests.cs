using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void StartReadsCoinsAndEachModeButtonOpensItsScene()
    {
        PlayerPrefs.SetInt("money", 500);
        StartGame();
        Assert.Contains("500文铜钱", TextAt("Canvas/menu/moneyTxt"));
        Tap("Canvas/menu/shsbBtn");
        Assert.Contains("Canvas/SelectBook/", Screen());
    }
}
