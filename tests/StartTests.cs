/*
 * Starts the main scene, checks the main menu lists its buttons, and clicks Options by typed
 * command to open the options page.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainSceneShowsTheMainMenuAndTakesATypedClick()
    {
        Harness.StartMain();
        var mainMenu = Object.FindAnyObjectByType<UIMainMenu>();
        Assert.NotNull(mainMenu);
        Assert.Contains("Button #NewGame", Program.Execute("look"));

        Assert.Equal("", Program.Execute("click Options"));

        Assert.False(mainMenu.gameObject.activeSelf);
        Assert.Contains("Slider #FOV", Program.Execute("look"));
        // Clicking a button that does not exist returns an error message rather than throwing.
        Assert.Contains("no button Nowhere", Program.Execute("click Nowhere"));
    }
}
