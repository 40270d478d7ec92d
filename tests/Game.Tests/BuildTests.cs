using Xunit;

public class BuildTests
{
    [Fact]
    public void BoostersKeepTheirNumbering()
    {
        // PlayerPrefs keys and dictionaries use the names; none stays 0 as its comment says.
        Assert.Equal(0, (int)Boosters.none);
        Assert.Equal("extra_moves_ingame", Boosters.extra_moves_ingame.ToString());
    }
}
