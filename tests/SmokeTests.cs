using Xunit;

public class SmokeTests : World
{
    [Fact]
    public void LevelOneIsWonByPlaying()
    {
        ToLevel(1);
        Run("play 150");
        Assert.Equal(GameManager.GameState.Won, Game.CurrentGameState);
    }
}
